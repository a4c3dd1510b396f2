/*
 * A toggle for video recording; SetState saves the state and shows activeContainer while it is on.
 */
using UnityEngine;

public class ControlReplays : MonoBehaviourExt
{
    public GameObject activeContainer;

    public void OnEnable()
    {
        SetState(Settings.IsVideoRecordingEnabled());
    }

    public void OnToggle()
    {
        SetState(!Settings.IsVideoRecordingEnabled());
    }

    private void SetState(bool state)
    {
        Settings.SetVideoRecordingState(state);
        this.activeContainer.SetActive(state);
    }
}
