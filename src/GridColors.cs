// The garage tab of the current car's colours.
public class GridColors : GarageGrid<GridItemColor, ColorsInfo.Item>
{
    protected override ColorsInfo.Item[] GetItems()
    {
        return Colors.GetItems();
    }

    protected override bool IsSupported(CarsInfo.Item car)
    {
        return car.supportedColors;
    }

    protected override bool IsBought(int carId, ColorsInfo.Item info)
    {
        return Colors.IsBought(carId, info.id);
    }

    protected override int GetSelected(int carId)
    {
        return UserData.GetColorSelected(carId);
    }

    protected override void SetSelected(int carId, int id)
    {
        UserData.SetColorSelected(carId, id);
    }

    protected override ColorsInfo.Item GetCurrent(CarsInfo.Item car)
    {
        int id = UserData.GetColorSelected(car.id);
        return Colors.GetItem(id != 0 ? id : car.defaultColorId);
    }

    protected override void Preview(ColorsInfo.Item info)
    {
        if (info != null) carViewController.SetColor(info);
    }
}
