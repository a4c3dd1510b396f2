/*
 * Makes the object pulse repeatedly. Each cycle runs one tween of one second and then a bouncing
 * scale from 0.8 to 1.1 over 0.4 seconds, and the chain restarts itself. All tweens are tagged
 * with this component, so disabling it cancels the chain.
 */
using UnityEngine;

public class PulseUI : MonoBehaviourExt
{
    public ME.Tweener tweener;
    /// <summary>
    /// Guards StartPulse so a second call does not start a parallel chain; it resets on enable and
    /// disable.
    /// </summary>
    private bool started = false;
    public bool startOnEnable = true;

    public void OnEnable()
    {
        this.started = false;
        if (this.startOnEnable == true) this.StartPulse();
    }

    public void OnDisable()
    {
        this.started = false;
        this.tweener.removeTweens(this);
    }

    public void StartPulse()
    {
        if (this.started == true) return;
        this.started = true;

        this.Pulse();
    }

    private void Pulse()
    {
        // Clears any tweens still tagged with this component before the new cycle.
        this.tweener.removeTweens(this);

        tweener.addTween(this.transform, 1f, 0f, 1f).tag(this).onComplete(
            (obj) =>
            {
                tweener.addTweenScaleXY(this.transform, 0.4f, Vector3.one * 0.8f, Vector3.one * 1.1f)
                    .tag(this).ease(ME.Ease.OutBounce).onComplete((_obj) => { this.Pulse(); });
            });
    }
}
