using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world: tests take turns
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RoadSmash.Tests
{
    // The start as a player meets it: the player program's own boot, the garage, quitting and starting again
    public class StartTests
    {
        static string Start(string dataFolder = null)
        {
            dataFolder = App.Reset(dataFolder);
            Player.Boot.Start();
            Assert.Contains("[Loader]", Player.Boot.Screen());
            Player.Boot.Command("send LoaderWindowEvent.OnContinue");
            return dataFolder;
        }

        [Fact]
        public void FirstStartGrantsTheNewUserGiftsAndOpensTheGarage()
        {
            Start();

            Assert.True(NSController.instance.IsInited());
            Assert.NotNull(Main.GetGameInstance());
            Assert.Equal(1, UserData.GetStartCount());
            Assert.Equal(1, UserData.GetCurrentCar());
            Assert.True(Cars.IsBought(1));
            Assert.Equal(3000, UserData.GetCash());
            Assert.Equal(16, UserData.GetGold());
            Assert.Equal(10, UserData.GetFuel());
            Assert.Equal(10, Fuel.GetFuelMax());

            Assert.NotNull(Windows.GetWindow(Windows.Type.CarShop));
            Assert.NotNull(Windows.GetWindow(Windows.Type.NewUser));
            string screen = Player.Boot.Screen();
            Assert.Contains("cash: 3000", screen);
            Assert.Contains("fuel: 10/10", screen);

            // an empty name becomes the default one
            Player.Boot.Command("send ProfileUserControl.OnSaveName \"\"");
            Player.Boot.Command("send NewUserWindowEvent.OnSaveUserInfo");
            Assert.Equal("Player", UserData.GetUserName());
        }

        [Fact]
        public void TheNewUserWindowTakesAFriendsInviteCodeAndRefusesAWrongOne()
        {
            Start();
            App.Until(() => UserData.GetInviteCode().Length > 0);
            string code = UserData.GetInviteCode();
            Engine.Quit();

            Start();
            Assert.Contains("InviteInfo/Title: Have an invite code?", Player.Boot.Command("send NewUserWindowEvent.OnSaveUserInfo"));
            Player.Boot.Command("send UIInput.set_text ZZZZZZ");
            Player.Boot.Command("send NewUserWindowEvent.OnSaveInviteCode");
            App.Until(() => Player.Boot.Screen().Contains("InviteInfo/Incorrect: Wrong code"));
            Player.Boot.Command("send UIInput.set_text " + code);
            Player.Boot.Command("send NewUserWindowEvent.OnSaveInviteCode");
            App.Until(() => UserData.GetCash() == 6000);
            Assert.Equal(21, UserData.GetGold());
        }

        [Fact]
        public void SecondStartKeepsTheProgress()
        {
            string dataFolder = Start();
            Player.Boot.Command("send ProfileUserControl.OnSaveName Alex");
            Player.Boot.Command("send NewUserWindowEvent.OnSaveUserInfo");
            Player.Boot.Command("send NewUserWindowEvent.OnSkipInviteCode");
            Player.Boot.Command("wait 6");
            Player.Boot.Command("key Escape");
            Assert.NotNull(Windows.GetWindow(Windows.Type.QuitMessage));
            Player.Boot.Command("send MessageWindowEvent.OnYes");
            Assert.True(Engine.quitRequested);

            Start(dataFolder);

            Assert.Equal(2, UserData.GetStartCount());
            Assert.Equal("Alex", UserData.GetUserName());
            Assert.Equal(1, UserData.GetCurrentCar());
            Assert.Equal(3000, UserData.GetCash());
            Assert.Equal(16, UserData.GetGold());
            Assert.NotNull(Windows.GetWindow(Windows.Type.CarShop));
            Assert.Null(Windows.GetWindow(Windows.Type.NewUser));
        }
    }
}
