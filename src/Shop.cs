/*
 * Connects the game's shop catalogue to the Unibill store: once user data has loaded it starts the
 * biller, and when the biller reports ready it copies localized prices into the catalogue. A
 * purchase starts in DoPurchase, which shows a loading window and stores success and fail
 * callbacks on the shared instance. The biller's completed, failed or cancelled events later hide
 * that window, call at most one callback and clear both. A completed purchase is checked through
 * NSController before success is reported. The static helpers reach the catalogue through the
 * instance set in Awake, so Awake must run before any of them.
 */
using UnityEngine;
using System.Collections;
using System.Linq;

public class Shop : MonoBehaviourExt
{
    public ShopInfo info;

    bool ready;
    System.Action onSuccess;
    System.Action onFail;
    /// <summary>
    /// Set in Awake and used by every static member that touches state or the catalogue.
    /// </summary>
    static Shop instance;
    /// <summary>
    /// Static, so only one loading window is tracked at a time, across all purchases.
    /// </summary>
    static Window waitingWindow = null;
    public void Awake()
    {
        instance = this;
    }

    public void OnEnable()
    {
        // Handlers are attached while enabled and removed in OnDisable, so a disabled shop ignores
        // loads and store events.
        UserData.onLoaded += OnLoaded;
        
        Unibiller.onBillerReady += OnBillerReady;
        Unibiller.onTransactionsRestored += OnTransactionsRestored;
        Unibiller.onPurchaseCancelled += OnCancelled;
        Unibiller.onPurchaseFailed += OnFailed;
        Unibiller.onPurchaseCompleteEvent += OnPurchased;
    }

    public void OnDisable()
    {
        UserData.onLoaded -= OnLoaded;

        Unibiller.onBillerReady -= OnBillerReady;
        Unibiller.onTransactionsRestored -= OnTransactionsRestored;
        Unibiller.onPurchaseCancelled -= OnCancelled;
        Unibiller.onPurchaseFailed -= OnFailed;
        Unibiller.onPurchaseCompleteEvent -= OnPurchased;
    }

    void OnBillerReady(UnibillState state)
    {
        // Cleared first so that a state other than the two accepted ones leaves the shop not
        // ready.
        ready = false;
        // CANT_CONNECT is still accepted, and prices are stored from whatever items the biller
        // returns.
        if (state == UnibillState.SUCCESS || state == UnibillState.CANT_CONNECT)
        {
            PurchasableItem[] items = Unibiller.AllPurchasableItems;
            // Loop all items and store prices 
            foreach (PurchasableItem pi in items)
            {
                SetPrice(pi.LocalId, pi.localizedPriceString);
            }

            ready = true;
        }
    }

    void OnTransactionsRestored(bool success)
    {

    }

    void OnPurchased(PurchaseEvent e)
    {
        // The receipt goes to NSController, and the stored callbacks run only when its answer
        // arrives: true means success, false means failure, and both paths clear the callbacks
        // afterwards.
        NSController.instance.CheckTransaction(e.PurchasedItem.LocalId, e.Receipt, (pid, status) => {
            if (status) {
                if (waitingWindow != null)
                    waitingWindow.Hide(true);

                if(onSuccess != null)
                    onSuccess();

                onSuccess = null;
                onFail = null;
            } else {
                if (waitingWindow != null)
                    waitingWindow.Hide(true);

                if (onFail != null)
                    onFail();

                onSuccess = null;
                onFail = null;
            }
        });
    }

    /// <summary>
    /// A cancel hides the window and drops both callbacks without calling onFail, so the caller
    /// gets no notice.
    /// </summary>
    void OnCancelled(PurchasableItem item)
    {
        if (waitingWindow != null)
            waitingWindow.Hide(true);

        onSuccess = null;
        onFail = null;
    }

    void OnFailed(PurchasableItem item)
    {
        if (waitingWindow != null)
            waitingWindow.Hide(true);

        if (onFail != null)
            onFail();

        onSuccess = null;
        onFail = null;
    }

    public static void Init(System.Action onSuccess = null, System.Action onFailed = null)
    {
        instance.Init_INTERNAL(onSuccess, onFailed);
    }

    public void OnLoaded()
    {
        Init_INTERNAL();
    }

    public void Init_INTERNAL(System.Action onSuccess = null, System.Action onFailed = null)
    {
        Unibiller.Initialise();
    }

    public static bool IsAnyPurchase()
    {
        return UserData.IsAnyPurchase();
    }

    public static bool IsReady()
    {
        return instance.ready;
    }
    
    public static bool IsStarterKitPurchased()
    {
        // If no special item with this id exists, the starter kit is treated as purchased.
        int id = 1;
        ShopInfo.BaseItem specialItem = GetSpecialItem(id);
        
        if (specialItem == null)
        {
            return true;
        }
        
        return specialItem.IsPurchased();
    }

    public static ShopInfo.SpecialItem GetSpecialItemFromCarId(int carId)
    {
        ShopInfo.SpecialItem[] specialItems = GetSpecialItems();

        foreach (ShopInfo.SpecialItem specialItem in specialItems)
        {
            // The first Car-type special item that has any car with this carId is returned.
            if (specialItem.type == ShopInfo.SpecialItem.Type.Car && specialItem.cars.Count(car => car.carId == carId) > 0)
            {
                return specialItem;
            }
        }

        return null;
    }

    public static bool IsSpecialItemCarId(int carId)
    {
        return GetSpecialItemFromCarId(carId) != null;
    }

    public static ShopInfo.SpecialItem GetGiftItem(int id)
    {
        return instance.info.GetGiftItem(id);
    }

    /// <summary>
    /// Finds the pack with the smallest award that still covers the cost, in the cost's currency.
    /// For example, a cash cost of 150 with packs awarding 100, 200 and 500 drops 100 and returns
    /// 200. It returns null when no pack reaches the cost.
    /// </summary>
    public static ShopInfo.Item GetItemNearestToCost(Cost cost)
    {
        bool searchGold = cost.IsGold();
        ShopInfo.Item[] items = searchGold ? GetGoldItems() : GetCashItems();

        ShopInfo.Item nearestItem = null;

        var filteredItems = items.Where(item =>
        {
            if (!searchGold)
            {
                if (item.award.cashValue < cost.cashValue)
                {
                    return false;
                }
            }
            else
            {
                if (item.award.goldValue < cost.goldValue)
                {
                    return false;
                }
            }

            return true;
        });

        // Starts at int.MaxValue so the first remaining item is taken. The strict less-than keeps
        // the earlier item when two awards are equal.
        int nearest = int.MaxValue;

        foreach (ShopInfo.Item filteredItem in filteredItems)
        {
            if (!searchGold)
            {
                if (filteredItem.award.cashValue < nearest)
                {
                    nearestItem = filteredItem;
                    nearest = filteredItem.award.cashValue;
                }
            }
            else
            {
                if (filteredItem.award.goldValue < nearest)
                {
                    nearestItem = filteredItem;
                    nearest = filteredItem.award.goldValue;
                }
            }
        }

        return nearestItem;
    }

    public static ShopInfo.BaseItem GetSpecialItem(int id)
    {
        // A linear search that stops at the first matching id and returns null if none matches.
        ShopInfo.BaseItem result = null;
        ShopInfo.SpecialItem[] specialItems = instance.info.GetSpecialItems();
        
        foreach (ShopInfo.SpecialItem item in specialItems)
        {
            if (item.id == id)
            {
                result = item;
                break;
            }
        }
        
        return result;
    }

    public static ShopInfo.Item[] GetCashItems()
    {
        return instance.info.GetCashItems();
    }

    public static ShopInfo.Item[] GetGoldItems()
    {
        return instance.info.GetGoldItems();
    }
    
    public static ShopInfo.SpecialItem[] GetSpecialItems()
    {
        return instance.info.GetSpecialItems();
    }
    
    public static ArrayList GetIds()
    {
        return instance.info.GetIds();
    }

    public static void SetPrice(string id, string price)
    {
        instance.info.SetPrice(id, price);
    }

    public static void Buy(ShopInfo.BaseItem item, System.Action onSuccess, System.Action onFail)
    {
        // On success the item's Do runs before the caller's onSuccess. On failure the shop error
        // window is shown before onFail.
        item.Purchase(
            () =>
            {
                item.Do();

                if (onSuccess != null)
                    onSuccess();
            }, 
            () =>
            {
                WindowsExt.ShowShopError();

                if (onFail != null)
                    onFail();
            }
        );
    }

    public static void DoPurchase(string id, System.Action onSuccess, System.Action onFail)
    {
        // Any window left from an earlier purchase is hidden before a new one replaces it.
        if (waitingWindow != null)
            waitingWindow.Hide(true);
        
        waitingWindow = WindowsExt.ShowLockLoading(0f);
        
            Unibiller.initiatePurchase(id);

        // These overwrite the callbacks of any purchase still pending.
        instance.onSuccess = onSuccess;
        instance.onFail = onFail;
    }
}
