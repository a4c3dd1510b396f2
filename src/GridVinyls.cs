// The garage tab of the current car's vinyls.
public class GridVinyls : GarageGrid<GridItemVinyl, VinylsInfo.Item>
{
    protected override VinylsInfo.Item[] GetItems()
    {
        return Vinyls.GetItems();
    }

    protected override bool IsSupported(CarsInfo.Item car)
    {
        return car.supportedVinyls;
    }

    protected override bool IsBought(int carId, VinylsInfo.Item info)
    {
        return Vinyls.IsBought(carId, info.id);
    }

    protected override int GetSelected(int carId)
    {
        return UserData.GetVinylSelected(carId);
    }

    protected override void SetSelected(int carId, int id)
    {
        UserData.SetVinylSelected(carId, id);
    }

    protected override VinylsInfo.Item GetCurrent(CarsInfo.Item car)
    {
        int id = UserData.GetVinylSelected(car.id);
        return Vinyls.GetItem(id != 0 ? id : car.defaultVinylId);
    }

    protected override void Preview(VinylsInfo.Item info)
    {
        carViewController.SetVinyl(info);
    }
}
