using UnityEngine;

public static class GameObjectExt
{
    // Sets the layer of the object and all its children
    public static void SetLayers(GameObject root, int layer)
    {
        if (root == null) return;
        root.layer = layer;
        var transform = root.transform;
        for (int i = 0; i < transform.childCount; ++i)
        {
            SetLayers(transform.GetChild(i).gameObject, layer);
        }
    }
}
