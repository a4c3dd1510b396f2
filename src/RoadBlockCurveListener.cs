using UnityEngine;

public class RoadBlockCurveListener : MonoBehaviour
{
	public Car car;

	private GameplayInfo.RoadBlockProperties properties;

	private void Awake()
	{
		// OnGameStart and OnPlaySuccess toggle enabled, which only stops LateUpdate; these
		// registrations stay in place.
		GlobalEvents.OnPlayerCarSpawn.Register(this, OnPlayerCarSpawn);
		GlobalEvents.OnPlaySuccess.Register(this, OnPlaySuccess);
		GlobalEvents.OnGameStart.Register(this, OnGameStart);
	}

	private void OnGameStart()
	{
		enabled = true;
	}

	private void OnPlaySuccess()
	{
		enabled = false;
	}

	private void OnPlayerCarSpawn(Car playerCar)
	{
		car = playerCar;
		
		GameplayInfo gameplayInfo = RaceController.GetGameplayInfo();
		if (gameplayInfo == null)
			return;

		// Without gameplay info, properties keeps its earlier value.
		properties = gameplayInfo.roadBlockProperties;
	}

	private void LateUpdate()
	{
		if (car == null || car.roadBlock == null)
			return;

		// спавн следующего если текущий заканчивается и нет следующего
		RoadBlock currentBlock = car.roadBlock;
		if (car.distanceToEnd < properties.blockSpawnThreshold && currentBlock.GetNextRoadBlock() == null)
		{
			GlobalEvents.OnRequireNextRoadBlock.Call(currentBlock);
		}

		// спавн предыдущего если нет предыдущего в пуле и дистанция до предыдущего меньше чем стартовая
		if (car.distance < properties.blockReleaseThreshold && currentBlock.GetPreviousRoadBlock() == null)
		{
			GlobalEvents.OnRequirePreviousRoadBlock.Call(currentBlock);
		}

		// возвращение предыдущего блока в пул если пройдено расстояние больше чем блок и есть предыдущий в пуле
		if (car.distance > properties.blockReleaseThreshold && currentBlock.GetPreviousRoadBlock() != null && car.enabled)
		{
			GlobalEvents.OnExpireRoadBlock.Call(currentBlock.GetPreviousRoadBlock());
		}
	}
}
