using UnityEngine;

// One of the current car's wheels in the garage tab.
public class GridItemWheel : GarageGridItem<WheelsInfo.Item>
{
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
    }
}
