using UnityEngine;

// Places every anchor of the open UI again, parents before children.
public static class UIAnchorTree
{
    public static void Reposition()
    {
        foreach (var root in UIRoot.list.ToArray())
        {
            if (root == null) continue;
            foreach (var anchor in root.GetComponentsInChildren<UIAnchor>())
            {
                anchor.Reposition();
            }
        }
    }
}
