/*
 * Drives a row of life indicators. Init fills the first count items without animation and hides
 * the container. SetLifes shows the container and blinks a caption three times, hiding the
 * container again once the blink ends. It also animates away every still-filled item at or beyond
 * the new count. Each Item remembers whether it is already spent, so a lost life animates only
 * once.
 */
using System;
using UnityEngine;

public class HUDCarDestruction : MonoBehaviourExt
{
  public GameObject container;
  public UIAlpha caption;
  public Item[] items;

  // Functions
  public void Init(int count)
  {
    if (container != null)
    {
      container.SetActive(false);
    }

    // With 3 items and count 2, items 0 and 1 start filled and item 2 starts empty.
    for (int i = 0, imax = items.Length; i < imax; i++)
    {
      if (count > i)
      {
        items[i].SetActive();
      }
      else
      {
        items[i].SetInactive();
      }
    }
  }

  public void SetLifes(int count)
  {
    // Negative counts are ignored; a count of zero hides every item that is still filled.
    if (count < 0)
    {
      return;
    }
    if (container != null)
    {
      container.SetActive(true);
    }

    if (caption != null)
    {
      // Cancels a blink started by an earlier call, so rapid life losses restart the blink instead
      // of stacking it.
      TweenerGlobal.gameTimeInstance.removeTweens(this);
      // Alpha runs from 0.5 to 1 over half a second, reflected and repeated three times. On
      // completion the caption is made transparent and the container is hidden.
      TweenerGlobal.gameTimeInstance.addTween(caption, 0.5f, 0.5f, 1.0f).
      tag(this).
      reflect().
      repeat(3).
      onUpdate(
      (obj, value) =>
      {
        if (obj != null)
        {
          obj.alpha = value;
        }
      }).
      onComplete(
      (obj) =>
      {
        if (obj != null)
        {
          obj.alpha = 0.0f;
        }
        if (container != null)
        {
          container.SetActive(false);
        }
      });
    }

    for (int i = 0, imax = items.Length; i < imax; i++)
    {
      if (i >= count)
      {
        items[i].Hide();
      }
    }
  }

  // Classes
  [Serializable]
  public class Item
  {
    public UISprite fill;
    /// <summary>
    /// True once the fill is off, which makes Hide do nothing for items already spent.
    /// </summary>
    private bool used;

    // Functions
    public void SetInactive()
    {
      fill.gameObject.SetActive(false);
      used = true;
    }

    public void SetActive()
    {
      fill.gameObject.SetActive(true);
      used = false;
    }

    public void Hide()
    {
      if (used)
      {
        return;
      }
      Item tagItem = this;
      Vector3 startPos = fill.transform.localPosition;
      Vector3 endPos = startPos + (Vector3.down*50.0f);
      TweenerGlobal.gameTimeInstance.removeTweens(tagItem);
      // This first tween has no update handler, so it only holds the fill visible for one second
      // before the fade starts.
      TweenerGlobal.gameTimeInstance.addTween<UISprite>(fill, 1.0f, 0.0f, 1.0f).
      tag(tagItem).
      onComplete(
      (_) =>
      {
        // Fades the fill out over half a second while sliding it 50 units down from its starting
        // position, both driven by 1-value. SetInactive marks the item used at the end.
        TweenerGlobal.gameTimeInstance.addTween<UISprite>(fill, 0.5f, 1.0f, 0.0f).
        tag(tagItem).
        onUpdate(
        (obj, value) =>
        {
          if (obj != null)
          {
            obj.alpha = value;
            obj.transform.localPosition = Vector3.Lerp(startPos, endPos, 1.0f-value);
          }
        }).
        onComplete(
        (obj) =>
        {
          SetInactive();
        });
      });
    }
  }
}
