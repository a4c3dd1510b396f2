using UnityEngine;

public class MultiplayerCost : MonoBehaviourExt
{
    public GameObject cashContainer;
    public GameObject goldContainer;
    public UILabel cash;
    public UILabel gold;

    public void Show(Cost cost)
    {
        gameObject.SetActive(true);

        cashContainer.SetActive(cost.cashValue > 0 || cost.goldValue == 0);
        goldContainer.SetActive(cost.goldValue > 0);
        cash.text = Strings.FormatCost(cost.cashValue);
        gold.text = Strings.FormatCost(cost.goldValue);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
