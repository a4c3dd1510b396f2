/*
 * Holds news entries fetched from the server after each user data load. It counts unread entries
 * against a read count stored in PlayerPrefs.
 */
using UnityEngine;

public class News : MonoBehaviourExt 
{
    public static System.Action onNewsUpdated;
    public static System.Action onNewsRead;

    public NewsInfo[] items;
    
    private static News instance;

    public void Awake()
    {
        instance = this;
    }

    public void OnEnable()
    {
        UserData.onLoaded += OnLoaded;
    }

    public void OnDisable()
    {
        UserData.onLoaded -= OnLoaded;
    }
    
    void OnLoaded()
    {
        // Entries are emptied before the asynchronous fetch, so readers see none until the
        // callback replaces them.
        this.items = new NewsInfo[0];
        ServerCommon.GetNews(items => { 
            this.items = items;
            if (News.onNewsUpdated != null) News.onNewsUpdated();
        });
    }
    
    public static NewsInfo[] GetItems()
    {
        return instance.items;
    }

    public static int GetUnreadCount()
    {
        // For example, 5 entries with 3 marked read give 2, and fewer entries than the stored
        // count give 0.
        var result = instance.items.Length - PlayerPrefs.GetInt("News.read", 0);
        if (result < 0) result = 0;
        return result;
    }

    public static void SetRead()
    {
        // Marks all current entries read by storing their count.
        PlayerPrefs.SetInt("News.read", instance.items.Length);
        if (News.onNewsRead != null) News.onNewsRead();
    }

}
