/*
 * Serialized list of notification definitions; NotificationScheduler finds each one by notifId and
 * schedules it from its id, timing, repeat and group fields.
 */
using UnityEngine;
using System;

public class NotificationListAsset : ScriptableObject
{

    [Serializable]
    public class Notif
    {
        public string notifId;
        public int id;
        public bool repeat;
        public int frequencyDays;
        public bool fixedDate;
        public int daysFromNow;
        public int hour;
        public int minute;
        public string locId;
        public string group;
    }

    public Notif[] notifs;

}
