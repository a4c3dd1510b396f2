// The garage tab of the current car's neons.
public class GridNeons : GarageGrid<GridItemNeon, NeonsInfo.Item>
{
    protected override NeonsInfo.Item[] GetItems()
    {
        return Neons.GetItems();
    }

    protected override bool IsSupported(CarsInfo.Item car)
    {
        return car.supportedNeons;
    }

    protected override bool IsBought(int carId, NeonsInfo.Item info)
    {
        return Neons.IsBought(carId, info.id);
    }

    protected override int GetSelected(int carId)
    {
        return UserData.GetNeonSelected(carId);
    }

    protected override void SetSelected(int carId, int id)
    {
        UserData.SetNeonSelected(carId, id);
    }

    protected override NeonsInfo.Item GetCurrent(CarsInfo.Item car)
    {
        int id = UserData.GetNeonSelected(car.id);
        return id != 0 ? Neons.GetItem(id) : null;
    }

    protected override void Preview(NeonsInfo.Item info)
    {
        carViewController.SetNeon(info);
    }
}
