using System.Collections.Generic;
using UnityEngine;

// The windows root of the boot scene: opens the views Resources/Windows/<Type> under it and keeps the stack of
// open windows (the last one is the top, active one).
public class Windows : MonoBehaviourExt
{
    public enum Type
    {
        AwardInfo,
        BlackScreen,
        CarInfo,
        CarShop,
        CarShopItemInfo,
        ComboList,
        ContinueRace,
        Dialog,
        FacebookGraph,
        FacebookGraphUserInfo,
        FacebookLogin,
        FinishScreenCareer,
        FinishScreenFreeRide,
        FinishScreenMissionFailed,
        FinishScreenMissionSuccess,
        FinishScreenMultiplayer,
        FreeStuff,
        Fuel,
        GamePause,
        GameUI,
        GameVoice,
        InviteCode,
        InviteFriends,
        Loader,
        LockLoading,
        Message,
        MissionInfo,
        MissionSuccessLogo,
        MoreGames,
        MultiplayerRoomClosed,
        MultiplayerStarting,
        NewItemInfo,
        NewLevel,
        NewUser,
        News,
        OffersQuery,
        Profile,
        Question,
        QuitMessage,
        RaceMenu,
        RateUs,
        ServerAward,
        ServerInvited,
        ServerProgress,
        Settings,
        Shop,
        ShopItem,
        ShopStarterKit,
        SocialChooser,
        TimedMessage,
        Tops,
        TopsExam,
        TopsExamCompleted,
        VideoView,
    }

    public static Windows instance;

    public GoogleAnalyticsInfo analyticsInfo;

    private static readonly List<Window> windows = new List<Window>();

    public void Awake()
    {
        instance = this;
    }

    public static Window Show(Type type)
    {
        return Show_INTERNAL(type, null, false);
    }

    public static Window Show(Type type, object parameter)
    {
        return Show_INTERNAL(type, parameter, true);
    }

    public static Window GetLastWindow()
    {
        Prune();
        return windows.Count > 0 ? windows[windows.Count - 1] : null;
    }

    public static Window GetWindow(Type type)
    {
        Prune();
        for (int i = windows.Count - 1; i >= 0; i--)
        {
            if (windows[i].type == type && !windows[i].IsHiding()) return windows[i];
        }
        return null;
    }

    public static void CloseAllWindows()
    {
        CloseAllWindows(false);
    }

    public static void CloseAllWindows(bool immediately)
    {
        // bottom first, so that no window below becomes active on the way
        Prune();
        foreach (Window window in windows.ToArray())
        {
            window.Hide(immediately);
        }
    }

    public static void ChangeBackgroundColor(Color color, float duration)
    {
        Prune();
        foreach (Window window in windows)
        {
            foreach (global::ChangeBackgroundColor background in window.GetComponentsInChildren<global::ChangeBackgroundColor>())
            {
                background.ChangeColor(color, duration);
            }
        }
    }

    internal static void Remove(Window window)
    {
        int index = windows.IndexOf(window);
        if (index < 0) return;

        windows.RemoveAt(index);
        if (index == windows.Count && index > 0)
        {
            windows[index - 1].SetLayerActive(true);
        }
    }

    // drops the windows destroyed without closing (scene unload, engine reset)
    private static void Prune()
    {
        windows.RemoveAll(window => window == null);
    }

    internal static void Track(Type type, GoogleAnalytics.WindowEventType eventType)
    {
        if (instance != null && instance.analyticsInfo != null)
        {
            instance.analyticsInfo.TrackScreen(type, eventType);
        }
    }

    private static Window Show_INTERNAL(Type type, object parameter, bool hasParameter)
    {
        // a window is not opened over itself: asked again while it is the top open one (a back to it), it stays;
        // nor is the garage opened over a race: a back to it there returns to the window under
        Prune();
        Window top = windows.FindLast(open => !open.IsHiding());
        if (!hasParameter && top != null && (top.type == type || type == Type.CarShop && RaceController.IsStarted())) return top;

        GameObject view = Resources.Load("Windows/" + type.ToString()) as GameObject;
        if (view == null)
        {
            Debug.LogError("Windows: no view Resources/Windows/" + type.ToString());
            return null;
        }

        if (instance == null)
        {
            instance = new GameObject("Windows").AddComponent<Windows>();
        }

        // the copy starts inactive, so that its scripts wake up with the window already on the stack
        bool viewActive = view.activeSelf;
        view.SetActive(false);
        GameObject copy = Object.Instantiate(view);
        view.SetActive(viewActive);

        copy.name = type.ToString();
        Window window = copy.GetComponent<Window>();
        if (window == null)
        {
            Debug.LogError("Windows: the view " + type.ToString() + " has no Window");
            Destroy(copy);
            return null;
        }

        window.type = type;
        window.SetParent(instance.transform);

        Window last = GetLastWindow();
        windows.Add(window);
        // popups stay drawn above the windows opened after them
        foreach (Window popup in windows)
        {
            if (popup.type == Type.NewItemInfo) popup.transform.SetAsLastSibling();
        }
        if (last != null) last.SetLayerActive(false);

        copy.SetActive(true);
        window.Open(parameter, hasParameter);

        return window;
    }
}
