using UnityEngine;

public class GameUIWindowEvent : WindowEvent
{
    public static TaskInfo currentTaskInfo;

    public OpponentPanel opponentPanel;
    public GameObject bossContainer;
    public UISprite bossLifes;

    bool opponentRegistered;

    public override void OnInit()
    {
        opponentRegistered = false;
        OpponentPanel.lastCar = null;
        if (opponentPanel != null) opponentPanel.Hide();
        if (bossContainer != null) bossContainer.SetActive(false);
    }

    public static void ShowOpponentPanel(Car car, ServerCommon.PlayerInfo playerInfo)
    {
        if (car == null || playerInfo == null) return;

        var window = Windows.GetWindow(Windows.Type.GameUI);
        if (window == null) return;

        var gameUI = window.GetComponent<GameUIWindowEvent>();
        if (gameUI != null && gameUI.opponentPanel != null)
        {
            gameUI.opponentPanel.Show(car, playerInfo);
        }
    }

    public void RegisterOpponent()
    {
        opponentRegistered = true;
    }

    public void Update()
    {
        if (opponentRegistered == false || bossContainer == null) return;

        var car = TrafficGenerator.GetOpponentCar();
        var bot = car != null ? car.aiController as AIBotCar : null;
        var visible = bot != null && bot.IsBoss() && car.gameObject.activeInHierarchy;

        bossContainer.SetActive(visible);
        if (visible) bossLifes.fillAmount = bot.GetLifesPercent();
    }
}
