using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static Player.Boot;

namespace RoadSmash.Tests
{
    // The race as a player meets it: race menu, a free ride down the road, crash and continue, pause, finish and fuel
    public class RaceTests
    {
        static string Boot(string data = null)
        {
            data = App.Reset(data);
            Start();
            Command("send LoaderWindowEvent.OnContinue");
            return data;
        }

        static void OpenFreeRide()
        {
            Command("send CarShopGoButton.OnClick");
            Command("send RaceMenuWindowEvent.SelectFreeRide");
        }

        static void StartFreeRide()
        {
            OpenFreeRide();
            Command("send FreeRideController.StartRaceFreeRide");
            Command("wait 2");
            Command("send LoaderWindowEvent.OnContinue");
        }

        static void Crash(float wait)
        {
            GlobalEvents.OnPlayerCarCrash.Call(PlayerCar.GetCar());
            Command("wait " + wait);
        }

        static void QuitFromPause()
        {
            Command("send ShowSettingsAndPauseGameOnClick.OnClick");
            Command("send Window.Hide");
            Command("send PauseGameWindowEvent.OnQuit");
            Command("wait 4");
        }

        [Fact]
        public void RaceMenuRemembersTheTabAndLocksMapsByLevel()
        {
            Boot();
            OpenFreeRide();
            Assert.Equal(2, PlayerPrefs.GetInt("RaceMenu.selectedIndex", 1));
            string screen = Screen();
            Assert.Contains("Tabs/FreeRide/Selected: [Free Ride]", screen);
            Assert.Contains("Header: Downtown", screen);
            Assert.Contains("Content/Start: Start", screen);

            Command("send FreeRideController.MoveNext");
            screen = Screen();
            Assert.Contains("Header: Highway", screen);
            Assert.Contains("Locked/Level: Opens at level 3", screen);
            Assert.DoesNotContain("Content/Start", screen);

            Command("send Window.Hide");
            Command("send CarShopGoButton.OnClick");
            Assert.Contains("[Free Ride]", Screen());
        }

        [Fact]
        public void FreeRideDrivesDownTheRoadAmongTrafficAndSteersByTiltOrTouchWheel()
        {
            Boot();
            OpenFreeRide();
            Command("send FreeRideController.StartRaceFreeRide");
            Assert.Equal(9, UserData.GetFuel());
            LoaderWindowEvent loader = Windows.GetWindow(Windows.Type.Loader).GetComponent<LoaderWindowEvent>();
            Command("wait 2");
            Assert.Equal(1f, loader.fillSprite.fillAmount);
            Command("send LoaderWindowEvent.OnContinue");
            Assert.Contains("FreeRideModule/Opponent/Name:", Screen());
            Assert.True(TrafficGenerator.instance.instances.Count > 0);
            float[] lanes = RaceController.GetLanesInfo().lanes.Select(l => l.shift).ToArray();
            Assert.All(TrafficGenerator.instance.instances, t => Assert.Contains(lanes, s => Mathf.Abs(s - t.GetCar().shift) < 0.5f));
            // every lane knows its neighbours, the last one too
            TrafficLanesInfo.TrafficLane[] road = RaceController.GetLanesInfo().lanes;
            Assert.Same(road[road.Length - 2], road[road.Length - 1].leftLane);
            // an in-race dialog turns the collisions off and on again
            GlobalEvents.OnSetCollisionsActive.Call(false);
            GlobalEvents.OnSetCollisionsActive.Call(true);
            Assert.All(TrafficGenerator.instance.instances, t => Assert.True(t.GetCollisionListener().enabled));

            Command("wait 16");
            Car car = PlayerCar.GetCar();
            Assert.True(RaceController.IsStarted());
            Assert.Equal(50f, car.speed, 1);
            Assert.True(car.transform.position.z > 400f);
            // the road goes on ahead and the blocks left behind went back to the pool
            RoadBlock[] blocks = UnityEngine.Object.FindObjectsOfType<RoadBlock>();
            Assert.True(blocks.Length <= 3);
            Assert.Contains(blocks, b => b.transform.position.z > car.transform.position.z);

            Command("steer 1");
            Assert.True(car.shift > 2f);
            // the sun keeps its place beside the camera
            SunController sun = UnityEngine.Object.FindObjectOfType<SunController>();
            Assert.True(sun.gameCamera.position.x > 1f);
            Assert.Equal(sun.gameCamera.position.x + sun.offset.x, sun.sunTransform.position.x, 3);
            Command("steer -1");
            Command("wait 0.5");
            Assert.True(car.targetShift < car.shift);

            // the touch wheel, chosen in the settings, is held where it is steered
            Command("send ShowSettingsAndPauseGameOnClick.OnClick");
            Command("tap ControlType");
            Command("send Window.Hide");
            Command("send Window.Hide");
            float shift = car.shift;
            Command("steer 1");
            Assert.True(car.shift > shift + 2f);
        }

        [Fact]
        public void CrashContinuesFreeThenForGoldThenForAVideoAndGivingUpEndsTheRace()
        {
            Boot();
            StartFreeRide();
            Command("wait 4");

            // the car's one bonus life: no window, the race goes on
            Crash(3);
            Assert.Null(Windows.GetWindow(Windows.Type.ContinueRace));
            Assert.Equal(1, RaceController.GetCurrentRaceTry());
            Assert.True(PlayerCar.GetCar().enabled);
            Assert.Contains("LifesModule/Lifes: 0/1", Screen());

            Command("wait 2");
            UserData.SubGold(7);
            Crash(2);
            // short of gold on an early try: the video is offered beside the gold
            Assert.Contains("Buttons/Video: Watch a video", Screen());
            Assert.Contains("Buttons/Pay/Cost: 1", Screen());
            float crashedAt = PlayerCar.GetCar().transform.position.z;
            Command("send ContinueRaceWindowEvent.OnContinue");
            Command("wait 1");
            Assert.Equal(8, UserData.GetGold());
            Assert.True(PlayerCar.GetCar().enabled);
            Assert.True(PlayerCar.GetCar().transform.position.z < crashedAt);
            Assert.True(RaceController.IsStarted() && !RaceController.IsPaused());

            Command("wait 2");
            Crash(2);
            Assert.Contains("Buttons/Pay/Cost: 2", Screen());
            Command("send ContinueRaceWindowEvent.OnVideo");
            Command("wait 1");
            Assert.Equal(8, UserData.GetGold());
            Assert.True(PlayerCar.GetCar().enabled && RaceController.IsStarted() && !RaceController.IsPaused());

            Command("wait 2");
            Crash(2);
            Assert.Contains("Buttons/Pay/Cost: 3", Screen());
            Command("wait 6");
            Assert.True(RaceController.IsStopped());
            Assert.NotNull(Windows.GetWindow(Windows.Type.CarShop));
            Assert.Contains("Lost: You lost", Screen());
        }

        [Fact]
        public void ShortOfGoldACrashContinuesForAShareThroughTheFacebookApp()
        {
            Boot();
            Environment.SetEnvironmentVariable("ROADSMASH_INSTALLED_APPS", "com.facebook.katana");
            UserData.SubGold(7);
            StartFreeRide();
            Command("wait 4");
            Crash(3);
            Command("wait 2");
            Crash(2);
            Assert.Contains("Buttons/Share: Share", Screen());
            Command("send ContinueRaceWindowEvent.OnShare");
            Assert.Contains("Services/Facebook: Facebook", Screen());
            Command("send SocialChooserWindowEvent.SelectFacebookShare");
            Command("wait 1");
            Assert.True(PlayerCar.GetCar().enabled && RaceController.IsStarted() && !RaceController.IsPaused());
            Assert.Equal(9, UserData.GetGold());
            Assert.Equal(1, UserData.GetSocialCounter(ME.SocialService.Type.FacebookShare, "ContinueRaceCounter"));
        }

        [Fact]
        public void PauseStopsTheRaceAndQuitEndsIt()
        {
            Boot();
            StartFreeRide();
            Command("send ShowSettingsAndPauseGameOnClick.OnClick");
            Assert.Equal(0f, Time.timeScale);
            float z = PlayerCar.GetCar().transform.position.z;
            Command("wait 1");
            Assert.Equal(z, PlayerCar.GetCar().transform.position.z);
            Command("send Window.Hide");
            Command("send Window.Hide");
            Assert.Equal(1f, Time.timeScale);
            Assert.True(PlayerCar.GetCar().transform.position.z > z);

            // nothing of the ended race runs on: no exception in the game's log
            TextWriter stderr = Console.Error, log = new StringWriter();
            Console.SetError(log);
            try { QuitFromPause(); } finally { Console.SetError(stderr); }
            Assert.DoesNotContain("Exception:", log.ToString());
            Assert.True(RaceController.IsStopped());
            Assert.Equal(1f, Time.timeScale);
            Assert.NotNull(Windows.GetWindow(Windows.Type.FinishScreenFreeRide));
        }

        [Fact]
        public void AWinPaysThePointsAsCashTwiceForAVideoAndBringsANewOpponent()
        {
            Boot();
            StartFreeRide();
            ServerCommon.PlayerInfo beaten = FreeRide.opponent;
            GameEventsController.AddPoints(2000);
            int cash = UserData.GetCash();
            QuitFromPause();

            Assert.Contains("Won: You won!", Screen());
            Assert.Equal(cash + 2000 / 20 + beaten.points / 20, UserData.GetCash());
            Command("send FinishScreenFreeRideEvent.X2Cash");
            Command("send FinishScreenFreeRideEvent.X2Cash");
            Assert.Equal(cash + 2 * (2000 / 20 + beaten.points / 20), UserData.GetCash());
            Assert.DoesNotContain("X2Cash", Screen());
            Command("tap Next");
            string screen = Screen();
            Assert.Contains("LastGames/Grid/Item0001/My: " + Strings.FormatCost(2000), screen);
            Assert.Contains("LastGames/Grid/Item0001/Points: " + Strings.FormatCost(beaten.points), screen);
            Assert.NotSame(beaten, FreeRide.opponent);
            Assert.Equal(FreeRide.opponent.ToString(), UserData.GetFreeRideOpponent(1, 1).ToString());
        }

        [Fact]
        public void WithoutFuelTheFuelWindowOpensAndRefillsForGoldOrGivesThreeForAVideo()
        {
            Boot();
            UserData.SubFuel(10);
            OpenFreeRide();
            Command("send FreeRideController.StartRaceFreeRide");
            Assert.True(RaceController.IsStopped());
            Assert.Contains("Tankage: 0/10", Screen());
            Assert.Contains("NotFull/Refill: Refill for 10 gold", Screen());

            Command("send FuelWindowEvent.OnRefillForGold");
            Assert.Equal(10, UserData.GetFuel());
            Assert.Equal(6, UserData.GetGold());
            Assert.Contains("Full: The tank is full", Screen());

            // short of gold: the shop for the rest
            UserData.SubFuel(10);
            Command("send FuelWindowEvent.OnRefillForGold");
            Assert.Equal(0, UserData.GetFuel());
            Assert.NotNull(Windows.GetWindow(Windows.Type.ShopItem));

            Command("send FuelWindowEvent.OnWatchVideo");
            Assert.Equal(3, UserData.GetFuel());
        }

        [Fact]
        public void FuelComesBackOnePerPeriodUpToTheMaximum()
        {
            string data = Boot();
            Fuel fuel = UnityEngine.Object.FindObjectOfType<Fuel>();
            UserData.SubFuel(5);
            long now = fuel.GetEpochTime();
            UserData.SetFuelRespawnTime(now - Fuel.GetRespawnTime() - 10);
            Command("wait 2");
            Assert.Equal(7, UserData.GetFuel());

            UserData.SetFuelRespawnTime(now - 100 * Fuel.GetRespawnTime());
            Command("wait 2");
            Assert.Equal(10, UserData.GetFuel());
            Assert.True(UserData.GetFuelRespawnTime() >= now + Fuel.GetRespawnTime());

            // at the start the unit due 25 minutes ago and the one due 5 minutes ago come back
            UserData.SubFuel(3);
            Engine.Quit();
            CheatToolkit.SetString(UserInfo.GetDeviceID() + ".UserData.fuelRespawnTime", (fuel.GetEpochTime() - 25 * 60).ToString());
            PlayerPrefs.Save();
            Boot(data);
            Assert.Equal(9, UserData.GetFuel());
        }
    }
}
