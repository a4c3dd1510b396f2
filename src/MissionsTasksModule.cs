/*
 * Runs the mission HUD. At race start it builds one item per task group, then moves through the
 * groups one at a time, each with its own start and end sequence, and lists the current group's
 * tasks. Game events are passed to the current group's unfinished tasks. Update counts time and
 * distance and drives the finish display. It moves to the next group once no task is left
 * unfinished, and it stops on a task failure or when the finish reports done. The `initialized`
 * flag limits setup to once, since the class never clears it. The `showing` flag holds distance
 * progress at zero while a group transition runs.
 */
using UnityEngine;
using System.Collections.Generic;

public class MissionsTasksModule : WindowModule {

	#region declarations

	/// <summary>
	/// Static, and overwritten for each task that ShowGroup builds, so it ends up holding the last
	/// built task's respawn rule.
	/// </summary>
	static TaskInfo.RespawnType lastTaskRespawnType = TaskInfo.RespawnType.None;

	public ME.Tweener unscaledTweener;
	public DialogsInGameSubmodule dialogsSubmodule;
	public UIAlpha highlightBorder;
	public MissionsUserScores userScores;

	public HUDCarDestruction carDestruction;

	public UIStretch stretch;
	public UISprite back;
	public Grid taskGroupsGrid;
	public MissionsTaskGroupItem taskGroupSource;
	public UISprite finishDistance;
	public GameObject timeNormal;
	public GameObject timeRed;
	public UILabel[] finishTime;
	public GameObject timeContainer;
	public GameObject tasksContainer;
	public Transform currentTaskRoot;
	public MissionsTaskItem taskSource;

	/// <summary>
	/// Index of the current task group. It starts at -1 so that the first ShowNextGroup call moves
	/// to group 0.
	/// </summary>
	[System.NonSerialized]
	int currentIndex = -1;
	[System.NonSerialized]
	List<MissionsTaskItem> currentTaskList = new List<MissionsTaskItem>();
	[System.NonSerialized]
	List<MissionsTaskGroupItem> currentTaskGroupsList = new List<MissionsTaskGroupItem>();

	/// <summary>
	/// Set once every group is done or a task has failed. After that, Update skips task processing
	/// but keeps updating the finish display.
	/// </summary>
	[System.NonSerialized]
	bool fired;
	/// <summary>
	/// Holds the result of finish.SetValues. Once it is true, Update returns early on every later
	/// frame.
	/// </summary>
	[System.NonSerialized]
	bool missionEnded;
	/// <summary>
	/// True while a group's end or start sequence runs. During that time Update keeps the distance
	/// coefficient at 0.
	/// </summary>
	[System.NonSerialized]
	bool showing;
	[System.NonSerialized]
	bool initialized;

	[System.NonSerialized]
	MapItemInfo.Mission.Item.TaskGroup[] taskGroups;

	[System.NonSerialized]
	FinishLine finishLine;

	[System.NonSerialized]
	float currentDistance;
	/// <summary>
	/// Mission seconds elapsed. Collected time boosts subtract from it, which lengthens the
	/// remaining time.
	/// </summary>
	[System.NonSerialized]
	float currentTime;

	#endregion

	#region public

	public static TaskInfo.RespawnType GetLastTaskInfoRespawnType() {

		return MissionsTasksModule.lastTaskRespawnType;

	}

	public override void OnEnable() {
		
		base.OnEnable();
		
		GameEventsController.onRegisterId += this.OnRegisterId;
		GameEventsController.onRegisterTimeStart += this.OnRegisterTimeStart;
		GameEventsController.onRegisterTimeUpdate += this.OnRegisterTimeUpdate;
		GameEventsController.onRegisterTimeEnd += this.OnRegisterTimeEnd;

		TimeBoostController.onCollect += this.OnTimeCollect;

		RaceController.onStart += OnStartRace;
		// Both start events go to OnStartRace, and the `initialized` guard lets only the first one
		// take effect.
		RaceController.onStartShow += this.OnStartRace;
		RaceController.onRestart += OnRestartRace;
		RaceController.onEnd += OnEndRace;
		
	}
	
	public override void OnDisable() {
		
		base.OnDisable();
		
		GameEventsController.onRegisterId -= this.OnRegisterId;
		GameEventsController.onRegisterTimeStart -= this.OnRegisterTimeStart;
		GameEventsController.onRegisterTimeUpdate -= this.OnRegisterTimeUpdate;
		GameEventsController.onRegisterTimeEnd -= this.OnRegisterTimeEnd;

		TimeBoostController.onCollect -= this.OnTimeCollect;
		
		RaceController.onStart -= OnStartRace;
		RaceController.onStartShow -= this.OnStartRace;
		RaceController.onRestart -= OnRestartRace;
		RaceController.onEnd -= this.OnEndRace;
		
	}

	void OnTimeCollect(int time) {
		
		this.currentTime -= time;

	}

	void OnRestartRace() {
		
		this.carDestruction.SetLifes(ContinueRaceWindowEvent.GetFreeCount());
		
	}

	public override bool IsAvailable() {
		
		return RaceController.lastRaceType == RaceController.RaceType.Missions;
	}
	
	public override void OnInit() {

		this.carDestruction.Init(ContinueRaceWindowEvent.GetFreeCount());
		
		this.userScores.OnInit();
	}

	void OnStartRace() {

		if (this.initialized == true) return;

		this.InitTaskGroups(Missions.itemInfo.GetTasksGroups());

		this.fired = false;
		this.missionEnded = false;

		this.showing = false;
		this.currentIndex = -1;

		// Passing init as true gives both group sequences a null tweener.
		this.ShowNextGroup(null, true);

		// Draws the bar and time at zero and spawns the finish line before the first Update.
		this.UpdateFinish(0f, 0f);

		this.initialized = true;

	}
	
	void OnEndRace() {
		
		if (this.finishLine != null) {
			
			var fromPool = ObjectPool.GetPool(ObjectPool.PoolType.FinishLines);
			fromPool.Destroy(this.finishLine);

		}
		
	}
	
	public override void OnShowStart(Window _) {

		if (this.initialized == false && RaceController.IsStarted() == true) {

			// If the window is shown after the race has already started, the start events were
			// missed, so setup runs here instead.
			this.OnStartRace();

		}

	}

	public override void OnHideEnd(Window window) {

		this.ClearCurrentTasks();

	}

	void InitTaskGroups(MapItemInfo.Mission.Item.TaskGroup[] taskGroups) {
		
		this.taskGroups = taskGroups;
		
		this.currentTaskGroupsList.Clear();
		
		for (int i = 0, cnt = taskGroups.Length; i < cnt; ++i) {
			
			var taskGroupItem = MonoBehaviourExt.Instantiate(this.taskGroupSource);
			taskGroupItem.name = "Item" + i.ToString("000000");
			taskGroupItem.SetParent(this.taskGroupsGrid.transform);
			// Displayed group numbers start at 1, and only the first group gets true for the third
			// argument.
			taskGroupItem.Init(taskGroups[i], i + 1, i == 0);
			
			this.currentTaskGroupsList.Add(taskGroupItem);
			
			this.taskGroupsGrid.AddGridItem(taskGroupItem.transform);
			
		}
		
		this.taskGroupsGrid.UpdateGrid();
	}
	
	/// <summary>
	/// If a current group exists, it is marked completed and hidden, and its end sequence runs
	/// before continuing; the method returns true in that case. Otherwise it continues at once and
	/// returns false. Continuing either calls onCompleted, when the last group was current, or
	/// advances the index and runs the next group's start sequence, followed by ShowGroup. For
	/// example, with 2 groups and currentIndex 1, the end sequence runs and then onCompleted is
	/// called.
	/// </summary>
	bool ShowNextGroup(System.Action onCompleted = null, bool init = false) {

		this.showing = true;

		MissionsTaskGroupItem taskGroup = null;
		System.Action onContinue = () => {

			if (this.currentIndex + 1 >= this.taskGroups.Length) {

				this.showing = false;

				if (onCompleted != null) onCompleted();

				return;

			}

			++this.currentIndex;
			taskGroup = this.currentTaskGroupsList[this.currentIndex];
			taskGroup.OnStartGroup(this.GetWindow(), this.dialogsSubmodule, init == true ? null : this.unscaledTweener, () => {
				
				taskGroup.SetActive(true);
				
				this.ShowGroup(this.currentIndex);

				this.showing = false;

			});

		};
		// On the first call currentIndex is -1, so no end sequence runs and the method returns
		// false.
		if (this.currentIndex >= 0 && this.currentIndex < this.taskGroups.Length) {
			
			taskGroup = this.currentTaskGroupsList[this.currentIndex];
			taskGroup.SetCompleted(true);
			taskGroup.SetActive(false);

			taskGroup.OnEndGroup(this.GetWindow(), this.dialogsSubmodule, init == true ? null : this.unscaledTweener, () => {

				onContinue();

			});
			
			return true;
		}

		onContinue();

		return false;
	}
	
	void ShowGroup(int index) {
		
		this.currentIndex = index;
		
		this.ClearCurrentTasks();

		var taskGroup = this.taskGroups[index];
		var tasksInGroup = taskGroup.GetTasks();
		var widgets = new List<UIWidget>();
		MissionsTaskItem prev = null;
		int taskCount = 0;

		// Only entries of type Task get an item. taskCount counts only the items actually created,
		// so their names and the first-item flag follow that count.
		foreach (var task in tasksInGroup) {

			if (task.GetItemType() != TaskBase.Type.Task) continue;
			
			lastTaskRespawnType = (task as TaskInfo).canRespawn;
			
			var item = MonoBehaviourExt.Instantiate(this.taskSource);
			item.name = "Item" + (++taskCount).ToString("000000");
			item.SetParent(this.currentTaskRoot);
			item.textStretch.widgetContainer = this.back;
			item.Init(task as TaskInfo, prev, taskCount == 1);

			widgets.AddRange(item.widgets);

			prev = item;
			currentTaskList.Add(item);
			
			item.TryToRestartCurrentTricks();
		}
		
		// The stretch is sized around the widgets of every created task.
		this.stretch.widgetContainers = widgets.ToArray();
		this.stretch.Reposition();
		this.stretch.enabled = true;

		// Animations
		this.highlightBorder.gameObject.SetActive(true);
		this.unscaledTweener.removeTweens("highlightTaskGroup");
		// The border pulses from alpha 1 to 0.7 and from scale 1.2 to 1, three times each with
		// reflect. The object is switched off when the scale tween completes. The shared tag
		// cancels the highlight left over from a previous group.
		this.unscaledTweener.addTween(this.highlightBorder, 0.1f, 1f, 0.7f).tag("highlightTaskGroup").repeat(3)
		    .reflect().onUpdate((UIAlpha obj, float value) => {

				if (obj != null) obj.alpha = value;

		    });

		this.unscaledTweener.addTweenScaleXY(this.highlightBorder.transform, 0.1f, Vector3.one * 1.2f, Vector3.one)
		    .tag("highlightTaskGroup").repeat(3).reflect().onComplete((Transform obj) => {

				obj.gameObject.SetActive(false);

			});

	}
	
	void ClearCurrentTasks() {
		
		foreach (var task in this.currentTaskList) {
			
			task.Destroy();
			
		}
		
		this.currentTaskList.Clear();
	}
	
	void DoCurrentTask(TaskInfo.Id id, System.Action<MissionsTaskItem> taskAction) {
		
		if (this.initialized == false) return;
		
		// In a successive group only the first unfinished task receives the event. Otherwise every
		// unfinished task that is valid for the id gets the action.
		bool successively = this.taskGroups[this.currentIndex].IsSuccessively();
		
		int i = 0;
		foreach (var task in this.currentTaskList) {
			
			if (task.IsCompleted() == true) continue;
			
			// i counts the unfinished tasks visited so far. In a successive group the loop breaks
			// when it reaches the second one.
			if (i == 1 && successively == true) {

				break;

			}
			
			if (task.IsValid(id) == true && taskAction != null) taskAction(task);
			
			i++;
			
		}
	}
	
	void OnRegisterTimeStart(TaskInfo.Id id) {
		
		if (this.initialized == false) return;

		this.DoCurrentTask(id, (taskItem) => {
			
			taskItem.RegisterTimeStart();
			
		});
	}
	
	void OnRegisterTimeUpdate(TaskInfo.Id id) {

		if (this.initialized == false) return;

		DoCurrentTask(id, (taskItem) => {
			
			taskItem.RegisterTimeUpdate();

		});
	}
	
	void OnRegisterTimeEnd(TaskInfo.Id id) {

		if (this.initialized == false) return;

		this.DoCurrentTask(id, (taskItem) => {
			
			taskItem.RegisterTimeEnd();

		});
	}
	
	void OnRegisterId(TaskInfo.Id id, int count) {

		if (this.initialized == false) return;

		DoCurrentTask(id, (taskItem) => {
			
			taskItem.RegisterId(count);
			
		});

	}
	
	bool UpdateFinish(float distance, float time) {
		
		int finishDistance = Missions.itemInfo.finish.distance;
		int finishTime = Missions.itemInfo.finish.time;
		// Whole seconds left, truncated by the cast. A finish time of 60 with 12.7 s elapsed gives
		// 47.
		int finishTimeRest = (int)(finishTime - time);
		
		// Keeps the fill division away from zero.
		if (finishDistance <= 0) finishDistance = 1;
		if (finishTimeRest < 0) finishTimeRest = 0;
		
		this.finishDistance.fillAmount = distance / finishDistance;
		// Below 10 seconds remaining, the red time display replaces the normal one.
		if (finishTimeRest < 10) {
			
			this.timeNormal.SetActive(false);
			this.timeRed.SetActive(true);
			
		} else {
			
			this.timeNormal.SetActive(true);
			this.timeRed.SetActive(false);
			
		}
		if (finishTimeRest <= 0) {

			this.timeContainer.SetActive(false);

		}
		string timeText = string.Format(Localization.Localize("Missions.Game.Time.Label"), Strings.SecondsToTime(finishTimeRest));
		for (int i = 0; i < this.finishTime.Length; ++i) {
			
			this.finishTime[i].text = timeText;

		}

		// The finish line is taken from the pool only once and placed at the finish distance.
		// OnEndRace returns it to the pool.
		if (this.finishLine == null) {

			var fromPool = ObjectPool.GetPool(ObjectPool.PoolType.FinishLines);
			this.finishLine = fromPool.InstantiateRandom<FinishLine>();
			this.finishLine.Setup(finishDistance);

		}
		
		// Update stores this return value in missionEnded.
		return Missions.itemInfo.finish.SetValues(time, distance);
		
	}
	
	public void Update() {
		
		if (this.initialized == false) return;
		
		if (this.showing == true) {

			Missions.SetDistanceCoefficient(0f);

			return;
		}
		if (RaceController.IsStarted() == false) return;
		if (RaceController.IsPaused() == true) return;
		if (this.missionEnded == true) return;
		
		Missions.SetDistanceCoefficient(1f);

		this.currentDistance = PlayerCar.GetCar().totalDistance;
		this.currentTime += Time.deltaTime;
		
		// This runs even after fired is set, so the clock and the bar keep moving.
		this.missionEnded = this.UpdateFinish(this.currentDistance, this.currentTime);
		
		if (this.fired == true) return;
		
		var currentGroup = this.currentTaskGroupsList[this.currentIndex];
		bool successively = this.taskGroups[this.currentIndex].IsSuccessively();
		
		bool isFailed = false;
		int i = 0;
		foreach (var task in this.currentTaskList) {

			task.SetActive();

			// After the first unfinished task, i stays at 1 because this branch does not increment
			// it. In a successive group, every later task, including completed ones, is therefore
			// shown inactive and only the first unfinished task is updated.
			if (i == 1 && successively == true) {
				task.SetInactive();

			} else if (task.IsCompleted() == true) {

				task.SetCompleted();

			} else {

				task.AddTime(Time.deltaTime);
				task.OnUpdate();
				// Each updated task writes the group progress in turn, so the last one updated in
				// the frame is the value that remains.
				currentGroup.SetProgress(task.GetProgress());
				
				i++;
				
				if (isFailed == false) {
					
					isFailed = task.IsFailed();
					
				}

			}
			
		}

		// When i is 0, no unfinished task is left. Update returns once ShowNextGroup has started
		// the current group's end sequence. After the last group, the callback stores stars + 1 as
		// pre-completed, hides the tasks and sets fired.
		if (i == 0 && this.ShowNextGroup(() => {
			
			Missions.itemInfo.SetPreCompleted(Missions.GetStars() + 1);

			this.tasksContainer.SetActive(false);
			this.fired = true;
		})) return;
		
		// If any updated task has failed, the tasks are hidden and fired stops further task
		// processing. No next group is shown.
		if (isFailed == true) {
			this.tasksContainer.SetActive(false);
			this.fired = true;
			
		}
		
	}

	#endregion
	
}
