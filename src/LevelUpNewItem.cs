/*
 * Fills a UI row with the given icon texture and label text.
 */
using UnityEngine;

public class LevelUpNewItem : MonoBehaviourExt
{
    public UITexture icon;
    public UILabel text;

    public void Init(Texture2D icon, string text)
    {
        this.icon.SetTexture(icon);
        this.text.text = text;
    }
}
