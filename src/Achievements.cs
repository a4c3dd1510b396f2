/*
 * Tracks achievement progress and reports when achievements complete. Outside a race,
 * RegisterProgress submits progress to the item at once. During a race it adds progress into a
 * per-race dictionary, which is cleared when RaceController raises onStart. When RaceController
 * raises onEnd, OnEndRace submits each total, registers newly completed items with
 * NewItemsController and raises onCompleted once. Static methods reach the component through the
 * instance set in Awake, so it must have awoken first.
 */
using UnityEngine;
using System.Collections.Generic;

public class Achievements : MonoBehaviourExt
{
    public AchievementsInfo info;
    public static System.Action onCompleted;
    public static System.Action onCollected;

    /// <summary>
    /// Progress totals gathered during the current race, keyed by item; filled by RegisterProgress
    /// and submitted by OnEndRace.
    /// </summary>
    private Dictionary<AchievementsInfo.Item, int> lastRaceAchievements;
    
    private static Achievements instance;

    public void Awake()
    {
        instance = this;
    }

    public void Start()
    {
        this.lastRaceAchievements = new Dictionary<AchievementsInfo.Item, int>();
    }

    public void OnEnable()
    {
        RaceController.onStart += OnStartRace;
        RaceController.onEnd += OnEndRace;
    }

    public void OnDisable()
    {
        RaceController.onStart -= OnStartRace;
        RaceController.onEnd -= OnEndRace;
    }

    public static void CollectAll()
    {
        var items = GetItems();
        
        foreach (var item in items)
        {
            item.SetCollected();
        }
        
        // onCollected fires once after every item is marked, not once per item.
        if (Achievements.onCollected != null) Achievements.onCollected();
    }

    public static Dictionary<AchievementsInfo.Item, int> GetLastRaceItems()
    {
        return Achievements.instance.lastRaceAchievements;
    }

    public static void ClearLastRaceItems()
    {
        Achievements.instance.lastRaceAchievements.Clear();
    }

    public static int GetUncollectedCount()
    {
        var result = 0;
        var items = GetItems();
        
        foreach (var item in items)
        {
            result += item.GetUncollectedCount();
        }

        return result;
    }
    
    void OnStartRace()
    {
        ClearLastRaceItems();
    }

    void OnEndRace()
    {
        // Tracks whether any item completed, so that onCompleted fires at most once per race end.
        var changed = false;
        foreach (var pair in this.lastRaceAchievements)
        {
            // SubmitProgress returns true when this submission completes the item.
            var completed = pair.Key.SubmitProgress(pair.Value);
            if (completed == true)
            {
                NewItemsController.RegisterNewItem(pair.Key);
                changed = true;
            }
        }
        
        if (changed == true)
        {
            if (onCompleted != null) onCompleted();
        }
    }

    public static AchievementsInfo.Item[] GetItems()
    {
        return instance.info.items;
    }

    public static AchievementsInfo.Item GetItem(AchievementsInfo.Key key)
    {
        foreach (var item in instance.info.items)
        {
            // Linear search; returns the first item whose key matches, or null when none does.
            if (item.GetKey() == key) return item;
        }
        
        return null;
    }

    public static void RegisterProgress(CombosInfo.Item.Type type, AchievementsInfo.Key key, int value)
    {
        var item = GetItem(key);
        // Progress is ignored unless the key resolves to an item of the same combo type.
        if (item != null && item.GetItemType() == type)
        {
            // Completed items take no further progress, inside or outside a race.
            if (item.IsCompleted() == true) return;
            if (RaceController.IsStarted() == true)
            {
                // Repeated reports in one race add up; for example, values 1 and 2 give a total of
                // 3, submitted at race end.
                if (instance.lastRaceAchievements.ContainsKey(item) == true) instance.lastRaceAchievements[item] += value;
                else instance.lastRaceAchievements.Add(item, value);
            }
            else
            {
                item.SubmitProgress(value);
            }
        }
    }

    public static void RegisterCombo(int combo)
    {
        bool register = true;
        AchievementsInfo.Key key = AchievementsInfo.Key.Bump;
        // Only combos of 3, 4 and 5 have keys; for example, 4 gives ComboX4 with progress 1, and
        // any other count registers nothing.
        switch (combo)
        {
            case 3: key = AchievementsInfo.Key.ComboX3; break;
            case 4: key = AchievementsInfo.Key.ComboX4; break;
            case 5: key = AchievementsInfo.Key.ComboX5; break;
            default: register = false; break;
        }

        if (register == true)
        {
            RegisterProgress(CombosInfo.Item.Type.Once, key, 1);
        }
    }

    public static void Register(CombosInfo.Item.Type type, TaskInfo.Id id, int value = 1)
    {
        var enumValue = (int)id;
        var registerTask = false;
        var taskKey = AchievementsInfo.Key.Bump;
        // Task ids whose numeric value is below 25 become the achievement key with the same
        // number; other ids register nothing.
        if (enumValue < 25) { taskKey = (AchievementsInfo.Key)enumValue; registerTask = true; }
        
        if (registerTask == true)
        {
            RegisterProgress(type, taskKey, value);
        }
    }
}
