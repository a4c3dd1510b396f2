/*
 * Opens a second fixed social page web address when clicked.
 */
using UnityEngine;

public class OpenVKOnClick : MonoBehaviourExt {

    public void OnClick() {
        Application.OpenURL("http://vk.com/roadsmash");
    }

}
