public class InviteFriendsGrid : GridController
{
    public override void OnInit()
    {
        Clear();

        var items = InviteFriends.GetCurrentStack().GetItems();
        for (int i = 0; i < items.Length; ++i)
        {
            var item = CreateItemInstance<FriendsGridItem>();
            item.Init(items[i].GetPlayerInfo(), UserData.IsInviteFriendsAwardGot(i));
        }

        UpdateContent();
    }
}
