using UnityEngine;

// The race menu's multiplayer tab: a map, the server's stats, an opponent to race and the last games
public class MultiplayerController : MonoBehaviourExt
{
    public enum Type
    {
        All = 0
    }

    public UISprite backgroundBlack;
    public DotsGrid dots;
    public RaceMenuWindowEvent raceMenu;

    public Loader loader;
    public GameObject connectionError;
    public GameObject content;
    public LockedByLevel contentLocked;
    public UIAlpha leftArrow;
    public UIAlpha rightArrow;
    public UITexture mapPicture;
    public UILabel mapHeader;
    public ShopTopsOnClick tops;
    public MultiplayerStats stats;
    public MultiplayerOpponentItem opponent;
    public MultiplayerLastGames lastGames;

    private int mapsCount;
    private int selectedIndex;
    private bool connected;

    public void Init()
    {
        mapsCount = Maps.GetMultiplayerMapsCount();
        if (mapsCount == 0) return;

        selectedIndex = Mathf.Clamp(PlayerPrefs.GetInt("Multiplayer.selectedIndex", 0), 0, mapsCount - 1);
        dots.OnInit(mapsCount);
        Connect();
    }

    // The retry button of the connection error
    public void Connect()
    {
        connected = false;
        content.SetActive(false);
        contentLocked.gameObject.SetActive(false);
        connectionError.SetActive(false);
        loader.Show();

        ServerCommon.Connect();
    }

    public void OnConnectionSuccess()
    {
        connected = true;
        loader.Hide();
        Move(selectedIndex);
    }

    public void OnConnectionError()
    {
        connected = false;
        ServerCommon.StopMatching();
        loader.Hide();
        content.SetActive(false);
        contentLocked.gameObject.SetActive(false);
        connectionError.SetActive(true);
    }

    public void OnFuelChanged(int fuel, int maxFuel)
    {
        if (connected) opponent.OnFuelChanged(fuel, maxFuel);
    }

    public void MoveNext()
    {
        Move(selectedIndex + 1);
    }

    public void MovePrev()
    {
        Move(selectedIndex - 1);
    }

    // The "go" button, once an opponent is found
    public void StartRaceMultiplayer()
    {
        if (!connected || Multiplayer.tempMatchingOpponent == null) return;

        ServerCommon.StopMatching();
        raceMenu.StartRaceMultiplayer(null);
    }

    private void Move(int index)
    {
        selectedIndex = Mathf.Clamp(index, 0, mapsCount - 1);
        PlayerPrefs.SetInt("Multiplayer.selectedIndex", selectedIndex);

        leftArrow.alpha = selectedIndex == 0 ? 0f : 1f;
        rightArrow.alpha = selectedIndex == mapsCount - 1 ? 0f : 1f;
        dots.Select(selectedIndex);

        if (connected) UpdateMapInfo(Maps.GetMapInfoFromMultiplayerIndex(selectedIndex));
    }

    private void UpdateMapInfo(MapItemInfo mapInfo)
    {
        mapHeader.text = mapInfo.GetTitle();
        UITexture.SetTexture(mapPicture, mapInfo.GetPicture());
        backgroundBlack.alpha = 0.8f;
        ServerCommon.StopMatching();

        int needLevel = mapInfo.info.multiplayerInfo.needLevel;
        if (UserData.GetLevel() < needLevel && !UserData.IsMapUnlocked(RaceController.RaceType.Multiplayer, mapInfo.id))
        {
            content.SetActive(false);
            contentLocked.gameObject.SetActive(true);
            contentLocked.Init(needLevel, () => {
                UserData.SetMapUnlocked(RaceController.RaceType.Multiplayer, mapInfo.id);
                UpdateMapInfo(mapInfo);
            });
            return;
        }

        contentLocked.gameObject.SetActive(false);
        content.SetActive(true);

        Multiplayer.mapInfo = mapInfo;
        Multiplayer.type = Type.All;
        tops.Init(RaceController.RaceType.Multiplayer, mapInfo.id);
        stats.UpdateContent(Type.All, mapInfo);
        opponent.StartMatching(Type.All, mapInfo);
        lastGames.UpdateList(mapInfo, Type.All);
    }
}
