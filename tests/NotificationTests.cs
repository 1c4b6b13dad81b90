using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class NotificationTests : GameTest
{
    readonly GameObject scheduler;

    public NotificationTests()
    {
        Scenes.Global();
        scheduler = Obj("NotificationScheduler");
    }

    static LocalNotificationTemplate[] Pending()
    {
        return SA_Singleton<AndroidNotificationManager>.Instance.LoadPendingNotifications().OrderBy(n => n.id).ToArray();
    }

    [Fact]
    public void ARepeatingReminderIsScheduledFourTimesThreeDaysApart()
    {
        DateTime before = DateTime.Now;
        scheduler.SendMessage("ScheduleNotifications", "StoryUnfinished");
        scheduler.SendMessage("DebugNotifications");

        LocalNotificationTemplate[] pending = Pending();
        Assert.Equal(new[] { 10, 11, 12, 13 }, pending.Select(n => n.id));
        Assert.All(pending, n => Assert.Equal("The Game", n.title));
        Assert.All(pending, n => Assert.Equal("Your story is waiting for you.", n.message));
        for (int i = 0; i < 4; i++)
            Assert.InRange(pending[i].fireDate - before, TimeSpan.FromHours(24 + 72 * i), TimeSpan.FromHours(24 + 72 * i).Add(TimeSpan.FromMinutes(1)));
        Assert.Contains("Notif 13 | ", Printed);
    }

    [Fact]
    public void AFixedDateReminderFiresOnThatDayAtItsTimeAndReplacesItsGroup()
    {
        scheduler.SendMessage("ScheduleNotifications", "StoryUnfinished");
        scheduler.SendMessage("ScheduleNotifications", "Story13");
        scheduler.SendMessage("ScheduleNotifications", "NoSuchReminder");
        LocalNotificationTemplate only = Assert.Single(Pending());
        Assert.Equal(20, only.id);
        Assert.Equal(DateTime.Now.Date.AddDays(2).AddHours(18).AddMinutes(30), only.fireDate, TimeSpan.FromSeconds(5));
        Assert.Equal("One last level to finish the story!", only.message);
    }

    [Fact]
    public void ProgressRemindersFollowTheLastCompletedLevelAndReplaceEachOther()
    {
        NotificationScheduler ns = Get<NotificationScheduler>("NotificationScheduler");
        scheduler.SendMessage("ScheduleNotifications", "StoryComplete");
        ns.ScheduleProgressNotification();
        ns.ScheduleProgressNotification();
        Assert.Equal(new[] { 10, 11, 12, 13, 30 }, Pending().Select(n => n.id));

        PlayerPrefsSerializer.SetInt("story_level_completed", 12);
        ns.ScheduleProgressNotification();
        Assert.Equal(new[] { 20, 30 }, Pending().Select(n => n.id));
        Assert.Contains("Canceled 4 notifications", Printed);

        PlayerPrefsSerializer.SetInt("story_level_completed", 13);
        ns.ScheduleProgressNotification();
        Assert.Equal(new[] { 30 }, Pending().Select(n => n.id));
    }
}
