/*
 * Opens the friends window through WindowsExt whenever the object is clicked.
 */
using UnityEngine;

public class ShowFriendsOnClick : MonoBehaviourExt {

    public void OnClick() {
        WindowsExt.ShowFriends();
    }

}
