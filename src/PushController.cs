/*
 * Rebuilds local push notifications once user data has loaded. All pending notifications are
 * cancelled, the configured start notifications are registered again, and the fuel notification is
 * scheduled from the current fuel.
 */
using UnityEngine;

public class PushController : MonoBehaviourExt
{
    public PushServiceInfo info;

    static PushController instance;

    public void Awake()
    {
        instance = this;
    }

    void OnEnable()
    {
        UserData.onLoaded += OnLoaded;
    }

    void OnDisable()
    {
        UserData.onLoaded -= OnLoaded;
    }

    public void OnLoaded()
    {
        PushService.Local.CancelAllNotifications();

        foreach(var notification in instance.info.onStartNotifications)
        {
            PushService.Local.Register(notification);
        }

        UpdateFuelPush(UserData.GetFuel(), Fuel.GetFuelMax());
    }

    // the tank is full after one respawn time a missing unit
    public static void UpdateFuelPush(int current, int max)
    {
        if (current < max)
        {
            // For example, 3 of 5 fuel with a 600-second respawn time schedules the notice 1200
            // seconds ahead. A full tank cancels it instead.
            PushService.Local.RegisterSeconds((max - current) * Fuel.GetRespawnTime(), instance.info.fuelNotification);
        }
        else
        {
            PushService.Local.Cancel(instance.info.fuelNotification.id);
        }
    }
}
