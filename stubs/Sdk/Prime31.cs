// Stands in for the Prime31 Android plugins (Etcetera, Twitter) and Prime31.Json (by Newtonsoft.Json): no camera on this machine, and
// the album is the data folder's Gallery; the Twitter login signs in a local player, whose posts are accepted.
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

public static class EtceteraAndroid
{
    public static void showSMSComposer(string body)
    {
    }

    public static void promptToTakePhoto(string name)
    {
        SdkDispatcher.Post(() => EtceteraAndroidManager.photoChooserCancelledEvent?.Invoke());
    }

    // the newest picture of the album is picked
    public static void promptForPictureFromAlbum(string name)
    {
        var gallery = new DirectoryInfo(Path.Combine(Application.persistentDataPath, "Gallery"));
        FileInfo newest = gallery.Exists ? gallery.GetFiles().OrderBy(f => f.LastWriteTimeUtc).LastOrDefault() : null;
        if (newest != null) SdkDispatcher.Post(() => EtceteraAndroidManager.albumChooserSucceededEvent?.Invoke(newest.FullName));
        else SdkDispatcher.Post(() => EtceteraAndroidManager.albumChooserCancelledEvent?.Invoke());
    }

    public static Texture2D textureFromFileAtPath(string path)
    {
        if (!File.Exists(path))
        {
            return null;
        }
        var texture = new Texture2D(1, 1);
        texture.LoadImage(File.ReadAllBytes(path));
        return texture;
    }

    public static void scheduleNotification(long secondsFromNow, string title, string subtitle, string tickerText, string extraData, int requestCode)
    {
    }

    public static void cancelNotification(int requestCode)
    {
    }

    public static void cancelAllNotifications()
    {
    }
}

public static class EtceteraAndroidManager
{
    public static Action<string> photoChooserSucceededEvent;
    public static Action photoChooserCancelledEvent;
    public static Action<string> albumChooserSucceededEvent;
    public static Action albumChooserCancelledEvent;
}

public static class TwitterAndroid
{
    const string LocalUserName = "player";

    static bool loggedIn;
    static int lastPostId;

    public static void init(string consumerKey, string consumerSecret)
    {
    }

    public static bool isLoggedIn()
    {
        return loggedIn;
    }

    public static void showLoginDialog()
    {
        loggedIn = true;
        SdkDispatcher.Post(() => TwitterManager.loginSucceededEvent?.Invoke(LocalUserName));
    }

    public static void postStatusUpdate(string status)
    {
        Answer(new System.Collections.Generic.Dictionary<string, object> { { "id", ++lastPostId }, { "text", status } });
    }

    public static void postStatusUpdate(string status, byte[] image)
    {
        postStatusUpdate(status);
    }

    public static void performRequest(string methodType, string path, System.Collections.Generic.Dictionary<string, string> parameters)
    {
        Answer(new System.Collections.Generic.Dictionary<string, object> { { "screen_name", LocalUserName } });
    }

    static void Answer(object response)
    {
        if (loggedIn) SdkDispatcher.Post(() => TwitterManager.requestDidFinishEvent?.Invoke(response));
    }
}

public static class TwitterManager
{
    public static Action<string> loginSucceededEvent;
    public static Action<string> loginFailedEvent;
    public static Action<object> requestDidFinishEvent;
    public static Action<string> requestDidFailEvent;
}

namespace Prime31
{
    public static class Json
    {
        public static string encode(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }
    }
}
