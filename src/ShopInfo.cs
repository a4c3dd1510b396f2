using UnityEngine;
using System;
using System.Collections;

// The shop's data: the cash and gold packs, the special bundles (starter kit, car) and the gift items
public class ShopInfo : ScriptableObject
{
    // INNER TYPES

    public enum Layout
    {
        Layout1,
        Layout2
    }

    [Serializable]
    public class CarItem
    {
        public int carId;
    }

    [Serializable]
    public class BaseItem
    {
        public int id;
        public string inAppId;      // the store's product id; empty for gift items
        public bool once;
        public bool popular;
        public Cost award;
        public string iconPath;
        public string realCost;     // shown until the store gives its localized price

        [SerializeField] string _caption;
        public string caption
        {
            get { return Localization.Localize(_caption); }
        }

        [SerializeField] string _description;
        public string description
        {
            get { return Localization.Localize(_description); }
        }

        [NonSerialized] string price;
        public string realCostOutput
        {
            get { return string.IsNullOrEmpty(price) ? realCost : price; }
        }

        public void SetPrice(string price)
        {
            this.price = price;
        }

        public Texture2D GetIcon()
        {
            return ME.Utilities.GetFromCache<Texture2D>(iconPath, ME.Utilities.CacheType.ShopInfo);
        }

        public bool IsPurchased()
        {
            return UserData.IsInAppRegistered(id, inAppId);
        }

        // Starts the billing; onOk runs only once the store and the receipt check say paid
        public void Purchase(Action onOk, Action onFail)
        {
            if (string.IsNullOrEmpty(inAppId))
            {
                if (onFail != null) onFail();
                return;
            }

            Shop.DoPurchase(inAppId, onOk, onFail);
        }

        // Grants the goods
        public virtual void Do()
        {
            if (award != null && !award.IsFree())
            {
                UserData.AddAward(award);
            }

            if (!string.IsNullOrEmpty(inAppId))
            {
                UserData.RegisterInApp(id, inAppId);
            }
        }
    }

    [Serializable]
    public class Item : BaseItem
    {
    }

    [Serializable]
    public class SpecialItem : BaseItem
    {
        public enum Type
        {
            Other,
            StarterKit,
            Car
        }

        public Type type;
        public Layout layout;
        public CarItem[] cars = new CarItem[0];

        [SerializeField] string _otherTitle;
        public string otherTitle
        {
            get { return Localization.Localize(_otherTitle); }
        }

        [SerializeField] string _otherButtonCaption;
        public string otherButtonCaption
        {
            get { return Localization.Localize(_otherButtonCaption); }
        }

        public override void Do()
        {
            foreach (CarItem car in cars)
            {
                Cars.PurchaseCar(car.carId);
            }

            base.Do();
        }
    }

    // VARIABLES

    public Item[] cashItems = new Item[0];
    public Item[] goldItems = new Item[0];
    public SpecialItem[] specialItems = new SpecialItem[0];
    public SpecialItem[] giftItems = new SpecialItem[0];

    // PUBLIC METHODS

    public Item[] GetCashItems()
    {
        return cashItems;
    }

    public Item[] GetGoldItems()
    {
        return goldItems;
    }

    public SpecialItem[] GetSpecialItems()
    {
        return specialItems;
    }

    public SpecialItem GetGiftItem(int id)
    {
        foreach (SpecialItem item in giftItems)
        {
            if (item.id == id) return item;
        }

        return null;
    }

    // The store's product ids of everything sold
    public ArrayList GetIds()
    {
        ArrayList ids = new ArrayList();
        foreach (BaseItem item in GetStoreItems())
        {
            if (!string.IsNullOrEmpty(item.inAppId) && !ids.Contains(item.inAppId)) ids.Add(item.inAppId);
        }

        return ids;
    }

    public void SetPrice(string id, string price)
    {
        foreach (BaseItem item in GetStoreItems())
        {
            if (item.inAppId == id) item.SetPrice(price);
        }
    }

    // PRIVATE METHODS

    IEnumerable GetStoreItems()
    {
        foreach (Item item in cashItems) yield return item;
        foreach (Item item in goldItems) yield return item;
        foreach (SpecialItem item in specialItems) yield return item;
    }
}
