/*
 * Asset holding a list of start notifications plus one fuel notification.
 */
using UnityEngine;

public class PushServiceInfo : ScriptableObject
{
    public PushService.Notification[] onStartNotifications;
    public PushService.Notification fuelNotification;
}
