using UnityEngine;

// A loading indicator inside a window: shown while a request runs.
public class Loader : MonoBehaviourExt
{
    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
