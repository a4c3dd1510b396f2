using System;
using UnityEngine;

// The player's identity on this device: a stable uid and the ids of his social accounts
public static class UserInfo
{
    private const string DEVICE_ID_KEY = "UserInfo.deviceId";
    private const string SOCIAL_ID_KEY = "UserInfo.socialId.";

    public static string GetDeviceID()
    {
        string id = PlayerPrefs.GetString(DEVICE_ID_KEY, string.Empty);
        if (string.IsNullOrEmpty(id))
        {
            id = Guid.NewGuid().ToString("N");
            PlayerPrefs.SetString(DEVICE_ID_KEY, id);
            PlayerPrefs.Save();
        }
        return id;
    }

    public static void SetSocialID(ServerCommon.FriendInfo.Type type, string id)
    {
        PlayerPrefs.SetString(SOCIAL_ID_KEY + (int)type, id ?? string.Empty);
    }

    // The id as a JSON string literal (it is inlined into requests), or empty when there is none
    public static string GetSocialID(ServerCommon.FriendInfo.Type type)
    {
        string id = PlayerPrefs.GetString(SOCIAL_ID_KEY + (int)type, string.Empty);
        if (string.IsNullOrEmpty(id)) return string.Empty;
        return "\"" + id.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
    }
}
