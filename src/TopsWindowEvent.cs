/*
 * Runs the leaderboard window and keeps the viewed leaderboard's info, key, selected league,
 * period filter and the player's own entry in static fields, which other windows such as the exam
 * screen read through the static getters. OnInit stores the request and its key, hands callbacks
 * to the league tabs, the content list and the filters, then shows the content. The initing flag
 * keeps league or filter callbacks fired during that setup from reloading the list, and later
 * changes call ReinitItems. Loading callbacks show or hide the connection-error panel.
 */
using static Leaderboard;
using UnityEngine;

public class TopsWindowEvent : WindowEvent
{
    public class Info
    {
        public RaceController.RaceType type;
        public int mapId;

        public Info()
        {
        }

        public string GetKey()
        {
            return TopsController.GetKey(type, mapId);
        }
    }

    public GameObject connectionErrorContainer;
    public GameObject changeLeagueContainer;
    public UILabel changeLeagueGoldAward;
    public TopsLeaguesTabsGrid leaguesGrid;
    public TopsLeagueContent leaguesContent;
    public TopsFilters contentFilters;

    /// <summary>
    /// These static fields outlive the window instance, so their values stay readable after it
    /// closes and are overwritten on the next OnInit.
    /// </summary>
    private static TopsWindowEvent.Info info;
    private static int currentLeagueNumber;
    private static string currentKey;
    private static TopPeriod currentPeriod;
    private static LeaderboardItem myInfo;

    private bool initing;

    public override void OnInit(object fromObject)
    {
        var info = fromObject as TopsWindowEvent.Info;

        if (info == null)
        {
            GetWindow().Close();
            return;
        }

        // While this is true, OnLeagueSelected and SetFilter only record their values, so the list
        // loads once through Show instead of being rebuilt by each setup callback.
        initing = true;
        TopsWindowEvent.info = info;
        TopsWindowEvent.currentKey = info.GetKey();

        leaguesGrid.OnInit(OnLeagueSelected);
        leaguesContent.Init(OnLoading, OnSuccess, OnError);
        contentFilters.Init(SetFilter);

        leaguesContent.Show();

        UpdateChangeLeagueButton();
        initing = false;
    }

    private void OnLoading()
    {
        connectionErrorContainer.SetActive(false);
    }

    private void OnSuccess()
    {
        connectionErrorContainer.SetActive(false);
    }

    private void OnError()
    {
        connectionErrorContainer.SetActive(true);

    }

    private void OnLeagueSelected(int league)
    {
        TopsWindowEvent.currentLeagueNumber = league;

        if (!initing)
        {
            leaguesContent.ReinitItems();
        }
    }

    public void SetFilter(TopPeriod topPeriod)
    {
        TopsWindowEvent.currentPeriod = topPeriod;
        // The period's int value is saved as the filter index under the current leaderboard key.
        TopsController.SetFilterIndex(TopsWindowEvent.GetCurrentKey(), (int)topPeriod);

        if (!this.initing)
        {
            this.leaguesContent.ReinitItems();
        }
    }

    /// <summary>
    /// The exam opens only when the player's league is not 1 and matches the selected tab; for
    /// example, a league-3 player gets the exam when viewing league 3, but not when viewing league
    /// 2.
    /// </summary>
    public void TryToChangeLeague()
    {
        var userLeagueIndex = TopsController.GetUserLeagueIndex(TopsWindowEvent.GetCurrentKey());

        if (userLeagueIndex != 1 && userLeagueIndex == GetCurrentLeague())
        {
            WindowsExt.ShowTopsExam(TopsWindowEvent.info);
        }
    }

    private void UpdateChangeLeagueButton()
    {
        var userLeagueIndex = TopsController.GetUserLeagueIndex(TopsWindowEvent.GetCurrentKey());

        // This is the same condition TryToChangeLeague checks, worked out once during OnInit.
        changeLeagueContainer.SetActive(userLeagueIndex != 1 && userLeagueIndex == GetCurrentLeague());
    }

    /// <summary>
    /// Returns whatever SetMyInfo last stored, or null if it was never called; the exam screen
    /// reads null as a lost connection.
    /// </summary>
    public static LeaderboardItem GetMyInfo()
    {
        return TopsWindowEvent.myInfo;
    }

    public static void SetMyInfo(LeaderboardItem myInfo)
    {
        TopsWindowEvent.myInfo = myInfo;
    }

    public static int GetMyLeagueIndex()
    {
        return TopsController.GetUserLeagueIndex(TopsWindowEvent.GetCurrentKey());
    }
    
    public static int GetCurrentLeague()
    {
        return TopsWindowEvent.currentLeagueNumber;
    }

    public static TopPeriod GetCurrentPeriod()
    {
        return TopsWindowEvent.currentPeriod;
    }

    public static string GetCurrentKey()
    {
        return TopsWindowEvent.currentKey;
    }
}
