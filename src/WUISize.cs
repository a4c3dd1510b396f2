using UnityEngine;

// Gives the content of a WUIDraggablePanel a fixed extent instead of the extent of its widgets.
public class WUISize : MonoBehaviour
{
    public Bounds sizeBounds;
}
