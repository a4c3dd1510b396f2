/*
 * Holds the colour catalogue and handles buying and ownership checks for colours per car. Buy
 * spends the cost or opens the shop for the shortfall and then retries. IsBought treats free
 * colours as owned.
 */
using UnityEngine;

public class Colors : MonoBehaviourExt
{
    public ColorsInfo info;

    private static Colors instance;

    public void Awake()
    {
        instance = this;
    }

    public static ColorsInfo.Item[] GetItems()
    {
        return instance.info.items;
    }

    public static ColorsInfo.Item GetItem(int id)
    {
        foreach (var info in instance.info.items)
        {
            if (info.id == id) return info;
        }

        return null;
    }

    public static void Buy(bool buyForShare, int carId, ColorsInfo.Item info, System.Action onSuccess, System.Action onFailed)
    {
        if (buyForShare == false)
        {
            // When funds are short, the shop opens with the difference between current cash and
            // gold and the cost.
            if (UserData.CanSpend(info.cost) == false)
            {
                WindowsExt.ShowShop(
                    Cost.GetDeltaCostBetween(
                        new Cost(UserData.GetCash(), UserData.GetGold()),
                        info.cost
                    ),
                    () => { Colors.Buy(false, carId, info, onSuccess, onFailed); },
                    () =>
                    {
                        if (onFailed != null) onFailed();
                    }
                );
                return;
            }
            UserData.Spend(info.cost);
        }
        // A purchase for share skips spending entirely but still records the colour.
        UserData.PurchaseColor(carId, info.id);
        if (onSuccess != null) onSuccess();
    }

    public static bool IsBoughtOneOf(int carId, int[] ids, out int minId)
    {
        minId = -1;
        var result = false;
        var minIdValue = int.MaxValue;
        // The result is true if any id is owned; minId ends as the smallest unowned id, or -1 when
        // every id is owned or the array is empty. For example, ids {4, 2, 7} with 2 owned give
        // true and 4.
        foreach (var id in ids)
        {
            if (IsBought(carId, id) == true)
            {
                result = true;
            }
            else if (minIdValue > id)
            {
                minIdValue = id;
                minId = id;
            }
        }
        
        return result;
    }

    public static bool IsBought(int carId, int id)
    {
        var item = GetItem(id);
        var result = UserData.IsColorBought(carId, id);
        // An id missing from the catalogue relies on the UserData record alone.
        if (result == false && item != null)
        {
            result = item.cost.IsFree();
        }
        return result;
    }

    public static int GetRandomId()
    {
        // Random.Range with integers excludes the upper bound, so every index is a valid element.
        return instance.info.items[UnityEngine.Random.Range(0, instance.info.items.Length)].id;
    }
}
