using System.Collections.Generic;
using UnityEngine;

// Tamper-resistant prefs: each value is stored with a hash of key, value and salt;
// a value whose hash does not match reads as the default
public static class CheatToolkit
{
    private const string PREFIX = "CT.";
    private const string KEYS = "CT.keys";
    private const string SALT = "RoadSmash.CheatToolkit";

    private static HashSet<string> keys;

    public static int GetInt(string key, int defaultValue = 0)
    {
        int result;
        string value = Read(key);
        return value != null && int.TryParse(value, out result) ? result : defaultValue;
    }

    public static void SetInt(string key, int value)
    {
        Write(key, value.ToString());
    }

    public static string GetString(string key, string defaultValue = "")
    {
        string value = Read(key);
        return value ?? defaultValue;
    }

    public static void SetString(string key, string value)
    {
        Write(key, value ?? string.Empty);
    }

    // Deletes only the values written through the toolkit
    public static void DeleteAll()
    {
        foreach (var key in GetKeys())
        {
            PlayerPrefs.DeleteKey(PREFIX + key);
        }
        keys.Clear();
        SaveKeys();
    }

    public static void Save()
    {
        PlayerPrefs.Save();
    }

    private static string Read(string key)
    {
        string stored = PlayerPrefs.GetString(PREFIX + key, null);
        if (string.IsNullOrEmpty(stored)) return null;
        int split = stored.IndexOf(':');
        if (split < 0) return null;
        string value = stored.Substring(split + 1);
        return stored.Substring(0, split) == Hash(key, value) ? value : null;
    }

    private static void Write(string key, string value)
    {
        PlayerPrefs.SetString(PREFIX + key, Hash(key, value) + ":" + value);
        if (GetKeys().Add(key)) SaveKeys();
    }

    // FNV-1a over key, value and salt
    private static string Hash(string key, string value)
    {
        uint hash = 2166136261;
        string text = SALT + "|" + key + "|" + value;
        for (int i = 0; i < text.Length; ++i)
        {
            hash ^= text[i];
            hash *= 16777619;
        }
        return hash.ToString("x8");
    }

    private static HashSet<string> GetKeys()
    {
        if (keys == null)
        {
            keys = new HashSet<string>();
            string list = PlayerPrefs.GetString(KEYS, string.Empty);
            foreach (var key in list.Split('\n'))
            {
                if (key.Length > 0) keys.Add(key);
            }
        }
        return keys;
    }

    private static void SaveKeys()
    {
        PlayerPrefs.SetString(KEYS, string.Join("\n", new List<string>(keys).ToArray()));
    }
}
