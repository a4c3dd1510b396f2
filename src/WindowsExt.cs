using System;
using System.Collections;
using UnityEngine;

// The typed openers of the windows: each passes its window the data its OnInit(object) expects and joins the
// window's events to the caller's callbacks.
public static class WindowsExt
{
    const float TIMED_MESSAGE_TIME = 2f;

    #region Shop

    public static Window ShowShop(int type, Action onBuy, Action onCancel)
    {
        return RegisterBuy(Windows.Show(Windows.Type.Shop, type), onBuy, onCancel);
    }

    public static Window ShowShop(Cost deltaCost, Action onBuy, Action onCancel)
    {
        return RegisterBuy(Windows.Show(Windows.Type.ShopItem, deltaCost), onBuy, onCancel);
    }

    public static Window ShowShop(ShopInfo.SpecialItem specialItem, Action onBuy, Action onCancel)
    {
        return RegisterBuy(Windows.Show(Windows.Type.ShopItem, specialItem), onBuy, onCancel);
    }

    public static Window ShowShopStarterKit(Action onBuy, Action onCancel)
    {
        return RegisterBuy(Windows.Show(Windows.Type.ShopStarterKit), onBuy, onCancel);
    }

    public static Window ShowShopError()
    {
        return ShowMessage("Shop.Error.Text");
    }

    public static Window ShowSpecialOffer(int offerId, Action onCompleted)
    {
        Window window = Windows.Show(Windows.Type.FreeStuff, offerId);
        Register(window, "OnCompleted", onCompleted);
        return window;
    }

    public static Window ShowAward(Cost award)
    {
        return Windows.Show(Windows.Type.AwardInfo, award);
    }

    #endregion

    #region Messages

    public static Window ShowLockLoading(float timeout)
    {
        Window window = Windows.Show(Windows.Type.LockLoading);
        if (window != null && timeout > 0f) window.Hide(timeout);
        return window;
    }

    public static Window ShowBlackScreen(float duration)
    {
        Window window = Windows.Show(Windows.Type.BlackScreen);
        if (window != null) window.Hide(duration);
        return window;
    }

    public static Window ShowTimedMessage(string text)
    {
        Window window = Windows.Show(Windows.Type.TimedMessage, new MessageWindowEvent.Info(text));
        if (window != null) window.Hide(TIMED_MESSAGE_TIME);
        return window;
    }

    public static Window ShowNoInternetConnection()
    {
        return ShowMessage("Message.NoInternetConnection.Text");
    }

    public static Window ShowMultiplayerDisconnected()
    {
        return ShowMessage("Multiplayer.Disconnected.Text");
    }

    public static Window ShowQuestion(Action onYes, Action onNo)
    {
        return RegisterQuestion(Windows.Show(Windows.Type.Question), onYes, onNo);
    }

    public static Window ShowQuestion(string text, Action onYes, Action onNo)
    {
        return RegisterQuestion(Windows.Show(Windows.Type.Question, text), onYes, onNo);
    }

    public static Window ShowLoadProgress(int level, int cash, int gold, int carsCount, Action onYes, Action onNo)
    {
        var info = new ServerProgressWindowEvent.Info() { level = level, cash = cash, gold = gold, carsCount = carsCount };
        Window window = Windows.Show(Windows.Type.ServerProgress, info);
        Register(window, "OnYes", onYes);
        Register(window, "OnNo", onNo);
        return window;
    }

    #endregion

    #region Race

    public static Window ShowContinueRace(Action onContinue, Action onCancel)
    {
        Window window = Windows.Show(Windows.Type.ContinueRace);
        Register(window, "OnContinue", onContinue);
        Register(window, "OnCancel", onCancel);
        return window;
    }

    public static Window ShowLoader(MapItemInfo mapInfo, Func<Action<float>, IEnumerator> loader, Action onDone)
    {
        Window window = Windows.Show(Windows.Type.Loader, new LoaderWindowEvent.Info(mapInfo, loader));
        if (window != null)
        {
            window.RegisterEvent("OnContinue", (Window w) => {
                if (onDone != null) onDone();
                w.Hide();
            });
        }
        return window;
    }

    public static Window ShowDialog(TaskDialog dialog)
    {
        return ShowDialog(dialog, false, null);
    }

    public static Window ShowDialog(TaskDialog dialog, bool pause, Action onClose)
    {
        // one dialog window at a time
        if (dialog == null || !dialog.IsValid() || Windows.GetWindow(Windows.Type.Dialog) != null)
        {
            if (onClose != null) onClose();
            return null;
        }

        // shown before it opens: its awards change the money, which asks the dialogs again
        dialog.RegisterShown();
        Window window = Windows.Show(Windows.Type.Dialog, dialog);
        RegisterPause(window, pause, onClose);
        return window;
    }

    public static Window ShowGameVoice(GameVoiceDialog dialog, bool pause, Action onClose)
    {
        if (dialog == null || !dialog.IsValid() || dialog.GetItems() == null || dialog.GetItems().Length == 0)
        {
            if (onClose != null) onClose();
            return null;
        }

        var lines = new string[dialog.GetItems().Length];
        for (int i = 0; i < lines.Length; i++) lines[i] = dialog.GetItems()[i].GetText();

        Window window = Windows.Show(Windows.Type.GameVoice, new MessageWindowEvent.Info(string.Join("\n", lines)));
        if (window != null)
        {
            dialog.RegisterShown();
            window.RegisterEvent("OnYes", (Window w) => w.Hide());
        }
        RegisterPause(window, pause, onClose);
        return window;
    }

    public static Window ShowGameVideoView(Action<bool> onTimeX2Changed)
    {
        Window window = Windows.GetWindow(Windows.Type.VideoView);
        if (window != null) return window;
        return onTimeX2Changed == null ? Windows.Show(Windows.Type.VideoView) : Windows.Show(Windows.Type.VideoView, onTimeX2Changed);
    }

    public static void HideGameVideoView()
    {
        Window window = Windows.GetWindow(Windows.Type.VideoView);
        if (window != null) window.Hide();
    }

    public static Window ShowLevelUp(NewLevelWindowEvent.Info info)
    {
        return Windows.Show(Windows.Type.NewLevel, info);
    }

    // a touch on the popup closes it
    public static Window ShowNewItem(INewItem item)
    {
        Window window = Windows.Show(Windows.Type.NewItemInfo, item);
        if (window != null) window.OnEvent += (Window w, GameObject target) => w.Hide();
        return window;
    }

    #endregion

    #region Garage

    public static Window ShowCarInfo(int carId)
    {
        return Windows.Show(Windows.Type.CarInfo, new CarInfoWindowEvent.Info(carId, false));
    }

    public static Window ShowCarBuyWindow(int carId, Action onYes, Action onNo)
    {
        Window window = Windows.Show(Windows.Type.CarShopItemInfo, carId);
        Register(window, "OnYes", onYes);
        Register(window, "OnNo", onNo);
        return window;
    }

    // info: a WheelsInfo/VinylsInfo/NeonsInfo/ColorsInfo item; onYes gets true when it is bought for a share
    public static Window ShowItemInfoWindow(object info, Action<bool> onYes, Action onNo)
    {
        Window window = Windows.Show(Windows.Type.CarShopItemInfo, info);
        if (window != null)
        {
            window.RegisterEventWithParameters("OnYes", (Window w, int value) => {
                if (onYes != null) onYes(value == 1);
            });
        }
        Register(window, "OnNo", onNo);
        return window;
    }

    #endregion

    #region Social

    public static Window ShowShare(string caption, string text, string link, string pictureLink, Action<ME.SocialService.Type> onSuccess, Action onFailed, bool needApplicationInstalled, string sharesCounterKey)
    {
        var info = new SocialChooserWindowEvent.Info(caption, text, link, pictureLink);
        return ShowShare(info, needApplicationInstalled, sharesCounterKey, ME.SocialService.Type.AllowAll, onSuccess, onFailed);
    }

    public static Window ShowShare(byte[] photo, string caption, Action<ME.SocialService.Type> onSuccess, Action onFailed, bool needApplicationInstalled, string sharesCounterKey, ME.SocialService.Type restrictions)
    {
        var info = new SocialChooserWindowEvent.Info(photo, caption);
        return ShowShare(info, needApplicationInstalled, sharesCounterKey, restrictions, onSuccess, onFailed);
    }

    public static Window ShowInviteFriends(Action onSuccess, Action onFailed, bool needApplicationInstalled, string sharesCounterKey)
    {
        var info = new SocialChooserWindowEvent.Info();
        return ShowShare(info, needApplicationInstalled, sharesCounterKey, ME.SocialService.Type.AllowAll, (ME.SocialService.Type type) => {
            if (onSuccess != null) onSuccess();
        }, onFailed);
    }

    public static Window ShowTakePhoto(Action<byte[], byte[]> onSuccess, Action onFailed)
    {
        var info = new SocialChooserWindowEvent.Info();
        info.type = SocialChooserWindowEvent.Info.Type.TakePhoto;
        info.restrictions = ME.SocialService.Type.PhotoAlbum | ME.SocialService.Type.DeviceCamera;

        return ShowSocialChooser(info, (ME.SocialService.Type type) => {
            ME.SocialService.TakePhoto(info, type, onSuccess, onFailed);
        }, onFailed);
    }

    public static Window ShowInviteCode(bool showInviteCodeOnly, Action<ServerCommon.FriendInfo> onSuccess)
    {
        Window window = Windows.Show(Windows.Type.InviteCode, showInviteCodeOnly);
        if (window != null)
        {
            window.RegisterEvent("OnInviteCodeSuccess", (Window w) => {
                if (onSuccess != null) onSuccess(InviteCodeWindowEvent.friendInfo);
            });
        }
        return window;
    }

    public static Window ShowFriends()
    {
        return Windows.Show(Windows.Type.FacebookGraph);
    }

    public static Window ShowTops(RaceController.RaceType raceType, int mapId)
    {
        return Windows.Show(Windows.Type.Tops, new TopsWindowEvent.Info() { type = raceType, mapId = mapId });
    }

    public static Window ShowTopsExam(TopsWindowEvent.Info info)
    {
        return Windows.Show(Windows.Type.TopsExam, info);
    }

    #endregion

    #region Private

    static Window ShowMessage(string key)
    {
        Window window = Windows.Show(Windows.Type.Message, new MessageWindowEvent.Info(Localization.Localize(key)));
        if (window != null) window.RegisterEvent("OnYes", (Window w) => w.Hide());
        return window;
    }

    static Window ShowShare(SocialChooserWindowEvent.Info info, bool needApplicationInstalled, string sharesCounterKey, ME.SocialService.Type restrictions, Action<ME.SocialService.Type> onSuccess, Action onFailed)
    {
        info.needApplicationInstalled = needApplicationInstalled;
        info.sharesCounterKey = sharesCounterKey;
        info.restrictions = restrictions;

        return ShowSocialChooser(info, (ME.SocialService.Type type) => {
            ME.SocialService.Share(info, type, () => {
                if (onSuccess != null) onSuccess(type);
            }, onFailed);
        }, onFailed);
    }

    // the chooser raises "OnChoose" with the service picked, or "OnCancel" when it closes without one
    static Window ShowSocialChooser(SocialChooserWindowEvent.Info info, Action<ME.SocialService.Type> onChoose, Action onCancel)
    {
        Window window = Windows.Show(Windows.Type.SocialChooser, info);
        if (window == null) return null;

        bool chosen = false;
        window.RegisterEventWithParameters("OnChoose", (Window w, int value) => {
            chosen = true;
            w.Hide();
            onChoose((ME.SocialService.Type)value);
        });
        window.RegisterEvent("OnCancel", (Window w) => {
            if (!chosen && onCancel != null) onCancel();
        });
        return window;
    }

    static Window RegisterBuy(Window window, Action onBuy, Action onCancel)
    {
        Register(window, "OnBuy", onBuy);
        Register(window, "OnCancel", onCancel);
        return window;
    }

    static Window RegisterQuestion(Window window, Action onYes, Action onNo)
    {
        if (window != null)
        {
            window.RegisterEvent("OnYes", (Window w) => {
                w.Hide();
                if (onYes != null) onYes();
            });
        }
        Register(window, "OnNo", onNo);
        return window;
    }

    // pauses the race while the window is open
    static void RegisterPause(Window window, bool pause, Action onClose)
    {
        bool paused = pause && RaceController.IsStarting();
        if (paused) RaceController.Pause(true);

        if (window == null || window.IsHiding())
        {
            if (paused) RaceController.Resume(true);
            if (onClose != null) onClose();
            return;
        }

        window.OnHideStart += (Window w) => {
            if (paused) RaceController.Resume(true);
            if (onClose != null) onClose();
        };
    }

    static void Register(Window window, string name, Action handler)
    {
        if (window != null && handler != null)
        {
            window.RegisterEvent(name, (Window w) => handler());
        }
    }

    #endregion
}
