/*
 * Schedules local Android notifications from the definitions in a NotificationListAsset, found by
 * notifId. Awake must run first to build the lookup. A definition with a group first cancels every
 * pending notification of that group. The progress notification is chosen from the last completed
 * story level.
 */
using UnityEngine;
using System;
using System.Linq;

public class NotificationScheduler : MonoBehaviour {

    public NotificationListAsset notifications;

    System.Collections.Generic.Dictionary<string, NotificationListAsset.Notif> notificationDictionary;

    public void Awake()
    {
        notificationDictionary = new System.Collections.Generic.Dictionary<string, NotificationListAsset.Notif>();
        // Dictionary.Add throws on a duplicate notifId, so every notifId in the asset must be
        // unique.
        foreach(var n in notifications.notifs) notificationDictionary.Add(n.notifId, n);
    }

    public void ScheduleNotifications(string key)
    {

        if (!notificationDictionary.ContainsKey(key)) return;

        var notif = notificationDictionary[key];
    
        TimeSpan requestTime = TimeSpan.Zero;

        // With fixedDate the delay runs to hour:minute on the day daysFromNow ahead; at 18:00 with
        // daysFromNow 1 and hour 10, that is 16 hours. Otherwise hour and minute are a delay from
        // now, so 2:30 gives 9000 seconds.
        if (notif.fixedDate)
        {
            var today = System.DateTime.Now.AddDays(notif.daysFromNow).Date;
            requestTime = (today + new TimeSpan(notif.hour, notif.minute, 0)) - System.DateTime.Now;
        }
        else
        {
            requestTime = new TimeSpan(notif.hour, notif.minute, 0);
        }

        if (notif.group != string.Empty) UnscheduleGroup(notif.group);

        // A repeating definition yields four notifications with ids id to id+3, each frequencyDays
        // after the one before; frequencyDays 3 gives offsets of 0, 259200, 518400 and 777600
        // seconds.
        int maxRange = notif.repeat? (4) : 1;

        for (int i=0; i<maxRange; i++)
        {
            AndroidNotificationBuilder AndroidBuilder = new AndroidNotificationBuilder (notif.id + i, 
                        I2.Loc.ScriptLocalization.GetOrTerm("APP_TITLE", "Lost in Harmony"),
                        I2.Loc.ScriptLocalization.GetOrTerm(notif.locId), 
                        (int) requestTime.TotalSeconds + i * (notif.frequencyDays * 24 * 3600));
            SA_Singleton<AndroidNotificationManager>.Instance.ScheduleLocalNotification (AndroidBuilder);
        }


    }

    public void ScheduleProgressNotification()
    {

        var nextLevel = SaveUtilities.LastCompletedLevel;

        UnscheduleGroup("progress");

        // After level 12, only the cancellation above happens and no progress notification is
        // scheduled.
        if (nextLevel < 12)
        {
            ScheduleNotifications("StoryUnfinished");
        }
        else if (nextLevel == 12)
        {
            ScheduleNotifications("Story13");
        }

    }

    public void UnscheduleGroup(string group)
    {

        int count = 0;

        var currentNotifications = SA_Singleton<AndroidNotificationManager>.Instance.LoadPendingNotifications();

        var notifsInGroup = notifications.notifs.Where(n => n.group == group).ToList();

        // Ids are matched by their tens: pending id 23 matches a definition with id 20, since both
        // divide by 10 to 2.
        foreach (var notif in currentNotifications)
        {
            // since each notification produces several current notifications, we need to filter them first
            if(notifsInGroup.Exists(n => n.id / 10 == notif.id / 10))
            {
                SA_Singleton<AndroidNotificationManager>.Instance.CancelLocalNotification(notif.id);
                count++;
            }

        }

        Debug.Log("Canceled " + count + " notifications");

    }

    public void DebugNotifications()
    {

        var currentNotifications = SA_Singleton<AndroidNotificationManager>.Instance.LoadPendingNotifications();

        foreach (var notif in currentNotifications)
        {
            Debug.Log("Notif " + notif.id + " | " + notif.fireDate + " | " + notif.title + " | " + notif.message);
        }

    }

}
