// Stand-in for UTNotifications (Unity can't run here): notifications are always allowed; schedules and cancels are logged
// with their time and text as "[notify] ...".
using System;
using System.Globalization;
using UnityEngine;

namespace UTNotifications
{
    public class Manager
    {
        private static Manager _instance;

        public static Manager Instance => _instance ?? (_instance = new Manager());

        public bool Initialize(bool willHandleReceivedNotifications, int startId = 0, bool incrementalId = false)
        {
            Debug.Log("[notify] initialize");
            return true;
        }

        /// <summary>
        /// Always true in this stub; the real plugin reports whether the user has allowed the app's
        /// notifications.
        /// </summary>
        public bool NotificationsAllowed()
        {
            return true;
        }

        public void SetNotificationsEnabled(bool enabled)
        {
            Debug.Log("[notify] notifications enabled " + enabled);
        }

        public void SetPushNotificationsEnabled(bool enabled)
        {
            Debug.Log("[notify] push notifications enabled " + enabled);
        }

        public void ScheduleNotification(DateTime triggerDateTime, string title, string text, int id)
        {
            Debug.Log("[notify] schedule " + id + " at " + triggerDateTime.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)
                      + ": " + title + " / " + text);
        }

        public void CancelNotification(int id)
        {
            Debug.Log("[notify] cancel " + id);
        }
    }
}
