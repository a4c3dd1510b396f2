using System;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace RoadSmash.Tests
{
    // The garage from the start: browsing, buying and unlocking cars, customising them, car info, combos, photo
    public class GarageTests : IDisposable
    {
        readonly string data;

        public GarageTests()
        {
            ForgetPurchases();
            data = App.Reset();
            Player.Boot.Start();
            Do("send LoaderWindowEvent.OnContinue", "send ProfileUserControl.OnSaveName Alex", "send NewUserWindowEvent.OnSaveUserInfo", "wait 6");
        }

        public void Dispose()
        {
            Unibiller.testPaid = GameServer.Server.Paid = false;
            ForgetPurchases();
        }

        // the game keeps the cars bought in a static cache, which outlives one app run here
        static void ForgetPurchases()
        {
            typeof(Cars).GetField("carPurchaseMap", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        static string Do(params string[] commands)
        {
            string screen = null;
            foreach (string command in commands) screen = Player.Boot.Command(command);
            return screen;
        }

        // the store and the receipt check answer in real time
        static void Pay(string tap)
        {
            Unibiller.testPaid = GameServer.Server.Paid = true;
            Do(tap);
            for (var started = DateTime.Now; Windows.GetWindow(Windows.Type.ShopItem) != null && (DateTime.Now - started).TotalSeconds < 15;)
            {
                Engine.Step(1);
                Thread.Sleep(5);
            }
            Do("wait 1");
        }

        static string ShopOffer()
        {
            return Object.FindObjectOfType<ShopItem>().award.text;
        }

        [Fact]
        public void BrowsingShowsTheLockPriceAndParametersAndRemembersTheCar()
        {
            string screen = Do("send CarViewController.ShowCar 2");
            Assert.Contains("Locked/Caption: Muscle V8", screen);
            Assert.Contains("Buy/Cost: 10 000", screen);
            Assert.Contains("NeedUnlock/Level: Needs level 3", screen);
            Assert.Contains("NeedUnlock/UnlockCost: 200", screen);
            Assert.Contains("Nitro/Label: Nitro 5", screen);
            Assert.Equal(2, UserData.GetCurrentCar());

            screen = Do("send CarViewController.ShowCar 3");
            Assert.Contains("Locked/Special:", screen);
            Assert.DoesNotContain("NeedUnlock", screen);

            screen = Do("send CarViewController.ShowCar 1");
            Assert.DoesNotContain("Locked/", screen);
            Assert.Equal(1, UserData.GetCurrentCar());
        }

        [Fact]
        public void BuyingACarShortOfCashOpensTheShopForTheMissingAmountAndResumes()
        {
            Do("send CarViewController.ShowCar 2", "send CarViewController.BuyCar");
            Assert.Null(Windows.GetWindow(Windows.Type.ShopItem)); // below its level: the buy button does nothing

            UserData.AddExperience(100000);
            Do("send CarViewController.ShowCar 2");
            int cash = UserData.GetCash();
            Do("send CarViewController.BuyCar");
            Assert.Equal("10 000", ShopOffer()); // 7 000 missing: the smallest pack that covers it
            Assert.False(Cars.IsBought(2));

            Pay("send ShopItem.OnClick");
            Assert.True(Cars.IsBought(2));
            Assert.True(UserData.IsCarBought(2));
            Assert.Equal(cash, UserData.GetCash());
            Assert.True(UserData.IsColorBought(2, 1) && UserData.IsVinylBought(2, 1));
            Assert.Equal(1, UserData.GetColorSelected(2));
        }

        [Fact]
        public void UnlockingEarlyAsksThenSpendsGoldThroughTheShopAndGivesTheCar()
        {
            Do("send CarViewController.ShowCar 2");
            Assert.Contains("text: Unlock this car now for 200 gold?", Do("send CarViewController.UnlockCarQuestion"));
            Do("send QuestionWindowEvent.OnYes");
            Assert.Equal("300", ShopOffer());

            Pay("send ShopItem.OnClick");
            Assert.True(UserData.IsCarUnlocked(2));
            Assert.True(Cars.IsBought(2));
            Assert.Equal(16 + 300 - 200, UserData.GetGold());
            Assert.Equal(3000, UserData.GetCash());
        }

        [Fact]
        public void TheSpecialCarOpensItsShopOffer()
        {
            Do("send CarViewController.ShowCar 3", "send CarViewController.BuyCar");
            Assert.Contains("Exclusive car", Player.Boot.Screen());
            Pay("send ShopItem.OnClick");
            Assert.True(Cars.IsBought(3));
        }

        [Fact]
        public void GoBuysTheSelectedItemsThenOpensTheRaceMenu()
        {
            Do("send GarageTopMenu.SelectItem 2", "tap Tabs/Colors/Grid/Item0002");
            Assert.Contains("ItemInfo/Cost: 500", Do("tap Go"));
            Do("send ItemInfoWindowModule.OnBuy");
            Assert.Equal(2500, UserData.GetCash());
            Assert.Equal(2, UserData.GetColorSelected(1));
            Assert.NotNull(Windows.GetWindow(Windows.Type.RaceMenu));
        }

        [Fact]
        public void ItemsShortOfMoneyGoToTheShopAndSharedItemsAreGivenForAShare()
        {
            Do("send GarageTopMenu.SelectItem 2", "tap Tabs/Colors/Grid/Item0003", "tap Go", "send ItemInfoWindowModule.OnBuy");
            Assert.Equal("50", ShopOffer()); // 20 gold, 16 had
            Assert.False(Colors.IsBought(1, 3));
            Windows.GetWindow(Windows.Type.ShopItem).Close();

            Assert.Contains("ItemInfo/Share:", Do("tap Go"));
            string screen = Do("send ItemInfoWindowModule.OnShare");
            Assert.Contains("Services/Twitter", screen);
            Assert.DoesNotContain("Services/Facebook", screen);
            Do("send SocialChooserWindowEvent.SelectTwitter");
            Assert.True(Colors.IsBought(1, 3));
            Assert.Equal(16, UserData.GetGold());
        }

        [Fact]
        public void AnUnboughtCarAtGoOffersToBuyItOrGoesOnTheLastBoughtCar()
        {
            Do("send CarViewController.ShowCar 2");
            string screen = Do("tap Go");
            Assert.Contains("Car/Caption: Muscle V8", screen);
            Assert.Contains("Car/Cost/Value: 200", screen); // locked: the unlock price in gold
            Assert.Contains("Continue: Continue with Roadster GT", screen);
            Do("send CarShopItemInfoWindowEvent.OnGO");
            Assert.Equal(1, UserData.GetCurrentCar());
        }

        [Fact]
        public void CarInfoShowsHistoryAndCombosAndTheCatalogueListsLockedCars()
        {
            string screen = Do("send CarViewController.ShowInfo");
            Assert.Contains("Title: Roadster GT", screen);
            Assert.Contains("Caption: Bump and run", screen);
            Assert.Contains("HistoryButton/Unselected: History", screen);
            Assert.DoesNotContain("HistoryButton/Selected", screen);
            Assert.Contains("History/Text: Built in a garage", Do("send CarInfoWindowEvent.ToggleHistory"));
            Windows.GetWindow(Windows.Type.CarInfo).Close();

            screen = Do("tap ComboList");
            Assert.Contains("Label: Near miss", screen);
            Assert.Contains("_Item0001/Caption: Bump and run", screen);
            Assert.Contains("Label: Buy Muscle V8 to unlock:", screen);
            Assert.Contains("Item0002-Item/Caption: Side swipe", screen);
        }

        [Fact]
        public void APhotoOfABoughtCarIsSharedToTheAlbumAndTakenFromItForTheProfile()
        {
            Do("send CarViewController.ShowCar 2", "send GarageWindowEvent.TakePhotoAndShare");
            Assert.Null(Windows.GetWindow(Windows.Type.SocialChooser));

            Do("send CarViewController.ShowCar 1");
            Assert.Contains("Services/PhotoAlbum", Do("send GarageWindowEvent.TakePhotoAndShare"));
            Do("send SocialChooserWindowEvent.SelectChoosePhotoFromAlbum");
            Assert.Single(Directory.GetFiles(Path.Combine(data, "Gallery"), "*.png"));

            // the profile photo from the album: the newest picture there
            Do("tap TopPanel/Profile", "send ProfileUserControl.TakePhoto", "send SocialChooserWindowEvent.SelectChoosePhotoFromAlbum");
            Assert.Equal(256, UserData.GetUserAvatarLarge().width);
        }

        [Fact]
        public void PricesRules()
        {
            Cost delta = Cost.GetDeltaCostBetween(new Cost(3000, 16), new Cost(10000, 20));
            Assert.Equal(7000, delta.cashValue);
            Assert.Equal(4, delta.goldValue);
            Assert.Equal(0, Cost.GetDeltaCostBetween(new Cost(3000, 16), new Cost(500, 0)).cashValue);

            // free items count as bought, priced ones only once bought
            Assert.True(Colors.IsBought(2, 1) && Vinyls.IsBought(2, 1));
            Assert.False(Colors.IsBought(1, 2) || Wheels.IsBought(1, 1) || Neons.IsBought(1, 2) || Vinyls.IsBought(1, 2));
            Assert.True(Cars.IsBought(1));

            // the early unlock: 100 gold a missing level, at least 100
            Assert.Equal(200, Cars.GetUnlockCost(2));
            UserData.AddExperience(100000);
            Assert.Equal(100, Cars.GetUnlockCost(2));

            // no money, nothing spent
            Assert.False(UserData.Spend(new Cost(3001, 0)));
            Assert.Equal(3000, UserData.GetCash());
        }
    }
}
