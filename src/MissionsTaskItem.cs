/*
 * Shows one mission task as a row: icon, text, an optional counter and countdown, and for combo
 * tasks a grid of the combo's step icons. Init anchors the row under the previous row, starts the
 * TaskInfo and subscribes to its time and count events and to the static Combo event. Destroy
 * undoes those subscriptions before removing the object. Progress arrives by three routes:
 * finished combos through OnComboSuccessed, one-shot registrations through RegisterId, and held
 * durations through the RegisterTime calls, which can carry time across interruptions.
 */
using UnityEngine;
using ME;
using System.Collections.Generic;

public class MissionsTaskItem : MonoBehaviourExt 
{
	public UIAlpha alpha;
	public GameObject completedContainer;
	public PulseUI timerPulse;
	public UIAnchor anchor;
	public UIWidget anchorTo;
	public List<UIWidget> widgets;

	public GameObject notFirstElementContainer;

	public GameObject valueContainer;
	public GameObject timerContainer;
	public UIStretch textStretch;
	public UILabel text;
	public UILabel value;
	public UISprite icon;
	public Grid comboGrid;
	public ComboListItemIcon comboSource;

	public UISprite timerFill;
	public UILabel timerValue;

	private TaskInfo taskInfo;

	private float allTime;
	private bool timeStarted;
	private float startTime;
	public void Init(TaskInfo taskInfo, MissionsTaskItem prevItem, bool isFirst = false)
	{
		this.notFirstElementContainer.SetActive(!isFirst);
		this.textStretch.Reposition();

		// rows stack by anchoring each one to the previous row's anchorTo widget; the first row
		// gets no anchor and keeps its own placement.
		if (prevItem != null)
		{
			this.anchor.enabled = true;
			this.anchor.widgetContainer = prevItem.anchorTo;
			this.anchor.Reposition();
		}
		else
		{
			this.anchor.enabled = false;
		}
		this.taskInfo = taskInfo;

		var info = Combo.GetIdInfo(taskInfo.id);
		UISprite.Set(this.icon, info.GetTaskIcon());
		this.text.text = this.taskInfo.GetText();

		if (taskInfo.id == TaskInfo.Id.Combo)
		{
			this.comboGrid.gameObject.SetActive(true);
			var items = taskInfo.combo.GetItems();
			var k = 0;
			foreach (var item in items)
			{
				var comboInfo = Combo.GetIdInfo(item);
				var comboIcon = Instantiate<ComboListItemIcon>(this.comboSource);
				comboIcon.SetParent(this.comboGrid.transform);
				// ++k runs before formatting, so the icons are named Item0001, Item0002 and so on
				// in combo order.
				comboIcon.name = "Item" + (++k).ToString("0000");
				comboIcon.Init(comboInfo.GetIcon(), true, true);
				this.comboGrid.AddGridItem(comboIcon.transform);
				// each created icon's widget is appended to widgets, after whatever the list
				// already held.
				this.widgets.Add(comboIcon.icon);
			}
			this.comboGrid.UpdateGrid();
		}
		else
		{
			this.comboGrid.gameObject.SetActive(false);
		}

		var isTimer = this.taskInfo.IsTimed();
		var isCounter = this.taskInfo.IsCounter();

		this.timerContainer.SetActive(isTimer);
		this.valueContainer.SetActive(isCounter);
		
		this.completedContainer.SetActive(false);
		this.timerFill.fillAmount = 1f;
		// this max-time text is overwritten a few lines below by OnTimeChanged, which shows the
		// remaining time reported after OnStart.
		this.timerValue.text = this.taskInfo.GetMaxTime().ToString();

		this.taskInfo.OnStart();

		// the counter starts at "0/max", e.g. "0/10".
		OnCountChanged(0, this.taskInfo.GetMaxCount());
		OnTimeChanged(this.taskInfo.GetRemainingTime());

		this.InitEvents();

		// timing state is cleared, so time accumulated by a previous run is not carried into this
		// task.
		this.timeStarted = false;
		this.allTime = 0f;
		this.startTime = 0f;
	}

	public void OnUpdate()
	{
		this.taskInfo.OnUpdate();
	}

	public float GetProgress()
	{
		return this.taskInfo.GetProgress();
	}

	public void AddTime(float delta)
	{
		this.taskInfo.AddTime(delta);
	}

	public bool IsFailed()
	{
		return this.taskInfo.IsFailed();
	}

	public bool IsCompleted()
	{
		return this.taskInfo.IsCompleted();
	}

	public bool IsValid(TaskInfo.Id id)
	{
		return this.taskInfo.id == id;
	}

	public void SetActive()
	{
		this.alpha.alpha = 1f;
	}

	public void SetInactive()
	{
		this.alpha.alpha = 0.5f;
	}

	public void SetCompleted()
	{
		this.alpha.alpha = 0.5f;
		this.completedContainer.SetActive(true);
	}

	public void RegisterId(int count)
	{
		// combo tasks gain progress only through OnComboSuccessed, so registrations are ignored
		// for them.
		if (taskInfo.id == TaskInfo.Id.Combo) 
		{
		}
		else 
		{
			var info = Combo.GetIdInfo(this.taskInfo.id);
			// only ids whose info has type Once count; an id with no info or of another type adds
			// nothing.
			if (info == null || info.type != CombosInfo.Item.Type.Once) return;

			this.taskInfo.AddProgress(count);
		}
	}

	public void TryToRestartCurrentTricks()
	{
		// restarts timing if this task's combo is a ProtractedTime one that is active at the
		// moment of the call.
		var combos = Combo.GetInfo();
		foreach (var info in combos)
		{
			if (this.taskInfo.id == info.id)
			{
				if (info.type == CombosInfo.Item.Type.ProtractedTime && info.IsActiveNow() == true)
				{
					this.RegisterTimeStart();
				}
			}
		}
	}

	public bool RegisterTimeStart()
	{
		var info = Combo.GetIdInfo(this.taskInfo.id);
		if (info.type == CombosInfo.Item.Type.Once) return false;

		this.timeStarted = true;
		// the start is backdated by the time already accumulated: with allTime 3 at Time.time 20,
		// startTime is 17, so an update at 21 reports 4 seconds.
		this.startTime = Time.time - this.allTime;
		return true;
	}

	public void RegisterTimeUpdate()
	{
		if (this.timeStarted == false) return;

		var time = Time.time - this.startTime;
		// progress is in whole seconds, floored: 4.9 seconds reports 4.
		this.taskInfo.SetProgress(Mathf.FloorToInt(time));
	}

	public void RegisterTimeEnd()
	{
		if (this.timeStarted == false) return;

		this.timeStarted = false;
		this.taskInfo.EndProgress();
		// when withoutBreak is true, allTime is not updated, so the next start does not include
		// this run's time.
		if (this.taskInfo.withoutBreak == false) this.allTime = Time.time - this.startTime;
	}

	public void Destroy()
	{
		this.DeinitEvents();
		GameObject.Destroy(this.gameObject);
	}

	#region events

	private void OnComboSuccessed(ComboInfo info, int points)
	{
		// the id checks below are mutually exclusive, but the final match against taskInfo.combo
		// runs for every id.
		if (this.taskInfo.id == TaskInfo.Id.ComboAny) 
		{
			this.taskInfo.AddProgress(1);
		}

		var comboLength = info.GetLength();
		if (this.taskInfo.id == TaskInfo.Id.ComboX3 && comboLength == 3)
		{
			this.taskInfo.AddProgress(1);
		}
		if (this.taskInfo.id == TaskInfo.Id.ComboX4 && comboLength == 4)
		{
			this.taskInfo.AddProgress(1);
		}
		if (this.taskInfo.id == TaskInfo.Id.ComboX5 && comboLength == 5)
		{
			this.taskInfo.AddProgress(1);
		}

		if (info != this.taskInfo.combo) return;
		this.taskInfo.AddProgress(1);
	}

	private void OnTimeChanged(int remaningTime)
	{
		this.timerFill.fillAmount = this.taskInfo.GetTimeProgress();
		this.timerValue.text = remaningTime.ToString();
		// the pulse is started again on every change once 10 seconds or fewer remain.
		if (remaningTime <= 10) timerPulse.StartPulse();
	}

	private void OnCountChanged(int current, int max)
	{
		this.value.text = current.ToString() + "/" + max.ToString();
	}

	private void InitEvents()
	{
		this.taskInfo.onTimeChanged += this.OnTimeChanged;
		this.taskInfo.onCountChanged += this.OnCountChanged;
		Combo.onComboSuccessed += this.OnComboSuccessed;
	}

	private void DeinitEvents()
	{
		this.taskInfo.onTimeChanged -= this.OnTimeChanged;
		this.taskInfo.onCountChanged -= this.OnCountChanged;
		Combo.onComboSuccessed -= this.OnComboSuccessed;
	}

	#endregion
}
