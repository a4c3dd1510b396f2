using System.Collections.Generic;
using UnityEngine;

// Base of the saved user data: remembers which keys changed since the last sync (dirty keys)
// and which were sent and not yet confirmed (backup); both survive a restart
[System.Serializable]
public class PartialSerialization
{
    private const string DIRTY_INT = "dirty.int", DIRTY_STR = "dirty.str", BACKUP_INT = "backup.int", BACKUP_STR = "backup.str";

    private string serializationId = string.Empty;
    private readonly Dictionary<string, List<string>> keys = new Dictionary<string, List<string>>
    {
        { DIRTY_INT, new List<string>() }, { DIRTY_STR, new List<string>() },
        { BACKUP_INT, new List<string>() }, { BACKUP_STR, new List<string>() },
    };

    // Loads the keys kept for this id; keys sent but never confirmed become dirty again
    public void SetId(string id)
    {
        serializationId = id ?? string.Empty;
        foreach (var kv in keys)
        {
            kv.Value.Clear();
            foreach (var key in PlayerPrefs.GetString(PrefsKey(kv.Key), string.Empty).Split('\n'))
            {
                if (key.Length > 0) kv.Value.Add(key);
            }
        }
        CopyKeys(BACKUP_INT, DIRTY_INT);
        CopyKeys(BACKUP_STR, DIRTY_STR);
        ClearBackup();
    }

    public void SetDirtyIntKey(string key)
    {
        Add(DIRTY_INT, key);
    }

    public void SetDirtyStringKey(string key)
    {
        Add(DIRTY_STR, key);
    }

    public List<string> GetDirtyIntKeys()
    {
        return new List<string>(keys[DIRTY_INT]);
    }

    public List<string> GetDirtyStringKeys()
    {
        return new List<string>(keys[DIRTY_STR]);
    }

    // Keeps the dirty keys being sent until the server confirms them
    public void BackupKeys(bool intKeys)
    {
        if (intKeys) CopyKeys(DIRTY_INT, BACKUP_INT);
        else CopyKeys(DIRTY_STR, BACKUP_STR);
    }

    public void ClearBackup()
    {
        Clear(BACKUP_INT);
        Clear(BACKUP_STR);
    }

    public void ClearAllDirty()
    {
        Clear(DIRTY_INT);
        Clear(DIRTY_STR);
    }

    private void CopyKeys(string from, string to)
    {
        foreach (var key in keys[from]) Add(to, key);
    }

    private void Add(string name, string key)
    {
        if (keys[name].Contains(key)) return;
        keys[name].Add(key);
        Save(name);
    }

    private void Clear(string name)
    {
        keys[name].Clear();
        Save(name);
    }

    private void Save(string name)
    {
        PlayerPrefs.SetString(PrefsKey(name), string.Join("\n", keys[name].ToArray()));
    }

    private string PrefsKey(string name)
    {
        return "PartialSerialization." + serializationId + "." + name;
    }
}
