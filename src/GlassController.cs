using UnityEngine;
using System.Collections.Generic;

// A car's glass: whole or broken; ResetGlass makes every glass whole again.
public class GlassController : MonoBehaviour
{
    public GameObject whole;
    public GameObject broken;

    private static readonly List<GlassController> items = new List<GlassController>();

    public void OnEnable()
    {
        items.Add(this);
    }

    public void OnDisable()
    {
        items.Remove(this);
    }

    public static void ResetGlass()
    {
        foreach (var item in items)
        {
            if (item.whole != null) item.whole.SetActive(true);
            if (item.broken != null) item.broken.SetActive(false);
        }
    }
}
