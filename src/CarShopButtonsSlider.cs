/*
 * Slides a panel of shop buttons open or closed and, while it is closed, shows a badge counting
 * unread news plus incomplete free-stuff items. The open flag is kept in PlayerPrefs and defaults
 * to open. Start restores it at once, and OnClick toggles it with a bounce tween.
 * SetClosedProgress moves the panel and rotates the arrow from one 0–1 value. UpdateCount runs
 * again whenever an offer or news event fires, hiding the badge or showing it after a delay.
 */
using UnityEngine;
using System.Collections;
using ME;

public class CarShopButtonsSlider : MonoBehaviourExt
{
	public Tweener tweener;

    public UIAnchor container;
    public UIStretch containerStretch;

    public Transform arrow;

    public Vector2 openedPosition;
    public Vector2 closedPosition;

    public Transform badge;
    public UILabel counter;

    float progress;

    public void OnEnable()
    {
        // Running Start again when the stretch size changes recomputes the closed offset from the
        // new container scale and re-applies the saved state.
        containerStretch.OnSizeChanged += Start;

        UserData.onOfferCompleted += UpdateCount;
        News.onNewsRead += UpdateCount;
        News.onNewsUpdated += UpdateCount;
    }

    public void OnDisable()
    {
        containerStretch.OnSizeChanged -= Start;

        UserData.onOfferCompleted -= UpdateCount;
        News.onNewsRead -= UpdateCount;
        News.onNewsUpdated -= UpdateCount;
    }

    public void Start()
    {
        // The closed x is the negative of the container's current local x scale, so the closed
        // position tracks the container's size; closed y comes from the inspector value.
        closedPosition.x = -container.transform.localScale.x;

        bool state = IsOpened();

        if (!state)
        {
            SetClosedProgress(1);
            SetState(false);
        }
        else
        {
            SetClosedProgress(0);
            SetState(true);
        }
    }

    public void OnClick()
    {
        // Stopping the tweens tied to this component cancels a half-finished slide or badge
        // animation, so the new tween starts from the current progress.
        tweener.removeTweens(this);

        bool opened = IsOpened();

        if (opened)
        {
            SetState(false);

            // The tween starts from the current progress, so reversing mid-flight stays smooth;
            // for example, at progress 0.4 the close runs 0.4→1 over 0.3 s.
            tweener.addTween(this, 0.3f, progress, 1).tag(this).ease(Ease.OutBounce).onUpdate(
                delegate(CarShopButtonsSlider obj, float value)
                {
                    SetClosedProgress(value);
                }
            );
        }
        else
        {
            SetState(true);

            tweener.addTween(this, 0.3f, progress, 0).tag(this).ease(Ease.OutBounce).onUpdate(
                delegate(CarShopButtonsSlider obj, float value)
                {
                    SetClosedProgress(value);
                }
            );
        }
    }

    /// <summary>
    /// Progress 0 is fully open and 1 fully closed; at 0.5 the panel is halfway and the arrow is
    /// turned 90°.
    /// </summary>
    public void SetClosedProgress(float progress)
    {
        this.progress = progress;

        container.SetPixelsOffset(Vector3.Lerp(openedPosition, closedPosition, progress));
        arrow.localEulerAngles = Vector3.Lerp(Vector3.zero, new Vector3(0, 0, 180), progress);
    }

    public void SetState(bool state)
    {
        // The new state is passed in directly because the pref is only written on the next line.
        UpdateCount(state);

        PlayerPrefs.SetInt("CarShop.buttons.opened", state ? 1 : 0);
    }

    public bool IsOpened()
    {
        // A missing key reads as 1, so the panel starts open on first launch.
        return PlayerPrefs.GetInt("CarShop.buttons.opened", 1) == 1;
    }

    /// <summary>
    /// This parameterless overload matches the offer and news events and reads the saved state.
    /// </summary>
    public void UpdateCount()
    {
        UpdateCount(IsOpened());
    }

    public void UpdateCount(bool state)
    {
        // Cancels any pending delayed badge reveal so an older count cannot pop in after this
        // call.
        StopAllCoroutines();

        // For example, 2 unread news items and 3 incomplete free items give a badge of 5.
        int count = News.GetUnreadCount() + FreeStuff.GetIncompletedItems().Length;

        // The badge is hidden when the panel is open or there is nothing to count: the label fades
        // 1→0 over 0.5 s, then the badge shrinks to zero over 1 s and is deactivated.
        if (state || count == 0)
        {
            tweener.removeTweens(this);

            tweener.addTween(counter, 0.5f, 1, 0).tag(this).onUpdate(
                delegate(UILabel obj2, float value)
                {
                    counter.alpha = value;
                }
            ).onComplete(delegate(UILabel _)
            {

                tweener.addTweenScaleXY(badge, 1f, Vector3.zero).ease(Ease.OutBounce).tag(this).onComplete(delegate(Transform _2)
                {
                    badge.gameObject.SetActive(false);
                });
            });
        }
        else
        {
            // Otherwise the badge is reset to invisible and zero scale so the coroutine can reveal
            // it from scratch.
            badge.gameObject.SetActive(true);

            counter.alpha = 0;
            badge.localScale = Vector3.zero;

            StartCoroutine(UpdateCountYield(count));
        }
    }

    IEnumerator UpdateCountYield(int count)
    {
        // A later UpdateCount call stops this coroutine during the 2 s wait, so only the latest
        // count is revealed.
        yield return new WaitForSeconds(2);

        tweener.removeTweens(this);

        // The number is written and faded in only after the badge finishes scaling up.
        tweener.addTweenScaleXY(badge, 1.0f, Vector3.one).ease(Ease.OutBounce).tag(this).onComplete(delegate(Transform obj)
        {
            counter.text = count.ToString();

            tweener.addTween(counter, 0.5f, 0, 1).tag(this).onUpdate(
                delegate(UILabel obj2, float value)
                {
                    counter.alpha = value;
                }
            );
        });
    }
}
