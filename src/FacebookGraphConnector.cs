using UnityEngine;

public class FacebookGraphConnector : MonoBehaviourExt
{
    public UISprite line;

    FacebookGraphItem from;
    FacebookGraphItem to;

    public void Init(FacebookGraphItem from, FacebookGraphItem to)
    {
        this.from = from;
        this.to = to;
        UpdateLine();
    }

    public void LateUpdate()
    {
        UpdateLine();
    }

    void UpdateLine()
    {
        if (from == null || to == null) return;

        line.enabled = from.gameObject.activeSelf && to.gameObject.activeSelf;

        var a = from.transform.localPosition;
        var delta = to.transform.localPosition - a;
        var length = new Vector2(delta.x, delta.y).magnitude * Mathf.Min(from.transform.localScale.x, to.transform.localScale.x);

        transform.localPosition = new Vector3(a.x, a.y, transform.localPosition.z);
        transform.localRotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(delta.y, delta.x) * Mathf.Rad2Deg);
        line.transform.localScale = new Vector3(length, line.transform.localScale.y, 1f);
    }
}
