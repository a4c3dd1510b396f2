using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static Player.Boot;

namespace RoadSmash.Tests
{
    // The police pursuit as a player meets it in a free ride: tricks raise the wanted stars on the HUD, the stars bring
    // police cars, cordons and the helicopter, evading them scores, being caught crashes
    public class PoliceTests
    {
        static List<string> events;
        static Action<TaskInfo.Id, int> onRegisterId;

        static void Boot()
        {
            App.Reset();
            Start();
            Command("send LoaderWindowEvent.OnContinue");
            Command("send CarShopGoButton.OnClick");
            Command("send RaceMenuWindowEvent.SelectFreeRide");
        }

        static void StartFreeRide()
        {
            Command("send FreeRideController.StartRaceFreeRide");
            Command("wait 2");
            Command("send LoaderWindowEvent.OnContinue");
            Command("wait 3");
            // a new closure each race: the channels hold one handler once
            var log = events = new List<string>();
            Action<string> add = e => { if (log.LastOrDefault() != e) log.Add(e); };
            var owner = PlayerCar.GetCar();
            GlobalEvents.OnPoliceEntitySpawn.Register(owner, e => add("spawn " + e.GetType().Name));
            GlobalEvents.OnPoliceEntityEvade.Register(owner, e => add("evade " + e.GetType().Name));
            GlobalEvents.OnPlayerCarCrash.Register(owner, c => add("crash"));
            GlobalEvents.OnPoliceEntityCatchPlayer.Register(owner, e => add("caught by " + e.GetType().Name));
            GameEventsController.onRegisterId -= onRegisterId;
            onRegisterId = (id, value) => { if (id.ToString().StartsWith("PoliceBreak")) add(id.ToString()); };
            GameEventsController.onRegisterId += onRegisterId;
        }

        static void Until(Func<bool> done, float seconds = 10f)
        {
            for (float t = 0f; t < seconds && !done(); t += 0.1f) Command("wait 0.1");
        }

        // what a bump into traffic does (AICollisionListener raises it)
        static void Bump(int count)
        {
            for (int i = 0; i < count; ++i) GlobalEvents.OnBump.Call(PlayerCar.GetCar());
        }

        static float[] Stars()
        {
            PoliceStarsGrid grid = UnityEngine.Object.FindObjectOfType<PoliceStarsGrid>();
            return Enumerable.Range(0, grid.GetCount()).Select(i => grid.GetItem<PoliceStar>(i).fill.fillAmount).ToArray();
        }

        static T Police<T>() where T : Component
        {
            return UnityEngine.Object.FindObjectsOfType<T>().SingleOrDefault();
        }

        static float Ahead(Car car)
        {
            return Car.GetSignedDistance(PlayerCar.GetCar(), car);
        }

        [Fact]
        public void TricksFillTheWantedStarsOnTheHud()
        {
            Boot();
            StartFreeRide();
            Assert.Equal(new[] { 0f, 0f, 0f, 0f, 0f }, Stars());

            Bump(2);
            Assert.Equal(2f / 3f, Stars()[0], 2);
            Assert.Empty(events);

            Bump(2);
            Assert.Equal(new[] { 1f, 0.25f, 0f, 0f, 0f }, Stars());
            Assert.Equal(new[] { "spawn PoliceCar" }, events);
        }

        [Fact]
        public void StarsStopAtTheMapsCapAndNotAtAllWithThePoliceOff()
        {
            Boot();
            MapItemInfo.Info info = FreeRide.mapInfo.info;
            int changes = 0;
            Action<int> onChange = i => changes++;
            try
            {
                info.freeRideInfo.maxPoliceStars = 2;
                StartFreeRide();
                Assert.Equal(2, Stars().Length);
                PoliceStars.onChangeStar += onChange;
                Bump(3 + 4 + 20);
                Assert.Equal(new[] { 1f, 1f }, Stars());
                Assert.Equal(2, changes);
                Command("wait 1");
                Assert.Null(Police<PoliceHelicopter>());

                QuitAndSelectFreeRide();
                FreeRide.mapInfo.info.modules.police = false;
                StartFreeRide();
                Assert.False(PoliceStars.IsActive());
                Bump(10);
                Assert.Equal(2, changes);
                Assert.False(GameEventsController.IsValid(TaskInfo.Id.PoliceBreak));
            }
            finally
            {
                PoliceStars.onChangeStar -= onChange;
                info.freeRideInfo.maxPoliceStars = 5;
                FreeRide.mapInfo.info.modules.police = true;
            }
        }

        static void QuitAndSelectFreeRide()
        {
            Command("send ShowSettingsAndPauseGameOnClick.OnClick");
            Command("send Window.Hide");
            Command("send PauseGameWindowEvent.OnQuit");
            Command("wait 4");
            Command("tap Next");
            Command("send CarShopGoButton.OnClick");
            Command("send RaceMenuWindowEvent.SelectFreeRide");
        }

        [Fact]
        public void StarsBringACarThenACordonAheadAndTheHelicopter()
        {
            Boot();
            StartFreeRide();
            Bump(3);
            PoliceCar car = Police<PoliceCar>();
            Assert.Equal(-30f, Ahead(car.car), 0);
            Command("wait 0.5");
            Assert.True(car.car.speed > PlayerCar.GetCar().speed);

            // it catches the driver who does not dodge: a crash, the car's free life, and the police hold back a while
            Command("wait 3");
            Assert.Equal(new[] { "spawn PoliceCar", "crash", "caught by PoliceCar" }, events);
            Assert.Equal(1, RaceController.GetCurrentRaceTry());
            Assert.Null(Police<PoliceCar>());

            Command("wait 10");
            Bump(4 + 5);
            PoliceHelicopter helicopter = Police<PoliceHelicopter>();
            Assert.Equal(60f, Ahead(helicopter.car), 0);
            Until(() => Police<PoliceRoadBlock>() != null, 5f);
            PoliceRoadBlock cordon = Police<PoliceRoadBlock>();
            Assert.True(Ahead(cordon.car) > 50f);
            Assert.Equal(100f, cordon.car.distance);
            Assert.Equal(new[] { "spawn PoliceCar", "crash", "caught by PoliceCar", "spawn PoliceHelicopter", "spawn PoliceRoadBlock" }, events);
        }

        [Fact]
        public void HittingACordonCrashesAndDodgingOneScoresPoliceBreak()
        {
            Boot();
            StartFreeRide();
            PoliceController.SpawnRoadBlock();
            Until(() => events.Contains("crash"));
            Command("wait 3");
            Assert.Equal(1, RaceController.GetCurrentRaceTry());

            // after the crash the police hold back, then the next cordon stands ahead: the player goes round it
            Until(() => events.Count(e => e == "spawn PoliceRoadBlock") == 2, 20f);
            Until(() => Ahead(Police<PoliceRoadBlock>().car) < 100f);
            Command("steer 1");
            int points = RaceController.GetPoints();
            Until(() => events.Contains("evade PoliceRoadBlock"));
            Assert.Equal(new[] { "spawn PoliceRoadBlock", "crash", "caught by PoliceRoadBlock", "spawn PoliceRoadBlock", "PoliceBreak", "PoliceBreakCordon", "evade PoliceRoadBlock" }, events);
            Assert.True(RaceController.GetPoints() >= points + 100);
            Assert.Null(Police<PoliceRoadBlock>());
            Command("steer 0"); // the tilt outlives the race
        }

        [Fact]
        public void APoliceCarThatHitsTrafficIsEvaded()
        {
            Boot();
            StartFreeRide();
            Bump(3);
            PoliceCar police = Police<PoliceCar>();
            Command("wait 0.5");
            Car traffic = TrafficGenerator.instance.SpawnCar(PresetsPreferences.PresetType.Type.DefaultCar, police.car.roadBlock, police.car.distance + 8f, 2);
            traffic.shift = traffic.targetShift = police.car.shift;
            Command("wait 0.5");
            Assert.False(police.car.enabled);
            Assert.DoesNotContain("evade PoliceCar", events);

            Command("wait 3");
            Assert.Contains("evade PoliceCar", events);
            Assert.Contains("PoliceBreakCar", events);
            Assert.Null(Police<PoliceCar>());
            Assert.DoesNotContain("crash", events);
        }
    }
}
