/*
 * On a level-up, OnInit grants the fixed level-up award and refills fuel. It shows the awarded
 * gold and cash and puts the new level into the localized text. If rate-us has not been used, it
 * starts that panel with a callback that hides this window; otherwise it hides the panel.
 */
using UnityEngine;

public class NewLevelWindowEvent : WindowEvent
{
    public RateUsWindowEvent rateUs;
    public LevelUpNewItem source;
    public UILabel text;
    public UILabel gold;
    public UILabel cash;

    public override void OnInit(object data)
    {
        // The data must be an Info, because info.level is read below without a check.
        var info = data as Info;

        var award = Constants.User.LEVEL_UP_AWARD;
        UserData.AddAward(award);

        //Refill fuel
        UserData.RefillFuel();

        gold.text = Strings.FormatCost(award.goldValue, false);
        cash.text = Strings.FormatCost(award.cashValue, false);

        text.text = string.Format(Localization.Localize("NewLevel.Text.Label"), info.level);

        //INIT RATE US
        if (RateUs.IsUsed() == false)
        {
            rateUs.OnInit();
            rateUs.SetCallback(() => {GetWindow().Hide();});
        }
        else
        {
            rateUs.gameObject.SetActive(false);
        }
    }

    public class Info
    {
        public int level;
        public NewItem[] newItems;

        public class NewItem : INewItem
        {
            public Texture2D icon;
            public string text;
        }
    }
}
