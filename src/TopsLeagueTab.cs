using UnityEngine;

public class TopsLeagueTab : GridItem
{
    public UILabel caption;

    int league;
    System.Action<int> onClick;

    public void Init(int league, System.Action<int> onClick)
    {
        this.league = league;
        this.onClick = onClick;
        caption.text = league.ToString();
        SetSelected(false);
    }

    public int GetLeague()
    {
        return league;
    }

    public void OnClick()
    {
        if (onClick != null) onClick(league);
    }
}
