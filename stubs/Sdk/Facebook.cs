// Stands in for the Facebook Unity SDK (FB): login signs in a local player who has no friends; the graph answers for that user.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Facebook;
using UnityEngine;

namespace Facebook
{
    public enum HttpMethod
    {
        GET,
        POST,
        DELETE
    }
}

public delegate void InitDelegate();

public delegate void FacebookDelegate(FBResult result);

public class FBResult
{
    public FBResult(string text, string error = null)
    {
        Text = text;
        Error = error;
    }

    public string Text { get; }

    public string Error { get; }
}

public static class FB
{
    const string LocalUserId = "1";
    const string LocalUserName = "Player";

    static readonly List<string> permissions = new List<string>();
    static int lastPostId;

    public static bool IsInitialized { get; private set; }

    public static bool IsLoggedIn { get; private set; }

    public static string UserId { get; private set; } = string.Empty;

    public static void Init(InitDelegate onInitComplete, string appId, bool cookie, bool logging, bool status, bool xfbml, bool frictionlessRequests)
    {
        IsInitialized = true;
        onInitComplete?.Invoke();
    }

    public static void Login(string scope, FacebookDelegate callback)
    {
        IsLoggedIn = true;
        UserId = LocalUserId;
        permissions.Clear();
        permissions.AddRange(scope.Split(',').Select(p => p.Trim()).Where(p => p.Length > 0));
        Answer(callback, new Dictionary<string, object> { { "is_logged_in", true }, { "user_id", UserId } });
    }

    public static void Logout()
    {
        IsLoggedIn = false;
        UserId = string.Empty;
        permissions.Clear();
    }

    public static void API(string query, HttpMethod method, FacebookDelegate callback, Dictionary<string, string> formData = null)
    {
        if (!IsLoggedIn)
        {
            callback?.Invoke(new FBResult(string.Empty, "not logged in"));
            return;
        }
        string[] path = query.Split('?')[0].Trim('/').Split('/');
        string node = path[0] == "me" ? UserId : path[0];
        string edge = path.Length > 1 ? path[1] : string.Empty;
        if (node != UserId)
        {
            callback?.Invoke(new FBResult(string.Empty, "unknown object " + path[0]));
            return;
        }
        if (method == HttpMethod.POST && edge == "photos")
        {
            Answer(callback, new Dictionary<string, object> { { "id", (++lastPostId).ToString() } });
        }
        else if (method != HttpMethod.GET)
        {
            callback?.Invoke(new FBResult(string.Empty, "unsupported request"));
        }
        else if (edge == string.Empty)
        {
            Answer(callback, new Dictionary<string, object> { { "id", UserId }, { "name", LocalUserName } });
        }
        else if (edge == "permissions")
        {
            var data = permissions.Select(p => (object)new Dictionary<string, object> { { "permission", p }, { "status", "granted" } }).ToList();
            Answer(callback, new Dictionary<string, object> { { "data", data } });
        }
        else if (edge == "friends" || edge == "invitable_friends")
        {
            Answer(callback, new Dictionary<string, object> { { "data", new List<object>() } });
        }
        else if (edge == "picture")
        {
            var picture = new Dictionary<string, object> { { "is_silhouette", true }, { "url", string.Empty } };
            Answer(callback, new Dictionary<string, object> { { "data", picture } });
        }
        else
        {
            callback?.Invoke(new FBResult(string.Empty, "unknown edge " + edge));
        }
    }

    public static void API(string query, HttpMethod method, FacebookDelegate callback, WWWForm formData)
    {
        API(query, method, callback, (Dictionary<string, string>)null);
    }

    public static void Feed(string toId, string link, string linkName, string linkCaption, string linkDescription, string picture, string mediaSource, string actionName, string actionLink, string reference, Dictionary<string, string[]> properties, FacebookDelegate callback)
    {
        if (!IsLoggedIn)
        {
            callback?.Invoke(new FBResult(string.Empty, "not logged in"));
            return;
        }
        Answer(callback, new Dictionary<string, object> { { "post_id", UserId + "_" + (++lastPostId) } });
    }

    public static void AppRequest(string message, string[] to, List<object> filters, string[] excludeIds, int? maxRecipients, string data, string title, FacebookDelegate callback)
    {
        if (!IsLoggedIn)
        {
            callback?.Invoke(new FBResult(string.Empty, "not logged in"));
            return;
        }
        // Without recipients the friend picker opens, and the local player has no friends to pick.
        if (to == null || to.Length == 0)
        {
            Answer(callback, new Dictionary<string, object> { { "cancelled", true } });
            return;
        }
        Answer(callback, new Dictionary<string, object> { { "request", (++lastPostId).ToString() }, { "to", to.ToList() } });
    }

    static void Answer(FacebookDelegate callback, Dictionary<string, object> answer)
    {
        callback?.Invoke(new FBResult(JsonConvert.SerializeObject(answer)));
    }
}
