using System;
using System.Collections;
using System.Globalization;
using System.Text;
using UnityEngine;

// Text helpers: prices, times, text bytes, and the localization shortcut
public static class Strings
{
    // "12 345"; inCircle (a small round badge) shortens big values: "123K", "12M"
    public static string FormatCost(int value, bool inCircle = true)
    {
        if (inCircle)
        {
            int abs = Math.Abs(value);
            if (abs >= 10000000) return (value / 1000000).ToString(CultureInfo.InvariantCulture) + "M";
            if (abs >= 100000) return (value / 1000).ToString(CultureInfo.InvariantCulture) + "K";
        }
        var format = (NumberFormatInfo)CultureInfo.InvariantCulture.NumberFormat.Clone();
        format.NumberGroupSeparator = " ";
        return value.ToString("#,0", format);
    }

    // Fractional values: "0.25", "1.5"
    public static string FormatCostMicro(float value)
    {
        return value.ToString("0.##", CultureInfo.InvariantCulture);
    }

    // "m:ss", or "h:mm:ss" from an hour
    public static string SecondsToTime(int seconds)
    {
        var time = TimeSpan.FromSeconds(Math.Max(0, seconds));
        if (time.TotalHours >= 1) return string.Format("{0}:{1:00}:{2:00}", (int)time.TotalHours, time.Minutes, time.Seconds);
        return string.Format("{0}:{1:00}", time.Minutes, time.Seconds);
    }

    // "m:ss.cc"
    public static string MilisecondsToTime(int miliseconds)
    {
        var time = TimeSpan.FromMilliseconds(Math.Max(0, miliseconds));
        return string.Format("{0}:{1:00}.{2:00}", (int)time.TotalMinutes, time.Seconds, time.Milliseconds / 10);
    }

    public static byte[] GetBytes(string text)
    {
        return Encoding.UTF8.GetBytes(text ?? string.Empty);
    }

    public static string GetString(byte[] bytes)
    {
        return bytes == null ? string.Empty : Encoding.UTF8.GetString(bytes);
    }

    // Coroutine: downloads a picture; onFailed when there is none
    public static IEnumerator GetTextureFromUrl(string url, Action<Texture2D> onSuccess, Action onFailed)
    {
        if (string.IsNullOrEmpty(url))
        {
            if (onFailed != null) onFailed();
            yield break;
        }

        var www = new WWW(url);
        yield return www;

        var texture = new Texture2D(2, 2);
        if (string.IsNullOrEmpty(www.error) && texture.LoadImage(www.bytes))
        {
            if (onSuccess != null) onSuccess(texture);
        }
        else
        {
            UnityEngine.Object.Destroy(texture);
            if (onFailed != null) onFailed();
        }
        www.Dispose();
    }

    public static string Localize(this string key)
    {
        return Localization.Localize(key);
    }
}
