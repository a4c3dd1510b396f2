/*
 * Shows the user's invite code, covers it with a lock object when it is blank or whitespace, and
 * copies the trimmed code to the clipboard.
 */
using UnityEngine;

public class ProfileInviteCodeControl : MonoBehaviourExt {

    public UILabel code;
    public GameObject noCodeLock;

    public void Init() {
        this.code.text = UserData.GetInviteCode();
        this.noCodeLock.SetActive(string.IsNullOrEmpty(this.code.text.Trim()));
    }

    public void OnCopy() {
        ClipboardHelper.clipBoard = this.code.text.Trim();
    }

}
