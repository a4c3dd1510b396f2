using UnityEngine;

public class TopsItem : GridItem
{
    public UILabel place;
    public UILabel username;
    public UILabel points;
    public UITexture avatar;
    public GameObject myContainer;
    public GameObject placeUpContainer;
    public GameObject placeDownContainer;

    public void Init(Leaderboard.LeaderboardItem item)
    {
        var info = item.info;

        place.text = item.place.ToString();
        username.text = info.username;
        points.text = Strings.FormatCost(info.points);
        UITexture.SetTexture(avatar, info.avatar);

        if (myContainer != null) myContainer.SetActive(info.uid == UserInfo.GetDeviceID());
        if (placeUpContainer != null) placeUpContainer.SetActive(item.place < item.previousPlace);
        if (placeDownContainer != null) placeDownContainer.SetActive(item.place > item.previousPlace);
    }
}
