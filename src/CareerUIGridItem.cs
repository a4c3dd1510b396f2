using UnityEngine;

public class CareerUIGridItem : GridItem
{
    public UITexture avatar;
    public UILabel username;
    public UILabel car;
    public UILabel awardCash;
    public UILabel awardGold;

    public void Init(WUIDraggablePanel dragPanel, CareerInfo.Item item, bool won, bool current)
    {
        Init(dragPanel, won ? 1 : 0, !won && !current);
        SetSelected(current);

        UITexture.SetTexture(avatar, item.character.GetAvatarSmall());
        username.text = item.character.GetName();

        var carInfo = Cars.GetCar(Cars.VerifyCarId(item.botInfo != null ? item.botInfo.carId : 1));
        car.text = carInfo != null ? carInfo.fullCaption : string.Empty;

        awardCash.text = Strings.FormatCost(item.award.cashValue);
        awardGold.text = Strings.FormatCost(item.award.goldValue);
    }
}
