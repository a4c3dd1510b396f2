using UnityEngine;
using System.Collections.Generic;

// Lays out the active children of its transform in rows (or columns) of maxPerLine cells.
public class Grid : MonoBehaviour
{
    public enum Arrangement
    {
        Horizontal,
        Vertical,
    }

    public Arrangement arrangement = Arrangement.Horizontal;
    public int maxPerLine = 0;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public bool centered = false;
    public float duration = 0.2f;

    private readonly HashSet<Transform> leaving = new HashSet<Transform>();
    private readonly HashSet<Transform> hidden = new HashSet<Transform>();
    private readonly Dictionary<Transform, Vector3> scales = new Dictionary<Transform, Vector3>();

    public void AddGridItem(Transform item)
    {
        if (item.parent != transform)
        {
            var rotation = item.localRotation;
            var scale = item.localScale;
            item.parent = transform;
            item.localPosition = Vector3.zero;
            item.localRotation = rotation;
            item.localScale = scale;
        }

        leaving.Remove(item);
        if (hidden.Contains(item))
        {
            TweenerGlobal.instance.removeTweens(item);
            item.localScale = GetScale(item);
            hidden.Remove(item);
        }
        item.gameObject.SetActive(true);
    }

    public void RemoveGridItem(Transform item, System.Action onComplete = null)
    {
        if (onComplete == null)
        {
            Detach(item);
            return;
        }

        HideGridItem(item, () =>
        {
            Detach(item);
            onComplete();
        });
    }

    public void ClearGrid(bool destroy)
    {
        for (int i = transform.childCount - 1; i >= 0; --i)
        {
            var child = transform.GetChild(i);
            child.parent = null;
            if (destroy) Destroy(child.gameObject);
        }

        leaving.Clear();
        hidden.Clear();
        scales.Clear();
    }

    public void UpdateGrid()
    {
        var items = GetItems();
        int count = items.Count;
        int perLine = maxPerLine > 0 ? maxPerLine : Mathf.Max(count, 1);

        for (int i = 0; i < count; ++i)
        {
            int index = i % perLine;
            int line = i / perLine;
            float shift = centered ? (Mathf.Min(perLine, count - line * perLine) - 1) * 0.5f : 0f;

            var position = items[i].localPosition;
            if (arrangement == Arrangement.Horizontal)
            {
                position.x = (index - shift) * cellWidth;
                position.y = -line * cellHeight;
            }
            else
            {
                position.x = line * cellWidth;
                position.y = -(index - shift) * cellHeight;
            }
            items[i].localPosition = position;
        }
    }

    public int GetActiveCount()
    {
        return GetItems().Count;
    }

    public void ShowGridItem(int index, System.Action onComplete = null)
    {
        if (index < 0 || index >= transform.childCount)
        {
            if (onComplete != null) onComplete();
            return;
        }

        ShowGridItem(transform.GetChild(index), onComplete);
    }

    public void ShowGridItem(Transform item, System.Action onComplete = null)
    {
        var scale = GetScale(item);
        leaving.Remove(item);
        hidden.Remove(item);

        if (!item.gameObject.activeSelf)
        {
            item.localScale = new Vector3(0f, 0f, scale.z);
            item.gameObject.SetActive(true);
        }

        Scale(item, scale, onComplete);
    }

    public void HideGridItem(int index, System.Action onComplete = null)
    {
        if (index < 0 || index >= transform.childCount)
        {
            if (onComplete != null) onComplete();
            return;
        }

        HideGridItem(transform.GetChild(index), onComplete);
    }

    public void HideGridItem(Transform item, System.Action onComplete = null)
    {
        var scale = item.localScale;
        if (!hidden.Contains(item) && (scale.x != 0f || scale.y != 0f)) scales[item] = scale;
        leaving.Add(item);
        hidden.Add(item);

        Scale(item, new Vector3(0f, 0f, scale.z), () =>
        {
            leaving.Remove(item);
            if (item != null && hidden.Contains(item)) item.gameObject.SetActive(false);
            if (onComplete != null) onComplete();
        });
    }

    public void ShowAllItems(System.Action onComplete = null)
    {
        var items = new List<Transform>(hidden);
        WhenAll(items.Count, onComplete, done =>
        {
            foreach (var item in items)
            {
                if (item != null && item.parent == transform) ShowGridItem(item, done);
                else done();
            }
        });
    }

    public void HideAllItems(System.Action onComplete = null)
    {
        var items = GetItems();
        WhenAll(items.Count, onComplete, done =>
        {
            foreach (var item in items) HideGridItem(item, done);
        });
    }

    private List<Transform> GetItems()
    {
        var items = new List<Transform>();
        for (int i = 0; i < transform.childCount; ++i)
        {
            var child = transform.GetChild(i);
            if (child.gameObject.activeSelf && !leaving.Contains(child)) items.Add(child);
        }
        return items;
    }

    private Vector3 GetScale(Transform item)
    {
        Vector3 scale;
        return scales.TryGetValue(item, out scale) ? scale : (hidden.Contains(item) ? Vector3.one : item.localScale);
    }

    private void Detach(Transform item)
    {
        leaving.Remove(item);
        hidden.Remove(item);
        scales.Remove(item);
        if (item != null && item.parent == transform) item.parent = null;
    }

    private static void WhenAll(int count, System.Action onComplete, System.Action<System.Action> start)
    {
        if (count == 0)
        {
            if (onComplete != null) onComplete();
            return;
        }

        int pending = count;
        start(() =>
        {
            if (--pending == 0 && onComplete != null) onComplete();
        });
    }

    private void Scale(Transform item, Vector3 to, System.Action onComplete)
    {
        var tweener = TweenerGlobal.instance;
        tweener.removeTweens(item);

        if (duration <= 0f || !item.gameObject.activeInHierarchy)
        {
            item.localScale = to;
            if (onComplete != null) onComplete();
            return;
        }

        tweener.addTweenScaleXY(item, duration, item.localScale, to).tag(item).onComplete((Transform obj) =>
        {
            if (onComplete != null) onComplete();
        });
    }
}
