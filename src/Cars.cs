/*
 * Holds the car catalogue and answers purchase, price and bonus questions about cars. Purchase
 * state is cached in a static map from car id to bought flag. The map is built lazily from
 * UserData, and a car with a free cost counts as bought. PurchaseCar updates that map and UserData
 * together. CreateInstance builds a garage car view with customisations that fall back to the
 * car's defaults. CreateGameInstance builds on it to make a hidden AI-driven car for a player
 * record.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Cars : MonoBehaviourExt
{
    /// <summary>
    /// Null until first needed; IsBought and the GetBought methods build it on demand.
    /// </summary>
    private static Dictionary<int, bool> carPurchaseMap = null;

    public static void BuildCarPurchaseMap()
    {
        carPurchaseMap = new Dictionary<int, bool>();
        
        foreach (var carInfo in instance.info.items)
        {
            // Dictionary.Add throws if two catalogue entries share an id.
            carPurchaseMap.Add(carInfo.id, UserData.IsCarBought(carInfo.id) || carInfo.cost.IsFree());
        }
    }

    public CarsInfo info;
    public GameObject brakeSource;
    public GameObject tireSource;

    private static Cars instance;

    public void Awake()
    {
        instance = this;
    }

    public static GameObject GetBrakesSource()
    {
        return instance.brakeSource;
    }

    public static GameObject GetTiresSource()
    {
        return instance.tireSource;
    }

    public static int GetUnlockCost(int carId)
    {
        var carInfo = GetCar(carId);
        var delta = carInfo.needLevel - UserData.GetLevel();
        // The cost never drops below one step: needLevel 7 at level 4 gives 300, and at level 9
        // the delta of -2 becomes 1, giving 100.
        if (delta <= 0) delta = 1;
        return 100 * delta;
    }

    public static Car CreateGameInstance(ServerCommon.PlayerInfo playerInfo)
    {
        int vinylId = Vinyls.GetRandomId();
        int colorId = Colors.GetRandomId();
        int wheelId = Wheels.GetRandomId();
        int neonId = Neons.GetRandomId();
        int carId = playerInfo.carId;

        // A positive car id means the player record already names a car and its parts, so those
        // replace the random picks.
        if (carId > 0)
        {
            vinylId = playerInfo.vinylId;
            colorId = playerInfo.colorId;
            wheelId = playerInfo.wheelId;
            neonId = playerInfo.neonId;
        }
        else
        {
            // The random car id is written back into playerInfo, so later readers of that record
            // see the same car.
            carId = playerInfo.carId = Cars.GetRandomId();
        }

        var carView = CreateInstance(carId, vinylId, colorId, wheelId, neonId);
        carView.transform.parent = null;
        carView.SetupCarForGame();
        var collisionListener = carView.gameObject.AddComponent<AICollisionListener>();
        collisionListener.car = carView.car;
        collisionListener.collisionPostprocess = carView.gameObject.AddComponent<AICollisionPostprocess>();
        collisionListener.animationController = null;
        collisionListener.OnEnable();
        var aiEnemy = carView.gameObject.AddComponent<AIDefaultCar>();
        aiEnemy.canTurn = false;
        aiEnemy.car = carView.car;
        aiEnemy.releaseDistance = 30f;
        aiEnemy.freeSpaceForTurn = 20f;
        aiEnemy.type = PresetsPreferences.PresetType.Type.DefaultCar;
        aiEnemy.collisionListener = collisionListener;
        carView.car.aiController = aiEnemy;
        // The car is returned inactive, with its collision listener, default AI and bot controller
        // already attached.
        carView.gameObject.SetActive(false);
        carView.car.multiplayerControlledByPlayer = true;

        aiEnemy.canTurn = true;

        var aiBot = carView.gameObject.AddComponent<AIBotCar>();
        aiBot.car = carView.car;
        aiBot.collider = carView.car.collider;
        aiBot.Init();
        
        return carView.car;
    }

    public static int GetRandomId()
    {
        var info = instance.info.items.RandomElement();
        return info.id;
    }

    public static CarViewGarage CreateInstance(int carId, int vinylId = 0, int colorId = 0, int wheelsId = 0, int neonId = 0)
    {
        var info = GetCar(carId);
        var carView = GameObject.Instantiate(info.GetCarView()) as CarViewGarage;
        var wheels = Wheels.GetItem(wheelsId);

        // Unsupported options, and a colour id of 0, fall back to the car's defaults; neons become
        // 0 and an unknown wheel id gives the default wheel.
        if (info.supportedColors == false || colorId == 0) colorId = info.defaultColorId;
        if (info.supportedNeons == false) neonId = 0;
        if (info.supportedWheels == false || wheels == null)
        {
            wheels = info.defaultWheel;
        }
        if (info.supportedVinyls == false) vinylId = info.defaultVinylId;

        carView.ApplyCopy(carId, vinylId, colorId, wheels, neonId);

        return carView;
    }

    public static void PurchaseCar(int carId, bool showWindows = true, bool forced = false)
    {
        if (IsBought(carId) == false || forced == true)
        {
            // The cached map is updated before UserData, so IsBought reports true immediately
            // after this call.
            Cars.carPurchaseMap[carId] = true;

            var carInfo = GetCar(carId);
            UserData.PurchaseCar(carId);
            // The car's default colour and vinyl are granted and selected together with the car.
            UserData.PurchaseColor(carId, carInfo.defaultColorId);
            UserData.PurchaseVinyl(carId, carInfo.defaultVinylId);
            UserData.SetColorSelected(carId, carInfo.defaultColorId);
            UserData.SetVinylSelected(carId, carInfo.defaultVinylId);

            if (showWindows == true)
            {
                ShowPurchaseWindows(carInfo);
            }
        }
    }

    static void ShowPurchaseWindows(CarsInfo.Item car)
    {
        instance.StartCoroutine(instance.ShowPurchaseWindows_INTERNAL(car));
    }

    IEnumerator ShowPurchaseWindows_INTERNAL(CarsInfo.Item car)
    {
        // The optional purchase dialog appears two seconds after the purchase, run as a coroutine
        // on the instance.
        yield return new WaitForSeconds(2f);
            
        if (car.dialogOnBuy != null)
        {
            WindowsExt.ShowDialog(car.dialogOnBuy, false, null);
        }
    }

    public static bool IsBoughtOneOf(int[] carsIds)
    {
        // An empty list counts as satisfied.
        if (carsIds.Length == 0) return true;

        foreach (var carId in carsIds)
        {
            if (IsBought(carId) == true) return true;
        }
        
        return false;
    }

    public static bool IsBoughtOneOf(int[] carsIds, out int minId)
    {
        minId = 0;
        if (carsIds.Length == 0) return true;

        var minIdValue = int.MaxValue;
        foreach (var carId in carsIds)
        {
            // Returns at the first bought id, so minId is the smallest id checked before it; it
            // stays 0 for an empty list.
            if (IsBought(carId) == true) return true;
            if (minIdValue > carId)
            {
                minIdValue = carId;
                minId = carId;
            }
        }

        return false;
    }

    public static bool IsBought(CarsInfo.Item car)
    {
        if (carPurchaseMap == null) BuildCarPurchaseMap();
        
        // The dictionary indexer throws KeyNotFoundException for an id missing from the catalogue.
        return carPurchaseMap[car.id];
    }

    public static bool IsAllItemsBoughtForCar(int carId)
    {
        var result = true;

        // A positive selection in a customisation grid takes precedence over the saved selection
        // for the car.
        var vinylSelected = GridVinyls.selectedId > 0 ? GridVinyls.selectedId : UserData.GetVinylSelected(carId);
        var neonSelected = GridNeons.selectedId > 0 ? GridNeons.selectedId : UserData.GetNeonSelected(carId);
        var wheelSelected = GridWheels.selectedId > 0 ? GridWheels.selectedId : UserData.GetWheelSelected(carId);
        var colorSelected = GridColors.selectedId > 0 ? GridColors.selectedId : UserData.GetColorSelected(carId);
        // Each check runs only while all earlier ones passed, and a selection of 0 or less is
        // skipped.
        if (result == true && vinylSelected > 0) result = UserData.IsVinylBought(carId, vinylSelected);
        if (result == true && neonSelected > 0) result = UserData.IsNeonBought(carId, neonSelected);
        if (result == true && wheelSelected > 0) result = UserData.IsWheelBought(carId, wheelSelected);
        if (result == true && colorSelected > 0) result = UserData.IsColorBought(carId, colorSelected);

        return result;
    }

    public static bool IsBought(int carId)
    {
        if (carPurchaseMap == null) BuildCarPurchaseMap();

        return carPurchaseMap[carId];
    }

    public static CarsInfo.Item GetCarByCombo(ComboInfo comboInfo)
    {
        var items = instance.info.items;
        for (int i = 0; i < items.Length; ++i)
        {
            var car = items[i];

            if (car.ContainsCombo(comboInfo) == true)
            {
                return car;
            }
        }

        return null;
    }
    
    public static int GetBonusFuelMax()
    {
        var result = 0;

        var items = instance.info.items;

        for (int i = 0; i < items.Length; ++i)
        {
            var car = items[i];

            // Bonuses add up over every bought car; for example, two bought cars with 2 and 3 give
            // 5.
            if (IsBought(car) == true)
            {
                result += car.bonusFuelMax;
            }
        }

        return result;
    }

    public static int GetBonusFuelRespawnTime()
    {
        var result = 0;

        var items = instance.info.items;

        for (int i = 0; i < items.Length; ++i)
        {
            var car = items[i];

            if (IsBought(car) == true)
            {
                result += car.bonusFuelRespawnTime;
            }
        }

        return result;
    }

    public static int GetBonusLifes()
    {
        var carId = UserData.GetCurrentCar();
        var car = Cars.GetCar(carId);
        // Only the currently selected car's bonus counts, unlike the fuel bonuses.
        return car.bonusLifes;
    }

    public static CarsInfo GetInfo()
    {
        return instance.info;
    }

    public static CarsInfo.Item[] GetItems()
    {
        return instance.info.items;
    }

    public static int[] GetBoughtItemsIds()
    {
        // Also rebuilds when the map is empty.
        if (carPurchaseMap == null || carPurchaseMap.Count == 0) BuildCarPurchaseMap();

        var list = new List<int>();

        foreach (var pair in Cars.carPurchaseMap)
        {
            if (pair.Value == true) list.Add(pair.Key);
        }
        
        // When nothing is bought, id 1 is returned, so the result is never empty.
        if (list.Count == 0) list.Add(1);

        return list.ToArray();
    }
    
    public static CarsInfo.Item[] GetBoughtItems()
    {
        if (carPurchaseMap == null || carPurchaseMap.Count == 0) BuildCarPurchaseMap();

        var list = new List<CarsInfo.Item>();
        
        foreach (var pair in Cars.carPurchaseMap)
        {
            if (pair.Value == true) list.Add(Cars.GetCar(pair.Key));
        }
        
        return list.ToArray();
    }

    public static CarsInfo.Item[] GetBetweenLevels(int fromLevel, int toLevel)
    {
        var list = new List<CarsInfo.Item>();
        foreach (var item in instance.info.items)
        {
            // Both level bounds are inclusive.
            if (item.needLevel >= fromLevel && item.needLevel <= toLevel)
            {
                list.Add(item);
            }
        }
        return list.ToArray();
    }

    public static CarsInfo.Item[] GetBetweenLevelsNotBought(int fromLevel, int toLevel)
    {
        var list = new List<CarsInfo.Item>();
        foreach (var item in instance.info.items)
        {
            if (item.needLevel >= fromLevel && item.needLevel <= toLevel)
            {
                if (Cars.IsBought(item) == false)
                {
                    list.Add(item);
                }
            }
        }
        return list.ToArray();
    }

    public static CarsInfo.Item GetCar(int carId)
    {
        foreach (var carInfo in instance.info.items)
        {
            if (carInfo.id == carId) return carInfo;
        }
        
        return null;
    }
    
    public static int VerifyCarId(int carId)
    {
        // Clamps into 1 through the catalogue size; with 5 cars, 0 becomes 1 and 9 becomes 5.
        return Mathf.Clamp(carId, 1, instance.info.items.Length);
    }
}
