/*
 * Button shown only until an invite code has been used; its input callback reruns Init, so the
 * button hides once a code is accepted.
 */
using UnityEngine;

public class InviteCodeInputButton : MonoBehaviourExt
{
    public void Init()
    {
        gameObject.SetActive(!InviteCode.IsUsed());
    }

    public void OnClick()
    {
        if (!InviteCode.IsUsed())
        {
            InviteCode.ShowInviteCodeInput(false, (friendInfo) =>
            {
                Init();
            });
        }
    }
}
