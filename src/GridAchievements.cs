/*
 * Fills an achievements grid with one item per achievement and shows the total award still waiting
 * to be collected, in cash and gold. OnInit builds the items, sums the uncollected awards through
 * GetNotCollectedAward, and hides the award panel when that total is free. TakeAward collects
 * everything and hides the panel.
 */
using UnityEngine;

public class GridAchievements : GridController {

    public GameObject awardContainer;
    public UILabel cash;
    public UILabel gold;

    public override void OnInit() {

        var items = Achievements.GetItems();

        foreach (var info in items) {

            var item = this.CreateItemInstance<GridItemAchievement>();
            item.Init(this.dragPanel, info);

        }

        if (this.awardContainer != null) {
            
            // The total is summed over every achievement; for example, uncollected awards of 100
            // cash with 5 gold and of 50 cash give 150 cash and 5 gold.
            var value = this.GetNotCollectedAward();
            if (value.IsFree() == true) {

                this.awardContainer.SetActive(false);

            } else {

                this.awardContainer.SetActive(true);
                this.cash.text = Strings.FormatCost(value.cashValue, false);
                this.gold.text = Strings.FormatCost(value.goldValue, false);

            }
            
        }

        this.UpdateContent();

    }

    public void TakeAward() {

        Achievements.CollectAll();
        
        this.awardContainer.SetActive(false);

    }

    private Cost GetNotCollectedAward() {

        var cash = 0;
        var gold = 0;

        var items = Achievements.GetItems();
        foreach (var itemInfo in items) {
            
            var cost = itemInfo.GetNotCollectedAward();
            cash += cost.cashValue;
            gold += cost.goldValue;
            
        }
        
        return new Cost(cash, gold);

    }

}
