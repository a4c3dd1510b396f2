using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static Player.Boot;

namespace RoadSmash.Tests
{
    // In the race: tricks and their points, combos, nitro, off-road, boosts, achievements, effects and sounds
    public class TricksTests
    {
        static Car car;

        static void StartFreeRide()
        {
            App.Reset();
            Start();
            Command("send LoaderWindowEvent.OnContinue");
            Command("send CarShopGoButton.OnClick");
            Command("send RaceMenuWindowEvent.SelectFreeRide");
            Command("send FreeRideController.StartRaceFreeRide");
            Command("wait 2");
            Command("send LoaderWindowEvent.OnContinue");
            car = PlayerCar.GetCar();
            // only the tests' own cars on the road
            TrafficGenerator.DespawnAll(false);
            MoveTo(3.5f);
        }

        // the player's car held at a shift (right lane edge, out of the opposite lanes)
        static void MoveTo(float shift) => car.shift = car.targetShift = shift;

        static void PressNitro(bool down)
        {
            UIEventListener button = Windows.GetWindow(Windows.Type.GameUI).transform.Find("NitroModule/Button").GetComponent<UIEventListener>();
            button.onPress(button.gameObject, down);
        }

        static string[] Sounds() => UnityEngine.Object.FindObjectOfType<SoundsManager>().oneShotSource.oneShots.Select(c => c.name).ToArray();

        [Fact]
        public void PassingTrafficCloseScoresANearMissTimesTheCarsPoints()
        {
            StartFreeRide();
            Command("wait 3");
            int points = RaceController.GetPoints();
            TrafficGenerator.instance.SpawnCar(PresetsPreferences.PresetType.Type.DefaultCar, car.roadBlock, car.distance + 30f, 3);
            Command("wait 6");

            // Nearmiss is 20 points, the Roadster's points multiplier is 3
            Assert.Equal(points + 60, RaceController.GetPoints());
            Assert.Contains("Nearmiss", Sounds());
            Assert.Contains("FreeRideModule/Me/Score: " + (points + 60), Screen());
        }

        [Fact]
        public void HittingAConeScoresItsPointsTimesTheCarsPoints()
        {
            StartFreeRide();
            Command("wait 1");
            HitableEntity cone = UnityEngine.Object.FindObjectsOfType<HitableEntity>().Where(p => p.propsType == TaskInfo.Id.PropsDestroyConus && p.transform.position.z > car.transform.position.z + 20f).OrderBy(p => p.transform.position.z).First();
            int points = RaceController.GetPoints(), hits = 0;
            GameEventsController.onRegisterId += (id, value) => hits += id == TaskInfo.Id.PropsDestroyConus ? 1 : 0;
            MoveTo(cone.transform.position.x);
            for (int i = 0; i < 40 && cone.transform.position.z > car.transform.position.z - 10f; i++) Command("wait 0.5");

            // each frame of the hit counts a cone: 10 points, the Roadster's points multiplier is 3
            Assert.True(hits > 0);
            Assert.Equal(points + 30 * hits, RaceController.GetPoints());
        }

        [Fact]
        public void OffRoadScoresByTimeAndAFullMeterCrashesTheCar()
        {
            StartFreeRide();
            Command("wait 2");
            int points = RaceController.GetPoints();
            MoveTo(9f);
            Command("wait 1");
            Assert.Equal(Offroad.State.On, Offroad.GetState());
            MoveTo(3.5f);
            Command("wait 0.5");
            int gained = RaceController.GetPoints() - points;
            Assert.InRange(gained, 20 * 3, 20 * 3 * 1.5f);
            Assert.True(Offroad.GetProgress() > 0.6f);

            // the Roadster's off-road lasts 3 seconds: then the car crashes (its free life goes on)
            MoveTo(9f);
            Command("wait 3.5");
            Assert.False(car.enabled);
            Assert.Contains("LifesModule/Lifes: 0/1", Command("wait 3"));
        }

        [Fact]
        public void ACarsComboInItsOrderAndTimeGivesItsBonusAndABrokenOneFails()
        {
            StartFreeRide();
            Command("wait 2");
            bool? success = null;
            Combo.onComboEnded += (ok, _) => success = ok;
            int points = RaceController.GetPoints();

            // the Roadster's "Bump and run": Bump, Nearmiss, Nearmiss
            GlobalEvents.OnBump.Call(car);
            GlobalEvents.OnNearMiss.Call(car);
            Command("wait 2");
            GlobalEvents.OnNearMiss.Call(car);
            Assert.True(success);
            Assert.Equal(points + 30 + 60 + 60 + 100, RaceController.GetPoints());
            Assert.Equal(1, Achievements.GetLastRaceItems()[Achievements.GetItem(AchievementsInfo.Key.ComboX3)]);
            string screen = Command("wait 0.3");
            Assert.Contains("Item0003/Success: Combo!", screen);
            Assert.Contains("ComboModule/Points:", screen);

            // a wrong trick breaks it, and so does a pause of more than 3 seconds
            success = null;
            GlobalEvents.OnBump.Call(car);
            GlobalEvents.OnMirrorHit.Call(car, true);
            Assert.False(success);
            success = null;
            GlobalEvents.OnBump.Call(car);
            Command("wait 3.5");
            Assert.False(success);

            // the Muscle V8's combo starts only when that car is bought
            success = null;
            GlobalEvents.OnMirrorHit.Call(car, true);
            Assert.Null(Combo.GetCurrentSequence());
        }

        [Fact]
        public void NitroSpendsTheCarsNitroAndSpeedsItUpAndABoostRefillsIt()
        {
            StartFreeRide();
            Command("wait 3");
            PressNitro(true);
            Assert.Equal(50f * 1.3f, car.targetSpeed, 1);
            Assert.Contains(UnityEngine.Object.FindObjectsOfType<VFXNitro>(), v => v.gameObject.activeSelf);
            Command("wait 1.5");
            Assert.True(car.speed > 35f);
            // the Roadster's 3 seconds of nitro: half spent
            Assert.Equal(0.5f, Nitro.GetProgress(), 1);
            PressNitro(false);
            Assert.Equal(50f, car.targetSpeed);

            // under a quarter left the button does nothing
            PressNitro(true);
            Command("wait 1");
            PressNitro(false);
            PressNitro(true);
            Assert.Equal(Nitro.State.Unpressed, Nitro.GetState());

            // Map 1 puts a nitro boost on the road every 15 seconds: drive through it
            float progress = Nitro.GetProgress();
            BaseBoostItem boost = null;
            for (int i = 0; i < 30 && boost == null; i++)
            {
                Command("wait 1");
                boost = UnityEngine.Object.FindObjectsOfType<NitroBoostItem>().FirstOrDefault(b => b.gameObject.activeInHierarchy);
            }
            Assert.NotNull(boost);
            MoveTo(boost.transform.position.x);
            Command("wait 4");
            Assert.True(Nitro.GetProgress() >= progress + 1f / 3f - 0.01f);
            Assert.Contains("NitroBoost", Sounds());
        }

        [Fact]
        public void AchievementsGainDuringTheRaceShowTheTierAtItsEndAndPayOnce()
        {
            StartFreeRide();
            for (int i = 0; i < 5; i++) GlobalEvents.OnNearMiss.Call(car);
            Command("wait 2");
            AchievementsInfo.Item nearmiss = Achievements.GetItem(AchievementsInfo.Key.Nearmiss);
            Assert.Equal(0, nearmiss.GetProgressValue());
            Command("send ShowSettingsAndPauseGameOnClick.OnClick");
            Command("send Window.Hide");
            Command("send PauseGameWindowEvent.OnQuit");
            Command("wait 4");

            Assert.Equal(2, nearmiss.GetCurrentIndex());
            Assert.True(UserData.GetAchievementProgress(AchievementsInfo.Key.DrivingTime, 0) >= 3);
            Assert.True(UserData.GetAchievementProgress(AchievementsInfo.Key.Distance, 0) > 0);
            Assert.Contains("Close call (1/2)", Screen());
            Assert.Equal(1, Achievements.GetUncollectedCount());
            Command("send Window.Hide");
            Assert.Contains("userObserver/counter: 1", Command("wait 4"));

            int cash = UserData.GetCash();
            Achievements.CollectAll();
            Achievements.CollectAll();
            Assert.Equal(cash + 500, UserData.GetCash());
            Assert.Equal(0, Achievements.GetUncollectedCount());

            // the last tier: reported in full to the signed-in service, its award shown and paid
            Social.Active.Authenticate(Social.localUser, null);
            nearmiss.SubmitProgress(50);
            Assert.Contains("ReportProgress nearmiss 100", Social.calls);
            Assert.Equal(1, Achievements.GetUncollectedCount());
            int gold = UserData.GetGold();
            Achievements.CollectAll();
            Assert.Equal(gold + 5, UserData.GetGold());
        }

        [Fact]
        public void EffectsFollowTheVisualEffectsSetting()
        {
            StartFreeRide();
            Settings.SetVisualEffects(0f);
            EffectsManager.PlayBump(car.transform);
            Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<VFXBump>(), v => v.gameObject.activeSelf);

            Settings.SetVisualEffects(1f);
            GlobalEvents.OnCarHit.Call(car);
            Command("wait 0.3");
            Assert.Contains(UnityEngine.Object.FindObjectsOfType<VFXBump>(), v => v.gameObject.activeSelf && v.particles.isPlaying);
            Assert.Contains("Sparks", Sounds());
            EffectsManager.PlayPropsRoadBlock(car.transform, TaskInfo.Id.PropsDestroyRoadBlock);
            Assert.Contains(UnityEngine.Object.FindObjectsOfType<VFXPropsRoadBlock>(), v => v.gameObject.activeSelf);
        }
    }
}
