using UnityEngine;

// One of the current car's colours in the garage tab.
public class GridItemColor : GarageGridItem<ColorsInfo.Item>
{
    public UISprite colorSprite;

    public override int GetId()
    {
        return info.id;
    }

    protected override Cost GetCost()
    {
        return info.cost;
    }

    protected override void Show()
    {
        UITexture.SetTexture(icon, info.GetIcon());
        if (colorSprite != null) colorSprite.color = info.color;
    }
}
