/*
 * Shows either an achievement or a new item, chosen by the type of the object passed to OnInit.
 * Both panels are hidden first, so any other object leaves both hidden.
 */
using UnityEngine;

public class NewItemInfoWindowEvent : WindowEvent
{
    public GameObject achievementContainer;
    public UISprite achievementIcon;
    public UILabel achievementCaption;
    public GameObject newItemContainer;
    public UITexture newItemIcon;
    public UILabel newItemCaption;

    public override void OnInit(object fromObject)
    {
        achievementContainer.SetActive(false);
        newItemContainer.SetActive(false);

        var achievementItem = fromObject as AchievementsInfo.Item;

        if (achievementItem != null)
        {
            achievementContainer.SetActive(true);

            UISprite.Set(achievementIcon, achievementItem.GetIcon(), true);
            // The caption shows the current index minus one over the maximum. For example, current
            // index 3 and maximum 5 give "Header (2/5)".
            achievementCaption.text = achievementItem.GetHeader() + " (" + (achievementItem.GetCurrentIndex() - 1) + "/" + achievementItem.GetMaxIndex() + ")";
        }

        var newItem = fromObject as NewLevelWindowEvent.Info.NewItem;

        if (newItem != null)
        {
            newItemContainer.SetActive(true);

            UITexture.SetTexture(newItemIcon, newItem.icon);
            newItemIcon.MakePixelPerfect();
            newItemCaption.text = newItem.text;
        }
    }
}
