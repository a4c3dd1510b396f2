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
        UpdateFuelPush(UserData.GetFuel(), Fuel.GetFuelMax());
        
        PushService.Local.CancelAllNotifications();

        foreach(var notification in instance.info.onStartNotifications)
        {
            PushService.Local.Register(notification);
        }
    }

    public static void UpdateFuelPush(int current, int max)
    {
    }
}
