/*
 * Saves the user's name and can submit an invite code to the server. The parameterless init shows
 * the content, hides the loader and the error, sets up the name and code controls, and shows the
 * gold and cash invite award. The object-argument init can switch objects for a code-only layout
 * and relayout the grid. Saving stores the name. A blank code then just hides the window;
 * otherwise the loader replaces the content while the server call runs, and both callbacks restore
 * the content.
 */
using UnityEngine;
using System;

public class InviteCodeWindowEvent : WindowEvent {
    /// <summary>
    /// Static, so the result of the last successful code outlives this window. It is cleared before
    /// each request and set only by the success callback.
    /// </summary>
    public static ServerCommon.FriendInfo friendInfo;

    public UILabel goldAward;
    public UILabel cashAward;
    public ProfileUserControl userControl;
    public ProfileInviteCodeAccept inviteCode;

    public GameObject incorrectInviteCode;
    public GameObject content;
    public Loader loader;

    public GameObject[] inviteCodeOnlyHide;
    public GameObject[] inviteCodeOnlyShow;
    public Grid contentGrid;

    public override void OnInit(object showInviteCodeOnly) {
        if((bool)showInviteCodeOnly) {
            foreach(GameObject obj in inviteCodeOnlyHide) {
                obj.SetActive(false);
            }
            foreach(GameObject obj in inviteCodeOnlyShow) {
                obj.SetActive(true);
            }
            contentGrid.UpdateGrid();
        }
    }

    public override void OnInit() {
        loader.Hide();
        content.SetActive(true);
        incorrectInviteCode.SetActive(false);

        userControl.Init();
        inviteCode.Init();

        Cost cost = Constants.User.INVITE_SUCCESS_AWARD;
        goldAward.text = Strings.FormatCost(cost.goldValue, false);
        cashAward.text = Strings.FormatCost(cost.cashValue, false);

        contentGrid.UpdateGrid();
    }

    public void OnSave() {
        incorrectInviteCode.SetActive(false);

        UserData.SetUserName(userControl.userName.text);

        string inputText = inviteCode.input.text.Trim();
        // The blank check uses the trimmed text, so input made only of spaces also closes the
        // window without a request.
        if(string.IsNullOrEmpty(inputText)) {
            GetWindow().Hide();
        } else {
            content.SetActive(false);
            loader.Show();
            friendInfo = null;

            ServerCommon.ApplyInviteCode(
                inviteCode.input.text, 
                (ServerCommon.FriendInfo friendInfo) => {
                    InviteCodeWindowEvent.friendInfo = friendInfo;
                    loader.Hide();
                    content.SetActive(true);
                    // Raises OnInviteCodeSuccess only when the window has that event registered,
                    // then hides the window.
                    Window.ManualEvent wEvent = GetWindow().GetEvent("OnInviteCodeSuccess");
                    if(wEvent != null) wEvent.Raise();
                    GetWindow().Hide();
            }, () => {
                    loader.Hide();
                    content.SetActive(true);
                    // On failure the input is cleared and the incorrect-code marker is shown, with
                    // the window left open for another try.
                    inviteCode.input.text = string.Empty;
                    incorrectInviteCode.SetActive(true);
            }, false);
        }
    }
}
