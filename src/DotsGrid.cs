using UnityEngine;
using System.Collections.Generic;

// A row of page dots; the selected page's dot is lit.
public class DotsGrid : MonoBehaviourExt
{
    public UISprite source;
    public Grid grid;
    public string selectedSprite = "dot_selected";
    public string normalSprite = "dot";

    private readonly List<UISprite> dots = new List<UISprite>();

    public void OnInit(int count)
    {
        foreach (var dot in dots)
        {
            if (dot == null) continue;
            grid.RemoveGridItem(dot.transform);
            Destroy(dot.gameObject);
        }
        dots.Clear();

        for (int i = 0; i < count; ++i)
        {
            var dot = GameObject.Instantiate<UISprite>(source);
            dot.name = "Dot" + i.ToString("00");
            grid.AddGridItem(dot.transform);
            dots.Add(dot);
        }

        grid.UpdateGrid();
        Select(0);
    }

    public void Select(int index)
    {
        for (int i = 0; i < dots.Count; ++i)
        {
            dots[i].spriteName = i == index ? selectedSprite : normalSprite;
        }
    }
}
