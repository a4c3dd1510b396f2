using UnityEngine;

// A garage tab listing the current car's wheels, colours, vinyls or neons. A click previews the item on the car
// (and keeps it, if bought); a second click on the previewed item puts back the car's own item.
public abstract class GarageGrid<TItem, TInfo> : GridController where TItem : GarageGridItem<TInfo> where TInfo : class
{
    public static int selectedId;
    public static TItem selectedItem;

    public CarViewController carViewController;

    protected abstract TInfo[] GetItems();
    protected abstract bool IsSupported(CarsInfo.Item car);
    protected abstract bool IsBought(int carId, TInfo info);
    protected abstract int GetSelected(int carId);
    protected abstract void SetSelected(int carId, int id);
    protected abstract TInfo GetCurrent(CarsInfo.Item car);
    protected abstract void Preview(TInfo info);

    public override void OnInit()
    {
        Clear();
        selectedId = 0;
        selectedItem = null;

        var car = Cars.GetCar(UserData.GetCurrentCar());
        if (car != null && IsSupported(car))
        {
            foreach (var info in GetItems())
            {
                var item = CreateItemInstance<TItem>();
                item.Init(dragPanel, info, () => Select(item));
            }
        }

        Refresh();
        UpdateContent();
    }

    private void Select(TItem item)
    {
        int carId = UserData.GetCurrentCar();
        int id = item.GetId();

        if (selectedItem == item && selectedId == id)
        {
            selectedId = 0;
            selectedItem = null;
            Preview(GetCurrent(Cars.GetCar(carId)));
        }
        else
        {
            selectedId = id;
            selectedItem = item;
            if (IsBought(carId, item.info)) SetSelected(carId, id);
            Preview(item.info);
        }

        Refresh();
        if (carViewController != null) carViewController.OnSelectItem();
    }

    private void Refresh()
    {
        int carId = UserData.GetCurrentCar();
        int current = selectedId > 0 ? selectedId : GetSelected(carId);
        for (int i = 0, count = GetCount(); i < count; ++i)
        {
            var item = GetItem<TItem>(i);
            item.Refresh(IsBought(carId, item.info), item.GetId() == current);
        }
    }
}

public abstract class GarageGridItem<TInfo> : GridItem where TInfo : class
{
    public UITexture icon;
    public TInfo info;

    private System.Action onClick;

    public abstract int GetId();
    protected abstract Cost GetCost();
    protected abstract void Show();

    public void Init(WUIDraggablePanel dragPanel, TInfo info, System.Action onClick)
    {
        this.info = info;
        this.onClick = onClick;
        SetDragPanel(dragPanel);
        Show();
    }

    public void Refresh(bool bought, bool selected)
    {
        Init(dragPanel, GetCost(), bought);
        SetSelected(selected);
    }

    public void OnClick()
    {
        if (onClick != null) onClick();
    }
}
