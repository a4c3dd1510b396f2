/*
 * Animates a success logo. Init hides it. Showing plays the success sound and fades the logo in
 * with a bounce while it shrinks from five times its size. Hiding runs the same curve toward zero.
 */
using UnityEngine;
using ME;

public class MissionSuccessLogo : WindowEvent {

    public Tweener tweener;

    public UIAlpha root;

    public override void OnInit() {
        root.alpha = 0.0f;
    }

    public override void OnShowStart(Window window) {
        SoundsManager.PlayMissionSuccessSound();


        // Removing this object's tagged tweens first keeps a show and a hide animation from
        // fighting over alpha.
        tweener.removeTweens(this);

        tweener.addTween(root, window.settings.showSpeed, 0.0f, 1.0f).tag(this).ease(Ease.OutBounce).
                onUpdate((UIAlpha obj, float value) => {
                    if(obj != null) {
                        obj.alpha = value;
                        // Scale follows alpha: value 0 gives 5x and value 1 gives normal size, so
                        // on hide the logo grows as it fades.
                        obj.transform.localScale = Vector3.Lerp(Vector3.one * 5.0f, Vector3.one, value);
                    }
        });
    }

    public override void OnHideStart(Window window) {
        tweener.removeTweens(this);

        tweener.addTween(root, window.settings.hideSpeed, 1.0f, 0.0f).tag(this).ease(Ease.OutBounce).
                onUpdate((UIAlpha obj, float value) => {
                    if(obj != null) {
                        obj.alpha = value;
                        obj.transform.localScale = Vector3.Lerp(Vector3.one * 5.0f, Vector3.one, value);
                    }
        });
    }

}
