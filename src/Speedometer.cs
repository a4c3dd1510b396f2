/*
 * Each frame, once the player car has spawned, publishes its visual speed rounded to an integer to
 * onSpeedChanged listeners.
 */
using UnityEngine;
using System;

public class Speedometer : MonoBehaviourExt
{
    #region static
    public static Action<int> onSpeedChanged;

    #endregion

    private Car playerCar;

    #region Methods
    public void Awake()
    {
    }

    public void OnEnable()
    {
        GlobalEvents.OnPlayerCarSpawn.Register(this, OnPlayerCarSpawn);
    }

    #endregion

    /// <summary>
    /// Each spawn replaces the tracked car, so the speed follows the latest spawn.
    /// </summary>
    private void OnPlayerCarSpawn(Car playerCar)
    {
        this.playerCar = playerCar;
    }

    #region static
    public static void Stop()
    {

    }

    public static void Reset()
    {

    }
    #endregion

    public static void SetSpeed(int currentSpeed)
    {
        if (onSpeedChanged != null)
            onSpeedChanged(currentSpeed);
    }

    /// <summary>
    /// E.g. a speedVisual of 87.6 is sent as 88.
    /// </summary>
    private void Update()
    {
        if (playerCar != null)
        {
            SetSpeed(Mathf.RoundToInt(playerCar.speedVisual));
        }
    }
}
