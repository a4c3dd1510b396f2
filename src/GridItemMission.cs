/*
 * Shows one mission button on the map: up to three stars, a tutorial mark, its number and a locked
 * state. A mission is locked when the previous mission has not earned its first star at the
 * current complexity level. An unlocked mission without its first star pulses until it is
 * initialised again. Reinit replays Init with the stored arguments, and clicks are passed to the
 * callback given to Init.
 */
using UnityEngine;
using ME;

public class GridItemMission : GridItem {

    public GameObject star1;
    public GameObject star2;
    public GameObject star3;
    public GameObject tutorialContainer;
    public UILabel numberLabel;
    public UILabel numberWithoutLocLabel;

    public Tweener tweener;

    private MapItemInfo mapInfo;
    private MapItemInfo.Mission missionInfo;
    private int complexityLevel;
    private System.Action<GridItemMission> onClick;
    private int number;

    public override void Reinit() {

        this.Init(this.dragPanel, this.number, this.mapInfo, this.missionInfo, this.complexityLevel, this.onClick);

    }

    public MapItemInfo.Mission.Item GetItem() {

        return this.missionInfo.GetItem(this.complexityLevel);

    }

    public void Init(WUIDraggablePanel dragPanel, int number, MapItemInfo mapInfo, MapItemInfo.Mission missionInfo, int complexityLevel, System.Action<GridItemMission> onClick) {

        // Stops any pulse tagged with this item and resets the scale, so a reused item does not
        // keep an old animation.
        this.tweener.removeTweens(this);

        this.notSelectedContainer.transform.localScale = Vector3.one;

        this.onClick = onClick;
        this.number = number;
        this.mapInfo = mapInfo;
        this.missionInfo = missionInfo;
        this.complexityLevel = complexityLevel;

        var item = missionInfo.GetItem(complexityLevel);

        // The checks run from one to three, so the highest completed star wins; for example, stars
        // 1 and 2 done gives 2.
        var starsCount = 0;
        if (item.IsCompleted(1)) starsCount = 1;
        if (item.IsCompleted(2)) starsCount = 2;
        if (item.IsCompleted(3)) starsCount = 3;

        this.star1.SetActive(starsCount >= 1);
        this.star2.SetActive(starsCount >= 2);
        this.star3.SetActive(starsCount >= 3);

        this.tutorialContainer.SetActive(item.tutorial);

        this.numberWithoutLocLabel.text = number.ToString();

        var locked = false;
        var prev = mapInfo.GetMissionPreviousItem(missionInfo);

        if (prev == null) {

            locked = false;

        } else {

            // IsCompleted(level, 1) asks whether the previous mission earned its first star on
            // this level.
            locked = prev.IsCompleted(complexityLevel, 1) == false;

        }

        if (locked == false) {

            if (item.IsCompleted(1) == false) {

                this.Pulse();

            }

            // Only unlocked missions get the localized number label, while numberWithoutLocLabel
            // is set in every case.
            this.numberLabel.text = string.Format(Localization.Localize("Missions.mapNumber"), number);

        }

        this.Init(dragPanel, starsCount, locked);

    }

    private void OnClick() {

        if (this.onClick != null) this.onClick(this);

    }

    private void Pulse() {
    
        this.tweener.removeTweens(this);
        // A one-second tween runs first, then the scale bounces from 0.8 to 1.1 and Pulse calls
        // itself. The loop continues until removeTweens clears the tag.
        this.tweener.addTween(this.notSelectedContainer.transform, 1f, 0f, 1f).tag(this).onComplete(_ => {
            this.tweener.addTweenScaleXY(this.notSelectedContainer.transform, 0.4f, Vector3.one * 0.8f, Vector3.one * 1.1f).tag(this).ease(Ease.OutBounce).onComplete(__ => {
                this.Pulse();
            });
        });
    
    }
    
}
