/*
 * Configures an in-race task that counts events, measures time, or both, and judges completion and
 * failure from currentCount, currentTime and the mode flags count, timed and dont. OnStart applies
 * the start conditions, starts the tutorial view and zeroes progress and time; OnUpdate reapplies
 * the wait conditions and drives the tutorial view until completion; OnEnd ends the view and
 * applies the end conditions. AddProgress, SetProgress, AddTime and SetTime feed progress in and
 * report it through onCountChanged and onTimeChanged. The nested TutorialView scripts a guided
 * segment over a spawned road block, driving steering, time scale, tips and icons from the car's
 * progress through it.
 */
using UnityEngine;
using System;

public class TaskInfo : TaskBase
{
    /// <summary>
    /// Receives the remaining whole seconds after each SetTime call that isn't skipped because the
    /// task is completed.
    /// </summary>
    public Action<int> onTimeChanged;
    /// <summary>
    /// Receives (current, needed) after each progress change; current is the point total rather
    /// than the raw count when neededPoints is set.
    /// </summary>
    public Action<int, int> onCountChanged;

    public Id id;
    public enum Id
    {
        Bump = 1,
        DoubleBump = 2,
        Nearmiss = 3,
        Mirrors = 4,
        RailSide = 5,
        OffRoad = 6,
        Nitro = 7,
        Springboards = 8,
        PoliceBreak = 9,
        OppositeLane = 10,
        Distance = 11,
        Points = 12,
        Survive = 13,
        PoliceBreakCar = 14,
        PoliceBreakHelicopter = 15,
        PoliceBreakCordon = 16,
        PropsDestroyConus = 17,
        PropsDestroyWaterBlock = 18,
        PropsDestroyRoadBlock = 19,
        PropsDestroyFence = 20,
        PropsDestroyRoadSign = 21,
        PoliceAttention = 22,

        Combo = 30,
        ComboX3 = 31,
        ComboX4 = 32,
        ComboX5 = 33,
        ComboAny = 34,

        TutorialWheel = 70,

        TutorialTask = 100,
    }
    /// <summary>
    /// Read by GetText only when id is Combo, to fill the caption's format placeholder.
    /// </summary>
    public ComboInfo combo;
    public RespawnType canRespawn;
    public enum RespawnType
    {
        None = -0x01,
        GoldAndFree = 0x00,
        FreeOnly = 0x01,
        NoRespawn = 0x02,
    }
    public string caption;
    /// <summary>
    /// When set, progress compares currentCount times the per-event points of this id's combo entry
    /// against neededCount, instead of the raw count.
    /// </summary>
    public bool neededPoints;

    /// <summary>
    /// Inverts the goal: the task completes when time reaches maxTime before the target is met, and
    /// fails if the target is met in time. It also makes IsTimed and IsCounter both true.
    /// </summary>
    public bool dont;
    public bool noCops;
    public bool count;
    public int neededCount;
    public bool timed;
    public int maxTime;
    /// <summary>
    /// When set, EndProgress drops the count back to zero unless the task is already completed.
    /// </summary>
    public bool withoutBreak;
    public Conditions startConditions;
    public Conditions endConditions;
    /// <summary>
    /// Applied on every OnUpdate call while the task is unfinished, not just once.
    /// </summary>
    public Conditions waitConditions;
    public TutorialView tutorialView;

    /// <summary>
    /// Scripted guided segment. On start it spawns a road block, blocks input dispatch and can
    /// override the car's speed. Each update maps the car's percent through the block onto
    /// steering, time scale, tips and icons. On end it restores what start changed.
    /// </summary>
    [Serializable]
    public class TutorialView
    {
        [Serializable]
        public class TutorialIcon
        {
            /// <summary>
            /// Threshold on road-block progress at which GetTutorialIcon picks this icon.
            /// </summary>
            public float progress;
            public Texture2D icon;

            public Vector2 position;
            public Vector2 move;
            public float rotation;
            public float moveRotation;

            public float duration = 1.0f;
            public bool repeat = true;
            public bool repeatInf = true;
            public int repeatCount = 0;
            public bool reflect = true;

            public bool hideAfterComplete = false;

            public bool IsEmpty()
            {
                return icon == null;
            }

            public Texture2D GetIcon()
            {
                return icon;
            }
        }

        [Serializable]
        public class TipItem
        {
            /// <summary>
            /// Threshold on road-block progress at which GetTip picks this tip.
            /// </summary>
            public float progress;
            [SerializeField]
            private string text;

            public bool IsEmpty()
            {
                return string.IsNullOrEmpty(text);
            }

            public string GetText()
            {
                return Localization.Localize(text);
            }
        }

        public bool enabled;
        public bool timeChangeEnabled;
        public RoadBlock roadBlock;
        public PresetInfo presetInfo;
        /// <summary>
        /// When set, leaving the road block completes the task; otherwise, leaving it before
        /// completion replays the segment.
        /// </summary>
        public bool setTaskCompleted;

        public bool overridePlayerCarSpeed;
        public float playerCarSpeed;

        public bool enabledTips;
        public TipItem startTip;
        public TipItem[] tips;

        public bool enabledTutorialIcon;
        public TutorialIcon startTutorialIcon;
        public TutorialIcon[] tutorialIcons;

        /// <summary>
        /// Maps road-block progress to a steering value clamped to [-1, 1]; the default flat curve
        /// at 0 keeps the car's shift at the midpoint of its shift range.
        /// </summary>
        public AnimationCurve playerCarCurve = new AnimationCurve()
        {
            keys = new Keyframe[] { new Keyframe(0.0f, 0.0f), new Keyframe(1.0f, 0.0f) }
        };
        /// <summary>
        /// Passed negated to GameStarter.SetCameraZDamping at start; ApplyEnd sets damping back to
        /// 0.
        /// </summary>
        public float playerCarCameraDamping = 5.0f;
        public bool useShift = true;
        public AnimationCurve playerCarTargetShiftCurve = new AnimationCurve()
        {
            keys = new Keyframe[] { new Keyframe(0.0f, 0.0f), new Keyframe(1.0f, 0.0f) }
        };
        /// <summary>
        /// Maps progress to a time scale clamped to [0.1, 2]; the default flat curve at 1 leaves
        /// speed unchanged.
        /// </summary>
        public AnimationCurve timeCurve = new AnimationCurve()
        {
            keys = new Keyframe[] { new Keyframe(0.0f, 1.0f), new Keyframe(1.0f, 1.0f) }
        };

        /// <summary>
        /// Nitro state and normal speed are captured at start so that ApplyEnd and a replay can put
        /// them back.
        /// </summary>
        bool nitroState;
        float startPlayerCarSpeed;

        TaskInfo taskInfo;
        Car playerCar;
        /// <summary>
        /// Last percent through the spawned block; 0 while no block instance exists.
        /// </summary>
        float value;
        RoadBlock roadBlockInstance;
        /// <summary>
        /// Set once the car's percent through the block exceeds 0; only after that can leaving the
        /// block count as passing it.
        /// </summary>
        bool blockHasStarted;
        /// <summary>
        /// Set by the video view's callback; doubles the time scale in ApplyValue_INTERNAL.
        /// </summary>
        bool timeX2;
        /// <summary>
        /// Kept so a replay from ApplyUpdate can pass the same callback back into ApplyStart.
        /// </summary>
        Action onSkip;
        /// <summary>
        /// Last tip and last icon shown, so ApplyValue_INTERNAL calls Show only when the pick
        /// changes.
        /// </summary>
        TutorialIcon currentTutorialIcon;
        TipItem currentTip;

        /// <summary>
        /// Sets up the segment and does nothing when disabled. OnStart calls it first, and
        /// ApplyUpdate calls it again to replay the segment, so all per-run state is reset here.
        /// </summary>
        public void ApplyStart(Car playerCar, TaskInfo taskInfo, Action onSkip)
        {
            if (!enabled)
            {
                return;
            }

            GameUIWindowEvent.currentTaskInfo = taskInfo;
            this.onSkip = onSkip;

            WindowsExt.ShowGameVideoView(state =>
            {
                timeX2 = state;
            });
            // Clears any text left from an earlier run before the start tip, if any, is shown;
            // icons below follow the same pattern.
            VideoViewWindowEvent.HideText();
            if (enabledTips && startTip != null && !startTip.IsEmpty())
            {
                VideoViewWindowEvent.ShowText(startTip);
            }
            VideoViewWindowEvent.HideTutorialIcon();
            if (enabledTutorialIcon && startTutorialIcon != null && !startTutorialIcon.IsEmpty())
            {
                VideoViewWindowEvent.ShowTutorialIcon(startTutorialIcon);
            }

            GameStarter.SetCameraZDamping(-playerCarCameraDamping);

            roadBlockInstance = null;
            blockHasStarted = false;
            currentTip = null;

            // With a preset, existing traffic is despawned before the spawn callback sets up the
            // new block with that preset.
            if (presetInfo != null)
            {
                TrafficGenerator.DespawnAll(true);
            }
            if(roadBlock != null)
            {
                // The instance arrives through the callback, so roadBlockInstance stays null until
                // it runs, and progress reads as 0 until then.
                RoadBlockSpawner.SpawnBlockNext(roadBlock, roadBlockInstance =>
                {
                    this.roadBlockInstance = roadBlockInstance;
                    if (presetInfo != null)
                    {
                        this.roadBlockInstance.Setup(presetInfo, true, true);
                    }
                });
            }
            value = 0.0f;
            this.playerCar = playerCar;
            this.taskInfo = taskInfo;
            if (playerCar != null)
            {
                // Nitro is switched off for the segment; its earlier state comes back on end or
                // replay.
                nitroState = Nitro.IsActive();
                Nitro.SetActive(false);

                // Captured before any override so the original speed can be restored.
                startPlayerCarSpeed = playerCar.normalSpeed;
                if (overridePlayerCarSpeed)
                {
                    playerCar.accelerationTimer = 1.0f;
                    playerCar.normalSpeed = playerCarSpeed;
                    playerCar.speed = playerCarSpeed;
                    playerCar.targetSpeed = playerCarSpeed;
                }

                // Player input events stop being dispatched until ApplyEnd turns them back on.
                InputController.SetEventDispatchActive(false);
            }
        }

        /// <summary>
        /// Runs on each update while the task is unfinished. It tracks the car's percent through
        /// the block, applies it, and decides what happens once the car leaves the block.
        /// </summary>
        public void ApplyUpdate()
        {
            if (!enabled)
            {
                return;
            }

            if (playerCar != null)
            {
                bool deltaProgressDone = false;
                // Uses blockHasStarted from earlier updates, so leaving is detected only after the
                // car has been seen inside the block on a previous call.
                if (blockHasStarted)
                {
                    // The car has left the block when its current road block is no longer the
                    // spawned instance.
                    deltaProgressDone = roadBlockInstance != null && playerCar.roadBlock != roadBlockInstance;
                }
                if (roadBlockInstance == null)
                {
                    value = 0.0f;
                }
                else
                {
                    value = playerCar.GetRoadBlockPercent(roadBlockInstance);
                    if (value > 0.0f)
                    {
                        blockHasStarted = true;
                    }
                }
                ApplyValue_INTERNAL(value);

                if (roadBlockInstance != null)
                {
                    if (!setTaskCompleted)
                    {
                        // Leaving the block with the task unfinished replays the segment. Nitro
                        // and normal speed are restored first, so ApplyStart captures the original
                        // values again rather than the overridden ones.
                        if (deltaProgressDone && !taskInfo.IsCompleted())
                        {
                            Nitro.SetActive(nitroState);
                            playerCar.normalSpeed = startPlayerCarSpeed;
                            ApplyStart(playerCar, taskInfo, onSkip);
                        }
                    }
                    else
                    {
                        if (deltaProgressDone)
                        {
                            // Forces the end state of curves, tips and icons, then raises the
                            // count to its target through SetProgress.
                            ApplyValue_INTERNAL(1.0f);
                            taskInfo.SetProgress(taskInfo.neededCount);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the last tip in array order whose threshold is at or below progress, or null if
        /// none. With thresholds 0, 0.3 and 0.7 and progress 0.5 it returns the second; with
        /// unordered thresholds, the last match in array order wins.
        /// </summary>
        TipItem GetTip(float progress)
        {
            TipItem tip = null;

            foreach (TipItem item in tips)
            {
                if (progress >= item.progress)
                {
                    tip = item;
                }
            }

            return tip;
        }

        /// <summary>
        /// Same selection as GetTip, applied to tutorialIcons.
        /// </summary>
        TutorialIcon GetTutorialIcon(float progress)
        {
            TutorialIcon tutorialIcon = null;

            foreach (TutorialIcon item in tutorialIcons)
            {
                if (progress >= item.progress)
                {
                    tutorialIcon = item;
                }
            }

            return tutorialIcon;
        }

        /// <summary>
        /// Applies one progress value by updating tips and icons, steering the car and setting the
        /// time scale. Callers pass 1 to force the end state.
        /// </summary>
        void ApplyValue_INTERNAL(float value)
        {
            if (enabledTips)
            {
                // With a start tip, picking waits until progress exceeds 0, so the start tip stays
                // up until the car enters the block; without one, progress 0 already picks.
                if ((!startTip.IsEmpty() && value > 0.0f) || (startTip.IsEmpty() && value >= 0.0f))
                {
                    TipItem tip = GetTip(value);

                    // With no match the text is hidden and currentTip is cleared, so the following
                    // check sees no change and never shows a null tip.
                    if (tip == null)
                    {
                        VideoViewWindowEvent.HideText();
                        currentTip = tip;
                    }
                    if (currentTip != tip)
                    {
                        VideoViewWindowEvent.ShowText(tip);
                        currentTip = tip;
                    }
                }
            }

            if (enabledTutorialIcon)
            {
                if ((!startTutorialIcon.IsEmpty() && value > 0.0f) || (startTutorialIcon.IsEmpty() && value >= 0.0f))
                {
                    TutorialIcon tutorialIcon = GetTutorialIcon(value);

                    if (tutorialIcon == null)
                    {
                        VideoViewWindowEvent.HideTutorialIcon();
                        currentTutorialIcon = tutorialIcon;
                    }
                    if (currentTutorialIcon != tutorialIcon)
                    {
                        VideoViewWindowEvent.ShowTutorialIcon(tutorialIcon);
                        currentTutorialIcon = tutorialIcon;
                    }
                }
            }

            Vector2 range = playerCar.GetShiftRange();
            // Shift before this call, so turnDelta below is the change made by this step.
            float startShift = playerCar.shift;

            var shift = playerCarCurve.Evaluate(value).Clamped(-1, 1);
            // A curve value s in [-1, 1] maps to range.y at -1, range.x at 1 and the midpoint at
            // 0. With range (-2, 2) and s = 0.5, t = 1 - 0.75 = 0.25, which gives -1.
            var targetShift = Mathf.Lerp(range.x, range.y, 1.0f - (shift + 1.0f) * 0.5f);
            if (useShift)
            {
                playerCar.shift = targetShift;
            }

            shift = playerCarTargetShiftCurve.Evaluate(value).Clamped(-1, 1);
            targetShift = Mathf.Lerp(range.x, range.y, 1.0f - (shift + 1.0f) * 0.5f);
            // The target shift is always written, even when useShift leaves the current shift
            // alone.
            playerCar.targetShift = targetShift;

            if (useShift)
            {
                playerCar.turnDelta = playerCar.shift - startShift;
            }

            // Also runs when the scale is above 1 with neither option set, which resets an earlier
            // speed-up back to 1.
            if (timeChangeEnabled || timeX2 || Time.timeScale > 1.0f)
            {
                float time = 1.0f;
                if (timeChangeEnabled)
                {
                    time = timeCurve.Evaluate(value).Clamped(0.1f, 2.0f);
                }
                // With double speed on, slow motion below 0.5 is cancelled: a curve value of 0.3
                // gives time 1 and scale 2, while 0.6 gives scale 1.2.
                if (timeX2 && time < 0.5f)
                {
                    time = 1.0f;
                }
                Time.timeScale = time * (timeX2 ? 2.0f : 1.0f);
            }
        }

        /// <summary>
        /// Undoes ApplyStart and does nothing when disabled; the car's speeds and nitro come back
        /// from the values captured at start.
        /// </summary>
        public void ApplyEnd()
        {
            if (!enabled)
            {
                return;
            }

            GameStarter.SetCameraZDamping(0.0f);

            WindowsExt.HideGameVideoView();
            GameUIWindowEvent.currentTaskInfo = null;

            roadBlockInstance = null;
            blockHasStarted = false;
            value = 0.0f;

            if (playerCar != null)
            {
                Nitro.SetActive(nitroState);

                playerCar.normalSpeed = startPlayerCarSpeed;
                playerCar.speed = startPlayerCarSpeed;
                playerCar.targetSpeed = startPlayerCarSpeed;

                // Forces the final curve, tip and icon state. The time scale is set to 1 only
                // afterwards, because this call may change it.
                ApplyValue_INTERNAL(1.0f);
                Time.timeScale = 1.0f;

                InputController.SetEventDispatchActive(true);
            }
        }
    }
    public override Type GetItemType()
    {
        return Type.Task;
    }

    /// <summary>
    /// Bundle of scene changes applied at task start, on each update, or at the end; each flag
    /// enables one step of Apply.
    /// </summary>
    [Serializable]
    public class Conditions
    {
        public bool policeStarsChange;
        public int policeStars;
        public bool policeStarsRewriteIfLess;
        public bool spawnPoliceCar;
        public bool spawnPoliceCordon;
        public bool spawnPoliceHelicopter;
        public bool despawnCurrentTraffic;
        /// <summary>
        /// Defaults to true, and Apply always passes it to TrafficGenerator.SetActive, so a
        /// Conditions left at its defaults still turns traffic on.
        /// </summary>
        public bool spawnTraffic = true;
        public RoadBlock roadBlock;

        public bool changeControls;
        public int controlType;
        /// <summary>
        /// Takes effect only when changeControls is also set.
        /// </summary>
        public bool setControlSens;
        public float controlSens;
        public bool showSettingsWindow;


        /// <summary>
        /// Runs the enabled steps in a fixed order: road block, traffic switch and despawn,
        /// controls, settings windows, police level, then police spawns.
        /// </summary>
        public void Apply()
        {
            if (roadBlock != null)
            {
                RoadBlockSpawner.SpawnBlockNext(roadBlock, null);
            }
            
            TrafficGenerator.SetActive(spawnTraffic);
            if (despawnCurrentTraffic)
            {
                TrafficGenerator.DespawnAll(true);
            }

            if (changeControls)
            {
                Settings.SetControlType(controlType);
                if (setControlSens)
                {
                    Settings.SetSensitivity(controlSens);
                }
            }
            if (showSettingsWindow)
            {
                Windows.Show(Windows.Type.GamePause);
                Windows.Show(Windows.Type.Settings);
            }

            if (policeStarsChange)
            {
                PoliceStars.SetStarsForced(policeStars, policeStarsRewriteIfLess);
            }
            if (spawnPoliceCar)
            {
                PoliceController.SpawnCar(true);
            }
            if (spawnPoliceCordon)
            {
                PoliceController.SpawnRoadBlock();
            }
            if (spawnPoliceHelicopter)
            {
                PoliceController.SpawnHelicopter(true);
            }
        }
    }

    /// <summary>
    /// For the Combo id, the localized caption is a format string whose {0} takes the combo title;
    /// other ids return the localized caption as is.
    /// </summary>
    public string GetText()
    {
        if (id == Id.Combo)
        {
            return string.Format(Localization.Localize(caption), combo.GetTitle());
        }
        else
        {
            return Localization.Localize(caption);
        }
    }

    /// <summary>
    /// The tutorial view starts before progress is reset, with a skip callback that raises the
    /// count to neededCount. currentCops records the police level at start, the baseline that
    /// OnPoliceStarChanged compares rises against.
    /// </summary>
    public override void OnStart()
    {
        startConditions.Apply();
        tutorialView.ApplyStart(PlayerCar.GetCar(), this, () =>
        {
            SetProgress(neededCount);
        });

        // Resetting also clears copsFailed and reports a zero count through onCountChanged.
        ResetProgress();
        currentTime = 0.0f;
        currentCops = PoliceStars.GetCount();

        if (noCops)
        {
            PoliceStars.onChangeStar += OnPoliceStarChanged;
        }
    }

    public override void OnUpdate()
    {
        if (IsCompleted())
        {
            return;
        }

        waitConditions.Apply();
        tutorialView.ApplyUpdate();
    }

    /// <summary>
    /// Can also run from SetProgress when the target is reached. Removing a handler that isn't
    /// subscribed does nothing in C#, so the unsubscription doesn't throw on a repeated call.
    /// </summary>
    public override void OnEnd()
    {
        if (noCops)
        {
            PoliceStars.onChangeStar -= OnPoliceStarChanged;
        }

        tutorialView.ApplyEnd();
        endConditions.Apply();
    }

    bool copsFailed = false;
    int currentCops;
    int currentCount;
    float currentTime;
    /// <summary>
    /// Only rises count: the baseline moves up with each new high and drops are ignored. Starting
    /// at 1, falling to 0 and returning to 1 does not fail, but reaching 2 does.
    /// </summary>
    void OnPoliceStarChanged(int newStars)
    {
        if (newStars > currentCops)
        {
            currentCops = newStars;
            if (noCops)
            {
                copsFailed = true;
            }
        }
    }

    /////////////////////////////////////////////////////////////////////////////////////////
    //tasks implementation

    public int GetMaxTime()
    {
        return maxTime;
    }

    /// <summary>
    /// Rounds to the nearest whole second: maxTime 60 and currentTime 12.6 give 47. Nothing clamps
    /// it, so it goes negative once time passes maxTime.
    /// </summary>
    public int GetRemainingTime()
    {
        return Mathf.RoundToInt(maxTime - currentTime);
    }

    public float GetTimeProgress()
    {
        return currentTime / maxTime;
    }

    public int GetCurrentCount()
    {
        return currentCount;
    }

    public int GetMaxCount()
    {
        return neededCount;
    }

    public bool IsTimed()
    {
        return timed || dont;
    }

    public bool IsCounter()
    {
        return count || dont;
    }

    public void ResetProgress()
    {
        copsFailed = false;
        currentCount = 0;
        if (onCountChanged != null)
        {
            onCountChanged(currentCount, neededCount);
        }
    }
    /// <summary>
    /// Adds to the current count; SetProgress clamps the sum.
    /// </summary>
    public bool AddProgress(int count)
    {
        return SetProgress(currentCount + count);
    }

    /// <summary>
    /// Points are the count times the per-event points of this id's combo entry, so 3 events at 50
    /// points give 150.
    /// </summary>
    int GetPointsFromCount()
    {
        return currentCount * Combo.GetIdInfo(id).GetPoints();
    }

    /// <summary>
    /// Does nothing and returns true once completed. Otherwise the count is clamped to [0,
    /// neededCount]; reaching the target, as points or as count, calls OnEnd directly and returns
    /// true, whatever the mode flags are.
    /// </summary>
    public bool SetProgress(int count)
    {
        if (IsCompleted())
        {
            return true;
        }

        currentCount = Mathf.Clamp(count, 0, neededCount);

        if (neededPoints)
        {
            int currentPointsFromCount = GetPointsFromCount();

            if (onCountChanged != null)
            {
                onCountChanged(currentPointsFromCount, neededCount);
            }

            if (currentPointsFromCount >= neededCount)
            {
                OnEnd();
                return true;
            }
        }
        else
        {
            if (onCountChanged != null)
            {
                onCountChanged(currentCount, neededCount);
            }

            if (currentCount >= neededCount)
            {
                OnEnd();
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Fraction of the target reached, e.g. 3 of 5 gives 0.6. A target of 0 returns 0 rather than
    /// dividing.
    /// </summary>
    public float GetProgress()
    {
        if (neededCount == 0)
        {
            return 0.0f;
        }

        if (neededPoints)
        {
            return (float)GetPointsFromCount() / neededCount;
        }

        return (float)currentCount / neededCount;
    }

    public void AddTime(float delta)
    {
        SetTime(currentTime + delta);
    }

    /// <summary>
    /// Ignored after completion. Time isn't clamped, and listeners get the rounded remaining
    /// seconds.
    /// </summary>
    public void SetTime(float time)
    {
        if (IsCompleted())
        {
            return;
        }

        currentTime = time;

        if (onTimeChanged != null)
        {
            onTimeChanged(GetRemainingTime());
        }
    }

    /// <summary>
    /// Returns true if completed. Otherwise, with withoutBreak, it resets the count and copsFailed
    /// to zero, and returns false.
    /// </summary>
    public bool EndProgress()
    {
        if (IsCompleted())
        {
            return true;
        }

        if (withoutBreak)
        {
            ResetProgress();
        }

        return false;
    }

    /// <summary>
    /// Completion depends on the mode, checked in this order: dont completes when time reaches
    /// maxTime short of the target; count with timed completes when the target is met before
    /// maxTime; count alone completes when the target is met; timed alone completes when time
    /// reaches maxTime.
    /// </summary>
    public override bool IsCompleted()
    {
        if (dont)
        {
            float count = 0;

            if (neededPoints)
            {
                count = GetPointsFromCount();
            }
            else
            {
                count = currentCount;
            }

            if (count < neededCount && currentTime >= maxTime)
            {
                return true;
            }
        }
        else if (count && timed)
        {
            if (neededPoints)
            {
                int point = GetPointsFromCount();

                if (point >= neededCount && currentTime < maxTime)
                {
                    return true;
                }
            }
            else
            {
                if (currentCount >= neededCount && currentTime < maxTime)
                {
                    return true;
                }
            }
        }
        else if (count)
        {
            if (neededPoints)
            {
                int point = GetPointsFromCount();

                if (point >= neededCount)
                {
                    return true;
                }
            }
            else
            {
                if (currentCount >= neededCount)
                {
                    return true;
                }
            }
        }
        else if (timed)
        {
            if (currentTime >= maxTime)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// A completed task never fails. Otherwise a police rise under noCops fails it; a dont task
    /// fails by meeting the target before maxTime, and a count-and-timed task fails when time runs
    /// out short of the target. Count-only and timed-only tasks never fail here.
    /// </summary>
    public override bool IsFailed()
    {
        if (IsCompleted())
        {
            return false;
        }

        if(noCops && copsFailed)
        {
            return true;
        }

        if (dont)
        {
            float count = 0;

            if (neededPoints)
            {
                count = GetPointsFromCount();
            }
            else
            {
                count = currentCount;
            }

            if (count >= neededCount && currentTime < maxTime)
            {
                return true;
            }
        }
        else if (count && timed)
        {
            if (neededPoints)
            {
                int point = GetPointsFromCount();

                if (point < neededCount && currentTime >= maxTime)
                {
                    return true;
                }
            }
            else
            {
                if (currentCount < neededCount && currentTime >= maxTime)
                {
                    return true;
                }
            }
        }

        return false;
    }

    public override bool IsValid()
    {
        return count || timed || dont;
    }
}
