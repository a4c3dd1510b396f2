using System;
using System.IO;
using UnityEngine;
using Xunit;
using static Player.Boot;

namespace RoadSmash.Tests
{
    // Career and missions as a player meets them: the career tab and its race, the missions browser, a mission run
    public class CareerTests
    {
        const string Career = "Root/Career(Clone)/", Missions = "Root/Missions(Clone)/Content/Missions/Grid/";

        static void Boot()
        {
            App.Reset();
            Start();
            Command("send LoaderWindowEvent.OnContinue");
            Command("send CarShopGoButton.OnClick");
        }

        static void Race(string start)
        {
            Command(start);
            Command("wait 2");
            Command("send LoaderWindowEvent.OnContinue");
        }

        static void QuitFromPause()
        {
            Command("send ShowSettingsAndPauseGameOnClick.OnClick");
            Command("send Window.Hide");
            Command("send PauseGameWindowEvent.OnQuit");
            Command("wait 4");
        }

        static string WaitFor(string text)
        {
            for (int i = 0; i < 40 && !Screen().Contains(text); i++) Command("wait 1");
            Assert.Contains(text, Screen());
            return Screen();
        }

        static void CareerRace(int points, int opponentPoints)
        {
            Command("send RaceMenuWindowEvent.SelectCareer");
            // the loader's versus intro, then the boss on the road ahead
            Command("send CareerController.StartRaceCareer");
            Assert.Contains("OpponentCar/opponentCarCaption: Roadster GT", WaitFor("OpponentCar/opponentScores/username: Mike"));
            Command("send MultiplayerOpponentCar.OnContinue");
            Assert.Contains("CareerModule/Opponent/Name: Mike", WaitFor("CareerModule/Distance/Label"));
            Command("wait 3");
            GameEventsController.AddPoints(points);
            global::Career.roomInfo.opponent.points = opponentPoints;
            QuitFromPause();
        }

        [Fact]
        public void ACareerWinPaysTheAwardAndBringsTheNextOpponent()
        {
            Boot();
            Command("send RaceMenuWindowEvent.SelectCareer");
            string screen = Screen();
            Assert.Contains(Career + "Content/Opponents/Grid/Item0001/Name: Mike", screen);
            Assert.Contains(Career + "Content/Opponents/Grid/Item0001/Next: Next", screen);
            Assert.Contains(Career + "Content/Opponents/Grid/Item0002/Locked: Locked", screen);

            int cash = UserData.GetCash();
            CareerRace(1000, 0);
            Assert.Equal(cash + 500, UserData.GetCash());
            Assert.Equal(1, UserData.GetCarierIndex(1));
            screen = Screen();
            Assert.Contains("Tabs/Career/Selected: [Career]", screen);
            Assert.Contains(Career + "Content/Opponents/Grid/Item0001/Won: Won", screen);
            Assert.Contains(Career + "Content/Opponents/Grid/Item0002/Next: Next", screen);
            Assert.Equal("Rex", global::Career.itemInfo.character.GetName());
            Assert.Equal(200, global::Career.itemInfo.pointsValue);
        }

        [Fact]
        public void ALostCareerRacePaysNoAwardAndKeepsTheOpponent()
        {
            Boot();
            int cash = UserData.GetCash();
            CareerRace(100, 5000);
            Assert.Equal(cash, UserData.GetCash());
            Assert.Equal(0, UserData.GetCarierIndex(1));
            Assert.Contains(Career + "Content/Opponents/Grid/Item0001/Next: Next", Screen());
        }

        [Fact]
        public void CareerMapLockedByLevelOpensForGoldThenWaitsForTheOffer()
        {
            Boot();
            Command("send RaceMenuWindowEvent.SelectCareer");
            Command("send CareerController.MoveNext");
            Command("wait 1");
            string screen = Screen();
            Assert.Contains(Career + "Header: Highway", screen);
            Assert.Contains(Career + "Locked/Level: Opens at level 3", screen);
            Assert.Contains(Career + "Locked/Cost: 200", screen);

            UserData.AddGold(300);
            int gold = UserData.GetGold();
            Command("send LockedByLevel.Unlock");
            Command("wait 1");
            Assert.Equal(gold - 200, UserData.GetGold());
            Assert.True(UserData.IsMapUnlocked(RaceController.RaceType.Career, 2));
            screen = Screen();
            Assert.Contains(Career + "Offer: Complete the offer to open", screen);
            Assert.DoesNotContain(Career + "Content/Start", screen);
        }

        [Fact]
        public void MissionsBrowserLocksMapsAndMissions()
        {
            Boot();
            string screen = Screen();
            Assert.Contains("Tabs/Missions/Selected: [Missions]", screen);
            Assert.Contains(Missions + "Item0001/Number: Mission 1", screen);
            Assert.Contains(Missions + "Item0001/Tutorial: Tutorial", screen);
            Assert.Contains(Missions + "Item0002/Locked: Locked", screen);

            // a locked mission does not open
            Command("tap " + Missions + "Item0002");
            Assert.Null(Windows.GetWindow(Windows.Type.MissionInfo));

            Command("send GridMissionsList.MoveNext");
            Command("wait 1");
            Assert.Contains("PreviousMap: Complete the previous map to open", Screen());
            Command("send GridMissionsList.MoveNext");
            Command("wait 1");
            Assert.Contains("ComingSoon: Coming soon", Screen());
        }

        [Fact]
        public void ATutorialMissionPassesWithStarsPaysAndUnlocksTheNext()
        {
            Boot();
            Command("tap " + Missions + "Item0001");
            string screen = Screen();
            Assert.Contains("MainTask/Distance: Drive 60 m", screen);
            Assert.Contains("MainTask/Time: in 0:30", screen);
            Assert.Contains("Tasks/Item000000/Item00001/Text: Follow the road", screen);
            Assert.Contains("Award/Three/Cash: 200", screen);

            int cash = UserData.GetCash();
            Race("send MissionInfoWindowEvent.StartRace");
            screen = Screen();
            Assert.Contains("MissionsModule/Tasks/Item000001/Value: 0/1", screen);
            Assert.Contains("Tip: The road takes you left", screen);
            Command("wait 2");
            Car car = PlayerCar.GetCar();
            Assert.True(car.shift < 0f);   // the tutorial curve drives the car
            // double speed switched on and off again
            Command("send VideoViewWindowEvent.ToggleTimeX2");
            Command("wait 0.5");
            Command("send VideoViewWindowEvent.ToggleTimeX2");
            Command("wait 0.5");
            Assert.Equal(1f, Time.timeScale);
            WaitFor("Tip: Now to the right");
            WaitFor("MissionsModule/Groups/Item000000/Tutorial/Done: Done");
            WaitFor("Title: Mission complete!");
            screen = WaitFor("Stars/3: *");
            Assert.Contains("Cash: 400", screen);
            Assert.Contains("Tip: Nitro gets you to the finish sooner", screen);
            Assert.Equal(cash + 400, UserData.GetCash());
            Assert.True(UserData.IsMissionCompleted(1, 3));
            Assert.True(global::Missions.itemInfo.GetStarsCompletePercent() > 0f);
            // a replay pays only stars not won yet
            Assert.Equal(0, global::Missions.itemInfo.SetCompleted(3, 0));

            Race("send FinishScreenEvent.RestartRace");
            Assert.True(RaceController.IsStarted());
            QuitFromPause();
            Command("send CarShopGoButton.OnClick");
            Assert.DoesNotContain(Missions + "Item0002/Locked", Screen());
            Assert.Contains(Missions + "Item0003/Locked: Locked", Screen());
        }

        // a mission, open once the one before is done, started from its info window
        static void StartMission(int number)
        {
            Boot();
            UserData.SetMissionCompleted(number - 1, 1);
            Command("send RaceMenuWindowEvent.SelectFreeRide");
            Command("send RaceMenuWindowEvent.SelectMissions");
            Command("tap " + Missions + "Item000" + number);
            Race("send MissionInfoWindowEvent.StartRace");
        }

        [Fact]
        public void AMissionDrivenToTheFinishWithItsTasksUndoneGetsTwoStars()
        {
            StartMission(2);
            int cash = UserData.GetCash();
            WaitFor("Title: Mission complete!");
            Assert.Equal(cash + 400, UserData.GetCash());
            Assert.True(UserData.IsMissionCompleted(2, 2));
            Assert.False(UserData.IsMissionCompleted(2, 3));
        }

        [Fact]
        public void CrashingOutOfAMissionShowsTheFailedScreenWithoutStars()
        {
            StartMission(2);
            string screen = Screen();
            Assert.Contains("MissionsModule/Tasks/Item000001/Text: Make near misses", screen);
            Assert.Contains("MissionsModule/Tasks/Item000002/Text: Bump cars in time", screen);
            for (int i = 0; i < 2; i++)
            {
                GlobalEvents.OnPlayerCarCrash.Call(PlayerCar.GetCar());
                Command("wait 3");
            }
            WaitFor("Title: Mission failed");
            Assert.False(UserData.IsMissionCompleted(2, 1));
        }

        [Fact]
        public void SuccessiveTasksTakeEventsOnlyForTheFirstUndoneTask()
        {
            StartMission(3);
            Assert.Contains("MissionsModule/Tasks/Item000002/Text: Don't bump a car", Screen());
            GlobalEvents.OnBump.Call(PlayerCar.GetCar());
            Command("wait 1");
            Assert.Contains("MissionsModule/Tasks/Item000002/Value: 0/1", Screen());
        }

        static TaskInfo Task(bool count = false, bool timed = false, bool dont = false, bool withoutBreak = false)
        {
            var task = ScriptableObject.CreateInstance<TaskInfo>();
            task.id = TaskInfo.Id.Nearmiss;
            task.count = count; task.timed = timed; task.dont = dont; task.withoutBreak = withoutBreak;
            task.neededCount = 3; task.maxTime = 10;
            task.endConditions = new TaskInfo.Conditions();
            task.tutorialView = new TaskInfo.TutorialView();
            return task;
        }

        [Fact]
        public void TaskRulesCountTimeDoNotAndWithoutBreak()
        {
            Boot();
            var counter = Task(count: true);
            counter.AddProgress(2);
            Assert.False(counter.IsCompleted());
            Assert.True(counter.AddProgress(1));
            Assert.True(counter.IsCompleted());

            var timed = Task(count: true, timed: true);
            timed.AddProgress(1);
            timed.AddTime(11);
            Assert.True(timed.IsFailed());
            Assert.False(timed.IsCompleted());

            var dont = Task(dont: true);
            dont.AddTime(5);
            Assert.Equal(0.5f, dont.GetTimeProgress());
            Assert.False(dont.IsCompleted() || dont.IsFailed());
            dont.AddProgress(3);
            Assert.True(dont.IsFailed());
            var kept = Task(dont: true);
            kept.AddTime(10);
            Assert.True(kept.IsCompleted());

            var noBreak = Task(count: true, withoutBreak: true);
            noBreak.AddProgress(2);
            noBreak.EndProgress();
            Assert.Equal(0, noBreak.GetCurrentCount());
            var withBreak = Task(count: true);
            withBreak.AddProgress(2);
            withBreak.EndProgress();
            Assert.Equal(2, withBreak.GetCurrentCount());
        }
    }
}
