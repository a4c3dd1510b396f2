/*
 * Shows the shop as three tabs, bundles, gold and cash, and opens on bundles. Switching tabs
 * highlights the tab at once, then rebuilds the item list after the current items are hidden.
 * Buying reports success or failure back to the shop window.
 */
using UnityEngine;

public class ShopGridItems : GridController {

    [System.Serializable]
    public class Tab {

        public GameObject selected;
        public GameObject notSelected;

        /// <summary>
        /// For each tab, exactly one of its two visuals is shown.
        /// </summary>
        public void SetActive(bool state) {

            this.selected.SetActive(state);
            this.notSelected.SetActive(!state);

        }

    }

    public ShopWindowEvent shopWindow;
    public Tab[] tabs;

    public override void OnInit() {

        this.ShowBundles();

    }

    public void ShowBundles() {

        // Tab indexes follow the order bundles 0, gold 1, cash 2.
        this.SelectTab(0);
        this.InitItems(Shop.GetSpecialItems());

    }

    public void ShowGold() {

        this.SelectTab(1);
        this.InitItems(Shop.GetGoldItems());

    }

    public void ShowCash() {

        this.SelectTab(2);
        this.InitItems(Shop.GetCashItems());

    }

    private void InitItems(ShopInfo.Item[] items) {

        // The list is cleared and rebuilt only inside the hide callback, then scrolled back to the
        // start.
        this.grid.HideAllItems(() => {

            this.Clear();

            foreach (var item in items) {

                var gridItem = this.CreateItemInstance<ShopItem>();
                gridItem.Init(this.dragPanel, item, this.OnBuyItem);

            }

            this.UpdateContent();
            this.dragPanel.SetValue(Vector2.zero);

        });

    }

    /// <summary>
    /// Same flow as the ShopInfo.Item overload, used for the special bundle items.
    /// </summary>
    private void InitItems(ShopInfo.SpecialItem[] items) {

        this.grid.HideAllItems(() => {

            this.Clear();

            foreach (var item in items) {

                var gridItem = this.CreateItemInstance<ShopItem>();
                gridItem.Init(this.dragPanel, item, this.OnBuyItem);

            }

            this.UpdateContent();
            this.dragPanel.SetValue(Vector2.zero);

        });

    }

    private void SelectTab(int index) {

        for (int i = 0, cnt = this.tabs.Length; i < cnt; ++i) {

            if (i == index) {

                this.tabs[i].SetActive(true);

            } else {

                this.tabs[i].SetActive(false);

            }

        }

    }

    /// <summary>
    /// Every created item gets this method, so each purchase goes through Shop.Buy and then OnBuy
    /// or OnCancel.
    /// </summary>
    private void OnBuyItem(ShopInfo.BaseItem itemInfo) {

        Shop.Buy(itemInfo, onSuccess: () => {

            this.shopWindow.OnBuy();
            
        }, onFail: () => {
            
            this.shopWindow.OnCancel();
            
        });

    }
    
}
