/*
 * Shows a friends tip when the "Temp.Friends.TutorialTip" pref equals 1, taking its text from a
 * second pref. Show fades the panel in and bounces the scale up, then uses a 5-second tween as a
 * timer to call Hide. Hide fades the panel out, shrinks it and deactivates the object. Every tween
 * is tagged with this component, so each call first removes the ones still pending.
 */
using UnityEngine;

public class ShowObjectOnFriendsTip : MonoBehaviourExt
{
	public UIPanel panel;
	public ME.Tweener tweener;
	public UILabel label;

	public void Start()
	{
        // Starts collapsed and inactive, so Show grows the tip from zero scale.
        transform.localScale = new Vector3(0f, 0f, 1f);
		gameObject.SetActive(false);

		bool showTip = PlayerPrefs.GetInt("Temp.Friends.TutorialTip", 0) == 1;
		label.text = PlayerPrefs.GetString("Temp.Friends.TutorialTip.Text");

		if(showTip)
       		Show();
        else
    	    Hide();
    }

	private void Show()
	{
		gameObject.SetActive(true);
		
		tweener.removeTweens(this);
		tweener.addTween<UIPanel>(panel, 0.2f, 0f, 1f)
			.tag(this)
			.onUpdate((obj, value) =>
			      {
				if (obj != null)
					obj.alpha = value;
			});

		tweener.addTweenScaleXY(transform, 0.5f, new Vector3(0f, 0f, 1f), Vector3.one)
			.tag(this)
			.ease(ME.Ease.OutBounce);

		// This tween drives no property; its only job is to call Hide once 5 seconds have passed.
		tweener.addTween<ShowObjectOnFriendsTip>(this, 5f, 0f, 1f)
			.tag(this)
			.onComplete(obj =>
			      {
				if (obj != null)
					Hide();
			});
	}

	private void Hide()
	{
		tweener.removeTweens(this);
		tweener.addTween<UIPanel>(panel, 0.2f, 1f, 0f)
			.tag(this)
			.onUpdate((obj, value) =>
			      {
				if (obj != null)
					obj.alpha = value;
			});

		tweener.addTweenScaleXY(transform, 0.5f, new Vector3(0f, 0f, 1f))
			.tag(this)
			.ease(ME.Ease.OutBounce)
			.onComplete(obj =>
			      {
				if (obj != null)
                       gameObject.SetActive(false);
			});
    }
}
