/*
 * Animates a hover sprite's fill amount on press and release, and plays the menu click sound on
 * click.
 */
using UnityEngine;

public class ChangeButtonStyle : MonoBehaviourExt {

    public UISprite hover;
    private float duration = 0.1f;

    public void OnPress(bool pressed) {

        if (this.hover == null) return;

        // Pressing fills from 0 to 1 and releasing empties from 1 to 0, each over 0.1 seconds; the
        // sprite stays active at fill 0 afterwards.
        if (pressed == true) {

            this.OnHover_INTERNAL();

        } else {

            this.OnLeave_INTERNAL();

        }

    }

    public void OnClick() {

        SoundsManager.PlayMenuClick();

    }

    private void OnHover_INTERNAL() {

        this.hover.gameObject.SetActive(true);
        // Cancelling this component's tweens first keeps a fill and an empty from running at once.
        TweenerGlobal.instance.removeTweens(this);
        TweenerGlobal.instance.addTween(this.hover, this.duration, 0f, 1f).onUpdate((UISprite obj, float value) => {
            if (obj != null) obj.fillAmount = value;
        }).tag(this);

    }

    private void OnLeave_INTERNAL() {

        this.hover.gameObject.SetActive(true);
        TweenerGlobal.instance.removeTweens(this);
        TweenerGlobal.instance.addTween(this.hover, this.duration, 1f, 0f).onUpdate((UISprite obj, float value) => {
            if (obj != null) obj.fillAmount = value;
        }).tag(this);

    }

}
