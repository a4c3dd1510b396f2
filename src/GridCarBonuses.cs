using UnityEngine;

// The bonuses a car brings: lives in a race, fuel while owned, faster fuel refill while owned.
public class GridCarBonuses : MonoBehaviourExt
{
    [System.Serializable]
    public class Bonus
    {
        public GameObject container;
        public UILabel value;
        public string format = "+{0}";

        public void Set(int amount)
        {
            if (container != null) container.SetActive(amount > 0);
            if (value != null) value.text = string.Format(Localization.Localize(format), amount);
        }
    }

    public Grid grid;
    public Bonus lifes;
    public Bonus fuelMax;
    public Bonus fuelRespawnTime;

    public void Init(int carId)
    {
        var car = Cars.GetCar(carId);
        if (car == null) return;

        lifes.Set(car.bonusLifes);
        fuelMax.Set(car.bonusFuelMax);
        fuelRespawnTime.Set(car.bonusFuelRespawnTime);

        if (grid != null) grid.UpdateGrid();
    }
}
