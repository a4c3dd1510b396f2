using System.Collections.Generic;
using UnityEngine;

// Requests that must reach the server, kept in PlayerPrefs and sent again until one gets through
public static class SendagainManager
{
    public enum ServerErrorCodes
    {
        None,
        NonJSONResponse,
        Other
    }

    public class HttpArguments
    {
        public string url;
        public string data;
        public bool isPost;
        public bool forced;
        public ServerErrorCodes errorCode = ServerErrorCodes.None;

        public HttpArguments(string url, string data, bool isPost, bool forced)
        {
            this.url = url;
            this.data = data;
            this.isPost = isPost;
            this.forced = forced;
        }
    }

    private const string KEY = "SendagainManager.queue";
    private const float RETRY_DELAY = 10f;

    private static float nextTime;

    // A new request goes to the back of the queue; one that failed again keeps its place at the front
    public static void Add(HttpArguments args, bool isNew = true)
    {
        if (args == null || string.IsNullOrEmpty(args.url)) return;

        List<HttpArguments> queue = Load();
        queue.Insert(isNew ? queue.Count : 0, args);
        nextTime = Time.realtimeSinceStartup + RETRY_DELAY;
        Save(queue);
    }

    // The request to send now, taken off the queue (NSController adds it again when it fails)
    public static HttpArguments GetNextQuery()
    {
        if (Time.realtimeSinceStartup < nextTime || !PlayerPrefs.HasKey(KEY)) return null;

        List<HttpArguments> queue = Load();
        if (queue.Count == 0) return null;

        HttpArguments args = queue[0];
        queue.RemoveAt(0);
        nextTime = Time.realtimeSinceStartup + RETRY_DELAY;
        Save(queue);
        return args;
    }

    public static void Reset()
    {
        PlayerPrefs.DeleteKey(KEY);
    }

    private static List<HttpArguments> Load()
    {
        var queue = new List<HttpArguments>();
        var json = new CustomDataTypes.JSON();
        json.serialized = PlayerPrefs.GetString(KEY, string.Empty);
        foreach (CustomDataTypes.JSON item in json.ToArray("queue"))
        {
            queue.Add(new HttpArguments(item.ToString("url"), item.ToString("data"), item.ToBoolean("post"), item.ToBoolean("forced")));
        }
        return queue;
    }

    private static void Save(List<HttpArguments> queue)
    {
        if (queue.Count == 0)
        {
            Reset();
            return;
        }

        var items = new List<object>();
        foreach (HttpArguments args in queue)
        {
            var item = new CustomDataTypes.JSON();
            item["url"] = args.url;
            item["data"] = args.data;
            item["post"] = args.isPost;
            item["forced"] = args.forced;
            items.Add(item);
        }
        var json = new CustomDataTypes.JSON();
        json["queue"] = items;
        PlayerPrefs.SetString(KEY, json.serialized);
    }
}
