/*
 * Renders one achievement row: icon, award type, step counter, progress text, progress bar, header
 * and description. The three-argument Init also shows the gain from the last race, drawing the
 * main bar up to the old progress and a second delta bar up to the new progress. Reinit redraws
 * the row from the stored info.
 */
using UnityEngine;

public class GridItemAchievement : GridItem {

    public GameObject cashContainer;
    public GameObject goldContainer;
    public UILabel header;
    public UILabel description;
    public UISprite icon;
    public UILabel currentValue;
    public UILabel progressValue;
    public UISprite fillSprite;
    public UISprite fillDeltaSprite;
    public UILabel deltaValue;
    public AchievementsInfo.Item info;

    public override void Reinit() {

        this.Init(this.dragPanel, this.info);

    }

    public void Init(WUIDraggablePanel dragPanel, AchievementsInfo.Item info, int deltaValue) {

        // The raw delta is multiplied by the item's output coefficient before formatting.
        this.deltaValue.text = "+" + Strings.FormatCostMicro(deltaValue * info.GetOutputCoefficient());

        // The two-argument Init runs first and sets fillSprite, which the steps below then
        // overwrite.
        this.Init(dragPanel, info);

        this.fillDeltaSprite.fillAmount = 0f;

        var progressValue = info.GetProgressValue();
        var maxProgressValue = info.GetMaxProgressValue();
        if (maxProgressValue > 0) {

            // Example: progress 80, delta 30 and max 100 give a main bar of 0.5 and a delta bar of
            // 0.8. Clamp keeps a delta larger than the progress from producing a negative fill.
            this.fillSprite.fillAmount = Mathf.Clamp((float)(progressValue - deltaValue) / maxProgressValue, 0f, 1f);
            this.fillDeltaSprite.fillAmount = Mathf.Clamp((float)progressValue / maxProgressValue, 0f, 1f);

        }

    }
    
    public void Init(WUIDraggablePanel dragPanel, AchievementsInfo.Item info) {

        this.info = info;
        UISprite.Set(this.icon, info.GetIcon(), setNativeSize: true);
        var index = info.GetCurrentIndex();
        var maxIndex = info.GetMaxIndex();
        var progressValue = info.GetProgressValue();
        var maxProgressValue = info.GetMaxProgressValue();

        if (this.cashContainer != null) this.cashContainer.SetActive(info.GetAward().IsCash());
        if (this.goldContainer != null) this.goldContainer.SetActive(info.GetAward().IsGold());

        this.currentValue.text = index.ToString() + "/" + maxIndex.ToString();
        if (maxIndex == 1) {

            this.currentValue.enabled = false; // Do not show the step counter if this is one time achievement

        }

        this.progressValue.text = Strings.FormatCost(info.GetProgressOutputValue(), false) + "/" + Strings.FormatCost(info.GetMaxProgressOutputValue(), false);
        this.fillSprite.fillAmount = 0f;
        // A zero max leaves the bar empty rather than dividing by zero.
        if (maxProgressValue > 0) {

            this.fillSprite.fillAmount = (float)progressValue / maxProgressValue;

        }

        this.header.text = info.GetHeader();
        this.description.text = info.GetDescription();

        // Passes the award and completion state on to the base item's Init.
        this.Init(dragPanel, info.GetAward(), info.IsCompleted());

    }

}
