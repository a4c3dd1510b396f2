// Stands in for Unibill in-app billing: there is no store, so every purchase fails.
// Only a test may set Unibiller.testPaid to have the store answer "paid" (with a receipt the game's server still checks).
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

public enum UnibillState
{
    SUCCESS,
    CANT_CONNECT
}

public class PurchasableItem
{
    public PurchasableItem(string localId)
    {
        LocalId = localId;
    }

    public string LocalId { get; }

    public string localizedPriceString { get; } = string.Empty;
}

public class PurchaseEvent
{
    public PurchaseEvent(PurchasableItem purchasedItem, string receipt)
    {
        PurchasedItem = purchasedItem;
        Receipt = receipt;
    }

    public PurchasableItem PurchasedItem { get; }

    public string Receipt { get; }
}

public static class Unibiller
{
    // Test-only switch: when true a purchase completes as paid. No game code sets it.
    public static bool testPaid;

    public static Action<UnibillState> onBillerReady;
    public static Action<bool> onTransactionsRestored;
    public static Action<PurchasableItem> onPurchaseCancelled;
    public static Action<PurchasableItem> onPurchaseFailed;
    public static Action<PurchaseEvent> onPurchaseCompleteEvent;

    static int orders;

    public static PurchasableItem[] AllPurchasableItems { get; } = new PurchasableItem[0];

    public static void Initialise()
    {
        SdkDispatcher.Post(() => onBillerReady?.Invoke(UnibillState.CANT_CONNECT));
    }

    public static void initiatePurchase(string id)
    {
        var item = new PurchasableItem(id);
        if (!testPaid)
        {
            SdkDispatcher.Post(() => onPurchaseFailed?.Invoke(item));
            return;
        }
        var purchase = new Dictionary<string, object> { { "orderId", "test." + (++orders) }, { "productId", id }, { "purchaseState", 0 } };
        var receipt = new Dictionary<string, object> { { "json", JsonConvert.SerializeObject(purchase) }, { "signature", string.Empty } };
        var e = new PurchaseEvent(item, JsonConvert.SerializeObject(receipt));
        SdkDispatcher.Post(() => onPurchaseCompleteEvent?.Invoke(e));
    }
}
