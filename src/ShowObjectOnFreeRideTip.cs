/*
 * Shows a tip popup on every third run of Start while UserData.WasFreeRideGame is false, then
 * hides it again after five seconds.
 */
using UnityEngine;

public class ShowObjectOnFreeRideTip : MonoBehaviourExt {

    public UIPanel panel;
    public ME.Tweener tweener;

    public void Start() {

        // Starts collapsed and inactive so the tip does not appear at full size before its tween.
        this.transform.localScale = new Vector3(0f, 0f, 1f);
        this.gameObject.SetActive(false);

        var counter = PlayerPrefs.GetInt("FreeRideTipCounter", 0);
        counter++;
        PlayerPrefs.SetInt("FreeRideTipCounter", counter);

        var bought = UserData.WasFreeRideGame();
        // The counter persists across runs: values 3, 6 and 9 show the tip, while 1, 2, 4 and any
        // run after a free ride game take the hide path.
        if (bought == false && counter % 3 == 0) {

            this.Show();

        } else {

            this.Hide();

        }

    }

    private void Show() {

        this.gameObject.SetActive(true);

        this.tweener.removeTweens(this);
        this.tweener.addTween(this.panel, 0.2f, 0f, 1f).tag(this).onUpdate((UIPanel obj, float value) => {
            if (obj != null) obj.alpha = value;
        });
        this.tweener.addTweenScaleXY(this.transform, 0.5f, new Vector3(0f, 0f, 1f), Vector3.one).tag(this).ease(ME.Ease.OutBounce);
        // A five-second tween on this component acts as the display timer before hiding.
        this.tweener.addTween(this, 5f, 0f, 1f).tag(this).onComplete((ShowObjectOnFreeRideTip obj) => {
            if (obj != null) this.Hide();
        });

    }

    private void Hide() {

        this.tweener.removeTweens(this);
        this.tweener.addTween(this.panel, 0.2f, 1f, 0f).tag(this).onUpdate((UIPanel obj, float value) => {
            if (obj != null) obj.alpha = value;
        });
        this.tweener.addTweenScaleXY(this.transform, 0.5f, new Vector3(0f, 0f, 1f)).tag(this).ease(ME.Ease.OutBounce).onComplete((Transform obj) => {
            // Deactivation waits for the half-second collapse to finish.
            if (obj != null) this.gameObject.SetActive(false);
        });

    }

}
