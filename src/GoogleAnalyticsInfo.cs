/*
 * Maps app events and window changes to analytics hits set up in the asset. TrackScreen and
 * TrackEvent walk their lists in order and stop at the first entry that matches and is allowed to
 * fire, so at most one hit is sent per call. The shared BaseInfo rules can disable an entry or
 * limit it to one hit per session. Event labels can take call parameters through a format string.
 */
using System.Linq;
using UnityEngine;

public class GoogleAnalyticsInfo: ScriptableObject
{
    public ScreenInfo[] screens;
    public EventInfo[] events;

    //---------------------------------------------------------------
    public void TrackScreen(Windows.Type windowType, GoogleAnalytics.WindowEventType windowEventType)
    {
        foreach (var screenInfo in screens)
        {
            // Order in the screens array sets priority when several entries match the same window
            // and event type.
            if (screenInfo.Do(windowType, windowEventType))
            {
                break;
            }
        }
    }

    //---------------------------------------------------------------
    public void TrackEvent(Action validateAction, params object[] parameters)
    {
        foreach (var eventInfo in events)
        {
            if (eventInfo.Do(validateAction, parameters))
            {
                break;
            }
        }
    }

    //---------------------------------------------------------------
    public void TrackEventWithWeight(Action validateAction, int weight, params object[] parameters)
    {
        // Same search as TrackEvent, but the caller's weight replaces the entry's configured
        // weight.
        foreach (var eventInfo in events)
        {
            if (eventInfo.DoWithWeight(validateAction, weight, parameters))
            {
                break;
            }
        }
    }

    //---------------------------------------------------------------
    [System.Serializable]
    public class BaseInfo
    {
        public bool enabled;
        public bool onceInSession;

        /// <summary>
        /// Not serialized, so it is not saved to the asset and starts false whenever the asset is
        /// loaded; this is what limits onceInSession to one hit.
        /// </summary>
        [System.NonSerialized]
        private bool fired;

        //---------------------------------------------------------------
        public bool IsValid()
        {
            if (!enabled)
            {
                return false;
            }
            if (onceInSession && fired)
            {
                return false;
            }
            return true;
        }

        //---------------------------------------------------------------
        public void SetFired()
        {
            fired = true;
        }
    }

    //---------------------------------------------------------------
    [System.Serializable]
    public class ScreenInfo: BaseInfo
    {
        public Windows.Type windowType;
        public GoogleAnalytics.WindowEventType windowEventType;
        public string screenName;

        //---------------------------------------------------------------
        public bool Do(Windows.Type type, GoogleAnalytics.WindowEventType windowEventType)
        {
            if (!IsValid())
            {
                return false;
            }
            if (windowType != type || this.windowEventType != windowEventType)
            {
                return false;
            }
            DoForced();
            return true;
        }

        //---------------------------------------------------------------
        public void DoForced()
        {
            // DoForced checks only enabled, so a direct call sends a hit even after a
            // once-in-session entry has fired.
            if (!enabled)
            {
                return;
            }
            GoogleAnalytics.TrackScreen(screenName);
            SetFired();
        }
    }

    //---------------------------------------------------------------
    [System.Serializable]
    public class EventInfo: BaseInfo
    {
        public Action validateAction;
        public string category;
        public string action;
        public string label;
        public int weight = 1;

        //---------------------------------------------------------------
        public bool Do(Action validateAction, params object[] parameters)
        {
            if (!IsValid())
            {
                return false;
            }
            // Entries are matched by the Action value only; the parameters play no part in
            // choosing one.
            if (this.validateAction != validateAction)
            {
                return false;
            }
            DoForced(weight, parameters);
            return true;
        }

        //---------------------------------------------------------------
        public bool DoWithWeight(Action validateAction, int weight, params object[] parameters)
        {
            if (!IsValid())
            {
                return false;
            }
            if (this.validateAction != validateAction)
            {
                return false;
            }
            DoForced(weight, parameters);
            return true;
        }

        //---------------------------------------------------------------
        public void DoForced(int weight, params object[] parameters)
        {
            if (!enabled)
            {
                return;
            }
            string label = this.label;
            // All parameters are joined into one string that fills placeholder {0}, so label "Car
            // {0}" with 3 and "red" becomes "Car 3, red". A call with no parameters still passes
            // an empty array, which fills {0} with an empty string.
            if (parameters != null)
            {
                string[] parameterStrings = new string[parameters.Length];
                int i = 0;
                foreach (var item in parameters)
                {
                    parameterStrings[i++] = item.ToString();
                }
                label = string.Format(label, string.Join(", ", parameterStrings));
            }
            GoogleAnalytics.TrackEvent(category, action, label, weight);
            SetFired();
        }
    }

    //---------------------------------------------------------------
    public enum Action
    {
        SystemStart,
        SystemMinimize,
        SystemMaximize,
        SystemExit,

        MissionStart,
        MissionEndSuccess,
        MissionEndFailed,

        UnlockCar,
        PurchaseCar,
        PurchaseAnyDecor,
        PurchaseAnyDecorByCar,
        PurchaseColor,
        PurchaseVinyl,
        PurchaseDisk,
        PurchaseNeon,
        PurchaseFuelGold,
        PurchaseFuelVideo,
        PurchaseInApp,
        PurchaseInAppWithCategory,

        PlayerLevelChanged,
        PlayerEarnCash,
        PlayerEarnGold,
        
        LockedCarSelected,
        LockedCarDeselected,

        SocialShareAny,
        SocialShareMessage,
        SocialSharePhoto,
        SocialInvite,
        SocialNewFriends,
        SocialInviteCodeEntered,
        SocialShareVinyl,

        ContinueRaceMissionVideo,
        ContinueRaceFreeRideVideo,
        ContinueRaceMultiplayerVideo,
        ContinueRaceMissionShare,
        ContinueRaceFreeRideShare,
        ContinueRaceMultiplayerShare,
        ContinueRaceMissionGold,
        ContinueRaceFreeRideGold,
        ContinueRaceMultiplayerGold,

        SocialZ4SpecialCode,
        CheaterVideo,
        ContinueRaceCareerVideo,
        ContinueRaceCareerShare,
        ContinueRaceCareerGold,
    }
}
