/*
 * Fills one shop grid cell from either a regular or a special item and forwards clicks to the
 * shop's callback. Both Init overloads store the drag panel, item and callback, then set icons,
 * captions, description and the popular badge. The regular one shows the plain layout with price
 * and award, and the special one picks a car, starter kit or other layout by item type. An item
 * marked once whose purchase UserData registers shows the once-only overlay, and each accepted
 * click reinitializes the cell.
 */
using System;
using UnityEngine;

public class ShopItem : GridItem {

    public GameObject onceInAppContainer;

    public GameObject regularContainer;
    public GameObject specialContainer;

    public UILabel startedKitCaption;
    public GameObject specialStarterKitCashContainer;
    public GameObject specialStarterKitGoldContainer;
    public UILabel specialOtherTitle;
    public GameObject specialStarterKitContainerLayout1;
    public GameObject specialStarterKitContainerLayout2;
    public GameObject specialCarContainer;
    public GameObject specialOtherContainer;

    public UILabel layout1CashLabel;
    public UILabel layout1GoldLabel;
    public UILabel layout2GoldLabel;
    public UILabel[] layout1CarsLabels;
    public GameObject iconContainer;
    public UITexture[] icons;
    public UILabel[] captions;
    public UILabel description;
    public UILabel realCost;
    public UILabel award;
    public GameObject popularContainer;
    
    /// <summary>
    /// Kept so ReinitRegular and ReinitSpecial can rebuild the cell with the same panel and
    /// callback.
    /// </summary>
    private Action<ShopInfo.BaseItem> onClick;
    private ShopInfo.BaseItem item;

    public void ReinitRegular() {
        // The as cast statically selects the Item overload; OnClick only calls this when item is
        // an Item, so the cast is not null there.
        this.Init(this.dragPanel, this.item as ShopInfo.Item, this.onClick);
    }

    public void ReinitSpecial() {
        this.Init(this.dragPanel, this.item as ShopInfo.SpecialItem, this.onClick);
    }

    public void Init(WUIDraggablePanel dragPanel, ShopInfo.Item item, Action<ShopInfo.BaseItem> onClick) {

        // Hidden first so reinitializing cannot leave a stale overlay; it is reshown at the end
        // only if the once rule still holds.
        this.onceInAppContainer.SetActive(false);

        this.dragPanel = dragPanel;
        this.dragContents.wdraggablePanel = dragPanel;
        this.item = item;
        this.onClick = onClick;

        if (this.realCost != null) this.realCost.text = string.Format(Localization.Localize("Shop.ButtonBuy.Caption"), item.realCostOutput);
        foreach(var icon in this.icons) {
            UITexture.SetTexture(icon, item.GetIcon());
            icon.MakePixelPerfect();
        }
        foreach(var caption in this.captions) {
            caption.text = item.caption;
        }
        if (this.description != null) this.description.text = item.description;
        if (this.popularContainer != null) this.popularContainer.SetActive(item.popular);

        this.regularContainer.SetActive(true);
        this.specialContainer.SetActive(false);
        // Cash awards show cashValue, and any other award shows goldValue.
        if (this.award != null) this.award.text = Strings.FormatCost((item.award.IsCash() == true ? item.award.cashValue : item.award.goldValue), false);

        if (UserData.IsInAppRegistered(item.id, item.inAppId) == true && item.once == true) {
            this.onceInAppContainer.SetActive(true);
        }

    }

    public void Init(WUIDraggablePanel dragPanel, ShopInfo.SpecialItem item, Action<ShopInfo.BaseItem> onClick) {

        this.onceInAppContainer.SetActive(false);

        this.dragPanel = dragPanel;
        this.dragContents.wdraggablePanel = dragPanel;
        this.item = item;
        this.onClick = onClick;

        foreach(var icon in this.icons) {
            UITexture.SetTexture(icon, item.GetIcon());
            icon.MakePixelPerfect();
        }
        foreach(var caption in this.captions) {
            caption.text = item.caption;
        }
        if (this.description != null) this.description.text = item.description;
        if (this.popularContainer != null) this.popularContainer.SetActive(item.popular);

        this.regularContainer.SetActive(false);
        this.specialContainer.SetActive(true);
        this.iconContainer.SetActive(true);
        // Every special layout is reset to the other-layout default before the switch turns on the
        // one matching the item type.
        this.specialStarterKitContainerLayout1.SetActive(false);
        this.specialStarterKitContainerLayout2.SetActive(false);
        this.specialCarContainer.SetActive(false);
        this.specialOtherContainer.SetActive(true);

        switch (item.type) {

            case ShopInfo.SpecialItem.Type.Car:

                this.specialOtherContainer.SetActive(false);
                this.specialCarContainer.SetActive(true);

                if (this.realCost != null) this.realCost.text = string.Format(Localization.Localize("Shop.ButtonBuy.Caption"), item.realCostOutput);
                break;

            case ShopInfo.SpecialItem.Type.StarterKit:

                this.iconContainer.SetActive(false);
                this.specialOtherContainer.SetActive(false);

                this.startedKitCaption.text = item.caption;

                if (item.layout == ShopInfo.Layout.Layout1) {

                    this.specialStarterKitContainerLayout1.SetActive(true);
                    // Needs at least as many layout1CarsLabels as the item has cars; extra labels
                    // keep their previous text.
                    for (int i = 0, cnt = item.cars.Length; i < cnt; ++i) {
                        this.layout1CarsLabels[i].text = Cars.GetCar(item.cars[i].carId).caption;
                    }

                }

                if (item.layout == ShopInfo.Layout.Layout2) {

                    this.specialStarterKitContainerLayout2.SetActive(true);

                }

                // Cash and gold amounts are written for both layouts, whichever one is visible.
                this.layout1CashLabel.text = Strings.FormatCost(item.award.cashValue, false);
                this.layout1GoldLabel.text = Strings.FormatCost(item.award.goldValue, false);
                this.layout2GoldLabel.text = Strings.FormatCost(item.award.goldValue, false);

                if (this.realCost != null) this.realCost.text = string.Format(Localization.Localize("Shop.ButtonBuy.Caption"), item.realCostOutput);
                break;

            default:

                this.specialOtherContainer.SetActive(true);
                // Other specials show their own title, and the buy button shows otherButtonCaption
                // instead of a formatted price.
                this.specialOtherTitle.text = item.otherTitle;

                if (this.realCost != null) this.realCost.text = item.otherButtonCaption;
                break;

        }

        if (UserData.IsInAppRegistered(item.id, item.inAppId) == true && item.once == true) {
            this.onceInAppContainer.SetActive(true);
        }
    }

    public void OnClick() {
        // A once-only item already registered ignores clicks, so its callback is not invoked
        // again.
        if (UserData.IsInAppRegistered(this.item.id, this.item.inAppId) == true && this.item.once == true) {
            return;
        }
        if (this.onClick != null) this.onClick(this.item);
        // Re-running Init after the callback lets a purchase made inside it show up at once, such
        // as the once-only overlay.
        if (this.item is ShopInfo.Item) this.ReinitRegular();
        if (this.item is ShopInfo.SpecialItem) this.ReinitSpecial();
    }

}
