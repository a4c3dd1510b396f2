/*
 * Fades a UITexture's color to a target over a given duration; a new call cancels the old fade and
 * restarts from whatever color is showing.
 */
using UnityEngine;

public class ChangeBackgroundColor : MonoBehaviourExt {

    public ME.Tweener tweener;
    public UITexture texture;

    public void ChangeColor(Color color, float duration) {
        var oldColor = this.texture.color;
        this.tweener.removeTweens(this);
        this.tweener.addTween(this.texture, duration, 0f, 1f).tag(this).onUpdate((UITexture texture, float value) => {
            texture.color = Color.Lerp(oldColor, color, value);
        });
    }

}
