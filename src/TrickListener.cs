/*
 * Turns global gameplay events into task progress in GameEventsController: single tricks such as
 * near misses, bumps, first mirror hits, springboard jumps and police evasions add one to their
 * task, while rail riding and opposite-lane driving are timed, started and ended by their events
 * and updated every frame in between. A reset stops both timers' per-frame updates without
 * registering an end.
 */
using UnityEngine;

public class TrickListener : MonoBehaviour
{
	private bool railSideStarted;
	private bool oppositeLaneStarted;
	
	private void Awake()
	{
		GlobalEvents.OnNearMiss.Register (this, OnNearMiss);
		GlobalEvents.OnDriftBegin.Register (this, OnDriftBegin);
		GlobalEvents.OnDriftEnd.Register (this, OnDriftEnd);
		GlobalEvents.OnReset.Register (this, OnReset);
		GlobalEvents.OnMirrorHit.Register (this, OnMirrorHit);
		GlobalEvents.OnBump.Register (this, OnBump);
		GlobalEvents.OnDoubleBump.Register (this, OnDoubleBump);
		GlobalEvents.OnRailBegin.Register (this, OnRailBegin);
		GlobalEvents.OnRailEnd.Register (this, OnRailEnd);
		GlobalEvents.OnPoliceEntityEvade.Register (this, OnPoliceEntityEvade);
		GlobalEvents.OnTrampolineJumpFinish.Register (this, OnTrampolineJumpFinish);
		GlobalEvents.OnInverseLaneBegin.Register(this, OnInverseLaneBegin);
		GlobalEvents.OnInverseLaneEnd.Register(this, OnInverseLaneEnd);
	}

	private void OnInverseLaneBegin(Car playerCar)
	{
		GameEventsController.RegisterTimeStart(TaskInfo.Id.OppositeLane);
		oppositeLaneStarted = true;
	}

	private void OnInverseLaneEnd(Car playerCar)
	{
		GameEventsController.RegisterTimeEnd(TaskInfo.Id.OppositeLane);
		oppositeLaneStarted = false;
	}

	private void OnTrampolineJumpFinish(Car playerCar)
	{
		GameEventsController.Register(TaskInfo.Id.Springboards, 1, true);
	}

	/// <summary>
	/// Each evasion counts toward the general police task and, depending on the entity's type,
	/// toward the car, cordon or helicopter task as well.
	/// </summary>
	private void OnPoliceEntityEvade(PoliceController.IPoliceEntity policeEntity)
	{
		GameEventsController.Register(TaskInfo.Id.PoliceBreak, 1, true);

		if (policeEntity is PoliceCar)
			GameEventsController.Register(TaskInfo.Id.PoliceBreakCar, 1, true);
		if (policeEntity is PoliceRoadBlock)
			GameEventsController.Register(TaskInfo.Id.PoliceBreakCordon, 1, true);
		if (policeEntity is PoliceHelicopter)
			GameEventsController.Register(TaskInfo.Id.PoliceBreakHelicopter, 1, true);
	}

	private void OnRailBegin(Rail rail)
	{
		GameEventsController.RegisterTimeStart(TaskInfo.Id.RailSide);
		railSideStarted = true;
	}

	private void OnRailEnd(Rail rail)
	{
		GameEventsController.RegisterTimeEnd(TaskInfo.Id.RailSide);
		railSideStarted = false;
	}

	private void OnDoubleBump(Car hitCar)
	{
		GameEventsController.Register(TaskInfo.Id.DoubleBump, 1, true);
	}

	private void OnBump(Car carHit)
	{
		GameEventsController.Register (TaskInfo.Id.Bump, 1, true);
	}

	private void OnMirrorHit(Car carHit, bool isFirst)
	{
		// Only hits flagged as first count.
		if (!isFirst) return;
		GameEventsController.Register (TaskInfo.Id.Mirrors, 1, true);
	}

	/// <summary>
	/// Only the flags are cleared; RegisterTimeEnd is not called, so any open timing stays as
	/// GameEventsController holds it.
	/// </summary>
	private void OnReset()
	{
		railSideStarted = false;
		oppositeLaneStarted = false;
	}

	/// <summary>
	/// Drift events are received but register nothing.
	/// </summary>
	private void OnDriftEnd(Car car)
	{
	}

	private void OnDriftBegin(Car car)
	{
	}

	private void OnNearMiss(Car car)
	{
		GameEventsController.Register(TaskInfo.Id.Nearmiss, 1, true);
	}

	/// <summary>
	/// Feeds each running timer once per frame while its flag is set.
	/// </summary>
	private void Update()
	{
		if (railSideStarted)
		{
			GameEventsController.RegisterTimeUpdate(TaskInfo.Id.RailSide);
		}
		if (oppositeLaneStarted)
		{
			GameEventsController.RegisterTimeUpdate(TaskInfo.Id.OppositeLane);
		}
	}
}
