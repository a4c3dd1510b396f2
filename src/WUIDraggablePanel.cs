using UnityEngine;

// The maker's scroll panel: moves its content over the view; the value (0..1 on each axis) is the scroll position.
public class WUIDraggablePanel : MonoBehaviour
{
    public Transform content;
    public Vector2 viewSize = new Vector2(960f, 640f);
    public bool canDragX = false;
    public bool canDragY = true;
    public Vector2 offset;
    public Vector2 offsetCenter;

    private Bounds bounds;
    private Vector2 value;
    private Vector3 startPosition;
    private bool started;

    public void OnEnable()
    {
        UpdateContent();
    }

    public void UpdateContent()
    {
        var root = GetContent();
        var sizes = root.GetComponentsInChildren<WUISize>();
        bounds = sizes.Length > 0 ? sizes[0].sizeBounds : CalculateBounds(root);
        SetValue(value);
    }

    public void SetValue(Vector2 value)
    {
        this.value = new Vector2(Mathf.Clamp01(value.x), Mathf.Clamp01(value.y));

        var root = GetContent();
        var range = new Vector2(Mathf.Max(0f, bounds.size.x - viewSize.x), Mathf.Max(0f, bounds.size.y - viewSize.y));
        var position = startPosition;
        position.x += offset.x + offsetCenter.x - (canDragX ? range.x * this.value.x : 0f);
        position.y += offset.y + offsetCenter.y + (canDragY ? range.y * this.value.y : 0f);
        root.localPosition = position;
    }

    private Transform GetContent()
    {
        var root = content != null ? content : transform;
        if (!started)
        {
            started = true;
            startPosition = root.localPosition;
        }
        return root;
    }

    private static Bounds CalculateBounds(Transform root)
    {
        var result = new Bounds(Vector3.zero, Vector3.zero);
        bool first = true;
        foreach (var widget in root.GetComponentsInChildren<UIWidget>())
        {
            var center = root.InverseTransformPoint(widget.transform.position);
            var extents = widget.transform.localScale * 0.5f;
            if (first)
            {
                result = new Bounds(center, Vector3.zero);
                first = false;
            }
            result.Encapsulate(center - extents);
            result.Encapsulate(center + extents);
        }
        return result;
    }
}
