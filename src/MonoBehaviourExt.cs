using System.Collections;
using UnityEngine;

public class MonoBehaviourExt : MonoBehaviour
{
    public enum ParentType
    {
        Local,              // keeps the local position, rotation and scale
        Transform,          // plain transform.parent: keeps the world position
        ResetLocalEuler,    // keeps the local position and scale, zero local rotation
        ByAnchor,           // sits on the parent's anchor: zero local position
    }

    public virtual void OnDestroy()
    {
    }

    public void SetParent(Transform parent)
    {
        SetParent(parent, ParentType.Local);
    }

    public void SetParent(Transform parent, ParentType type)
    {
        if (type == ParentType.Transform)
        {
            transform.parent = parent;
            return;
        }

        Vector3 position = transform.localPosition;
        Quaternion rotation = transform.localRotation;
        Vector3 scale = transform.localScale;

        transform.parent = parent;

        transform.localPosition = (type == ParentType.ByAnchor ? Vector3.zero : position);
        transform.localRotation = (type == ParentType.ResetLocalEuler ? Quaternion.identity : rotation);
        transform.localScale = scale;
    }

    public static T Instantiate<T>(T source) where T : Object
    {
        if (source == null)
        {
            return null;
        }
        return Object.Instantiate(source);
    }

    public T Instantiate<T>() where T : Component
    {
        return Instantiate<MonoBehaviourExt>(this).GetComponent<T>();
    }

    // waits seconds of game time (Time.timeScale applies)
    public IEnumerator WaitForSecondsFixed(float seconds)
    {
        float timer = 0f;
        while (timer < seconds)
        {
            yield return null;
            timer += Time.deltaTime;
        }
    }

    // waits seconds of real time (Time.timeScale does not apply), then calls onDone
    public IEnumerator WaitForSecondsUnscaled(float seconds, System.Action onDone)
    {
        float timer = 0f;
        while (timer < seconds)
        {
            yield return null;
            timer += Time.unscaledDeltaTime;
        }

        if (onDone != null)
        {
            onDone();
        }
    }
}
