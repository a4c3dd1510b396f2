/*
 * Runs the race HUD for tricks and boosts. It drives a star rating, a combo banner, nitro and
 * off-road gauges attached to the car, a pool of live counter blocks for timed or valued tasks,
 * and a pool of pop-up labels for awarded points. OnInit must run before the event handlers: it
 * registers the static instance, resets the gauges and creates both pools' lookup tables, then
 * sets isActive. Each handler returns early while inactive, and most also return while the race is
 * paused. When a counter block ends, its earned points are passed to the pop-up pool.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HUDTrickController : MonoBehaviourExt
{
  public UIAlpha starsContainer;
  public Grid starsGrid;
  public GameObject[] stars;
  public Transform comboRoot;
  public UILabel comboLabel;
  public HUDItem hudItem;
  public CurrentTricks currentTricks;
  public Items itemsController;
  public ME.Tweener tweener;
  public UIPanel nitroContainer;
  public UISprite nitroFillBlue;
  public UISprite nitroFillRed;
  public UIPanel offroadContainer;
  public UISprite offroadFill;
  /// <summary>
  /// Set by OnInit. The static StopAll reaches the HUD through it and does nothing before the first
  /// OnInit.
  /// </summary>
  private static HUDTrickController instance;
  /// <summary>
  /// Gate for every event handler: true after OnInit, false after StopAll.
  /// </summary>
  private bool isActive;

  // Sub-classes
  [Serializable]
  public class Items
  {
    public Grid grid;
    public Item[] items;
    /// <summary>
    /// Maps each task id to the block slot showing it, so an id appears at most once. Init must
    /// create this table before any Add, Update or Hide call.
    /// </summary>
    private Dictionary<TaskInfo.Id, Item> currentItems;
    private HUDTrickController controller;

    // Functions
    public void StopAll()
    {
      foreach (Item item in items)
      {
        item.Stop();
      }
    }

    public void Init(HUDTrickController controller)
    {
      this.controller = controller;
      currentItems = new Dictionary<TaskInfo.Id, Item>();
      foreach (Item item in items)
      {
        item.Init();
      }
    }

    public void AddValueBlock(CombosInfo.Item info)
    {
      // A task that is already shown is not added again. If every slot is held by another id, the
      // request is dropped.
      if (!currentItems.ContainsKey(info.id))
      {
        foreach (Item item in items)
        {
          if (item.IsFree(info.id))
          {
            item.ShowAsValue(info);
            currentItems.Add(info.id, item);
            grid.UpdateGrid();
            return;
          }
        }
      }
    }

    public void AddTimeBlock(CombosInfo.Item info)
    {
      if (!currentItems.ContainsKey(info.id))
      {
        foreach (Item item in items)
        {
          if (item.IsFree(info.id))
          {
            item.ShowAsMiliseconds(info);
            currentItems.Add(info.id, item);
            grid.UpdateGrid();
            return;
          }
        }
      }
    }

    public void UpdateTimeBlock(TaskInfo.Id id, int points, int miliseconds)
    {
      if (currentItems.ContainsKey(id))
      {
        currentItems[id].UpdateMiliseconds(points, miliseconds);
      }
    }

    public void UpdateValueBlock(TaskInfo.Id id, int points, int value)
    {
      if (currentItems.ContainsKey(id))
      {
        currentItems[id].UpdateValue(points, value);
      }
    }

    public void HideTimeBlock(TaskInfo.Id id)
    {
      if (currentItems.ContainsKey(id))
      {
        Item item = currentItems[id];
        // Before the block fades, its final score goes to the pop-up pool. Here it is computed
        // from seconds; HideValueBlock computes it from the value.
        controller.currentTricks.Show(item.info, item.info.GetPointsFromSeconds());
        item.Hide(
        () =>
        {
          grid.UpdateGrid();
        });
        // The id is released at once, before the fade ends, so a new start for the same task can
        // claim a slot straight away.
        currentItems.Remove(id);
      }
    }

    public void HideValueBlock(TaskInfo.Id id)
    {
      if (currentItems.ContainsKey(id))
      {
        Item item = currentItems[id];
        controller.currentTricks.Show(item.info, item.info.GetPointsFromValue());
        item.Hide(
        () =>
        {
          grid.UpdateGrid();
        });
        currentItems.Remove(id);
      }
    }

    // Sub-classes
    [Serializable]
    public class Item
    {
      public UIPanel panel;
      public UILabel caption;
      public UILabel label;
      public UILabel labelPoints;
      /// <summary>
      /// Task shown in this slot; null means the slot is free.
      /// </summary>
      [NonSerialized]
      public CombosInfo.Item info;
      [NonSerialized]
      public int currentValue;

      // Functions
      public void Stop()
      {
        panel.alpha = 0.0f;
        panel.gameObject.SetActive(false);
      }

      public void Init()
      {
        info = null;
        panel.alpha = 0.0f;
        panel.gameObject.SetActive(false);
      }

      /// <summary>
      /// A slot is free when it is empty or already showing the same id.
      /// </summary>
      public bool IsFree(TaskInfo.Id id)
      {
        if (info != null)
        {
          return (info.id == id);
        }
        return true;
      }

      private void Show_INTERNAL(CombosInfo.Item info)
      {
        // Resets the points counter so a reused slot counts up from 0.
        currentValue = 0;
        panel.gameObject.SetActive(true);
        this.info = info;
        float duration = 0.2f;
        TweenerGlobal.instance.removeTweens(this);
        // Fades in from the current alpha, so a slot caught mid fade-out continues from where it
        // was.
        TweenerGlobal.instance.addTween(panel, duration, panel.alpha, 1.0f).
        tag(this).
        onUpdate(
        (obj, value) =>
        {
          if (obj != null)
          {
            obj.alpha = value;
          }
        });
      }

      private void Hide_INTERNAL(System.Action callback)
      {
        // Clearing info first frees the slot while it is still fading out.
        info = null;
        float duration = 0.2f;
        TweenerGlobal.instance.removeTweens(this);
        TweenerGlobal.instance.addTween(panel, duration, panel.alpha, 0.0f).
        tag(this).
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
          // The panel is deactivated only after the fade ends, and then the callback lets the
          // owner re-lay out the grid.
          panel.gameObject.SetActive(false);
          if (callback != null)
          {
            callback();
          }
        });
      }

      public void ShowAsValue(CombosInfo.Item info)
      {
        Show_INTERNAL(info);
        caption.text = this.info.GetTitle();
        label.text = "0";
        labelPoints.text = "0";
      }

      public void ShowAsMiliseconds(CombosInfo.Item info)
      {
        Show_INTERNAL(info);
        caption.text = this.info.GetTitle();
        label.text = "00:00'000";
        labelPoints.text = "0";
      }

      public void Hide(System.Action callback)
      {
        Hide_INTERNAL(callback);
      }

      public void UpdateMiliseconds(int points, int miliseconds)
      {
        label.text = Strings.MilisecondsToTime(miliseconds);
        UpdatePoints_INTERNAL(points);
      }

      public void UpdateValue(int points, int value)
      {
        label.text = Strings.FormatCost(value);
        UpdatePoints_INTERNAL(points);
      }

      private void UpdatePoints_INTERNAL(int points)
      {
        if (currentValue != points)
        {
          float duration = 1.0f;
          TweenerGlobal.instance.removeTweens(labelPoints);
          // Tweens the points label over one second from the previous target. currentValue jumps
          // straight to the new target, so updates of 50 and then 80 run 0 to 50 and then 50 to
          // 80, even if the label had not yet reached 50.
          TweenerGlobal.instance.addTween(labelPoints, duration, currentValue, points).
          tag(labelPoints).
          onUpdate(
          (obj, value) =>
          {
            if (obj != null)
            {
              obj.text = Strings.FormatCost(Mathf.RoundToInt(value));
            }
          });
          currentValue = points;
        }
      }
    }
  }

  [Serializable]
  public class CurrentTricks
  {
    public Grid grid;
    public Item[] items;
    /// <summary>
    /// Maps each id to the pop-up showing it. All combo pop-ups share the single TaskInfo.Id.Combo
    /// key, so only one combo pop-up runs at a time.
    /// </summary>
    private Dictionary<TaskInfo.Id, Item> currentItems;

    // Functions
    public void StopAll()
    {
      foreach (Item item in items)
      {
        item.Stop();
      }
    }

    public void Init(HUDTrickController controller)
    {
      currentItems = new Dictionary<TaskInfo.Id, Item>();
      foreach (Item item in items)
      {
        item.Init();
      }
    }

    public void Show(ComboInfo info, int points)
    {
      // Zero-point awards show nothing, and neither do headers that report themselves inactive.
      if (points == 0)
      {
        return;
      }

      if (!info.gameHeader.IsActive())
      {
        return;
      }

      TaskInfo.Id id = TaskInfo.Id.Combo;
      if (!currentItems.ContainsKey(id))
      {
        foreach (Item item in items)
        {
          if (item.IsFree(id))
          {
            currentItems.Add(id, item);
            // The id stays registered until the pop-up's animation finishes, so a repeat for the
            // same id before then is dropped.
            item.Show(info, points, () =>
            {
              currentItems.Remove(id);
              grid.UpdateGrid();
            });
            grid.UpdateGrid();
            return;
          }
        }
      }
    }

    public void Show(CombosInfo.Item info, int points)
    {
      if (points == 0)
      {
        return;
      }

      if (!info.gameHeader.IsActive())
      {
        return;
      }

      TaskInfo.Id id = TaskInfo.Id.Combo;
      if (info != null)
      {
        id = info.id;
      }
      if (!currentItems.ContainsKey(id))
      {
        foreach (Item item in items)
        {
          if (item.IsFree(id))
          {
            currentItems.Add(id, item);
            item.Show(info, points, () =>
            {
              currentItems.Remove(id);
              grid.UpdateGrid();
            });
            grid.UpdateGrid();
            return;
          }
        }
      }
    }

    /// <summary>
    /// Same as the points overload but shows a ready-made title and has no zero-points check.
    /// </summary>
    public void Show(CombosInfo.Item info, string title)
    {
      if (!info.gameHeader.IsActive())
      {
        return;
      }

      TaskInfo.Id id = TaskInfo.Id.Combo;
      if (info != null)
      {
        id = info.id;
      }
      if (!currentItems.ContainsKey(id))
      {
        foreach (Item item in items)
        {
          if (item.IsFree(id))
          {
            currentItems.Add(id, item);
            item.Show(info, title, () =>
            {
              currentItems.Remove(id);
              grid.UpdateGrid();
            });
            grid.UpdateGrid();
            return;
          }
        }
      }
    }

    [Serializable]
    public class Item
    {
      public UIPanel panel;
      public UILabel label;
      public UITexture back;
      public UITexture backImage;
      /// <summary>
      /// Set when a pop-up is shown without task info. While it is set, the slot counts as free
      /// only for the combo key.
      /// </summary>
      private bool combo;
      private CombosInfo.Item info;

      // Functions
      public void Stop()
      {
        panel.alpha = 0.0f;
        panel.gameObject.SetActive(false);
      }

      public void Init()
      {
        combo = false;
        panel.alpha = 1.0f;
        panel.gameObject.SetActive(false);
      }

      public bool IsFree(TaskInfo.Id id)
      {
        if (combo)
        {
          return (id == TaskInfo.Id.Combo);
        }
        else
        {
          // Otherwise a slot is free when it is empty or showing the same task.
          if (info != null)
          {
            return (info.id == id);
          }
        }
        return true;
      }

      private void Show_INTERNAL(ColoredHeader gameHeader, System.Action callback)
      {
        // The entry and exit steps each take the header's duration, so the image-only style lasts
        // twice that long.
        float duration = gameHeader.GetDuration();
        panel.alpha = 1.0f;
        panel.gameObject.SetActive(true);
        if (info == null)
        {
          combo = true;
        }
        TweenerGlobal.instance.removeTweens(this);
        // Image-only headers slide in from 100 units right to centre while fading in, then move on
        // 100 units left while fading out. Other headers scale from 2 to 2 times the header's
        // scale factor while fading out.
        if (gameHeader.imageOnly)
        {
          panel.alpha = 0.0f;
          TweenerGlobal.instance.addTween(panel.transform, duration, Vector3.right*100.0f, Vector3.zero)
          .ease(ME.Ease.InOutElastic)
          .tag(this)
          .onUpdate(
          (obj, value) =>
          {
            if (panel != null)
            {
              panel.alpha = value;
            }
          })
          .onComplete(
          (_) =>
          {
            if (panel == null)
            {
              return;
            }
            TweenerGlobal.instance.addTween(panel.transform, duration, Vector3.zero, Vector3.left*100.0f)
            .ease(ME.Ease.InOutElastic)
            .tag(this)
            .onUpdate(
            (obj, value) =>
            {
              if (panel != null)
              {
                panel.alpha = 1.0f-value;
              }
            })
            .onComplete(
            (_2) =>
            {
              // Clearing combo and info at the end is what frees the slot for IsFree.
              combo = false;
              if (panel != null)
              {
                panel.gameObject.SetActive(false);
                if (callback != null)
                {
                  callback();
                }
              }
              info = null;
            });
          });
        }
        else
        {
          TweenerGlobal.instance.addTweenScaleXY(panel.transform,
          duration, Vector3.one*2.0f, Vector3.one*2.0f*gameHeader.GetScaleFactor())
          .ease(ME.Ease.InOutElastic)
          .tag(this)
          .onUpdate(
          (obj, value) =>
          {
            if (panel != null)
            {
              panel.alpha = 1.0f-value;
            }
          })
          .onComplete(
          (obj) =>
          {
            combo = false;
            if (panel != null)
            {
              panel.gameObject.SetActive(false);
              if (callback != null)
              {
                callback();
              }
            }
            info = null;
          });
        }
      }

      public void Show(ComboInfo info, int points, System.Action callback)
      {
        // Show_INTERNAL reads info, so info must be set before that call; a null info marks this
        // as a combo pop-up.
        this.info = null;
        Show_INTERNAL(info.gameHeader, callback);
        back.alpha = 0.0f;
        backImage.alpha = 0.0f;
        // Both backgrounds start hidden. Apply gets the image background for image-only headers
        // and the plain one otherwise.
        info.gameHeader.Apply(label, (info.gameHeader.imageOnly)?backImage:back);
        label.text = "+"+points.ToString();
      }

      public void Show(CombosInfo.Item info, int points, System.Action callback)
      {
        this.info = info;
        Show_INTERNAL(info.gameHeader, callback);
        back.alpha = 0.0f;
        backImage.alpha = 0.0f;
        info.gameHeader.Apply(label, (info.gameHeader.imageOnly)?backImage:back);
        label.text = info.gameHeader.GetHeader(points);
      }


      public void Show(CombosInfo.Item info, string title, System.Action callback)
      {
        this.info = info;
        Show_INTERNAL(info.gameHeader, callback);
        back.alpha = 0.0f;
        backImage.alpha = 0.0f;
        info.gameHeader.Apply(label, (info.gameHeader.imageOnly)?backImage:back);
        label.text = title;
      }
    }
  }

  // Functions
  public static void StopAll()
  {
    if (instance == null)
    {
      return;
    }
    instance.StopAll_INTERNAL();
  }

  /// <summary>
  /// Stops both pools and clears isActive, so further events are ignored until OnInit runs again.
  /// </summary>
  private void StopAll_INTERNAL()
  {
    currentTricks.StopAll();
    itemsController.StopAll();
    isActive = false;
  }

  public void OnStarChanged(int stars)
  {
    for (int i = 0, imax = this.stars.Length; i < imax; i++)
    {
      // Star i is on when the count reaches i+1; with 3 star objects and stars = 2, the first two
      // show.
      this.stars[i].SetActive(stars >= (i+1));
    }
    starsGrid.UpdateGrid();

    TweenerGlobal.gameTimeInstance.removeTweens(starsContainer);
    // Pulses the star container: alpha goes from 0 to 1 and scale from 0 to 3x over half a second,
    // with the tween reflected.
    TweenerGlobal.gameTimeInstance.addTween(starsContainer, 0.5f, 0.0f, 1.0f).
    reflect().
    tag(starsContainer).
    onUpdate(
    (obj, value) =>
    {
      if (obj != null)
      {
        obj.alpha = value;
        obj.transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one*3.0f, value);
      }
    });
  }

  public void OnCarSpawn(Car car)
  {
    // The HUD item and both gauges follow the spawned car. The gauges are reparented by anchor and
    // then moved 3 units along the local back direction.
    hudItem.fixedToObject = car.transform;
    Transform carElement = car.transform;
    nitroContainer.SetParent(carElement, ParentType.ByAnchor);
    nitroContainer.transform.localPosition += Vector3.back*3.0f;
    offroadContainer.SetParent(carElement, ParentType.ByAnchor);
    offroadContainer.transform.localPosition += Vector3.back*3.0f;
  }

  public void OnInit()
  {
    instance = this;
    hudItem.alignToCamera = Camera.main;
    hudItem.fixedToObject = null;
    nitroFillBlue.fillAmount = 0.0f;
    nitroFillRed.fillAmount = 0.0f;
    offroadFill.fillAmount = 0.0f;
    OnShowEnd();
    // Pool Init clears the slots and creates the lookup tables that the Add, Update and Show calls
    // rely on.
    itemsController.Init(this);
    currentTricks.Init(this);
    comboRoot.localScale = Vector3.zero;
    comboLabel.text = string.Empty;
    // isActive is set last, after everything the handlers touch is ready.
    isActive = true;
  }

  public void OnShowEnd()
  {
    nitroContainer.alpha = 0.0f;
    offroadContainer.alpha = 0.0f;
  }

  public void OnOffroadStart()
  {
    if (!isActive)
    {
      return;
    }
    if (RaceController.IsPaused())
    {
      return;
    }

    // Cancels a running fade first, so start and end calls can interleave. The gauge then fades in
    // over 0.2 s from its current alpha.
    tweener.removeTweens(offroadContainer);
    tweener.addTween(offroadContainer, 0.2f, offroadContainer.alpha, 1.0f).
    tag(offroadContainer).
    onUpdate(
    (obj, value) =>
    {
      if (obj != null)
      {
        obj.alpha = value;
      }
    });
  }

  public void OnOffroadUpdate(float progress)
  {
    if (!isActive)
    {
      return;
    }
    if (RaceController.IsPaused())
    {
      return;
    }

    offroadFill.fillAmount = progress;
  }

  public void OnOffroadEnd()
  {
    if (!isActive)
    {
      return;
    }

    // End skips the pause check, so the gauge still fades out while the race is paused.
    tweener.removeTweens(offroadContainer);
    tweener.addTween(offroadContainer, 0.2f, offroadContainer.alpha, 0.0f).
    tag(offroadContainer).
    onUpdate(
    (obj, value) =>
    {
      if (obj != null)
      {
        obj.alpha = value;
      }
    });
  }

  public void OnNitroStart()
  {
    if (!isActive)
    {
      return;
    }
    if (RaceController.IsPaused())
    {
      return;
    }

    tweener.removeTweens(nitroContainer);
    tweener.addTween(nitroContainer, 0.2f, nitroContainer.alpha, 1.0f).
    tag(nitroContainer).
    onUpdate(
    (obj, value) =>
    {
      if (obj != null)
      {
        obj.alpha = value;
      }
    });
  }

  public void OnNitroUpdate(float progress)
  {
    if (!isActive)
    {
      return;
    }
    // Gauge values are ignored before the race starts as well as while it is paused.
    if (!RaceController.IsStarted())
    {
      return;
    }
    if (RaceController.IsPaused())
    {
      return;
    }

    // At 25% or below the red fill replaces the blue one; 0.25 shows red and 0.26 shows blue. Both
    // fills get the same amount, so a switch does not jump.
    bool isLow = (progress <= 0.25f);
    nitroFillBlue.gameObject.SetActive(!isLow);
    nitroFillRed.gameObject.SetActive(isLow);

    nitroFillBlue.fillAmount = progress;
    nitroFillRed.fillAmount = progress;
  }

  public void OnNitroEnd()
  {
    if (!isActive)
    {
      return;
    }

    tweener.removeTweens(nitroContainer);
    tweener.addTween(nitroContainer, 0.2f, nitroContainer.alpha, 0.0f).
    tag(nitroContainer).
    onUpdate(
    (obj, value) =>
    {
      if (obj != null)
      {
        obj.alpha = value;
      }
    });
  }

  public void OnComboEnded(ComboInfo info, int points)
  {
    if (!isActive)
    {
      return;
    }

    if (!info.gameHeader.IsActive())
    {
      return;
    }

    float duration = 0.5f;
    comboLabel.text = info.gameHeader.GetHeader();
    info.gameHeader.Apply(comboLabel, null);

    tweener.removeTweens(comboRoot);
    // The banner scales from zero to full with an OutBounce ease, reflected, while its roll swings
    // from -30 to 30 degrees with the tween value.
    tweener.addTweenScaleXY(comboRoot, duration, Vector3.zero, Vector3.one).
    reflect().
    onUpdate(
    (obj, value) =>
    {
      comboRoot.localEulerAngles = new Vector3(0.0f, 0.0f, Mathf.Lerp(-30, 30, value));
    }).
    ease(ME.Ease.OutBounce).
    tag(comboRoot);

    // The combo's points also go to the pop-up pool under the combo key.
    currentTricks.Show(info, points);
  }

  public void OnRegisterId(TaskInfo.Id id)
  {
    if (!isActive)
    {
      return;
    }
    if (RaceController.IsPaused())
    {
      return;
    }

    CombosInfo.Item item = Combo.GetIdInfo(id);
    if (item == null)
    {
      return;
    }
    // Only Once-type tasks pop up here, and only when they are worth points. Other types get
    // counter blocks through the time and value handlers.
    if (item.type == CombosInfo.Item.Type.Once)
    {
      if (item.GetPoints() > 0)
      {
        currentTricks.Show(item, item.gameHeader.GetHeader(item.GetPoints()));
      }
    }
  }

  public void OnRegisterTimeStart(TaskInfo.Id id)
  {
    if (!isActive)
    {
      return;
    }
    if (RaceController.IsPaused())
    {
      return;
    }

    CombosInfo.Item item = Combo.GetIdInfo(id);
    if (item == null)
    {
      return;
    }
    // Tasks worth nothing and Once-type tasks get no live counter block.
    if (item.GetPoints() == 0)
    {
      return;
    }
    if (item.type == CombosInfo.Item.Type.Once)
    {
      return;
    }
    itemsController.AddTimeBlock(item);
  }

  public void OnRegisterTimeUpdate(TaskInfo.Id id)
  {
    if (!isActive)
    {
      return;
    }
    if (RaceController.IsPaused())
    {
      return;
    }

    CombosInfo.Item item = Combo.GetIdInfo(id);
    if (item == null)
    {
      return;
    }
    // Points come from elapsed seconds and the label from current milliseconds. An id with no open
    // block is ignored by the pool.
    itemsController.UpdateTimeBlock(id, item.GetPointsFromSeconds(), item.GetCurrentMiliseconds());
  }

  public void OnRegisterTimeEnd(TaskInfo.Id id)
  {
    if (!isActive)
    {
      return;
    }
    // No pause check here, so a block can close and hand its points to the pop-up pool while the
    // race is paused.
    itemsController.HideTimeBlock(id);
  }

  public void OnRegisterValueStart(TaskInfo.Id id)
  {
    if (!isActive)
    {
      return;
    }
    if (RaceController.IsPaused())
    {
      return;
    }

    CombosInfo.Item item = Combo.GetIdInfo(id);
    if (item == null)
    {
      return;
    }
    if (item.GetPoints() == 0)
    {
      return;
    }
    if (item.type == CombosInfo.Item.Type.Once)
    {
      return;
    }
    itemsController.AddValueBlock(item);
  }

  public void OnRegisterValueUpdate(TaskInfo.Id id)
  {
    if (!isActive)
    {
      return;
    }
    if (RaceController.IsPaused())
    {
      return;
    }

    CombosInfo.Item item = Combo.GetIdInfo(id);
    if (item == null)
    {
      return;
    }
    // Mirrors the time update, using value-based points and the current value.
    itemsController.UpdateValueBlock(id, item.GetPointsFromValue(), item.GetCurrentValue());
  }

  public void OnRegisterValueEnd(TaskInfo.Id id)
  {
    if (!isActive)
    {
      return;
    }
    itemsController.HideValueBlock(id);
  }
}
