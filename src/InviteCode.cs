/*
 * Shows the invite-code window while the code is still unused. On success it logs the entered
 * code, marks the code as used and grants a fixed award, then passes the friend info to the
 * caller's callback.
 */
using UnityEngine;

public static class InviteCode
{
    public static bool IsUsed()
    {
        return UserData.IsInviteCodeUsed();
    }

    public static void ShowInviteCodeInput(bool onApplicationStart = true, System.Action<ServerCommon.FriendInfo> onSuccess = null)
    {
        // At application start the window appears only on the very first launch. A call with false
        // skips this check.
        if(onApplicationStart == true && UserData.IsFirstStart() == false)
        {
            return;
        }
        
        if(IsUsed() == false)
        {
            WindowsExt.ShowInviteCode(onApplicationStart == false, (friendInfo) =>
            {
                OnCodeSuccess();

                if(onSuccess != null)
                {
                    onSuccess(friendInfo);
                }
            });
        }
    }

    static void OnCodeSuccess()
    {
        GoogleAnalytics.SocialEvents.OnEnterInviteCode(UserData.GetInviteCode());
        UserData.UseInviteCode();
        GetAward();
    }

    public static void GetAward()
    {
        WindowsExt.ShowAward(Constants.User.INVITE_SUCCESS_AWARD);
        UserData.AddAward(Constants.User.INVITE_SUCCESS_AWARD);
    }
}
