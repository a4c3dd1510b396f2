/*
 * Shows and edits the profile's name, avatar, level and VIP badge, reading from and writing to
 * UserData. Init pulls every value once, while the VIP badge also follows
 * UserData.onVIPStatusChanged for as long as the component is enabled.
 */
using UnityEngine;

public class ProfileUserControl : MonoBehaviourExt {

    public UITexture VIP;
    public UITexture userAvatar;
    public bool largeAvatar;
    public UILabel userLevel;
    public UILabel userName;
    public UIInput input;
    public bool save = true;

    public void Init() {
        this.UpdateUsername();
        this.UpdateAvatar();
        this.UpdateLevel();
        this.OnVIPChanged(UserData.IsVIPStatus());
    }

    public void ApplyInfo(string username, byte[] smallAvatar, byte[] largeAvatar) {
        // The name goes through truncation and saving before the avatar pair is stored and
        // redrawn.
        this.OnSaveName(username);
        UserData.SetUserAvatar(smallAvatar, largeAvatar);
        this.UpdateAvatar();
    }

    public void OnEnable() {
        UserData.onVIPStatusChanged += this.OnVIPChanged;
    }

    public void OnDisable() {
        UserData.onVIPStatusChanged -= this.OnVIPChanged;
    }

    private void OnVIPChanged(bool status) {
        if (this.VIP != null) this.VIP.gameObject.SetActive(status);
    }

    public void OnSaveName(string username) {
        // Cuts the name to the input's maxChars, or to 15 when maxChars is 0 or less; a
        // 20-character name with no limit set keeps its first 15. With save off, only the labels
        // change.
        username = username.Substring(0, Mathf.Min(username.Length, (input.maxChars > 0 ? input.maxChars : 15)));
        if (this.save) UserData.SetUserName(username);
        this.UpdateUsername(username);
    }

    public void ChangeAvatarNext() {
        UserData.SetUserAvatar(UserData.GetNextAvatar());
        this.UpdateAvatar();
    }

    public void ChangeAvatarPrev() {
        UserData.SetUserAvatar(UserData.GetPreviousAvatar());
        this.UpdateAvatar();
    }

    public void ChangeAvatar() {
        // Same as ChangeAvatarNext.
        UserData.SetUserAvatar(UserData.GetNextAvatar());
        this.UpdateAvatar();
    }

    public void TakePhoto() {
        WindowsExt.ShowTakePhoto((small, large) => {
            UserData.SetUserAvatar(small, large);
            this.UpdateAvatar();
        }, () => {
        });
    }

    private void UpdateUsername(string username = null) {
        // A null argument rereads the stored name; the input field is mirrored so editing starts
        // from the shown text.
        this.userName.text = (username == null ? UserData.GetUserName() : username);
        this.input.text = this.userName.text;
    }

    private void UpdateAvatar() {
        UITexture.SetTexture(this.userAvatar, (this.largeAvatar == true ? UserData.GetUserAvatarLarge() : UserData.GetUserAvatar()));
    }

    private void UpdateLevel() {
        if (userLevel != null) userLevel.text = string.Format(Localization.Localize("Profile.Level.Label"), UserData.GetLevel());
    }

}
