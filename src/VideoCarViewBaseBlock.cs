/*
 * Animates a view block in and out. Both animations scale the transform and spin it a full turn
 * over 0.3 seconds with a bouncing ease.
 */
using UnityEngine;
using System;

public class VideoCarViewBaseBlock : MonoBehaviourExt
{
	public ME.Tweener tweener;


	public void ShowAnimation()
	{
		// Removing the tweens tagged with this block keeps a hide that is still running from
		// fighting the new show.
		tweener.removeTweens (this);

		tweener.addTweenScaleXY (transform, 0.3f, Vector3.zero, Vector3.one).ease (ME.Ease.OutBounce).tag (this);
		tweener.addTweenZRotation (transform, 0.3f, 0f, 360f).ease (ME.Ease.OutBounce).tag (this);
	}

	public void HideAnimation(Action onCompleted)
	{
		tweener.removeTweens (this);

		tweener.addTweenScaleXY (transform, 0.3f, Vector3.one, Vector3.zero).ease (ME.Ease.OutBounce).tag (this);
		tweener.addTweenZRotation (transform, 0.3f, 0f, 360f).ease (ME.Ease.OutBounce).tag (this).onComplete ((obj) => {
			if (onCompleted != null)
				onCompleted ();
		});
	}
}
