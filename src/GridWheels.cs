// The garage tab of the current car's wheels.
public class GridWheels : GarageGrid<GridItemWheel, WheelsInfo.Item>
{
    protected override WheelsInfo.Item[] GetItems()
    {
        return Wheels.GetItems();
    }

    protected override bool IsSupported(CarsInfo.Item car)
    {
        return car.supportedWheels;
    }

    protected override bool IsBought(int carId, WheelsInfo.Item info)
    {
        return Wheels.IsBought(carId, info.id);
    }

    protected override int GetSelected(int carId)
    {
        return UserData.GetWheelSelected(carId);
    }

    protected override void SetSelected(int carId, int id)
    {
        UserData.SetWheelSelected(carId, id);
    }

    protected override WheelsInfo.Item GetCurrent(CarsInfo.Item car)
    {
        int id = UserData.GetWheelSelected(car.id);
        return id != 0 ? Wheels.GetItem(id) : car.defaultWheel;
    }

    protected override void Preview(WheelsInfo.Item info)
    {
        carViewController.SetWheels(info);
    }
}
