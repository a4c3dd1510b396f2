/*
 * Refills fuel over real time, both between sessions and while the game runs. Once the user data
 * is loaded, it grants any fuel earned since the stored respawn time. It then rechecks once per
 * second of unscaled time. Each grant, and each check while the tank is full, moves the stored
 * respawn time one period past now.
 */
using UnityEngine;

using System;

public class Fuel : MonoBehaviourExt
{
    private int currentFuel = 0;
    private int maxFuel = 0;
    private bool inited = false;

    private static Fuel instance;

    private float timer = 0;

    private DateTime dtEpochStartTime = Convert.ToDateTime("1/1/1970 8:00:00 AM");

    public void Awake()
    {
        instance = this;
    }

    public void OnEnable()
    {
        UserData.onLoaded += OnLoaded;
        UserData.onFuelChanged += OnFuelChanged;
    }

    public void OnDisable()
    {
        UserData.onLoaded -= OnLoaded;
        UserData.onFuelChanged -= OnFuelChanged;
    }

    private void OnFuelChanged(int current, int max)
    {
        // Only a decrease refreshes the push, for example spending fuel from 5 to 4.
        if (current < currentFuel)
        {
            PushController.UpdateFuelPush(current, max);
        }

        currentFuel = current;
        maxFuel = max;
    }

    private void OnLoaded()
    {
        OnFuelChanged(UserData.GetFuel(), GetFuelMax());

        TryToRespawn(true);

        inited = true;
    }

    public static int GetFuelMax()
    {
        return UserData.GetFuelMax() + Cars.GetBonusFuelMax();
    }

    public static int GetRespawnTime()
    {
        // Example: a bonus of 5 gives 1200 - 300 = 900 seconds per unit, and a bonus of 20 or more
        // falls to the floor of 20.
        int result = 1200 - Cars.GetBonusFuelRespawnTime() * 60;
        if (result < 20)
        {
            result = 20;
        }
        return result;
    }

    public static string GetTimeString()
    {
        return instance.GetTimeString_INTERNAL();
    }

    string GetTimeString_INTERNAL()
    {
        long currentTime = GetEpochTime();

        long fuelRespawnTime = UserData.GetFuelRespawnTime();
        long diffTime = fuelRespawnTime - currentTime;

        int totalTime = GetRespawnTime();

        // This reduces to diffTime, the seconds left before the stored respawn time.
        long remainingTime = totalTime - (totalTime - diffTime);

        TimeSpan t = TimeSpan.FromSeconds(remainingTime);

        int seconds = t.Seconds;
        int minutes = t.Minutes;
        if (seconds < 0 || minutes < 0)
        {
            seconds = 0;
            minutes = 0;
        }
        
        // Minutes come first; a respawn time already past gives negative parts, which are shown as
        // 00:00.
        return string.Format("{1:D2}:{0:D2}", seconds, minutes);
    }

    void TryToRespawn(bool init = false)
    {
        long currentTime = GetEpochTime();

        int totalTime = GetRespawnTime();
        int max = maxFuel;
        int current = currentFuel;

        if (current >= max)
        {
            // While the tank is full, the respawn time keeps moving ahead, so counting starts one
            // full period after fuel is first spent.
            UserData.SetFuelRespawnTime(currentTime + totalTime);
            return;
        }

        int addValue = 0;

        long respawnTime = UserData.GetFuelRespawnTime();

        double dStep = 0;

        if (init)
        {
            // Counts the elapsed periods plus one for reaching the respawn time. With 1200 s: 600
            // s early gives 0.5 and no fuel, on time gives 1, and 2500 s late gives 3.08, so three
            // units.
            dStep = (double)(currentTime - respawnTime) / (double)totalTime + 1;
        }
        else
        {
            dStep = (double)(currentTime - respawnTime) / (double)totalTime + 1;
        }

        if (dStep > 0)
        {
            if (dStep >= max)
            {
                addValue = max;
            }
            else
            {
                addValue = Mathf.FloorToInt((float)dStep);
            }
            
            if (addValue > 0)
            {
                addValue = Mathf.Clamp(addValue, 0, max - current);
                UserData.AddFuel(addValue);
                // Any partial period is dropped; the next unit comes one full period from now.
                UserData.SetFuelRespawnTime(currentTime + totalTime);
            }
        }
    }

    public void Update()
    {
        if (!inited)
        {
            return;
        }

        timer += Time.unscaledDeltaTime;
        if (timer > 1.0f)
        {
            timer = 0;
            TryToRespawn();
        }
    }

    public long GetEpochTime()
    {
        TimeSpan t = DateTime.Now.Subtract(dtEpochStartTime);
        long secondsSinceEpoch = ((t.Days * 24 + t.Hours) * 60 + t.Minutes) * 60 + t.Seconds;
        return secondsSinceEpoch;
    }
}
