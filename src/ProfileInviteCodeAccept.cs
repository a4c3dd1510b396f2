/*
 * Holds an invite code input field; Init and OnSaveInviteCode take no action.
 */
using UnityEngine;

public class ProfileInviteCodeAccept : MonoBehaviourExt {

    public UIInput input;

    public void Init() {

    }

    public void OnSaveInviteCode(string code) {

    }

}
