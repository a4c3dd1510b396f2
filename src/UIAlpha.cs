using UnityEngine;
using System.Collections.Generic;

// Fades every widget under it: each widget shows its own alpha times this alpha.
public class UIAlpha : MonoBehaviour
{
    [SerializeField] private float mAlpha = 1f;

    private float applied = 1f;
    private readonly Dictionary<UIWidget, float> widgetAlpha = new Dictionary<UIWidget, float>();

    public float alpha
    {
        get { return mAlpha; }
        set
        {
            mAlpha = Mathf.Clamp01(value);
            Apply();
        }
    }

    private void Apply()
    {
        foreach (var widget in GetComponentsInChildren<UIWidget>(true))
        {
            float own;
            if (!widgetAlpha.TryGetValue(widget, out own) || Mathf.Abs(widget.alpha - own * applied) > 0.001f)
            {
                // a widget seen for the first time, or given a new alpha of its own since
                own = widget.alpha;
                widgetAlpha[widget] = own;
            }
            widget.alpha = own * mAlpha;
        }
        applied = mAlpha;
    }
}
