// Small working replacement for the NGUI library: localization from `key = value` language tables.
using System.Collections.Generic;
using UnityEngine;

public class Localization : MonoBehaviour
{
    static Localization mInstance;

    public string startingLanguage;
    public TextAsset[] languages;

    Dictionary<string, string> mDictionary = new Dictionary<string, string>();
    string mLanguage;
    bool mAuto;

    public static Localization instance
    {
        get
        {
            if (mInstance == null)
            {
                mInstance = FindObjectOfType(typeof(Localization)) as Localization;
                if (mInstance == null)
                {
                    GameObject go = new GameObject("_Localization");
                    DontDestroyOnLoad(go);
                    mInstance = go.AddComponent<Localization>();
                    mInstance.mAuto = true;
                }
            }
            return mInstance;
        }
    }

    // The language in use: the one last chosen, else the starting one, else the first table.
    public string currentLanguage
    {
        get
        {
            if (string.IsNullOrEmpty(mLanguage))
            {
                Select(PlayerPrefs.GetString("Language", ""), false);
                if (string.IsNullOrEmpty(mLanguage))
                {
                    Select(startingLanguage, false);
                }
                if (string.IsNullOrEmpty(mLanguage) && languages != null && languages.Length > 0 && languages[0] != null)
                {
                    Select(languages[0].name, false);
                }
            }
            return mLanguage;
        }
        set
        {
            if (mLanguage != value)
            {
                Select(value, true);
            }
        }
    }

    // One instance lives on; one given in the scene replaces the one made on first use.
    void Awake()
    {
        if (mInstance == null || mInstance.mAuto)
        {
            if (mInstance != null)
            {
                Destroy(mInstance.gameObject);
            }
            mInstance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (mInstance != this)
        {
            Destroy(gameObject);
        }
    }

    void OnDestroy()
    {
        if (mInstance == this)
        {
            mInstance = null;
        }
    }

    void Select(string language, bool broadcast)
    {
        if (!string.IsNullOrEmpty(language) && languages != null)
        {
            foreach (TextAsset asset in languages)
            {
                if (asset != null && asset.name == language)
                {
                    mLanguage = asset.name;
                    mDictionary = Parse(asset.text);
                    PlayerPrefs.SetString("Language", mLanguage);
                    if (broadcast)
                    {
                        UIRoot.Broadcast("OnLocalize", this);
                    }
                    return;
                }
            }
        }
        if (broadcast)
        {
            mLanguage = null;
            mDictionary.Clear();
            PlayerPrefs.DeleteKey("Language");
        }
    }

    static Dictionary<string, string> Parse(string text)
    {
        var dict = new Dictionary<string, string>();
        foreach (string raw in (text ?? "").TrimStart('\uFEFF').Split('\n'))
        {
            string line = raw.TrimEnd('\r');
            if (line.StartsWith("//"))
            {
                continue;
            }
            int eq = line.IndexOf('=');
            if (eq <= 0)
            {
                continue;
            }
            string key = line.Substring(0, eq).Trim();
            if (key.Length > 0)
            {
                dict[key] = line.Substring(eq + 1).Trim().Replace("\\n", "\n");
            }
        }
        return dict;
    }

    public string Get(string key)
    {
        if (key == null || currentLanguage == null)
        {
            return key;
        }
        return mDictionary.TryGetValue(key, out string val) ? val : key;
    }

    public static string Localize(string key)
    {
        Localization loc = instance;
        return loc != null ? loc.Get(key) : key;
    }
}
