using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using GameServer;
using UnityEngine;
using Xunit;

namespace RoadSmash.Tests
{
    // The game server as the game meets it: registration, invite codes, cloud save, news, tops and leagues, offline
    public class ServerTests
    {
        static readonly HttpClient http = new HttpClient();

        static ServerTests()
        {
            if (Server.Port == 0) Environment.SetEnvironmentVariable("ROADSMASH_SERVER", "http://127.0.0.1:" + Server.Start());
        }

        static string Boot(string data = null)
        {
            Engine.Quit();
            data = App.Reset(data);
            Player.Boot.Start();
            return data;
        }

        static string Post(string path, string body)
        {
            var r = http.PostAsync(Server.Url + path, new StringContent(body)).Result;
            return (int)r.StatusCode + " " + r.Content.ReadAsStringAsync().Result;
        }

        static JsonNode Account(string uid)
        {
            return JsonNode.Parse(Post("/admin/state", "{}").Substring(4))["accounts"].AsArray().First(a => a["uids"].AsArray().Any(u => (string)u == uid));
        }

        static JsonArray Top(string key, int league = 10)
        {
            return JsonNode.Parse(http.GetStringAsync(Server.Url + "/cache/leaderboard/tops/" + key + "/" + league).Result).AsArray();
        }

        static string Screen => Player.Boot.Screen();

        [Fact]
        public void RegistrationGivesTheCodeTheCheaterFlagAndTheServerAwards()
        {
            string data = Boot();
            App.Until(() => UserData.GetInviteCode().Length > 0);
            string uid = UserInfo.GetDeviceID();
            Assert.Equal((string)Account(uid)["invite"], UserData.GetInviteCode());
            Assert.False(UserData.IsCheater());

            Server.GrantAward(uid, 0, 500);
            Server.GrantAward(uid, 1, 7);
            Server.GrantAward(uid, 2, 2);
            Server.SetCheater(uid, true);
            Boot(data);
            App.Until(() => Screen.Contains("Car/Value: Muscle V8"));
            Assert.Contains("Cash/Value: 500", Screen);
            Assert.Contains("Gold/Value: 7", Screen);
            Assert.Equal(3500, UserData.GetCash());
            Assert.Equal(23, UserData.GetGold());
            Assert.True(Cars.IsBought(2));
            Assert.True(UserData.IsCheater());

            // taken once: the next start brings none
            Boot(data);
            Player.Boot.Command("send LoaderWindowEvent.OnContinue");
            Assert.Null(Windows.GetWindow(Windows.Type.ServerAward));
            Assert.Equal(3500, UserData.GetCash());
            Player.Boot.Command("tap TopPanel/Profile");
            Assert.Contains("Invite/Code: " + UserData.GetInviteCode(), Screen);
        }

        static void EnterCode(string code)
        {
            Windows.GetWindow(Windows.Type.InviteCode).GetComponentInChildren<ProfileInviteCodeAccept>().input.text = code;
            Player.Boot.Command("send InviteCodeWindowEvent.OnSave");
            App.Until(() => Screen.Contains("Incorrect") || Windows.GetWindow(Windows.Type.InviteCode) == null);
        }

        [Fact]
        public void AFriendJoinsThroughTheInviteCodeAndAWrongCodeIsRefused()
        {
            string inviter = Boot();
            App.Until(() => UserData.GetInviteCode().Length > 0);
            string code = UserData.GetInviteCode();

            Boot();
            App.Until(() => UserData.GetInviteCode().Length > 0);
            InviteCode.ShowInviteCodeInput(false);
            foreach (string wrong in new[] { "ZZZZZZ", UserData.GetInviteCode() })
            {
                EnterCode(wrong);
                Assert.Contains("Incorrect: Wrong invite code", Screen);
            }
            EnterCode(code.ToLower());
            Assert.Null(Windows.GetWindow(Windows.Type.InviteCode));
            Assert.Equal(6000, UserData.GetCash());
            Assert.Equal(21, UserData.GetGold());

            // a second friend joins; the inviter's next start gives the ladder's gifts once and saves to the server
            Boot();
            App.Until(() => UserData.GetInviteCode().Length > 0);
            InviteCode.ShowInviteCodeInput(false);
            EnterCode(code);
            Boot(inviter);
            App.Until(() => UserData.GetFriendsCount() == 2);
            Assert.False(InviteFriends.GetCurrentStack().HasNewAward());
            Assert.Equal(5000, UserData.GetCash());
            App.Until(() => (int?)Account(UserInfo.GetDeviceID())["intKeys"]["UserData#cash"] == 5000);
            Boot(inviter);
            App.Until(() => NSController.instance.IsInited());
            Assert.Equal(5000, UserData.GetCash());
        }

        // a fresh install signs in to Facebook as the first device's user; at its next start the server offers the account's progress
        static void SignInOnANewDevice(string first)
        {
            FB.Logout();
            string data = Boot();
            Directory.CreateDirectory(Path.Combine(data, "Facebook"));
            File.Copy(Path.Combine(first, "Facebook", "user.json"), Path.Combine(data, "Facebook", "user.json"));
            Player.Boot.Command("send LoaderWindowEvent.OnContinue");
            Player.Boot.Command("send NewUserWindowEvent.FacebookLogin");
            App.Until(() => PlayerPrefs.HasKey("dsync"));
            Boot(data);
            App.Until(() => Windows.GetWindow(Windows.Type.ServerProgress) != null);
        }

        [Fact]
        public void CloudSaveIsOfferedOnASecondDeviceAndDecliningReplacesTheServerCopy()
        {
            FB.Logout();
            string first = Boot();
            string uid = UserInfo.GetDeviceID();
            Player.Boot.Command("send LoaderWindowEvent.OnContinue");
            Player.Boot.Command("send NewUserWindowEvent.FacebookLogin");
            // the Facebook user's name comes in
            string name = (string)JsonNode.Parse(File.ReadAllText(Path.Combine(first, "Facebook", "user.json")))["name"];
            Assert.Equal(name, UserData.GetUserName());
            Player.Boot.Command("send ProfileUserControl.OnSaveName Alex");
            App.Until(() => (string)Account(uid)["strKeys"]["UserData#user#name"] == Convert.ToBase64String(Encoding.UTF8.GetBytes("Alex")));
            Boot(first);
            App.Until(() => Account(uid)["social"]["sn1"] != null);

            // a second device signs in to the same account and takes the saved progress, and the award that came with it once
            Server.GrantAward(uid, 0, 500);
            SignInOnANewDevice(first);
            Assert.Contains("Level 1, cash 3000, gold 16, cars 1", Screen);
            Player.Boot.Command("send ServerProgressWindowEvent.OnLoad");
            Assert.Equal("Alex", UserData.GetUserName());
            Assert.Equal(3500, UserData.GetCash());
            Assert.NotNull(Windows.GetWindow(Windows.Type.CarShop));

            // a third declines: he keeps the award that came with the offer, and his next save replaces the server's copy
            Server.GrantAward(uid, 0, 500);
            SignInOnANewDevice(first);
            Player.Boot.Command("send ServerProgressWindowEvent.OnCancel");
            Assert.Equal(name, UserData.GetUserName());
            Assert.Equal(3500, UserData.GetCash());
            UserData.SetUserName("Carl");
            string carl = Convert.ToBase64String(Encoding.UTF8.GetBytes("Carl"));
            App.Until(() => Account(uid)["intKeys"]["Car#1#colors#current"] == null && (string)Account(uid)["strKeys"]["UserData#user#name"] == carl);
        }

        [Fact]
        public void NewsComeFromTheServerAndAreReadInTheirWindow()
        {
            Server.AddNews("Road trip", "Two new cars", "Look", "http://news.example/cars");
            Boot();
            // the garage opens before the news come: the button shows when they do
            Player.Boot.Command("send LoaderWindowEvent.OnContinue");
            App.Until(() => News.GetItems().Length > 0);
            int count = News.GetItems().Length;
            Assert.Equal(count, News.GetUnreadCount());
            Player.Boot.Command("wait 4");
            Assert.Contains("NewsButton/Badge: " + count, Screen);
            Player.Boot.Command("tap NewsButton");
            Assert.Contains("header: Road trip", Screen);
            Assert.Contains("text: Two new cars", Screen);
            Assert.Equal(0, News.GetUnreadCount());
            Assert.DoesNotContain("NewsButton/Badge", Screen);

            Player.Boot.Command("tap Content/Item" + count.ToString("00000"));
            Assert.Contains("http://news.example/cars", Engine.openedUrls);

            // a handler that throws holds up no later answer
            ServerCommon.GetNews(news => throw new InvalidOperationException("handler"));
            NewsInfo[] later = null;
            ServerCommon.GetNews(news => later = news);
            App.Until(() => later != null);
        }

        [Fact]
        public void TopsShowTheLeadersAndMyPlaceByPeriod()
        {
            string key = TopsController.GetKey(RaceController.RaceType.FreeRide, 41);
            Boot();
            Leaderboard.PostResults(key, 900, true, 10);
            App.Until(() => Top(key).Count == 1);
            Boot();
            Leaderboard.PostResults(key, 500, false, 10);
            App.Until(() => Top(key).Count == 2);

            WindowsExt.ShowTops(RaceController.RaceType.FreeRide, 41);
            App.Until(() => TopsWindowEvent.GetMyInfo() != null);
            Assert.Equal(2, TopsWindowEvent.GetMyInfo().place);
            Assert.Contains("Item0002/points: 500", Screen);
            Assert.Contains("ChangeLeague", Screen);

            // yesterday's results are not in today's top
            Server.Clock = () => DateTime.UtcNow.AddDays(1);
            try
            {
                Player.Boot.Command("send TopsFilters.SelectDay");
                App.Until(() => TopsWindowEvent.GetMyInfo() != null);
                Assert.DoesNotContain("Content/Item0001", Screen);
                Assert.Equal(1, TopsController.GetFilterIndex(key));
            }
            finally
            {
                Server.Clock = () => DateTime.UtcNow;
            }
        }

        [Fact]
        public void TheLeagueExamMovesTheWinnerUpOnceADay()
        {
            string key = TopsController.GetKey(RaceController.RaceType.FreeRide, 42);
            Boot();
            WindowsExt.ShowTops(RaceController.RaceType.FreeRide, 42);
            App.Until(() => TopsWindowEvent.GetMyInfo() != null);

            foreach (int opponentPoints in new[] { 800, 100 })
            {
                TopsController.RegisterFreeRideExam();
                var me = UserData.GetPlayerInfo();
                me.points = 300;
                FreeRide.roomInfo = new ServerCommon.RoomItem(me, new ServerCommon.PlayerInfo("Bot", null, 1, 0, 0, 0, 0, opponentPoints, true)) { completed = true };
                RaceController.onEndShow();
                Player.Boot.Command("wait 1");
            }
            Assert.Contains("Failed: Exam failed", Screen);
            Assert.Contains("Success: Exam passed", Screen);
            Assert.Equal(9, UserData.GetTopsLeagueIndex(key));
            App.Until(() => Top(key, 9).Count == 1);

            Player.Boot.Command("send TopsWindowEvent.TryToChangeLeague");
            Assert.Null(Windows.GetWindow(Windows.Type.TopsExam));
            Player.Boot.Command("send TopsLeaguesTabsGrid.Select 9");
            Player.Boot.Command("send TopsWindowEvent.TryToChangeLeague");
            Assert.Contains("ExamWasToday: One exam a day", Screen);
        }

        [Fact]
        public void OfflineTheGamePlaysAndQueuedRequestsAreSentLater()
        {
            int port = Server.Port;
            string state = Path.Combine(Path.GetTempPath(), "roadsmash-tests", Guid.NewGuid().ToString("N") + ".json");
            Server.Start(port, state);
            string data = Boot();
            App.Until(() => UserData.GetInviteCode().Length > 0);
            Server.Stop();
            try
            {
                string key = TopsController.GetKey(RaceController.RaceType.Missions, 43, 1);
                Server.GrantAward(UserInfo.GetDeviceID(), 0, 555);
                Boot(data);
                Assert.False(NSController.instance.IsInited());
                Player.Boot.Command("send LoaderWindowEvent.OnContinue");
                Assert.NotNull(Windows.GetWindow(Windows.Type.CarShop));
                Leaderboard.PostResults(key, 700, true, 10);
                App.Until(() => PlayerPrefs.HasKey("SendagainManager.queue"));

                Server.Start(port, state);
                App.Until(() => NSController.instance.IsInited() && Top(key).Count == 1);
                Assert.Equal(700, (int)Top(key)[0]["points"]);
                // the award granted while the game was offline comes with the late registration
                App.Until(() => UserData.GetCash() == 3555);
            }
            finally
            {
                Server.Start(port);
            }
        }

        [Fact]
        public void AnEmptyAnswerToTheFirstRequestIsAskedAgainLater()
        {
            int port = Server.Port;
            Server.Stop();
            // for a while the server's address answers every request with an empty body
            var empty = new System.Net.HttpListener();
            empty.Prefixes.Add(Server.Url + "/");
            empty.Start();
            new Thread(() => { try { while (true) empty.GetContext().Response.Close(); } catch (Exception) { } }) { IsBackground = true }.Start();
            try
            {
                Boot();
                Assert.False(NSController.instance.IsInited());
            }
            finally
            {
                empty.Close();
                Server.Start(port);
            }
            App.Until(() => NSController.instance.IsInited());
        }

        [Fact]
        public void TheEnvelopeIsSignedAndTheServerRefusesABadHash()
        {
            string b64 = Convert.ToBase64String(Encoding.UTF8.GetBytes("{\"cmd\": \"register\", \"uid\": \"envelope\", \"v\": \"100\"}"));
            string hash = Crypto.GetMd5(b64 + "REQUEST_SIGN_SALT");
            Assert.Equal(Server.Md5(b64 + "REQUEST_SIGN_SALT"), hash);
            Assert.StartsWith("403", Post("/data", new string('0', 32) + "\n100\n" + b64));

            var reply = JsonNode.Parse(Post("/data", hash + "\n100\n" + b64).Substring(4));
            Assert.Equal((string)reply["hash"], Crypto.GetMd5((string)reply["data"] + "RESPONSE_HASH_SALT"));
        }
    }
}
