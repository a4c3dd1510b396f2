/*
 * Sets one combo icon sprite, colored by default, and dims it to inactiveAlpha only when it is
 * inactive.
 */
using UnityEngine;

public class ComboListItemIcon : MonoBehaviourExt
{
    public UISprite icon;

    public float inactiveAlpha = 0.5f;

    public void Init(Icon icon, bool isActive, bool colored = true)
    {

        UISprite.Set(this.icon, icon, colored);

        if (!isActive)
        {
            this.icon.alpha = inactiveAlpha;
        }
    }
}
