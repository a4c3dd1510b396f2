/*
 * Fills six stat bars for a car. Each raw stat is divided by that stat's maximum in CarsInfo to
 * give the bar fraction, and the raw value goes along for the label. The car id is kept so
 * OnLocalize can redraw the labels in the new language.
 */
using UnityEngine;

public class CarViewParameters : MonoBehaviourExt
{
	public CarViewParametersItem nitro;
	public CarViewParametersItem offroad;
	public CarViewParametersItem points;
	public CarViewParametersItem speed;
	public CarViewParametersItem lifes;
	public CarViewParametersItem acceleration;

	private int currentCarId;

	public void Init()
	{
		this.OnCarChanged(UserData.GetCurrentCar());
	}

	public void OnLocalize(Localization loc)
	{
		this.OnCarChanged(currentCarId);
	}

	/// <summary>
	/// For example, nitro 3 with nitroMax 5 gives 0.6. An unknown id changes nothing, currentCarId
	/// included. Speed uses speedVisual.
	/// </summary>
	public void OnCarChanged(int newCarId)
	{
		CarsInfo.Item needCar = Cars.GetCar(newCarId);
		if(needCar == null)
			return;

		currentCarId = newCarId;

		CarsInfo carsInfo = Cars.GetInfo();

		this.nitro.SetValue(needCar.nitro / (float)carsInfo.nitroMax, needCar.nitro);
		this.offroad.SetValue(needCar.offroad / (float)carsInfo.offroadMax, needCar.offroad);
		this.points.SetValue(needCar.points / (float)carsInfo.pointsMax, needCar.points);
		this.speed.SetValue(needCar.speedVisual / (float)carsInfo.speedMax, needCar.speedVisual);
		this.lifes.SetValue(needCar.bonusLifes / (float)carsInfo.bonusLifesMax, needCar.bonusLifes);
		this.acceleration.SetValue(needCar.acceleration / (float)carsInfo.accelerationMax, needCar.acceleration);
	}
}
