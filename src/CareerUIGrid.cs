using UnityEngine;

public class CareerUIGrid : GridController
{
    public void Init(CareerInfo careerInfo)
    {
        Clear();

        Career.itemInfo = null;
        Career.opponent = null;
        Career.maxIndex = 0;

        if (careerInfo == null || careerInfo.GetItems() == null || careerInfo.GetItems().Length == 0) return;

        var items = careerInfo.GetItems();
        Career.maxIndex = items.Length - 1;

        var index = Mathf.Clamp(UserData.GetCarierIndex(Career.mapInfo.id), 0, Career.maxIndex);
        Career.itemInfo = items[index];
        Career.opponent = CreateOpponent(items[index]);

        for (int i = 0; i < items.Length; ++i)
        {
            var item = CreateItemInstance<CareerUIGridItem>();
            item.Init(dragPanel, items[i], i < index, i == index);
        }

        UpdateContent();
    }

    static ServerCommon.PlayerInfo CreateOpponent(CareerInfo.Item item)
    {
        var carId = Cars.VerifyCarId(item.botInfo != null ? item.botInfo.carId : 1);
        return new ServerCommon.PlayerInfo(item.character.GetName(), item.character.GetAvatarSmall(), carId,
                                           Vinyls.GetRandomId(), Colors.GetRandomId(), Wheels.GetRandomId(), Neons.GetRandomId(),
                                           0, false, 0, 0);
    }
}
