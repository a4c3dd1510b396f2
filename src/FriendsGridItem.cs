using UnityEngine;

public class FriendsGridItem : GridItem
{
    public UITexture avatar;
    public UILabel username;
    public UILabel car;
    public GameObject friendContainer;
    public GameObject emptyContainer;
    public GameObject awardGotContainer;

    public void Init(ServerCommon.PlayerInfo info, bool awardGot = false)
    {
        friendContainer.SetActive(info != null);
        emptyContainer.SetActive(info == null);
        if (awardGotContainer != null) awardGotContainer.SetActive(info != null && awardGot);

        if (info == null) return;

        UITexture.SetTexture(avatar, info.avatar);
        username.text = info.username;
        var carInfo = Cars.GetCar(info.carId);
        if (car != null) car.text = carInfo != null ? carInfo.fullCaption : string.Empty;
    }
}
