// Stands in for the Facebook Unity SDK (FB): login signs in the local user of this device (Facebook/user.json in the data
// folder), whose friends ROADSMASH_FACEBOOK_FRIENDS (ids of friends who play) and ROADSMASH_FACEBOOK_INVITABLE (names of
// friends who do not) name; the graph answers for that user, and every user's picture is a file in Facebook/.
using System;
using System.Collections.Generic;
using System.IO;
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
    static readonly List<string> permissions = new List<string>();
    static int lastPostId;
    static Dictionary<string, string> localUser;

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
        UserId = LocalUser()["id"];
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
        if (node != UserId && edge != "picture")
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
            Answer(callback, new Dictionary<string, object> { { "id", UserId }, { "name", LocalUser()["name"] } });
        }
        else if (edge == "permissions")
        {
            var data = permissions.Select(p => (object)new Dictionary<string, object> { { "permission", p }, { "status", "granted" } }).ToList();
            Answer(callback, new Dictionary<string, object> { { "data", data } });
        }
        else if (edge == "friends")
        {
            var data = SdkDispatcher.Setting("ROADSMASH_FACEBOOK_FRIENDS").Select(id => (object)new Dictionary<string, object> { { "id", id }, { "name", NameOf(id) }, { "installed", true } }).ToList();
            Answer(callback, new Dictionary<string, object> { { "data", data } });
        }
        else if (edge == "invitable_friends")
        {
            // an invitable friend's id is a token for the invite
            var data = SdkDispatcher.Setting("ROADSMASH_FACEBOOK_INVITABLE").Select(name => (object)new Dictionary<string, object> { { "id", "invite_" + name }, { "name", name },
                { "picture", new Dictionary<string, object> { { "data", Picture("invite_" + name) } } } }).ToList();
            Answer(callback, new Dictionary<string, object> { { "data", data } });
        }
        else if (edge == "picture")
        {
            Answer(callback, new Dictionary<string, object> { { "data", Picture(node) } });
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
        // Without recipients the friend picker opens, and nobody picks in it.
        if (to == null || to.Length == 0)
        {
            Answer(callback, new Dictionary<string, object> { { "cancelled", true } });
            return;
        }
        Answer(callback, new Dictionary<string, object> { { "request", (++lastPostId).ToString() }, { "to", to.ToList() } });
    }

    // The user of this device: made at the first login, kept in the data folder
    static Dictionary<string, string> LocalUser()
    {
        string file = Path.Combine(Application.persistentDataPath, "Facebook", "user.json");
        if (localUser == null && File.Exists(file)) localUser = JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(file));
        if (localUser == null)
        {
            string id = "1000" + new System.Random().Next(100000000, 999999999);
            localUser = new Dictionary<string, string> { { "id", id }, { "name", NameOf(id) } };
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, JsonConvert.SerializeObject(localUser));
        }
        return localUser;
    }

    static string NameOf(string id)
    {
        return "FB User " + id.Substring(Math.Max(0, id.Length - 4));
    }

    // A user's picture: a blank image written to a file, which the WWW reads as Unity's does
    static Dictionary<string, object> Picture(string id)
    {
        string file = Path.Combine(Application.persistentDataPath, "Facebook", id + ".png");
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        if (!File.Exists(file)) File.WriteAllBytes(file, new Texture2D(256, 256).EncodeToPNG());
        return new Dictionary<string, object> { { "is_silhouette", false }, { "url", new Uri(file).AbsoluteUri } };
    }

    static void Answer(FacebookDelegate callback, Dictionary<string, object> answer)
    {
        callback?.Invoke(new FBResult(JsonConvert.SerializeObject(answer)));
    }
}
