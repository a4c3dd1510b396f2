/*
 * Tracks chains of registered trick ids against the combo definitions and pays points when a chain
 * is finished. The first id that begins any definition opens one Sequence per matching definition.
 * Each later id is offered to every open sequence, and sequences that reject it are dropped. After
 * each id a three second window restarts. A completed sequence of the longest current length ends
 * the combo at once with success. When the window runs out, every sequence is checked before the
 * combo ends as a failure, and losing every sequence also ends it as a failure. Static events
 * report each stage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Combo : MonoBehaviourExt
{
    //Sequence of tricks for combo
    [Serializable]
    public class Sequence
    {
        public ComboInfo comboInfo;
        bool failed = false;
        List<TaskInfo.Id> ids = new List<TaskInfo.Id>();

        public Sequence(ComboInfo comboInfo)
        {
            this.comboInfo = comboInfo;
            failed = false;
        }

        public bool IsFailed()
        {
            return failed;
        }

        public void SetFailed()
        {
            failed = true;
        }

        /// <summary>
        /// Returns the definition's item at the position the next id would fill, or Combo once
        /// every position is filled.
        /// </summary>
        public TaskInfo.Id GetNextId()
        {
            int count = ids.Count;
            TaskInfo.Id[] items = comboInfo.GetItems();

            if (count >= items.Count())
            {
                return TaskInfo.Id.Combo;
            }
            return items[count];
        }

        /// <summary>
        /// Keeps the id when the sequence stays valid. If the id breaks validity only because the
        /// sequence is already full, the id is removed again and the result reflects the sequence
        /// without it, so a finished sequence survives extra tricks. Any other invalid id returns
        /// false.
        /// </summary>
        public bool Add(TaskInfo.Id id)
        {
            ids.Add(id);
            if (!IsValid())
            {
                if (ids.Count > GetLength())
                {
                    ids.RemoveAt(ids.Count - 1);
                    return IsValid();
                }
                return false;
            }
            return true;
        }

        public bool IsValid()
        {
            return comboInfo.IsValid(ids);
        }

        public bool IsCompleted()
        {
            return comboInfo.IsCompleted(ids);
        }

        public TaskInfo.Id[] GetItems()
        {
            return comboInfo.GetItems();
        }

        public List<TaskInfo.Id> GetSelectedItems()
        {
            return ids;
        }

        public bool IsValidLength()
        {
            return GetLength() == ids.Count;
        }

        public int GetLength()
        {
            return comboInfo.GetLength();
        }

        public int GetPoints()
        {
            return comboInfo.GetPoints();
        }
    }

    public static Action<TaskInfo.Id> onRegisterId;
    public static Action onComboStarted;
    public static Action<ComboInfo, int> onComboSuccessed;
    public static Action<ComboInfo, int> onComboFailed;
    //success and points
    public static Action<bool, int> onComboEnded;
    public static Action<float> onComboUpdate;
    //maxLength, maxLength, id
    public static Action<int, int, TaskInfo.Id> onSequenceLengthChanged;

    public CombosInfo info;

    List<Sequence> sequences = new List<Sequence>();
    Sequence currentSequence = null;
    /// <summary>
    /// Length of the longest surviving sequence; it is compared after each id to decide whether to
    /// raise onSequenceLengthChanged.
    /// </summary>
    int maxLength = 0;

    static Combo instance;
    private static bool isActive = false;

    public static bool IsActive()
    {
        return isActive;
    }

    public static void SetActive(bool state)
    {
        isActive = state;
    }

    /// <summary>
    /// Set once a combo has ended, or when an id opens nothing, so Reset_INTERNAL pays and notifies
    /// at most once per combo.
    /// </summary>
    bool reseted = false;

    bool timerEnabled = false;
    float timer = 0;

    int lastPoints = 0;

    public void Awake()
    {
        instance = this; 
    }

    public void Start()
    {
        info.CreateCache();
    }

    public static void StopAllProtractedTricks()
    {
        CombosInfo.Item[] infos = GetInfo();
        foreach (CombosInfo.Item item in infos)
        {
            if (item.type == CombosInfo.Item.Type.ProtractedTime)
            {
                item.RegisterTimeEnd();
            }
            if (item.type == CombosInfo.Item.Type.ProtractedValue)
            {
                item.RegisterValueEnd();
            }
        }
    }

    public static void Reset()
    {
        instance.info.Reset();
    }

    public static CombosInfo.Item GetIdInfo(TaskInfo.Id id)
    {
        return instance.info.GetIdInfo(id);
    }

    public static bool HasLength(int length)
    {
        return instance.HasLength_INTERNAL(length);
    }

    bool HasLength_INTERNAL(int length)
    {
        foreach (Sequence sequence in sequences)
        {
            if (sequence.GetLength() == length)
            {
                return true;
            }
        }
        return false;
    }

    public void Update()
    {
        if (!isActive)
        {
            return;
        }

        if (RaceController.IsPaused())
        {
            return;
        }

        if (!timerEnabled)
        {
            return;
        }

        // Dividing by three makes the timer reach 1 after three seconds of unpaused frames, for
        // example 60 frames of 0.05 s.
        timer += Time.deltaTime / 3.0f;

        if (onComboUpdate != null)
        {
            onComboUpdate(timer);
        }

        if (timer >= 1.0f)
        {
            Check();

            // If Check has just succeeded, the reset flag turns this failure call into a no-op.
            Reset(false);

            Stop_INTERNAL();
        }
    }

    public static Sequence GetCurrentSequence()
    {
        return instance.currentSequence;
    }

    public static ComboInfo[] GetItems()
    {
        return instance.info.items;
    }

    public static CombosInfo.Item[] GetInfo()
    {
        return instance.info.info;
    }

    public static void Reset(bool success)
    {
        instance.Reset_INTERNAL(success);
    }

    void Reset_INTERNAL(bool success)
    {
        if (reseted)
        {
            return;
        }

        int points = GetPoints_INTERNAL();
        if (success)
        {
            GameEventsController.AddPoints(points);
        }

        if (onComboEnded != null)
        {
            onComboEnded(success, points);
        }

        if (success && (onComboSuccessed != null))
        {
            onComboSuccessed(GetCurrentSequence().comboInfo, points);
        }

        if (!success && (onComboFailed != null))
        {
            onComboFailed(GetCurrentSequence().comboInfo, points);
        }
        
        reseted = true;
        sequences.Clear();
        maxLength = 0;
        lastPoints = 0;
        currentSequence = null;
        ResetTimer_INTERNAL();
    }

    public static void Stop()
    {
        instance.Stop_INTERNAL();
    }

    void Stop_INTERNAL()
    {
        timerEnabled = false;
        timer = 0.0f;
    }

    void ResetTimer_INTERNAL()
    {
        timerEnabled = true;
        timer = 0.0f;
    }

    int GetPoints_INTERNAL()
    {
        return lastPoints;
    }

    public static void RegisterId(TaskInfo.Id id)
    {
        instance.RegisterId_INTERNAL(id);
    }

    void RegisterId_INTERNAL(TaskInfo.Id id)
    {
        if (!isActive)
        {
            return;
        }
        bool first = false;
        if (IsEmpty())
        {
            // The reset flag is cleared only when this id opens at least one sequence. Otherwise
            // it stays set, so the empty-list cleanup below reports no failure.
            first = CheckStartId_INTERNAL(id);
            reseted = !first;
        }

        // The filter runs Add on every sequence, so each survivor has recorded the id; ToList
        // evaluates the filter exactly once.
        sequences = sequences.Where(item => item.Add(id)).ToList();

        int max = 0;
        TaskInfo.Id itemId = TaskInfo.Id.Combo;
        foreach (Sequence sequence in sequences)
        {
            // itemId ends up as the next id of the last sequence in the list, while
            // currentSequence holds the first sequence of the greatest length.
            itemId = sequence.GetNextId();
            int length = sequence.GetLength();
            if (length > max)
            {
                max = length;
                currentSequence = sequence;
            }
        }

        if ((maxLength != max) && (onSequenceLengthChanged != null))
        {
            onSequenceLengthChanged(maxLength, max, itemId);
        }

        maxLength = max;

        if (first && (onComboStarted != null))
        {
            onComboStarted();
        }

        if (onRegisterId != null)
        {
            onRegisterId(id);
        }

        // Only sequences of the longest length may finish here, so a shorter complete definition
        // does not end the combo early; the timeout Check considers every length.
        Check_INTERNAL(true);

        // Restarts the three second window after every processed id, even right after a successful
        // reset.
        ResetTimer_INTERNAL();

        if (IsEmpty())
        {
            Reset(false);
            Stop();
        }
    }

    bool IsEmpty()
    {
        return sequences.IsEmpty();
    }

    public static void Check()
    {
        instance.Check_INTERNAL();
    }

    void Check_INTERNAL(bool withLength = false)
    {
        foreach (Sequence sequence in sequences)
        {
            if (withLength && (sequence.GetLength() != maxLength))
            {
                continue;
            }

            if (sequence.IsCompleted() && sequence.IsValidLength())
            {
                currentSequence = sequence;
                Achievements.RegisterCombo(sequence.GetLength());
                lastPoints = sequence.GetPoints();
                Reset(true);
                return;
            }
        }
    }

    /// <summary>
    /// Opens one sequence for each definition that starts with the id, so several can open at once.
    /// </summary>
    bool CheckStartId_INTERNAL(TaskInfo.Id id)
    {
        bool isValid = false;
        foreach (ComboInfo item in info.items)
        {
            if (item.StartWith(id))
            {
                sequences.Add(new Sequence(item));
                isValid = true;
            }
        }
        return isValid;
    }
}
