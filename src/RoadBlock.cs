/*
 * A road segment laid along a NURBS curve that can be driven in either direction, linked to
 * neighbouring segments and able to spawn one preset of traffic. Distances are measured from the
 * entry end and flipped through ToTargetDistance when inverted. Setup(bool, bool) sets the preset
 * and inversion flags. Setup(TrafficGenerator) then stores the generator and may pick a preset,
 * Setup(PresetInfo) primes its item enumerator, and UpdateSpawnDistance spawns the whole preset
 * once. OnEnable and OnDisable reset this state so a pooled block can be reused.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RoadBlock : MonoBehaviourExt
{
	public string[] baseItemsPaths; // дорожные полосы
	public RequireNext requireNext;
	public PresetsInfo presets;
	public ComplexNURBS curve;
	public ComplexNURBS heightCurve;

	private RoadBlock previousRoadBlock;
	private RoadBlock nextRoadBlock;
	private bool hasPreset;
	private bool isInverted;
	private bool tafficSpawnForced;

	private PresetInfo currentPreset;
	private bool presetTrafficSpawned;
	private bool tutorialCar;
	private IEnumerator<PresetInfo.Item> currentSpawnTarget;
	private TrafficGenerator currenTrafficGenerator;
	
	[Serializable]
	public class MapFilter
	{
		[SerializeField]
		private int mapId;
		
		[SerializeField]
		private int missionId;
		
		[SerializeField]
		private RoadBlock[] items;
		
		/// <summary>
		/// A positive mapId decides on its own; otherwise the mission id must match. Example: with
		/// mapId 0 and missionId -1 the filter matches every non-mission race, since GetRoadBlock
		/// passes -1 then.
		/// </summary>
		public bool IsValid(int mapId, int missionId)
		{
			if(this.mapId > 0) return this.mapId == mapId;
			return this.missionId == missionId;
		}
		
		public RoadBlock GetRoadBlock()
		{
			return items.RandomElement();
		}
	}
	
	[Serializable]
	public class RequireNext
	{
		[SerializeField]
		private MapFilter[] filters;
		
		[SerializeField] 
		private RoadBlock[] defaults;
		
		public RoadBlock GetRoadBlock()
		{
			int mapId = RaceController.GetMapInfo().id;
			int missionId = -1;
			if (RaceController.lastRaceType == RaceController.RaceType.Missions)
			{
				missionId = Missions.itemInfo.id;
			}

			RoadBlock roadBlock = null;
			// The first matching filter that yields a block wins; a filter whose pick is null is
			// passed over, and the defaults are used only if none yields one.
			foreach(MapFilter filter in filters)
			{
				if(filter.IsValid(mapId, missionId))
				{
					roadBlock = filter.GetRoadBlock();
					if(roadBlock != null) break;
				}
			}
			
			if(roadBlock == null)
			{
				roadBlock = defaults.RandomElement();
			}

			return roadBlock;
		}
	}

	public Vector3 startPosition
	{
		set
		{
			// When not inverted the first two terms are the same point and cancel, so the block
			// goes to value; when inverted they differ by the offset between the curve's start and
			// end.
			transform.position = this.curve.CalculatePointByDistance(0.0f) - this.CalculatePointByDistance(0.0f) + value;
		}
	}

	public Quaternion startRotation
	{
		set
		{
			transform.rotation = value;
			// Likewise the correction is the identity when not inverted.
			transform.rotation *= this.curve.CalculateRotationByDistance(0.0f) * Quaternion.Inverse(this.CalculateRotationByDistance(0.0f));
		}
	}

	public float length
	{
		get
		{
			return this.curve.length;
		}
	}

	private void OnEnable()
	{
		this.currentSpawnTarget = null;
		this.currentPreset = null;
		this.presetTrafficSpawned = false;
		this.tutorialCar = false;
	}
	
	private void OnDisable()
	{
		this.previousRoadBlock = null;
		this.nextRoadBlock = null;
		this.currentPreset = null;
		this.currentSpawnTarget = null;
		this.tafficSpawnForced = false;
		this.presetTrafficSpawned = false;
	}

	public void Preload()
	{
		RoadBlockItem[] items = ME.Utilities.GetFromCache<RoadBlockItem>(baseItemsPaths, ME.Utilities.CacheType.BlockInfo);
		if(items != null && items.Length > 0)
		{
			RoadBlockItem item = null;
			foreach(var roadObject in items)
			{
				item = Instantiate<RoadBlockItem>(roadObject);
				item.SetParent(transform, MonoBehaviourExt.ParentType.Transform);
				item.name = "BASE";
			}
		}
	}
	
	public RoadBlock GetNextRequired()
	{
		return requireNext.GetRoadBlock();
	}

	private float ToTargetDistance(float distance)
	{
		// Example: length 100 and distance 30 with inversion give curve distance 70.
		return (this.isInverted == true) ? (this.length - distance) : distance;
	}
	
	public void CalculateHeightTransformByDistance(float distance, Transform transform)
	{
		this.heightCurve.CalculateTransformByDistance(ToTargetDistance(distance), transform);
	}

	public void CalculateTransformByDistance(float distance, Transform transform)
	{
		this.curve.CalculateTransformByDistance(ToTargetDistance(distance), transform);
	}

	public void CalculateTransformByDistance(float distance, out Vector3 position, out Quaternion rotation, ref int pivot)
	{
		this.curve.CalculateTransformByDistance(ToTargetDistance(distance), out position, out rotation, ref pivot);
		// This overload turns the rotation 180 degrees about up after the curve rotation, while
		// CalculateRotationByDistance applies the same turn before it; the Transform overloads
		// apply no turn.
		if (isInverted)
		{
			rotation *= Quaternion.AngleAxis(180.0f, Vector3.up);
		}
	}

	public Vector3 CalculatePointByDistance(float distance)
	{
		return this.curve.CalculatePointByDistance(ToTargetDistance(distance));
	}

	public Quaternion CalculateRotationByDistance(float distance)
	{
		Quaternion result = this.curve.CalculateRotationByDistance(ToTargetDistance(distance));
		return (isInverted == true) ? Quaternion.AngleAxis(180.0f, Vector3.up) * result : result;
	}

	public void UpdateSpawnDistance(float spawnDistance)
	{
		if(tutorialCar == false)
		{
			// Non-tutorial spawning waits while the player is still on this block, and while the
			// car picked by an earlier spawn is enabled and ahead of the player in z; once that
			// car is passed or disabled it is cleared.
			if(PlayerCar.GetCar().roadBlock == this) return;
			
			if(TrafficGenerator.waitForCar != null)
			{
				if(TrafficGenerator.waitForCar.enabled)
				{
					if(PlayerCar.GetCar().transform.position.z < TrafficGenerator.waitForCar.transform.position.z)
					{
						return;
					}
				}
				TrafficGenerator.waitForCar = null;
			}

		}

		// Spawning happens at most once per activation; the flag is cleared again only by OnEnable
		// or OnDisable.
		if(this.currentSpawnTarget == null || presetTrafficSpawned == true) return;
		
		float maxSpeed = 0.0f;
		Car currentCar = null;

		PresetInfo.Item info = this.currentSpawnTarget.Current;
		
		while(info != null)
		{
			// Item position is a fraction along the preset; example: position 0.25 with
			// presetLength 200 spawns at distance 150.
			float distance = (1.0f - info.position) * this.currentPreset.presetLength;
			Car car = this.currenTrafficGenerator.SpawnCar(info.GetPresetType(), this, distance, info.laneIndex, this.tafficSpawnForced, this.tutorialCar);
			if(car != null && (car.speed + distance > maxSpeed + distance))
			{
				currentCar = car;
				maxSpeed = car.speed + distance;
			}
			if(this.currentSpawnTarget.MoveNext())
			{
				info = this.currentSpawnTarget.Current;
			}
			else
			{
				info = null;
			}
		}
		
		this.presetTrafficSpawned = true;
		// The chosen car becomes the static car that later spawns on any block wait for.
		TrafficGenerator.waitForCar = currentCar;
	}

	public void Setup(PresetInfo presetInfo, bool tafficSpawnForced = false, bool tutorialCar = false)
	{
		this.currentPreset = presetInfo;

		this.tafficSpawnForced = tafficSpawnForced;
		this.tutorialCar = tutorialCar;
		if(this.currentPreset != null)
		{
			IEnumerable<PresetInfo.Item> items = this.currentPreset.GetItems();
			this.currentSpawnTarget = items.GetEnumerator();
			// Primes the enumerator so Current already holds the first item when
			// UpdateSpawnDistance reads it.
			this.currentSpawnTarget.MoveNext();
		}
		
	}
	
	public void Setup(bool shouldActivatePreset, bool shouldInvert)
	{
		this.hasPreset = shouldActivatePreset;
		this.isInverted = shouldInvert;
		this.tutorialCar = false;
	}

	public void Setup(TrafficGenerator trafficGenerator)
	{
		this.currenTrafficGenerator = trafficGenerator;

		// The generator is stored even when traffic is inactive, but no preset is chosen then.
		if(TrafficGenerator.IsActive() == false) 
			return;

		if(this.hasPreset == true && this.presets != null )
		{
			this.Setup(this.presets.GetPresetInfo(), false);
		}
	}
	
	public Vector3 GetEndPosition()
	{
		return CalculatePointByDistance(this.length);
	}
	
	public Quaternion GetEndRotation()
	{
		return CalculateRotationByDistance(this.length);
	}
	
	public Vector3 GetStartPosition()
	{
		return CalculatePointByDistance(0.0f);
	}
	
	public Quaternion GetStartRotation()
	{
		return CalculateRotationByDistance(0.0f);
	}

	public RoadBlock GetPreviousRoadBlock()
	{
		return this.previousRoadBlock;
	}

	public RoadBlock GetNextRoadBlock()
	{
		return this.nextRoadBlock;
	}

	public void SetPreviousRoadBlock(RoadBlock roadBlock)
	{
		this.previousRoadBlock = roadBlock;
	}

	public void SetNextRoadBlock(RoadBlock roadBlock)
	{
		this.nextRoadBlock = roadBlock;
	}
}
