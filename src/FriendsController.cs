/*
 * Feeds friends' cars into a race at a limited rate. GenerateCars asks the server for social
 * friends and prebuilds up to three car instances in random order. GetCarForSpawn hands them out
 * one at a time, and Update reopens that gate after 40 seconds of unpaused racing. Race end
 * destroys the cars and clears all state. ShowInviteFriends separately decides, from start counts
 * and invite and friend history, whether to open the friends screen, and stores a tutorial tip in
 * PlayerPrefs.
 */
using UnityEngine;

public class FriendsController : MonoBehaviourExt
{
    private static FriendsController instance;

    private Car[] currentCars;
    private ServerCommon.PlayerInfo[] currentCarsInfo;
    /// <summary>
    /// Next car to hand out; once it passes the array end, no more cars are given until
    /// regeneration.
    /// </summary>
    private int currentIndex;

    private float timer;
    /// <summary>
    /// Opened by Update after 40 seconds and closed by each successful hand-out, so at most one
    /// friend car comes per interval.
    /// </summary>
    private bool canGet;

    public void Awake()
    {
        instance = this;    
    }

    public void OnEnable()
    {
        RaceController.onStart += OnStartRace;
        RaceController.onEnd += OnEndRace;
    }

    public void OnDisable()
    {
        RaceController.onStart -= OnStartRace;
        RaceController.onEnd -= OnEndRace;
    }

    public void Update()
    {
        if (!RaceController.IsStarted())
        {
            return;
        }

        if (RaceController.IsPaused())
        {
            return;
        }

        if (canGet)
        {
            return;
        }

        // Time is added only while the gate is closed and the race runs unpaused, so pauses do not
        // shorten the 40-second wait.
        timer += Time.deltaTime;
        if (timer > 40f)
        {
            timer = 0f;
            canGet = true;
        }
    }

    private void OnStartRace()
    {
        // Leaves currentCars intact, so cars generated before the start stay available.
        currentIndex = 0;
        canGet = false;
        timer = 0f;
    }

    private void OnEndRace()
    {
        if (currentCars != null)
        {
            foreach (Car car in currentCars)
            {
                if (car != null)
                {
                    Destroy(car.gameObject);
                }
            }
        }

        currentCars = null;
        currentCarsInfo = null;
        currentIndex = 0;
        canGet = false;
        timer = 0f;
    }

    public static void GenerateCars()
    {
        instance.GenerateCars_INTERNAL();
    }

    private void GenerateCars_INTERNAL()
    {
        // Cleared first, so a spawn request made before the server answers returns null instead of
        // old cars.
        currentCars = null;
        currentCarsInfo = null;

        ServerCommon.GetFriendsSocial(delegate(ServerCommon.FriendInfo[] friends) {
            // Takes three friends, or all of them if fewer. With one friend the count is 1; with
            // none the arrays are empty and no car is ever handed out.
            int count = Mathf.Clamp(3, 0, friends.Length);
            ServerCommon.FriendInfo[] friendsRandom = friends.Randomized();
            currentCars = new Car[count];
            currentCarsInfo = new ServerCommon.PlayerInfo[count];
            for (int i = 0; i < count; i++)
            {
                currentCars [i] = Cars.CreateGameInstance(friendsRandom [i].info); 
                currentCarsInfo[i] = friendsRandom [i].info;
            }
        }, delegate() {
        });
    }

    public static Car GetCarForSpawn(out ServerCommon.PlayerInfo playerInfo)
    {
        return instance.GetCarForSpawn_INTERNAL(out playerInfo);
    }

    private Car GetCarForSpawn_INTERNAL(out ServerCommon.PlayerInfo playerInfo)
    {
        playerInfo = null;
        // Every null return leaves playerInfo null.
        if (!canGet)
        {
            return null;
        }

        if (currentCars == null)
        {
            return null;
        }

        if (currentIndex >= currentCars.Length)
        {
            return null;
        }

        Car car = currentCars[currentIndex];
        playerInfo = currentCarsInfo[currentIndex];
        currentIndex++;
        // Closing the gate makes the next car wait another 40 seconds.
        canGet = false;
        return car;
    }

    public static bool WasNewFriendsDaysAgo(int days)
    {
        return UserData.WasNewFriendsDaysAgo(days);
    }

    public static int GetFriendsCount()
    {
        return UserData.GetFriendsCount();
    }

    public static void ShowInviteFriends()
    {
        // The tip flag is cleared first, so returning early for an already open window leaves it
        // off.
        PlayerPrefs.SetInt("Temp.Friends.TutorialTip", 0);
        Window w = Windows.GetWindow(Windows.Type.FacebookGraph);

        if (w != null)
        {
            return;
        }

        bool showFirstScreen = false;
        bool showTip = false;
        string tip = string.Empty;

        int startCount = UserData.GetStartCount();
        if (!ME.SocialService.WasAnyInvite())
        {
            // With no invite ever sent, the screen appears only on starts 5, 10, 50 and 100.
            if (startCount == 5 || startCount == 10 || startCount == 50 || startCount == 100)
            {
                showFirstScreen = true;
                showTip = true;
                tip = Localization.Localize("Tutorials.Friends.Tip1");
            }
        }
        else
        if (GetFriendsCount() == 0)
        {
            // Invites were sent but there are no friends yet: prompt again when the social service
            // reports an invite 2, 5 or 15 days ago.
            if (ME.SocialService.WasAnyInviteDaysAgo(2)
                || ME.SocialService.WasAnyInviteDaysAgo(5)
                || ME.SocialService.WasAnyInviteDaysAgo(15))
            {
                showFirstScreen = true;
                showTip = true;
                tip = Localization.Localize("Tutorials.Friends.Tip2");
            }
        }
        else
        if (WasNewFriendsDaysAgo(1)
            || WasNewFriendsDaysAgo(3)
            || WasNewFriendsDaysAgo(10)
            || WasNewFriendsDaysAgo(20)
            || WasNewFriendsDaysAgo(30)
            || WasNewFriendsDaysAgo(40)
            || WasNewFriendsDaysAgo(50))
        {
            // With friends present, prompt when UserData reports new friends 1, 3, 10, 20, 30, 40
            // or 50 days ago.
            showFirstScreen = true;
            showTip = true;
            tip = Localization.Localize("Tutorials.Friends.Tip3");
        }

        // Both keys are rewritten on every call that passes the open-window check, so an older tip
        // text never remains; when no branch matched, the text is empty.
        PlayerPrefs.SetInt("Temp.Friends.TutorialTip", showTip ? 1 : 0);
        PlayerPrefs.SetString("Temp.Friends.TutorialTip.Text", tip);
        if (showFirstScreen)
        {
            WindowsExt.ShowFriends();
        }
    }
}
