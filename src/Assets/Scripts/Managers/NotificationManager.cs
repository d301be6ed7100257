using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Collects the notifications of the realm and of the company; each is logged and written to the realm log.
/// </summary>
public class NotificationManager
{
    private static NotificationManager _instance;
    public static NotificationManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new NotificationManager();
            }
            return _instance;
        }
    }

    public List<NotificationEvent> Notifications = new List<NotificationEvent>();

    public void AddNotification(NotificationEvent notification)
    {
        Notifications.Add(notification);
        Debug.Log("[" + notification.Type + " day " + notification.Day + "] " + notification.Text);
        if (RealmSimManager.Instance != null)
        {
            RealmSimManager.Instance.AddLogText(notification.Text);
        }
    }
}
