/*
 * Keeps the top panel in step with user data. While enabled, it subscribes to each UserData change
 * event and forwards the new values to the matching observer. On init and after every show it
 * re-initializes the observers. OnEnable and OnDisable add and remove the same eight handlers, so
 * a disabled panel gets no updates.
 */
using UnityEngine;

public class TopPanelWindowModule : WindowModule
{
    public UIAlpha shopButton;
    public BoxCollider shopButtonCollider;
    public GameObject moreGamesContainer;
    public CashObserver cashObserver;
    public GoldObserver goldObserver;
    public UserObserver userObserver;
    public LevelObserver levelObserver;
    public FuelObserver fuelObserver;

    public override string GetName()
    {
        return "TopPanel";
    }

    public override void OnEnable()
    {
        base.OnEnable();
        UserData.onCashChanged += OnCashChanged;
        UserData.onGoldChanged += OnGoldChanged;
        UserData.onUserNameChanged += OnUserNameChanged;
        UserData.onUserAvatarChanged += OnUserAvatarChanged;
        UserData.onFuelChanged += OnFuelChanged;
        UserData.onLevelChanged += OnLevelChanged;
        UserData.onExperienceChanged += OnExperienceChanged;
        UserData.onVIPStatusChanged += OnVIPStatusChanged;
    }

    public override void OnDisable()
    {
        base.OnDisable();
        UserData.onCashChanged -= OnCashChanged;
        UserData.onGoldChanged -= OnGoldChanged;
        UserData.onUserNameChanged -= OnUserNameChanged;
        UserData.onUserAvatarChanged -= OnUserAvatarChanged;
        UserData.onFuelChanged -= OnFuelChanged;
        UserData.onLevelChanged -= OnLevelChanged;
        UserData.onExperienceChanged -= OnExperienceChanged;
        UserData.onVIPStatusChanged -= OnVIPStatusChanged;
    }

    /// <summary>
    /// Re-initializes five observers from current data. The VIP status reaches userObserver only
    /// through its change event.
    /// </summary>
    public override void OnInit()
    {
        cashObserver.Init();
        goldObserver.Init();
        userObserver.Init();
        levelObserver.Init();
        fuelObserver.Init();
    }

    /// <summary>
    /// Re-initializing after each show picks up changes made while the panel was disabled and
    /// unsubscribed.
    /// </summary>
    public override void OnShowEnd(Window window)
    {
        OnInit();
    }

    /// <summary>
    /// Alpha 0 hides the button. Disabling the collider stops the invisible button from still
    /// taking clicks.
    /// </summary>
    public void HideShopButton()
    {
        shopButton.alpha = 0f;
        shopButtonCollider.enabled = false;
    }

    void OnVIPStatusChanged(bool status)
    {
        userObserver.OnUserVIPStatusChanged(status);
    }

    /// <summary>
    /// The passed experience is ignored. The level, current-level experience and level maximum are
    /// read again from UserData and handled as a level change.
    /// </summary>
    void OnExperienceChanged(int currentExperience)
    {
        OnLevelChanged(UserData.GetLevel(), UserData.GetCurrentLevelExperience(), UserData.GetCurrentLevelMaxExperience());
    }

    void OnLevelChanged(int currentLevel, int currentExperience, int maxExperience)
    {
        levelObserver.OnLevelChanged(currentLevel, currentExperience, maxExperience);
    }

    void OnFuelChanged(int currentLevel, int maxLevel)
    {
        fuelObserver.OnFuelChanged(currentLevel, maxLevel);
    }

    void OnUserAvatarChanged(Texture2D avatar)
    {
        userObserver.OnUserAvatarChanged(avatar);
    }

    void OnUserNameChanged(string username)
    {
        userObserver.OnUserNameChanged(username);
    }

    void OnCashChanged(int cash)
    {
        cashObserver.OnCashChanged(cash, false);
    }

    void OnGoldChanged(int gold)
    {
        goldObserver.OnGoldChanged(gold, false);
    }
}
