// Stands in for the Google Analytics Unity plugin and the game's event wrappers over it: records nothing.

public static class GoogleAnalytics
{
    public enum WindowEventType
    {
        OnShowBegin,
        OnShowEnd,
        OnHideBegin,
        OnHideEnd
    }

    public static void SetInstallDate(string date)
    {
    }

    public static void TrackScreen(string screenName)
    {
    }

    public static void TrackEvent(string category, string action, string label, int value)
    {
    }

    public static class ContinueRace
    {
        public static void OnShareMission(int raceTry, int missionId) { }
        public static void OnShareFreeRide(int raceTry) { }
        public static void OnShareMultiplayer(int raceTry) { }
        public static void OnShareCareer(int raceTry) { }
        public static void OnVideoMission(int raceTry, int missionId) { }
        public static void OnVideoFreeRide(int raceTry) { }
        public static void OnVideoMultiplayer(int raceTry) { }
        public static void OnVideoCareer(int raceTry) { }
        public static void OnGoldMission(int raceTry, int missionId) { }
        public static void OnGoldFreeRide(int raceTry) { }
        public static void OnGoldMultiplayer(int raceTry) { }
        public static void OnGoldCareer(int raceTry) { }
    }

    public static class MissionsEvents
    {
        public static void Start(int missionId) { }
        public static void Finish(int missionId, object endType) { }
    }

    public static class PlayerEvents
    {
        public static void ShowVideoCheater() { }
    }

    public static class ShopEvents
    {
        public static void PurchaseFuelGold() { }
        public static void PurchaseFuelVideo() { }
    }

    public static class SocialEvents
    {
        public static void OnSendInvite(object service) { }
        public static void OnShareMessage(object service) { }
        public static void OnSharePhoto(object service) { }
        public static void OnEnterInviteCode(string code) { }
        public static void OnEnterSpecialCode(string code) { }
        public static void OnNewFriends(int count) { }
    }
}
