/*
 * Asset holding one tip text, localized through Localization.Localize when read.
 */
using UnityEngine;

public class TipInfo : ScriptableObject
{
    public string text;

    public string GetText()
    {
        return Localization.Localize(text);
    }
}
