using UnityEngine;

public class FriendsGrid : GridController
{
    public GameObject noContent;

    public override void OnInit()
    {
        Clear();

        ServerCommon.GetFriends((inGame, facebookInGame, facebookOther) => {

            if (this == null) return;

            Clear();
            foreach (var friend in inGame)
            {
                CreateItemInstance<FriendsGridItem>().Init(friend.info);
            }
            foreach (var friend in facebookInGame)
            {
                CreateItemInstance<FriendsGridItem>().Init(friend.info);
            }
            if (noContent != null) noContent.SetActive(inGame.Length + facebookInGame.Length == 0);
            UpdateContent();

        }, () => {

            if (this == null) return;

            if (noContent != null) noContent.SetActive(true);

        });
    }
}
