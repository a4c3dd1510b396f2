using UnityEngine;
using System;

public class TaskDialog : TaskBase
{
    public enum ShowType
    {
        Always,
        Once
    }

    [Serializable]
    public class CarItem
    {
        public int carId;
        public int itemId;
    }

    [Serializable]
    public class Item
    {
        public CharacterInfo character;
        public string text;
        public int carId;
        public CarItem[] vinyls;
        public CarItem[] colors;
        public CarItem[] wheels;
        public CarItem[] neons;
        public Cost award;

        public int GetCharacterId()
        {
            return character != null ? character.GetInstanceID() : 0;
        }

        public Texture2D GetAvatarLarge()
        {
            return character != null ? character.GetAvatarLarge() : null;
        }

        public string GetTitle()
        {
            return character != null ? character.GetName() : string.Empty;
        }

        public string GetText()
        {
            return Localization.Localize(text);
        }

        public int GetCarId()
        {
            return carId;
        }

        public int GetCarVinylItem(int carId)
        {
            return GetCarItem(vinyls, carId);
        }

        public int GetCarColorItem(int carId)
        {
            return GetCarItem(colors, carId);
        }

        public int GetCarWheelItem(int carId)
        {
            return GetCarItem(wheels, carId);
        }

        public int GetCarNeonItem(int carId)
        {
            return GetCarItem(neons, carId);
        }

        public Cost GetAward()
        {
            return award != null ? award : new Cost(0, 0);
        }

        static int GetCarItem(CarItem[] items, int carId)
        {
            if (items == null) return -1;
            foreach (var item in items)
            {
                if (item.carId == carId) return item.itemId;
            }
            return -1;
        }
    }

    public int id;
    public ShowType showType;
    public int[] oneOfCarsItems;
    public Item[] items;

    public override Type GetItemType()
    {
        return Type.Dialog;
    }

    public override bool IsValid()
    {
        if (items == null || items.Length == 0) return false;
        if (showType == ShowType.Once && !Settings.IsShowDialogs())
        {
            return !UserData.IsDialogShown(id);
        }
        return true;
    }

    public void RegisterShown()
    {
        if (showType == ShowType.Once)
        {
            UserData.SetDialogShown(id);
        }
    }

    public int[] GetOneOfCarsItems()
    {
        return oneOfCarsItems != null ? oneOfCarsItems : new int[0];
    }
}
