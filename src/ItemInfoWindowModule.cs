using UnityEngine;

// The panel of a wheel, colour, vinyl or neon: its picture and price; buy it, or share the car to get it free.
public class ItemInfoWindowModule : WindowModule
{
    public UITexture icon;
    public UISprite colorSprite;
    public UILabel cost;
    public GameObject costCash;
    public GameObject costGold;
    public GameObject shareButton;

    private System.Action<bool> onYes;
    private System.Action onNo;

    public override string GetName()
    {
        return "ItemInfo";
    }

    public void Init(System.Action<bool> onYes, System.Action onNo)
    {
        this.onYes = onYes;
        this.onNo = onNo;
    }

    public void Show(object info)
    {
        Texture2D texture = null;
        Cost price = null;
        bool canShare = false;
        Color color = Color.white;

        var colorItem = info as ColorsInfo.Item;
        var wheelItem = info as WheelsInfo.Item;
        var vinylItem = info as VinylsInfo.Item;
        var neonItem = info as NeonsInfo.Item;
        if (colorItem != null)
        {
            texture = colorItem.GetIcon(); price = colorItem.cost; canShare = colorItem.canShare; color = colorItem.color;
        }
        else if (wheelItem != null)
        {
            texture = wheelItem.GetIcon(); price = wheelItem.cost; canShare = wheelItem.canShare;
        }
        else if (vinylItem != null)
        {
            texture = vinylItem.GetIcon(); price = vinylItem.cost; canShare = vinylItem.canShare;
        }
        else if (neonItem != null)
        {
            texture = neonItem.GetIcon(); price = neonItem.cost; canShare = neonItem.canShare; color = neonItem.color;
        }
        if (price == null) return;

        gameObject.SetActive(true);
        UITexture.SetTexture(icon, texture);
        if (colorSprite != null) colorSprite.color = color;
        if (cost != null) cost.text = Strings.FormatCost(price.IsGold() ? price.goldValue : price.cashValue);
        if (costCash != null) costCash.SetActive(price.IsCash());
        if (costGold != null) costGold.SetActive(price.IsGold());
        if (shareButton != null) shareButton.SetActive(canShare && FindObjectOfType<GarageWindowEvent>() != null);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void OnBuy()
    {
        if (onYes != null) onYes(false);
    }

    public void OnShare()
    {
        var garage = FindObjectOfType<GarageWindowEvent>();
        if (garage == null) return;

        garage.SharePhoto(false, type =>
        {
            if (onYes != null) onYes(true);
        });
    }

    public void OnNo()
    {
        if (onNo != null) onNo();
    }
}
