/*
 * Handles the car shop's go button: once a start check passes, an owned current car is selected
 * and the race menu opens, while an unowned one gets an animated highlight. Both highlight tweens
 * are tagged with this component, so each press cancels the previous pulse before starting a new
 * one.
 */
using UnityEngine;
using System;

public class CarShopGoButton : MonoBehaviourExt {

    public CarViewController carViewController;
    public ME.Tweener tweener;
    public UIAlpha highlightCash;
    public UIAlpha highlightUnlock;

    public void OnClick() {
        // CheckStart receives OnClick as a retry and Go as a continuation; on false this method
        // stops and does not call Go itself.
        if (this.carViewController.CheckStart(() => { this.OnClick(); }, () => { this.Go(); }) == false) return;
        this.Go();
    }

    private void Go() {
        this.carViewController.Revert(true);
        var currentCar = UserData.GetCurrentCar();
        var currentCarBought = Cars.IsBought(currentCar);
        if (currentCarBought == false) {
            UIAlpha highlight = null;
            this.highlightCash.gameObject.SetActive(true);
            this.highlightUnlock.gameObject.SetActive(true);
            var isUnlocked = UserData.IsCarUnlocked(currentCar);
            // A locked car pulses the unlock highlight; an unlocked but unbought car pulses the
            // cash highlight.
            if (isUnlocked == false) {
                highlight = this.highlightUnlock;
            } else {
                highlight = this.highlightCash;
            }
            var duration = 0.5f;
            this.tweener.removeTweens(this);
            // Alpha runs for 0.25 seconds with reflect while scale shrinks from 2x to 1x over 0.5
            // seconds; when the scale tween ends, both highlights are hidden.
            this.tweener.addTween(highlight, duration * 0.5f, 0f, 1f).tag(this).reflect().ease(ME.Ease.InOutElastic).onUpdate((UIAlpha obj, float value) => {
                if (obj != null) obj.alpha = value;
            });
            this.tweener.addTweenScaleXY(highlight.transform, duration, (Vector3.one * 2f), Vector3.one).tag(this).ease(ME.Ease.OutBounce).onComplete((Transform obj) => {
                this.highlightCash.gameObject.SetActive(false);
                this.highlightUnlock.gameObject.SetActive(false);
            });
        } else {
            Main.SetSelectedCarInstance(CarViewController.GetCurrentCarView());
            this.highlightCash.gameObject.SetActive(false);
            this.highlightUnlock.gameObject.SetActive(false);
            Windows.Show(Windows.Type.RaceMenu);
        }
    }

}
