// Small working replacement for the NGUI library: panels, the UI root, anchors and stretches (no drawing).
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIPanel : MonoBehaviour
{
    [SerializeField] float mAlpha = 1f;

    public float alpha
    {
        get { return mAlpha; }
        set { mAlpha = Mathf.Clamp01(value); }
    }

    // The maker's parenting: keeps the local placement; parentType is MonoBehaviourExt.ParentType.
    public void SetParent(Transform parent, object parentType = null)
    {
        string type = parentType != null ? parentType.ToString() : "";
        if (type == "Transform")
        {
            transform.parent = parent;
            return;
        }
        Vector3 position = transform.localPosition;
        Quaternion rotation = transform.localRotation;
        Vector3 scale = transform.localScale;
        transform.parent = parent;
        transform.localPosition = type == "ByAnchor" ? Vector3.zero : position;
        transform.localRotation = type == "ResetLocalEuler" ? Quaternion.identity : rotation;
        transform.localScale = scale;
    }
}

public class UIRoot : MonoBehaviour
{
    public enum Scaling
    {
        PixelPerfect,
        FixedSize,
        FixedSizeOnMobiles,
    }

    public static List<UIRoot> list = new List<UIRoot>();

    public Scaling scalingStyle = Scaling.PixelPerfect;
    public int manualHeight = 720;
    public int minimumHeight = 320;
    public int maximumHeight = 1536;

    public int activeHeight
    {
        get
        {
            int height = Mathf.Max(2, Screen.height);
            if (scalingStyle != Scaling.PixelPerfect)
            {
                return manualHeight;
            }
            return Mathf.Clamp(height, minimumHeight, maximumHeight);
        }
    }

    public float pixelSizeAdjustment
    {
        get { return (float)activeHeight / Mathf.Max(2, Screen.height); }
    }

    public static void Broadcast(string funcName, object param)
    {
        foreach (UIRoot root in list.ToArray())
        {
            if (root != null)
            {
                root.BroadcastMessage(funcName, param, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    void OnEnable()
    {
        list.Add(this);
    }

    void OnDisable()
    {
        list.Remove(this);
    }

    public void Reposition()
    {
        float size = 2f / activeHeight;
        transform.localScale = new Vector3(size, size, size);
    }
}

public class UIAnchor : MonoBehaviour
{
    public UIWidget widgetContainer;
    public Vector2 pixelOffset = Vector2.zero;

    // Places the anchor at its container (or its parent's origin) plus the pixel offset.
    public void Reposition()
    {
        if (widgetContainer != null && !widgetContainer.transform.IsChildOf(transform))
        {
            transform.position = widgetContainer.transform.position;
            transform.localPosition += new Vector3(pixelOffset.x, pixelOffset.y, 0f);
        }
        else
        {
            transform.localPosition = new Vector3(pixelOffset.x, pixelOffset.y, transform.localPosition.z);
        }
    }

    public void SetPixelsOffset(Vector3 offset)
    {
        pixelOffset = new Vector2(offset.x, offset.y);
        Reposition();
    }
}

public class UIStretch : MonoBehaviour
{
    public enum Style
    {
        None,
        Horizontal,
        Vertical,
        Both,
    }

    public Style style = Style.None;
    public Vector2 relativeSize = new Vector2(1f, 1f);
    public UIWidget widgetContainer;
    public UIWidget[] widgetContainers;
    public UIPanel panelContainer;

    public event Action OnSizeChanged;

    // Sizes the transform (NGUI 2 widgets are sized by scale) to the container widgets' extent.
    public void Reposition()
    {
        if (style == Style.None || !ContainerSize(out Vector2 size))
        {
            return;
        }
        Vector3 scale = transform.localScale;
        Vector3 next = scale;
        if (style != Style.Vertical)
        {
            next.x = size.x * relativeSize.x;
        }
        if (style != Style.Horizontal)
        {
            next.y = size.y * relativeSize.y;
        }
        if (next != scale)
        {
            transform.localScale = next;
            OnSizeChanged?.Invoke();
        }
    }

    bool ContainerSize(out Vector2 size)
    {
        size = Vector2.zero;
        if (widgetContainers != null && widgetContainers.Length > 0)
        {
            float minY = float.MaxValue, maxY = float.MinValue, minX = float.MaxValue, maxX = float.MinValue;
            foreach (UIWidget w in widgetContainers)
            {
                if (w == null || !w.gameObject.activeInHierarchy)
                {
                    continue;
                }
                Vector3 p = w.transform.localPosition;
                Vector3 s = w.transform.localScale * 0.5f;
                minX = Mathf.Min(minX, p.x - s.x);
                maxX = Mathf.Max(maxX, p.x + s.x);
                minY = Mathf.Min(minY, p.y - s.y);
                maxY = Mathf.Max(maxY, p.y + s.y);
            }
            if (minX > maxX)
            {
                return false;
            }
            size = new Vector2(maxX - minX, maxY - minY);
            return true;
        }
        if (widgetContainer != null)
        {
            Vector3 s = widgetContainer.transform.localScale;
            size = new Vector2(s.x, s.y);
            return true;
        }
        return false;
    }
}

public class UIDragPanelContents : MonoBehaviour
{
    // The maker's WUIDraggablePanel (a MonoBehaviour of the game) that this content drags.
    public MonoBehaviour wdraggablePanel;
}
