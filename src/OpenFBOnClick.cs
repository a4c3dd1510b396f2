/*
 * Opens a fixed social page web address in the system browser when clicked.
 */
using UnityEngine;

public class OpenFBOnClick : MonoBehaviourExt {

    public void OnClick() {
        Application.OpenURL("http://facebook.com/roadsmash");
    }

}
