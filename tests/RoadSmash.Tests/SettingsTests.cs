using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace RoadSmash.Tests
{
    // Settings, sounds, profile, story dialogs, level up and the menu helpers as a player meets them
    public class SettingsTests
    {
        static string Start(string data = null)
        {
            data = App.Reset(data);
            Player.Boot.Start();
            Cmd("send LoaderWindowEvent.OnContinue");
            if (Windows.GetWindow(Windows.Type.NewUser) != null)
            {
                Cmd("send NewUserWindowEvent.OnSaveUserInfo");
                Cmd("send NewUserWindowEvent.OnSkipInviteCode");
                Cmd("wait 5");
            }
            return data;
        }

        static string Cmd(string line) => Player.Boot.Command(line);

        static string Restart(string data)
        {
            Engine.Quit();
            return Start(data);
        }

        [Fact]
        public void SettingsAreHeardAndKeptAcrossStarts()
        {
            string data = Start();
            Cmd("tap TopPanel/Settings");
            Cmd("send ControlSound.OnToggle");
            Cmd("send ControlMusic.OnValueChanged 0.3");
            Cmd("tap ControlType");
            Cmd("tap Acceleration");
            Cmd("send ControlSens.OnValueChanged 0.7");
            Cmd("send ControlVibro.OnToggle");
            Cmd("send ControlShowDialogs.OnToggle");
            string screen = Cmd("tap Language");
            Assert.Equal(0f, SoundsManager.GetVolume());
            Assert.Equal(0.3f, MusicManager.GetVolume());
            Assert.Contains("ControlType/caption: Руль на экране", screen);
            Assert.Contains("Language/caption: Russian", screen);
            Assert.DoesNotContain("Sound/On", screen);
            Cmd("send Window.Hide");

            Restart(data);
            Assert.Contains("levelObserver/level: Уровень 1", Player.Boot.Screen());
            Assert.Contains("CarView/Bonuses/Lifes: +1 жизнь", Player.Boot.Screen());
            screen = Cmd("tap TopPanel/Settings");
            Assert.Contains("ControlType/caption: Руль на экране", screen);
            Assert.Contains("Acceleration/caption: Автогаз", screen);
            Assert.Contains("Vibro/On", screen);
            Assert.Contains("ShowDialogs/On", screen);
            Assert.DoesNotContain("Sound/On", screen);
            Assert.Equal(0f, SoundsManager.GetVolume());
            Assert.Equal(0.3f, MusicManager.GetVolume());
            Assert.Equal(0.7f, PlayerPrefs.GetFloat("Settings.Sensitivity"));
            Assert.Equal(1, PlayerPrefs.GetInt("Settings.VibroState"));
            Assert.Equal(0, Settings.GetControlType());
            // the game keeps these in statics, which live as long as the test run
            Settings.SetSensitivity(0f);
            Settings.SetVibroState(false);
        }

        [Fact]
        public void FirstStartQualityCheckSetsItsDefaultsOnce()
        {
            string data = Start();
            Assert.False(FPSQualityChecker.Checked());
            Cmd("wait 32");
            Assert.True(FPSQualityChecker.Checked());
            Assert.Equal(Settings.PhysicsQuality.High, Settings.GetPhysicsQuality());
            Assert.Equal(1f, Settings.GetVisualEffects());

            Cmd("tap TopPanel/Settings");
            Cmd("send ControlVisualEffects.OnValueChanged 0.2");
            Restart(data);
            Cmd("wait 32");
            Assert.Equal(0.2f, Settings.GetVisualEffects());
        }

        [Fact]
        public void ProfileChangesNameAndAvatarAndShowsVipAndStatistics()
        {
            string data = Start();
            Achievements.GetItem(AchievementsInfo.Key.Nearmiss).SubmitProgress(5);
            string screen = Cmd("tap TopPanel/Profile");
            Assert.Contains("Achievements/Award/Cash: 500", screen);
            // earlier boots of this test run still count too: their scripts never got OnDisable
            Assert.Matches("label: Cash earned\n  Statistic/grid/Item\\d+/value: " + Strings.FormatCost(UserData.GetProfileStatistic(ProfileStatisticInfo.Key.CashEarned), false), screen);
            Assert.DoesNotContain("VIP", screen);
            int cash = UserData.GetCash();
            Assert.DoesNotContain("Award/", Cmd("send GridAchievements.TakeAward"));
            Assert.Equal(cash + 500, UserData.GetCash());
            Texture avatar = UserData.GetUserAvatar();
            Cmd("send ProfileUserControl.ChangeAvatarNext");
            Assert.NotSame(avatar, UserData.GetUserAvatar());
            Cmd("send ProfileUserControl.OnSaveName A very long racer name");
            UserData.SetVIPStatus(true);
            screen = Cmd("key Escape");
            Assert.Null(Windows.GetWindow(Windows.Type.Profile));
            Assert.Equal("A very long rac", UserData.GetUserName());
            Assert.Contains("userObserver/username: A very long rac", screen);
            Assert.Contains("User/VIP: VIP", Cmd("tap TopPanel/Profile"));
            string avatarName = UserData.GetUserAvatar().name;
            Restart(data);
            Assert.Equal(avatarName, UserData.GetUserAvatar().name);
            Assert.Equal("A very long rac", UserData.GetUserName());
        }

        [Fact]
        public void StoryDialogsShowOnceWithTheirAwardAndPointAtTheCar()
        {
            Start();
            UserData.AddExperience(45);
            Assert.Equal(2, UserData.GetLevel());
            string screen = Player.Boot.Screen();
            Assert.Contains("[Dialog]", screen);
            Assert.Contains("title: Mike", screen);
            int cash = UserData.GetCash();
            Cmd("send DialogWindowEvent.OnTap");
            Assert.Contains("text: Thanks, Mike. I am just warming up.", Cmd("send DialogWindowEvent.OnTap"));
            Assert.Equal(cash + 500, UserData.GetCash());
            Cmd("send DialogWindowEvent.OnTap");
            Assert.Null(Windows.GetWindow(Windows.Type.Dialog));

            UserData.AddCash(100);
            Assert.Null(Windows.GetWindow(Windows.Type.Dialog));

            UserData.AddExperience(95);
            Assert.Null(Windows.GetWindow(Windows.Type.Dialog));
            UserData.AddCash(5000 - UserData.GetCash());
            screen = Player.Boot.Screen();
            Assert.Contains("The Muscle V8 is open for you now", screen);
            Assert.Contains("CarShop: Yes / No", screen);
            Cmd("send DialogWindowEvent.OnAnswerYes");
            Assert.Null(Windows.GetWindow(Windows.Type.Dialog));
            Assert.Contains("Nitro 5", Player.Boot.Screen());
        }

        [Fact]
        public void WithShowDialogsOnADialogOpensAloneAndPaysOncePerShowing()
        {
            Start();
            Cmd("tap TopPanel/Settings");
            Cmd("send ControlShowDialogs.OnToggle");
            Cmd("send Window.Hide");
            int cash = UserData.GetCash();
            UserData.AddExperience(45);
            Cmd("send DialogWindowEvent.OnTap");
            Cmd("send DialogWindowEvent.OnTap");
            Assert.Single(Windows.instance.GetComponentsInChildren<DialogWindowEvent>());
            Assert.Equal(cash + 500, UserData.GetCash());
            Cmd("send DialogWindowEvent.OnTap");
            Assert.Null(Windows.GetWindow(Windows.Type.Dialog));

            // shown again with the next change of money, and paid again
            UserData.AddCash(100);
            Assert.NotNull(Windows.GetWindow(Windows.Type.Dialog));
            Cmd("send DialogWindowEvent.OnTap");
            Cmd("send DialogWindowEvent.OnTap");
            Assert.Equal(cash + 1100, UserData.GetCash());
        }

        [Fact]
        public void LevelUpAwardsRefillsFuelAndShowsRateUsAndNewItems()
        {
            string data = Start();
            Restart(data);
            UserData.SubFuel(8);
            int cash = UserData.GetCash(), gold = UserData.GetGold();
            UserData.AddExperience(45 + 95);
            Assert.Equal(3, UserData.GetLevel());
            string screen = Cmd("wait 1");
            Assert.Contains("text: You have reached level 3!", screen);
            Assert.Equal(10, UserData.GetFuel());
            Assert.Equal(cash + 1000, UserData.GetCash());
            Assert.Equal(gold + 2, UserData.GetGold());

            Assert.Contains("RateUs/Error: Choose the stars first", Cmd("send RateUsWindowEvent.OnRate"));
            Cmd("send RateUsWindowEvent.SetStar5");
            Cmd("send RateUsWindowEvent.OnRate");
            Assert.True(RateUs.IsUsed());
            Assert.Single(Engine.openedUrls);
            Assert.Null(Windows.GetWindow(Windows.Type.NewLevel));
            Assert.Contains("New car: Muscle V8", Player.Boot.Screen());
            // the popup stays above a window opened after it, and a touch closes it
            screen = Cmd("tap TopPanel/Settings");
            Assert.True(screen.IndexOf("[NewItemInfo]") > screen.IndexOf("[Settings]"));
            screen = Cmd("tap Windows/NewItemInfo");
            Assert.DoesNotContain("Muscle V8", screen);
            Assert.EndsWith("[NewItemInfo]\n  NewItem/Caption: New campaign map: Highway\n  TapToClose: Tap to close\n", screen);
        }

        [Fact]
        public void LevelFollowsTheExperienceFormula()
        {
            Start();
            Assert.Equal(45, UserData.GetCurrentLevelMaxExperience());
            UserData.AddExperience(44);
            Assert.Equal(1, UserData.GetLevel());
            UserData.AddExperience(1);
            Assert.Equal(2, UserData.GetLevel());
            Assert.Equal(0, UserData.GetCurrentLevelExperience());
            Assert.Equal(95, UserData.GetCurrentLevelMaxExperience());
            UserData.AddExperience(95 + 150 + 10);
            Assert.Equal(4, UserData.GetLevel());
            Assert.Equal(10, UserData.GetCurrentLevelExperience());
            UserData.AddExperience(-5);
            Assert.Contains("levelObserver/experience: 10/210", Cmd("wait 1"));
        }

        [Fact]
        public void SettingsKeepTheirBounds()
        {
            string data = Start();
            Cmd("tap TopPanel/Settings");
            Cmd("tap ControlType");
            Assert.Contains("ControlType/caption: Tilt", Cmd("tap ControlType"));
            Settings.PhysicsQuality physics = Settings.PhysicsQuality.Low;
            Settings.onPhysicsChanged += q => physics = q;
            Cmd("send ControlPhysics.OnValueChanged 0.49");
            Assert.Equal(Settings.PhysicsQuality.Low, physics);
            Cmd("send ControlPhysics.OnValueChanged 0.5");
            Assert.Equal(Settings.PhysicsQuality.Normal, physics);
            Cmd("send ControlPhysics.OnValueChanged 1");
            Assert.Equal(Settings.PhysicsQuality.High, Settings.GetPhysicsQuality());

            Cmd("send ControlGraphicsScreen.OnValueChanged 0.5");
            Assert.Contains("[TimedMessage]\n  text: Restart the game to apply", Cmd("send Window.Hide"));
            Assert.Equal(1024, Screen.width);
            Assert.DoesNotContain("[TimedMessage]", Cmd("wait 2"));
            PlayerPrefs.SetInt("Settings.Language", 5);
            Restart(data);
            Assert.Equal(768, Screen.width);
            Screen.SetResolution(1024, 768, true);
            Assert.Contains("Language/caption: English", Cmd("tap TopPanel/Settings"));
        }

        [Fact]
        public void TopPanelFollowsTheUserData()
        {
            Start();
            UserData.AddCash(250);
            UserData.AddGold(4);
            UserData.SubFuel(3);
            UserData.AddExperience(20);
            UserData.SetUserName("Kim");
            string screen = Cmd("wait 1");
            Assert.Contains("cashObserver/cash: 3250", screen);
            Assert.Contains("goldObserver/gold: 20", screen);
            Assert.Contains("fuelObserver/fuel: 7/10", screen);
            Assert.Contains("levelObserver/experience: 20/45", screen);
            Assert.Contains("userObserver/username: Kim", screen);
            Assert.Equal(0, Achievements.GetUncollectedCount());
            Assert.False(Windows.GetWindow(Windows.Type.CarShop).transform.Find("TopPanel/userObserver/badge").gameObject.activeSelf);
        }

        [Fact]
        public void MenuHelpersAskBeforeQuittingAndGoBackOnEscape()
        {
            App.Reset();
            Player.Boot.Start();
            Assert.Contains(": Are you sure?", Cmd("key Escape"));
            Assert.NotNull(Windows.GetWindow(Windows.Type.Question));
            Cmd("send QuestionWindowEvent.OnNo");
            Assert.Null(Windows.GetWindow(Windows.Type.Question));
            Cmd("key Escape");
            Cmd("send QuestionWindowEvent.OnYes");
            Assert.True(Engine.quitRequested);

            Start();
            WindowsExt.ShowNoInternetConnection();
            Cmd("send MessageWindowEvent.OnYes");
            Assert.Null(Windows.GetWindow(Windows.Type.Message));
            for (int visit = 2; visit <= 3; visit++)
            {
                Assert.DoesNotContain("Try Free Ride!", Cmd("tap TopPanel/Profile"));
                Assert.Null(Windows.GetWindow(Windows.Type.CarShop));
                Cmd("key Escape");
                Assert.Null(Windows.GetWindow(Windows.Type.Profile));
            }
            Assert.Contains("FreeRideTip/Label: Try Free Ride!", Player.Boot.Screen());
            Assert.DoesNotContain("Try Free Ride!", Cmd("wait 6"));

            // the race menu and the settings go back to the garage under them on Escape
            Cmd("send CarShopGoButton.OnClick");
            Cmd("key Escape");
            Cmd("tap TopPanel/Settings");
            Assert.Equal("[CarShop]", Cmd("key Escape").Split('\n').Single(line => line.StartsWith("[")));
        }
    }
}
