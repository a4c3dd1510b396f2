using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using GameServer;
using UnityEngine;
using Xunit;
using static Player.Boot;

namespace RoadSmash.Tests
{
    // Multiplayer duels as a player meets them: the game boots as one player, the test plays the rival over the server
    public class MultiplayerTests
    {
        static readonly HttpClient http = new HttpClient();

        static MultiplayerTests()
        {
            if (Server.Port == 0) Environment.SetEnvironmentVariable("ROADSMASH_SERVER", "http://127.0.0.1:" + Server.Start());
        }

        // a new player comes to a fresh server: once the last player's queued requests are sent, no one matching, no rooms
        static string Boot(string data = null)
        {
            bool fresh = data == null;
            Engine.Quit();
            data = App.Reset(data);
            Start();
            App.Until(() => NSController.requests.Count == 0);
            if (fresh) Server.Start(Server.Port);
            Command("send LoaderWindowEvent.OnContinue");
            return data;
        }

        // the rival's own signed request to the data server
        static JsonNode Rival(string cmd, string uid, string args = "")
        {
            string json = "{\"cmd\": \"" + cmd + "\", \"uid\": \"" + uid + "\", \"MP\": \"roadsmash.100\", \"map\": \"1\", \"type\": \"0\", \"v\": \"100\"" + args + "}";
            string b64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(json));
            var r = http.PostAsync(Server.Url + "/data", new StringContent(Server.Md5(b64 + "REQUEST_SIGN_SALT") + "\n100\n" + b64)).Result;
            return JsonNode.Parse(r.Content.ReadAsStringAsync().Result);
        }

        static string OpenTab()
        {
            Command("send CarShopGoButton.OnClick");
            Command("send RaceMenuWindowEvent.SelectMultiplayer");
            App.Until(() => Screen().Contains("Players online") && Screen().Contains("Games online"));
            return Screen();
        }

        static string Profile(bool vip = false) => ", \"player\": {\"name\": \"Rita\", \"car\": 2, \"vip\": " + (vip ? "true" : "false") + "}";

        // the rival matches, once a second as the game does, until the game's player is his opponent
        static string Match(bool vip = false)
        {
            string rival = "rival" + Guid.NewGuid().ToString("N");
            App.Until(() => { Command("wait 1"); return Rival("match", rival, Profile(vip))["roomId"] != null; });
            App.Until(() => Screen().Contains("Info/Name: Rita"));
            return rival;
        }

        static string Post(string rival, string room, int points, bool finished)
        {
            return Rival("postresults", rival, ", \"roomId\": \"" + room + "\", \"points\": \"" + points + "\", \"finished\": \"" + (finished ? "true" : "false") + "\"").ToJsonString();
        }

        // the card's button, the race loader, and the starting window until the server has the room
        static string Race()
        {
            string rival = Match();
            Command("send MultiplayerController.StartRaceMultiplayer");
            // the versus intro shows the opponent's car from his profile
            App.Until(() => Screen().Contains("OpponentCar/opponentScores/username: Rita"));
            Assert.Contains("OpponentCar/opponentCarCaption: Muscle V8", Screen());
            Command("send MultiplayerOpponentCar.OnContinue");
            App.Until(() => Windows.GetWindow(Windows.Type.MultiplayerStarting) != null);
            App.Until(() => RaceController.IsStarted());
            Assert.Null(Windows.GetWindow(Windows.Type.MultiplayerStarting));
            return rival;
        }

        static void Quit()
        {
            Command("send ShowSettingsAndPauseGameOnClick.OnClick");
            Command("send Window.Hide");
            Command("send PauseGameWindowEvent.OnQuit");
            Command("wait 4");
        }

        static int Stat(ProfileStatisticInfo.Key key) => ProfileStatistic.GetRawValue(key);

        [Fact]
        public void TheTabShowsWhoIsOnlineAndTheEntryFeeAndShortOfMoneyTheShop()
        {
            Boot();
            string screen = OpenTab();
            Assert.Contains("Header: Downtown", screen);
            Assert.Contains("Stats/Games: Games online: 0", screen);
            App.Until(() => Screen().Contains("Stats/Players: Players online: 1"));
            Assert.Contains("Opponent/Fee/Cash: 100", Screen());

            Command("send MultiplayerController.MoveNext");
            Assert.Contains("Locked/Level: Opens at level 3", Screen());

            UserData.SubCash(2950);
            Command("send MultiplayerController.MovePrev");
            screen = Screen();
            Assert.Contains("NoMoney: Not enough money", screen);
            Assert.Contains("NoMoney/Cost/Cash: 100", screen);
            Assert.DoesNotContain("Searching", screen);
            Command("send MultiplayerOpponentItem.Buy");
            Assert.NotNull(Windows.GetWindow(Windows.Type.ShopItem));
        }

        [Fact]
        public void TheCountsArePolledOnceWhateverTheMapChangesAndARetryConnectsOnceTheServerIsBack()
        {
            Boot();
            OpenTab();
            // frames with real time for the answers between them
            void Slow(int frames) { for (int i = 0; i < frames; i++) { Engine.Step(1); Thread.Sleep(20); } }
            int polls = 0;
            Server.Log = line => { if (line.EndsWith(" getplayersonline")) Interlocked.Increment(ref polls); };
            try
            {
                // the map chosen again while its counts are still asked for: one poll goes on, two seconds after each answer
                for (int i = 0; i < 4; i++) Command("send MultiplayerController.MovePrev");
                Slow(120);
                polls = 0;
                Slow(150);
                Assert.InRange(polls, 1, 3);
            }
            finally
            {
                Server.Log = null;
            }

            // the server goes away; a retry fails, and a second retry once it is back connects though the first's answer comes after it
            int port = Server.Port;
            Server.Stop();
            try
            {
                App.Until(() => Screen().Contains("Error: No connection to the server") && NSController.requests.Count == 0);
                UnityEngine.Object.FindObjectOfType<MultiplayerController>().Connect();
                // its ping fails on the network thread; the answer waits for a frame
                App.Until(() => SpinWait.SpinUntil(() => NSController.requests.Count == 0, 500));
            }
            finally
            {
                Server.Start(port);
            }
            Command("send MultiplayerController.Connect");
            App.Until(() => Screen().Contains("Players online") && Screen().Contains("Games online"));
        }

        [Fact]
        public void MatchingShowsTheOpponentsCardAndLeavingTheTabStopsIt()
        {
            Boot();
            OpenTab();
            Match(true);
            string screen = Screen();
            Assert.Contains("Info/Car: Muscle V8", screen);
            Assert.Contains("Info/VIP: VIP", screen);
            Assert.Contains("Card/Go: Race", screen);

            // another map and back: searching again; once the tab is left the player asks no more, a rival later waits alone
            Command("send MultiplayerController.MoveNext");
            Command("send MultiplayerController.MovePrev");
            Assert.Contains("Card/Searching", Screen());
            Command("send RaceMenuWindowEvent.SelectFreeRide");
            Assert.Equal(Multiplayer.MultiplayerState.None, Multiplayer.GetMultiplayerState());
            App.Until(() => NSController.requests.Count == 0);
            Server.Clock = () => DateTime.UtcNow.AddSeconds(10);
            try
            {
                Command("wait 3");
                App.Until(() => NSController.requests.Count == 0);
                Assert.Null(Rival("match", "late" + Guid.NewGuid().ToString("N"))["roomId"]);
            }
            finally
            {
                Server.Clock = () => DateTime.UtcNow;
            }
        }

        [Fact]
        public void ALonePlayerIsMatchedWithOneWhoFinishedTheMapBefore()
        {
            Boot();
            // two rivals duel; Rita finishes with 800 points
            string other = "rival" + Guid.NewGuid().ToString("N"), rita = "rival" + Guid.NewGuid().ToString("N");
            Rival("match", other);
            string room = (string)Rival("match", rita, Profile())["roomId"];
            Post(rita, room, 800, true);

            OpenTab();
            App.Until(() => Screen().Contains("Info/Name: Rita"));
            Command("send MultiplayerController.StartRaceMultiplayer");
            App.Until(() => Screen().Contains("OpponentCar/opponentScores/username: Rita"));
            Command("send MultiplayerOpponentCar.OnContinue");
            App.Until(() => Screen().Contains("MultiplayerModule/Opponent/Score: 800") && Screen().Contains("Opponent/Finished: Finished"));
        }

        [Fact]
        public void ADuelIsRacedAgainstTheOpponentsPointsAndTheWinnerIsPaidOnce()
        {
            string data = Boot();
            OpenTab();
            string rival = Race();
            Assert.Equal(2900, UserData.GetCash());
            Assert.Equal(9, UserData.GetFuel());
            Assert.Contains("MultiplayerModule/Opponent/Name: Rita", Screen());

            string room = Multiplayer.roomInfo.roomId;
            Post(rival, room, 700, false);
            App.Until(() => Screen().Contains("MultiplayerModule/Opponent/Score: 700"));
            GameEventsController.AddPoints(2000);
            Post(rival, room, 900, true);
            App.Until(() => Screen().Contains("Opponent/Finished: Finished"));

            Quit();
            int points = Multiplayer.roomInfo.my.points, cash = 2900 + points / 20 + 200;
            string screen = Screen();
            Assert.Contains("Won: You won!", screen);
            Assert.Contains("Won/Award/Cash: 200", screen);
            Assert.Contains("Opponent/Points: 900", screen);
            Assert.Equal(cash, UserData.GetCash());
            Assert.Equal(1, Stat(ProfileStatisticInfo.Key.MultiplayerSuccessCount));

            // the next start pays nothing more, and the game is in the last games
            Boot(data);
            Command("wait 6");
            Assert.Equal(cash, UserData.GetCash());
            screen = OpenTab();
            Assert.Contains("LastGames/Grid/Item0001/My: " + Strings.FormatCost(points, false), screen);
            Assert.Contains("LastGames/Grid/Item0001/Points: 900", screen);
        }

        [Fact]
        public void TheFinishWaitsForTheOpponentAndARoomClosedWhileAwayIsSettledLater()
        {
            string data = Boot();
            OpenTab();
            string rival = Race();
            Quit();
            Assert.Contains("Waiting: Waiting for the opponent to finish", Screen());
            // a draw is lost
            int points = Multiplayer.roomInfo.my.points, cash = 2900 + points / 20;
            Post(rival, Multiplayer.roomInfo.roomId, points, true);
            App.Until(() => Screen().Contains("Lost: You lost"));
            Assert.Equal(cash, UserData.GetCash());
            Assert.Equal(1, Stat(ProfileStatisticInfo.Key.MultiplayerFailedCount));

            // a second duel: the player leaves the finish screen and the game; the rival finishes after
            Command("tap Next");
            App.Until(() => Screen().Contains("Players online") && Screen().Contains("Games online"));
            rival = Race();
            string room = Multiplayer.roomInfo.roomId;
            GameEventsController.AddPoints(600);
            Quit();
            points = Multiplayer.roomInfo.my.points;
            cash = UserData.GetCash() + 200;
            Command("tap Next");
            Engine.Quit();
            Post(rival, room, points - 1, true);
            Boot(data);
            App.Until(() => Stat(ProfileStatisticInfo.Key.MultiplayerSuccessCount) == 1);
            Assert.Equal(cash, UserData.GetCash());
            Assert.Equal(1, Stat(ProfileStatisticInfo.Key.MultiplayerFailedCount));
        }
    }
}
