/*
 * Shows the player's level, experience within the level as localized text, and a progress bar;
 * Init pulls all three values.
 */
using UnityEngine;

public class LevelObserver : MonoBehaviourExt
{
    public UILabel level;
    public UILabel experience;
    public UISprite fillSprite;

    public void Init()
    {
        OnLevelChanged(UserData.GetLevel(), UserData.GetCurrentLevelExperience(), UserData.GetCurrentLevelMaxExperience());
    }

    public void OnLevelChanged(int level, int currentExpreience, int maxExperience)
    {
        this.level.text = string.Format(Localization.Localize("Level.Label"), level);
        experience.text = string.Format(Localization.Localize("Level.FromTo.Label"), currentExpreience, maxExperience);

        // For example, 150 of 600 experience gives a fill of 0.25, and a maximum of 0 leaves the
        // bar empty.
        if (maxExperience > 0)
        {
            fillSprite.fillAmount = (float)currentExpreience / (float)maxExperience;
        }
        else
        {
            fillSprite.fillAmount = 0;
        }
    }
}
