using UnityEngine;

public class EveryplayShare : MonoBehaviourExt
{
    public GameObject content;

    public void Init()
    {
        var target = content != null ? content : gameObject;
        target.SetActive(Settings.IsVideoRecordingEnabled());
    }

    public void Share()
    {
        EveryplayController.Show();
    }
}
