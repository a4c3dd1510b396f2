using System;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

namespace RoadSmash.Tests
{
    // The shop and its purchases behind the billing and receipt check, the free stuff offers and the award popup
    public class ShopTests
    {
        static string Start(string data = null)
        {
            data = App.Reset(data);
            NewProcess();
            Player.Boot.Start();
            Cmd("send LoaderWindowEvent.OnContinue");
            return data;
        }

        // what a new app run forgets and the shared engine keeps: the offers waiting for the focus, the cars-bought cache
        static void NewProcess()
        {
            Main.onApplicationFocus = null;
            typeof(Cars).GetField("carPurchaseMap", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        static string Cmd(string line) => Player.Boot.Command(line);

        static bool Open(Windows.Type type) => Windows.GetWindow(type) != null;

        // the receipt check is real HTTP, answered in real time
        static void Until(Func<bool> done) => App.Until(done, 30);

        static void Paid(bool store, bool server)
        {
            Unibiller.testPaid = store;
            GameServer.Server.Paid = server;
        }

        [Fact]
        public void ShopOpensFromTheTopPanelWithItsTabsAndPrices()
        {
            Start();
            string screen = Cmd("tap TopPanel/Shop");
            Assert.Contains("Tabs/Bundles/On: [Bundles]", screen);
            Assert.Contains("Item0001/Special/Kit/Caption: Starter kit", screen);
            Assert.Contains("Item0001/Special/Kit/Layout1/Car: Muscle", screen);
            Assert.Contains("Item0002/Buy: Buy for $2.99", screen);

            screen = Cmd("send ShopGridItems.ShowGold");
            Assert.Contains("Tabs/Gold/On: [Gold]", screen);
            Assert.Contains("Item0002/Regular/Award: 300", screen);
            Assert.Contains("Item0002/Popular: Popular", screen);
            screen = Cmd("send ShopGridItems.ShowCash");
            Assert.Contains("Item0001/Regular/Award: 10 000", screen);
            Assert.Contains("Item0001/Buy: Buy for $0.99", screen);
        }

        [Fact]
        public void PurchaseIsRefusedUnlessStoreAndReceiptCheckBothSayPaid()
        {
            Start();
            try
            {
                foreach (bool store in new[] { false, true })
                {
                    Paid(store, false);
                    Cmd("tap TopPanel/Shop");
                    Cmd("send ShopGridItems.ShowCash");
                    Cmd("tap Items/Grid/Item0001");
                    Until(() => Open(Windows.Type.Message));
                    Assert.Contains("The purchase did not go through", Player.Boot.Screen());
                    Assert.False(Open(Windows.Type.LockLoading));
                    Assert.False(Open(Windows.Type.Shop));
                    Cmd("send MessageWindowEvent.OnYes");
                }
            }
            finally
            {
                Paid(false, false);
            }
            Assert.Equal(3000, UserData.GetCash());
            Assert.False(Shop.IsAnyPurchase());

            // offline, the local check keeps its placeholder key and refuses any signature
            string signed = "{\"orderId\":\"1\",\"productId\":\"com.example.roadsmash.cash1\"}";
            Assert.False(NSController.instance.LocalCheckTransaction("com.example.roadsmash.cash1", signed, Convert.ToBase64String(new byte[128])));
        }

        [Fact]
        public void PaidPurchaseGrantsTheGoodsAndGreysOutOneTimeItems()
        {
            Start();
            try
            {
                Paid(true, true);
                Cmd("tap TopPanel/Shop");
                Cmd("send ShopGridItems.ShowGold");
                Cmd("tap Items/Grid/Item0002");
                Until(() => UserData.GetGold() == 316);
                Assert.True(Shop.IsAnyPurchase());
                Assert.True(Open(Windows.Type.Shop));

                Cmd("send ShopGridItems.ShowBundles");
                Assert.DoesNotContain("Item0001/Bought", Player.Boot.Screen());
                Cmd("tap Items/Grid/Item0001");
                Until(() => UserData.IsCarBought(2));
                Assert.Equal(23000, UserData.GetCash());
                Assert.Equal(416, UserData.GetGold());
                Assert.True(Shop.IsStarterKitPurchased());

                string screen = Cmd("send ShopGridItems.ShowBundles");
                Assert.Contains("Item0001/Bought: Bought", screen);
                Cmd("tap Items/Grid/Item0001");
                Assert.False(Open(Windows.Type.LockLoading));
                Assert.Equal(23000, UserData.GetCash());
            }
            finally
            {
                Paid(false, false);
                NewProcess();
            }
        }

        [Fact]
        public void CancelledPurchaseGrantsNothingAndShowsNoError()
        {
            Start();
            bool called = false;
            Shop.Buy(Shop.GetCashItems()[0], () => called = true, () => called = true);
            Assert.True(Open(Windows.Type.LockLoading));
            Unibiller.onPurchaseCancelled(new PurchasableItem("com.example.roadsmash.cash1"));
            Cmd("wait 1");
            Assert.False(called);
            Assert.False(Open(Windows.Type.LockLoading));
            Assert.False(Open(Windows.Type.Message));
            Assert.Equal(3000, UserData.GetCash());
        }

        [Fact]
        public void ShortOfGoldForAMapTheNearestPackUnlocksItThenItsOfferOpensIt()
        {
            Start();
            Cmd("send CarShopGoButton.OnClick");
            Cmd("send RaceMenuWindowEvent.SelectCareer");
            Cmd("send CareerController.MoveNext");
            string screen = Cmd("send LockedByLevel.Unlock"); // 200 gold, 16 had
            Assert.Contains("ShopItem(Clone)/Regular/Caption: Chest of gold", screen);
            Assert.Contains("ShopItem(Clone)/Buy: Buy for $4.99", screen);
            try
            {
                Paid(true, true);
                Cmd("send ShopItem.OnClick");
                Until(() => !Open(Windows.Type.ShopItem));
            }
            finally
            {
                Paid(false, false);
            }
            Assert.Equal(116, UserData.GetGold());
            screen = Cmd("wait 1");
            Assert.Contains("Offer: Complete the offer to open", screen);

            screen = Cmd("send LockedByOffer.Unlock");
            Assert.Contains("[FreeStuff]", screen);
            Assert.Contains("Grid/Item0001/Title: Like us on Facebook", screen);
            Assert.DoesNotContain("Like us on VK", screen);
            Cmd("tap Grid/Item0001");
            Assert.False(Open(Windows.Type.FreeStuff));
            screen = Cmd("send Main.OnApplicationFocus true");
            Assert.Contains("Grid/Gold/Value: 5", screen);
            Assert.Contains("Content/Start: Start", screen);

            // no pack covers it: the shop on its tab
            WindowsExt.ShowShop(new Cost(100000, 0), null, null);
            Assert.Contains("Tabs/Cash/On: [Cash]", Player.Boot.Screen());
        }

        // a free ride given up from the pause, its settings left through Escape
        static void Race()
        {
            foreach (string line in new[] { "send CarShopGoButton.OnClick", "send RaceMenuWindowEvent.SelectFreeRide", "send FreeRideController.StartRaceFreeRide", "wait 2",
                "send LoaderWindowEvent.OnContinue", "send ShowSettingsAndPauseGameOnClick.OnClick", "key Escape", "send PauseGameWindowEvent.OnQuit", "wait 4" })
            {
                Cmd(line);
                if (line == "key Escape") Assert.Equal(Windows.Type.GamePause, Windows.GetLastWindow().type);
            }
        }

        [Fact]
        public void StarterKitIsOfferedAfterTheFifthAndThirtiethRace()
        {
            Start();
            PlayerPrefs.SetInt("Temp.RaceCounter", 3);
            Race();
            Assert.False(Open(Windows.Type.ShopStarterKit));
            Race();
            Assert.Contains("Title: Starter kit: 20 000 cash, 100 gold and the Muscle V8", Player.Boot.Screen());

            Cmd("send ShopItemWindowEvent.BuyStarterKit");
            Assert.Contains("The purchase did not go through", Player.Boot.Screen());
            Assert.False(Open(Windows.Type.ShopStarterKit));
            Assert.False(Shop.IsStarterKitPurchased());

            PlayerPrefs.SetInt("Temp.RaceCounter", 29);
            Race();
            Assert.True(Open(Windows.Type.ShopStarterKit));
        }

        [Fact]
        public void LikeOfferIsGrantedOnceWithTheAwardAndTheVideoOfferPays()
        {
            Start();
            Cmd("wait 3");
            Assert.Contains("FreeStuffButton/Badge: 5", Player.Boot.Screen());
            string screen = Cmd("tap FreeStuffButton");
            Assert.Contains("Grid/Item0001/Title: Like us on Facebook", screen);
            Cmd("tap Grid/Item0001");
            Assert.Contains("http://facebook.com/examplegame", Engine.openedUrls);
            Assert.Equal(16, UserData.GetGold());

            screen = Cmd("send Main.OnApplicationFocus true");
            Assert.Contains("Grid/Gold/Value: 5", screen);
            Assert.Contains("FreeStuffButton/Badge: 4", screen);
            Assert.Equal(21, UserData.GetGold());
            Cmd("send Main.OnApplicationFocus true");
            Assert.Equal(21, UserData.GetGold());
            Assert.DoesNotContain("Like us on Facebook", Cmd("tap FreeStuffButton"));

            Assert.Contains("[AwardInfo]", Cmd("tap Grid/Item0003"));
            Assert.Equal(3500, UserData.GetCash());
        }

        [Fact]
        public void OfferLeftPendingIsGrantedAtTheNextStartOnce()
        {
            string data = Start();
            Cmd("tap FreeStuffButton");
            Cmd("tap Grid/Item0002");
            Engine.Quit();

            Start(data);
            Assert.True(Open(Windows.Type.AwardInfo));
            Assert.Equal(21, UserData.GetGold());
            Assert.True(FreeStuff.IsCompleted(2));
            Engine.Quit();

            Start(data);
            Assert.False(Open(Windows.Type.AwardInfo));
            Assert.Equal(21, UserData.GetGold());
        }

        [Fact]
        public void OffersTheirStandInsRefuseGrantNothing()
        {
            Start();
            Cmd("tap FreeStuffButton");
            Cmd("tap Grid/Item0003");
            Cmd("tap Grid/Item0005");
            Assert.Contains("market://details?id=com.example.smashracer", Engine.openedUrls);
            Cmd("send Main.OnApplicationFocus true");
            Assert.False(Open(Windows.Type.AwardInfo));
            Assert.Equal(3000, UserData.GetCash());
            Assert.Equal(16, UserData.GetGold());
            Assert.Equal(5, FreeStuff.GetIncompletedItems().Length);
        }
    }
}
