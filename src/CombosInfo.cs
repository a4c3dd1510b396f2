/*
 * Holds the combo definitions and the per-task scoring entries, indexes the entries by task id,
 * and tracks live progress for tasks that score over a span of value or time. Entries of type Once
 * award points at once in Do. ProtractedValue and ProtractedTime entries go through a Start,
 * Update, End sequence, where End awards points from the measured delta and adds that delta to a
 * running total. CreateCache must run before GetIdInfo can find anything, and Reset clears the
 * progress on every entry.
 */
using System.Collections.Generic;
using UnityEngine;

public class CombosInfo : ScriptableObject
{
    //---------------------------------------------------------------
    public ComboInfo[] items;
    public Item[] info;

    //---------------------------------------------------------------
    private Dictionary<TaskInfo.Id, Item> cachedInfo = new Dictionary<TaskInfo.Id, Item>();

    public void CreateCache()
    {
        // Rebuilt from scratch so that repeated calls match the current info array; when two
        // entries share an id, only the first one is kept.
        cachedInfo = new Dictionary<TaskInfo.Id, Item>();
        foreach (var item in info)
        {
            if (!cachedInfo.ContainsKey(item.id))
            {
                cachedInfo.Add(item.id, item);
            }
        }
    }

    //---------------------------------------------------------------
    public void Reset()
    {
        foreach (var item in info)
        {
            item.Reset();
        }
    }

    //---------------------------------------------------------------
    public Item GetIdInfo(TaskInfo.Id id)
    {
        // Returns null for an id with no entry instead of throwing.
        Item item = null;
        cachedInfo.TryGetValue(id, out item);
        return item;
    }

    //---------------------------------------------------------------
    [System.Serializable]
    public class Item
    {
        /// <summary>
        /// Base points per event, before GetPoints applies the current car's multiplier.
        /// </summary>
        [SerializeField] private int points = 0;
        [SerializeField] private string title = string.Empty;
        [SerializeField] private Icon icon = null;
        [SerializeField] private Icon taskListIcon = null;
        [SerializeField] private bool ignoreAsCombos = false;
        [SerializeField] private float speedDelta = 0.0f;
        [SerializeField] private int nitroDelta = 0;

        public SoundsManager.SoundEffectOnce soundEffect;
        public ColoredHeader gameHeader;

        public TaskInfo.Id id;
        public Type type;
        [SerializeField] private bool vibro = true;

        public bool showInDesignationList = true;

        /// <summary>
        /// Value progress: realTimeValue is the delta since valueStart for the running span, and
        /// realTimeAllValue sums the deltas of finished spans until Reset.
        /// </summary>
        private int realTimeAllValue = 0;
        private int realTimeValue = 0;
        private bool valueStarted = false;
        private int valueStart = 0;

        /// <summary>
        /// Time progress in the same shape: milliseconds for the running span, and whole seconds
        /// summed over finished spans.
        /// </summary>
        private int realTimeAllSeconds = 0;
        private int realTimeMiliseconds = 0;
        private bool timeStarted = false;
        private float timeStart = 0.0f;

        //---------------------------------------------------------------
        public float GetSpeedDelta()
        {
            return speedDelta;
        }

        //---------------------------------------------------------------
        public int GetNitroDelta()
        {
            return nitroDelta;
        }

        //---------------------------------------------------------------
        public bool IsComboValid()
        {
            return !ignoreAsCombos;
        }

        //---------------------------------------------------------------
        public int GetPoints()
        {
            // Multiplies the base points by the points of the user's current car, so 10 base
            // points with a car worth 2 gives 20.
            CarsInfo.Item car = Cars.GetCar(UserData.GetCurrentCar());
            return points * car.points;
        }

        //---------------------------------------------------------------
        public string GetTitle()
        {
            return Localization.Localize(title);
        }

        //---------------------------------------------------------------
        public Icon GetIcon()
        {
            return icon;
        }

        //---------------------------------------------------------------
        public Icon GetTaskIcon()
        {
            return taskListIcon;
        }

        //---------------------------------------------------------------
		public bool IsActiveNow()
		{
            return timeStarted || valueStarted;
		}

        //---------------------------------------------------------------
        public void Do()
        {
            // Only Once entries award here; protracted entries award in RegisterValueEnd or
            // RegisterTimeEnd.
            if (type == Type.Once)
            {
                if (vibro && Settings.IsVibroEnabled())
                {
                    Handheld.Vibrate();
                }
                GameEventsController.AddPoints(GetPoints());
            }
        }

        //---------------------------------------------------------------
        public int GetPointsFromValue()
        {
            return GetPoints() * GetCurrentValue();
        }

        //---------------------------------------------------------------
        public int GetPointsFromSeconds()
        {
            // Scales by elapsed seconds with rounding, so 20 points over 1500 ms gives round(20 *
            // 1.5) = 30.
            return Mathf.RoundToInt(GetPoints() * realTimeMiliseconds * 0.001f);
        }

        //---------------------------------------------------------------
        public int GetCurrentSeconds()
        {
            return Mathf.FloorToInt(realTimeMiliseconds * 0.001f);
        }

        //---------------------------------------------------------------
        public int GetCurrentMiliseconds()
        {
            return realTimeMiliseconds;
        }

        //---------------------------------------------------------------
        public int GetCurrentValue()
        {
            return realTimeValue;
        }

        //---------------------------------------------------------------
        public void Reset()
        {
            realTimeMiliseconds = 0;
            realTimeAllSeconds = 0;
            realTimeValue = 0;
            realTimeAllValue = 0;
            timeStarted = false;
            valueStarted = false;
        }

        //---------------------------------------------------------------
        public void RegisterValueStart(int startValue)
        {
            // A start is ignored while the race is paused and for entries of other types; Update
            // and End then do nothing, because the started flag stays false.
            if (RaceController.IsPaused())
            {
                return;
            }
            if (type != Type.ProtractedValue)
            {
                return;
            }
            realTimeValue = 0;
            valueStart = startValue;
            valueStarted = true;
        }

        //---------------------------------------------------------------
        public void RegisterValueUpdate(int absoluteValue)
        {
            if (RaceController.IsPaused())
            {
                return;
            }
            if (!valueStarted)
            {
                return;
            }
            // Stores the difference from the start value: start 100 and update 130 give 30, which
            // at 20 points yields 600 from GetPointsFromValue.
            realTimeValue = absoluteValue - valueStart;
        }

        //---------------------------------------------------------------
        public void RegisterValueEnd()
        {
            // End is not blocked by pause, so a span started before a pause can still be closed
            // and paid.
            if (!valueStarted)
            {
                return;
            }

            // Cleared before awarding, so IsActiveNow reports false from here on and a second End
            // call returns early instead of paying twice.
            valueStarted = false;

            if (vibro && Settings.IsVibroEnabled())
            {
                Handheld.Vibrate();
            }
            GameEventsController.AddPoints(GetPointsFromValue());

            realTimeAllValue += realTimeValue;
            realTimeValue = 0;
        }

        //---------------------------------------------------------------
        public void RegisterTimeStart()
        {
            if (RaceController.IsPaused())
            {
                return;
            }
            if (type != Type.ProtractedTime)
            {
                return;
            }
            realTimeMiliseconds = 0;
            timeStart = Time.time;
            timeStarted = true;
        }

        //---------------------------------------------------------------
        public void RegisterTimeUpdate()
        {
            if (RaceController.IsPaused())
            {
                return;
            }
            if (!timeStarted)
            {
                return;
            }
            // Turns the time elapsed since the start into whole milliseconds, so 1.5 s becomes
            // 1500.
            realTimeMiliseconds = Mathf.RoundToInt((Time.time - timeStart) * 1000.0f);
        }

        //---------------------------------------------------------------
        public void RegisterTimeEnd()
        {
            if (!timeStarted)
            {
                return;
            }

            timeStarted = false;

            if (vibro && Settings.IsVibroEnabled())
            {
                Handheld.Vibrate();
            }
            GameEventsController.AddPoints(GetPointsFromSeconds());

            // Only whole seconds go into the total, so 1500 ms adds 1, while the points above used
            // the full 1.5 s.
            realTimeAllSeconds += Mathf.FloorToInt(realTimeMiliseconds * 0.001f);
            realTimeMiliseconds = 0;
        }

        /// <summary>
        /// Chooses which scoring path an entry follows; the numbers are what serialized assets
        /// store.
        /// </summary>
        public enum Type
        {
            Once = 0,
            ProtractedValue = 1,
            ProtractedTime = 2
        }
    }
}
