using System;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;
using static ME.SocialService;
using Post = SocialChooserWindowEvent.Info.Type;
using Type = ME.SocialService.Type;

namespace RoadSmash.Tests
{
    // Facebook, friends, sharing, push and the outside links, from the start with the stand-ins
    public class SocialTests
    {
        // friends: the Facebook ids of this device's friends who play (Carol, who does not yet, comes with them)
        static string Start(string data = null, string friends = null)
        {
            data = App.Reset(data);
            Environment.SetEnvironmentVariable("ROADSMASH_FACEBOOK_FRIENDS", friends);
            Environment.SetEnvironmentVariable("ROADSMASH_FACEBOOK_INVITABLE", friends != null ? "Carol" : null);
            FB.Logout();
            Player.Boot.Start();
            Player.Boot.Command("send LoaderWindowEvent.OnContinue");
            return data;
        }

        // a first start with a name, then quit
        static string NewPlayer(string name)
        {
            string data = Start();
            Player.Boot.Command("send ProfileUserControl.OnSaveName " + name);
            Player.Boot.Command("send NewUserWindowEvent.OnSaveUserInfo");
            Until(() => UserData.GetInviteCode().Length > 0);
            Engine.Quit();
            return data;
        }

        // a player who logs in with Facebook: his next start tells the server his id, and his progress is saved (when save)
        static string FacebookPlayer(string name, bool save = true)
        {
            string data = Start(NewPlayer(name));
            Player.Boot.Command("send FacebookLoginWindowEvent.OnLogin");
            Until(() => NSController.requests.Count == 0);
            Engine.Quit();
            NextStart(data, save);
            return data;
        }

        // a start that registers with the server, and saves a change of his progress there when save
        static void NextStart(string data, bool save)
        {
            Start(data);
            Until(() => NSController.instance.IsInited());
            if (save) UserData.AddGold(1);
            Until(() => NSController.requests.Count == 0);
            Engine.Quit();
        }

        // the server answers in real time
        static void Until(Func<bool> done) => App.Until(done, 15);

        static string Screen => Player.Boot.Screen();

        [Fact]
        public void SecondStartNagsToLogInAndOpensTheFriendsGraph()
        {
            Start(NewPlayer("Alex"));
            Assert.Contains("[FacebookLogin]", Screen);

            Player.Boot.Command("send FacebookLoginWindowEvent.OnLogin");
            Assert.True(FB.IsLoggedIn);
            Assert.Equal(1, PlayerPrefs.GetInt("ME.SocialService.Facebook.Auth"));
            Until(() => Screen.Contains("Find: Find by invite code"));
            Assert.DoesNotContain("[FacebookLogin]", Screen);
            Assert.Contains("Graph/Me: Alex", Screen);
            Assert.DoesNotContain("FacebookLogin: Log in", Screen);
        }

        // a free ride: after 40 seconds on the road the friend's car comes as the next traffic car
        static string FriendDrivesBy()
        {
            Player.Boot.Command("send CarShopGoButton.OnClick");
            Player.Boot.Command("send RaceMenuWindowEvent.SelectFreeRide");
            Player.Boot.Command("send FreeRideController.StartRaceFreeRide");
            Player.Boot.Command("wait 2");
            Player.Boot.Command("send LoaderWindowEvent.OnContinue");
            Assert.DoesNotContain("opponentPanel", Player.Boot.Command("wait 30"));
            for (int i = 0; i < 150 && !Screen.Contains("opponentPanel/"); i++) Player.Boot.Command("wait 0.2");
            return Screen.Replace("\r", "");
        }

        [Fact]
        public void AFacebookFriendIsListedAndJoinsTheTrafficWithHisPanelAndTheOthersAreInvited()
        {
            // he logs in with Facebook and quits before any save of his reaches the server
            string alex = FacebookPlayer("Alex", false);
            string id = FB.UserId;

            // she has him and Carol as Facebook friends on her device; he plays, so he is not one to invite though her invitable list names him
            string bea = Start(NewPlayer("Bea"), id);
            string his = (string)System.Text.Json.Nodes.JsonNode.Parse(File.ReadAllText(Path.Combine(alex, "Facebook", "user.json")))["name"];
            Environment.SetEnvironmentVariable("ROADSMASH_FACEBOOK_INVITABLE", "Carol," + his);
            Player.Boot.Command("send FacebookLoginWindowEvent.OnLogin");
            Until(() => Screen.Contains("Graph/FacebookInGameSource(Clone): ") && Screen.Contains("InviteAll: Invite all"));
            Assert.Equal(new[] { "invite_Carol" }, ServerCommon.LoadFriends(ServerCommon.FriendInfo.Type.FacebookOther).Select(f => f.id));
            Player.Boot.Command("send FacebookGraphWindowEvent.InviteAllAction");
            Assert.Contains("Your friends are invited!", Screen);
            // car 0 on the server: the game chooses his car, which comes set up and with his panel
            Assert.Matches(@"opponentPanel/username: Player\n  opponentPanel/car: \S", FriendDrivesBy());
            Engine.Quit();

            // his progress is saved: his own car and name
            NextStart(alex, true);
            Start(bea, id);
            Assert.Contains("opponentPanel/username: Alex\n  opponentPanel/car: Roadster GT", FriendDrivesBy());
        }

        [Fact]
        public void AFriendWhoseDeviceMovedToAnotherAccountLeavesTheGraphWhichStillOpens()
        {
            string alex = FacebookPlayer("Alex");
            string code = UserData.GetInviteCode();

            // Bea joins him by his code, then her device signs in as his Facebook user and moves to his account
            string bea = NewPlayer("Bea");
            Directory.CreateDirectory(Path.Combine(bea, "Facebook"));
            File.Copy(Path.Combine(alex, "Facebook", "user.json"), Path.Combine(bea, "Facebook", "user.json"));
            Start(bea);
            InviteCode.ShowInviteCodeInput(false);
            Player.Boot.Command("send UIInput.set_text " + code);
            Player.Boot.Command("send InviteCodeWindowEvent.OnSave");
            Until(() => Windows.GetWindow(Windows.Type.InviteCode) == null);
            Player.Boot.Command("send FacebookLoginWindowEvent.OnLogin");
            Until(() => NSController.requests.Count == 0);
            Engine.Quit();
            Start(bea);
            Until(() => Windows.GetWindow(Windows.Type.ServerProgress) != null);

            Player.Boot.Command("tap Friends");
            Until(() => Screen.Contains("Find: Find by invite code"));
            Assert.DoesNotContain("No internet connection", Screen);
        }

        [Fact]
        public void FindByCodeShowsTheFriendInTheGraphWithFiltersAndCard()
        {
            Start(NewPlayer("Alex"));
            string code = UserData.GetInviteCode();
            Start(NewPlayer("Bea"));

            Player.Boot.Command("tap Friends");
            Until(() => Screen.Contains("FacebookLogin: Log in with Facebook"));
            var graph = UnityEngine.Object.FindObjectOfType<FacebookGraphWindowEvent>();
            var atlas = typeof(FacebookGraphWindowEvent).GetField("atlas", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            var first = (Texture2D)atlas.GetValue(graph);
            Assert.True(first);
            Player.Boot.Command("send FacebookGraphWindowEvent.FindAction");
            Player.Boot.Command("send UIInput.set_text " + code);
            Player.Boot.Command("send InviteCodeWindowEvent.OnSave");
            Until(() => Screen.Contains("InGameSource(Clone): "));
            // the friends' pictures are packed again, and the first packing is released
            Assert.False(first);
            // the server names the friend as his saved data does
            string name = GameObject.Find("InGameSource(Clone)").GetComponent<UILabel>().text;

            Player.Boot.Command("send FacebookGraphWindowEvent.ToggleFilterInGame");
            Assert.Contains("[ ] In game", Screen);
            Assert.DoesNotContain("InGameSource(Clone)", Screen);
            Player.Boot.Command("send FacebookGraphWindowEvent.ToggleFilterInGame");

            Player.Boot.Command("tap Graph/InGameSource(Clone)");
            Assert.Contains("[FacebookGraphUserInfo]\n  Name: " + name + "\n  Car: Roadster GT\n  VictoryCounter: Victories: 0", Screen.Replace("\r", ""));
        }

        [Fact]
        public void InviteChooserOffersTheValidServicesCopiesTheCodeAndSharesThroughFacebook()
        {
            Start(NewPlayer("Alex"));
            bool ok = false, failed = false;
            WindowsExt.ShowInviteFriends(() => ok = true, () => failed = true, false, "Graph");
            string screen = Screen;
            foreach (string shown in new[] { "FacebookInvite", "Facebook", "Twitter", "SMS", "Email" }) Assert.Contains("Services/" + shown + ":", screen);
            foreach (string hidden in new[] { "Instagram", "PhotoAlbum", "Camera" }) Assert.DoesNotContain("Services/" + hidden + ":", screen);
            Assert.Contains("Code/Value: " + UserData.GetInviteCode(), screen);

            Player.Boot.Command("send SocialChooserWindowEvent.OnCopy");
            Assert.Equal(UserData.GetInviteCode(), ClipboardHelper.clipBoard);

            // the Facebook invite opens the stand-in's friend picker, which has nobody to pick
            Player.Boot.Command("send SocialChooserWindowEvent.SelectFacebookInvite");
            Assert.True(failed);
            Assert.False(UserData.WasAnyInvite());

            failed = false;
            WindowsExt.ShowInviteFriends(() => ok = true, () => failed = true, false, "Graph");
            Player.Boot.Command("send SocialChooserWindowEvent.SelectFacebookShare");
            Assert.True(ok && !failed);
            Assert.True(UserData.WasAnyInvite());
            Assert.Equal(1, UserData.GetSocialCounter(Type.FacebookShare, "Graph"));

            // once a day a service: the Facebook post is gone from the next chooser
            WindowsExt.ShowInviteFriends(null, () => failed = true, false, "Graph");
            Assert.DoesNotContain("Services/Facebook:", Screen);
            Player.Boot.Command("key Escape");
            Windows.GetWindow(Windows.Type.SocialChooser).Hide();
            Assert.True(failed);
        }

        [Fact]
        public void ShareCountersKeepTheDailyAndTotalLimitsPerKeyAndService()
        {
            Start(NewPlayer("Alex"));

            Assert.True(IsValid(Type.Twitter, Post.ShareMessage, false, "K"));
            UserData.AddSocialCounter(Type.Twitter, "K", 1, Post.ShareMessage);
            Assert.False(IsValid(Type.Twitter, Post.ShareMessage, false, "K"));
            Assert.True(IsValid(Type.Twitter, Post.ShareMessage, false, "Other"));
            Assert.True(IsValid(Type.Email, Post.ShareMessage, false, "K"));
            Assert.True(WasAnySocialToday("K"));
            Assert.False(UserData.WasAnyInvite());

            // no key: nothing counted, never limited
            UserData.AddSocialCounter(Type.Email, string.Empty, 9);
            Assert.True(IsValid(Type.Email, Post.ShareMessage));
            Assert.False(UserData.WasAnyInvite());

            // only what needs no installed app, and what the service supports
            Assert.False(IsValid(Type.FacebookShare, Post.ShareMessage, true, "K"));
            Assert.True(IsValid(Type.SMS, Post.Invite, true, "K"));
            Assert.False(IsValid(Type.FacebookInvite, Post.SharePhoto));
            Assert.False(IsValid(Type.Instagram, Post.SharePhoto));
        }

        [Fact]
        public void ContinueForAShareOffersOnlyInstalledServicesAndAMailDoesNotCount()
        {
            Start(NewPlayer("Alex"));
            bool ok = false;
            WindowsExt.ShowShare("Road Smash", "I race", "http://link.example/app", "", _ => ok = true, null, true, "ContinueRaceCounter");
            string screen = Screen;
            Assert.Contains("Services/SMS:", screen);
            Assert.Contains("Services/Email:", screen);
            Assert.DoesNotContain("Services/Facebook:", screen);

            Player.Boot.Command("send SocialChooserWindowEvent.SelectEmail");
            Assert.StartsWith("mailto:?subject=Road%20Smash", Engine.openedUrls.Last());
            Assert.False(ok);
            Assert.Equal(0, UserData.GetSocialCounter(Type.Email, "ContinueRaceCounter"));
        }

        [Fact]
        public void FuelPushIsScheduledWhenFuelIsSpentAndSavedNotificationsReloadAtStart()
        {
            string data = NewPlayer("Alex");
            Start(data);
            Assert.Contains("Push.Comeback.Text", PlayerPrefs.GetString("PushService.Local.Notifications"));
            Assert.DoesNotContain("Push.Fuel.Text", PlayerPrefs.GetString("PushService.Local.Notifications"));

            UserData.SubFuel(1);
            Assert.Contains("Push.Fuel.Text", PlayerPrefs.GetString("PushService.Local.Notifications"));
            PushController.UpdateFuelPush(10, 10);
            Assert.DoesNotContain("Push.Fuel.Text", PlayerPrefs.GetString("PushService.Local.Notifications"));
            Engine.Quit();

            // reloaded, cancelled and scheduled again: once each
            Start(data);
            Assert.Single(PlayerPrefs.GetString("PushService.Local.Notifications").Split("Push.Comeback.Text").Skip(1));
        }

        [Fact]
        public void ItemShareTurnsOnOnceItsConditionHolds()
        {
            Start(NewPlayer("Alex"));
            ItemShareController.TryToUse();
            Assert.False(UserData.IsItemShareEnabled());

            ProfileStatistic.SetValue(ProfileStatisticInfo.Key.FreeRideRaceCount, 3);
            ItemShareController.TryToUse();
            Assert.True(UserData.IsItemShareEnabled());
            Assert.True(UserData.IsShareItemConditionUsed(1));
            Assert.False(UserData.IsShareItemConditionUsed(2));

            UserData.SetItemShareAnswer("Wheels", 1, true);
            ItemShareController.TryToUse();
            Assert.False(UserData.IsItemShareEnabled());
        }

        [Fact]
        public void RateUsMoreGamesLinksAndOffersOpenTheirAddresses()
        {
            string data = NewPlayer("Alex");
            GameServer.Server.AddOffer(7, "Try Tank Raid", "A new game", "http://store.example/tankraid");
            try
            {
                Start(data);
                Until(() => Screen.Contains("Text: Try Tank Raid"));
                Player.Boot.Command("send OffersQueryWindowEvent.OnLoad");
                Assert.Equal("http://store.example/tankraid", Engine.openedUrls.Last());
            }
            finally
            {
                GameServer.Server.Start(GameServer.Server.Port);
            }
            Windows.CloseAllWindows(true);
            Windows.Show(Windows.Type.CarShop);

            Player.Boot.Command("tap Facebook");
            Assert.Equal("http://facebook.com/roadsmash", Engine.openedUrls.Last());
            Player.Boot.Command("tap VK");
            Assert.Equal("http://vk.com/roadsmash", Engine.openedUrls.Last());

            Player.Boot.Command("tap MoreGamesButton");
            Assert.Contains("Grid/Item0002/Caption: Tank Raid", Screen);
            Player.Boot.Command("tap Grid/Item0001");
            Assert.Equal("http://store.example/roadsmash2", Engine.openedUrls.Last());

            WindowsExt.ShowLevelUp(new NewLevelWindowEvent.Info { level = 2 });
            Player.Boot.Command("send RateUsWindowEvent.OnRate");
            Assert.Contains("RateUs/Error: Choose the stars first", Screen);
            Player.Boot.Command("send RateUsWindowEvent.SetStar5");
            Player.Boot.Command("send RateUsWindowEvent.OnRate");
            Assert.Equal("http://goo.gl/P2ihDF", Engine.openedUrls.Last());
            Assert.True(RateUs.IsUsed());
        }
    }
}
