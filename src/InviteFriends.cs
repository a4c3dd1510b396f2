/*
 * Gives static access to the invite-friends info of the component whose Awake ran last, passing
 * stack and award calls through and registering newly invited players.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using static ServerCommon;

public class InviteFriends : MonoBehaviourExt
{
    public InviteFriendsInfo info;

    private static InviteFriends instance;

    #region methods
    public void Awake()
    {
        instance = this;
    }
    #endregion

    #region static
    public static InviteFriendsInfo.Stack GetCurrentStack()
    {
        return instance.info.GetCurrentStack();
    }
    public static void UpdateAward()
    {
        instance.info.UpdateAward();
    }
    public static void RegisterToCurrentStack(ServerCommon.PlayerInfo[] playersInfo)
    {
        // Null or empty input returns before analytics or user data change; otherwise each gets
        // the player count, and the graph window opens only when the info reports a new award.
        if (playersInfo == null || playersInfo.Length == 0)
            return;

        GoogleAnalytics.SocialEvents.OnNewFriends(playersInfo.Length);
        UserData.RegisterFriends(playersInfo.Length);

        instance.info.RegisterToCurrentStack(playersInfo);

        if (instance.info.HasNewAward())
        {
            Windows.Show(Windows.Type.FacebookGraph);
        }
    }
    #endregion
}
