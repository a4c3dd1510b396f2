using UnityEngine;
using System;
using System.Collections.Generic;

public class TopsLeaguesTabsGrid : GridController
{
    public const int LAST_LEAGUE = 10;

    Action<int> onSelect;
    List<TopsLeagueTab> tabs = new List<TopsLeagueTab>();

    public void OnInit(Action<int> onSelect)
    {
        this.onSelect = onSelect;

        Clear();
        tabs.Clear();

        var userLeague = TopsController.GetUserLeagueIndex(TopsWindowEvent.GetCurrentKey());
        for (int league = LAST_LEAGUE; league >= userLeague; --league)
        {
            var tab = CreateItemInstance<TopsLeagueTab>();
            tab.Init(league, Select);
            tabs.Add(tab);
        }
        UpdateContent();

        Select(userLeague);
    }

    public void Select(int league)
    {
        foreach (var tab in tabs)
        {
            tab.SetSelected(tab.GetLeague() == league);
        }

        if (onSelect != null) onSelect(league);
    }
}
