// Stand-in for the Android native plug-in (not the phone): popups print their text and are answered
// through SendMessage("onDismissed", ...), notifications wait in a pending list in memory, the share
// sheet prints what it is given.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public enum AndroidDialogResult { CLOSED }

public class AN_PlusShareResult
{
	public bool IsSucceeded { get; private set; }
	public AN_PlusShareResult(bool succeeded) { IsSucceeded = succeeded; }
}

public class AndroidMessage : BaseAndroidPopup
{
	public static AndroidMessage Create(string title, string message)
	{
		AndroidMessage popup = new GameObject("AndroidMessage").AddComponent<AndroidMessage>();
		popup.title = title;
		popup.message = message;
		Debug.Log("AndroidMessage: " + title + " | " + message);
		return popup;
	}
}

public abstract class SA_Singleton<T> : MonoBehaviour where T : MonoBehaviour, new()
{
	static T instance;

	public static T Instance
	{
		get
		{
			if (instance == null) instance = FindObjectOfType<T>();
			if (instance == null) instance = new GameObject(typeof(T).Name).AddComponent<T>();
			return instance;
		}
	}
}

public class AndroidNotificationBuilder
{
	public readonly int id, seconds;
	public readonly string title, message;

	public AndroidNotificationBuilder(int id, string title, string message, int seconds)
	{
		this.id = id;
		this.title = title;
		this.message = message;
		this.seconds = seconds;
	}
}

public class LocalNotificationTemplate
{
	public int id;
	public string title, message;
	public DateTime fireDate;
}

public class AndroidNotificationManager : SA_Singleton<AndroidNotificationManager>
{
	readonly List<LocalNotificationTemplate> pending = new List<LocalNotificationTemplate>();

	// A notification with the id of a pending one replaces it, as on the phone.
	public void ScheduleLocalNotification(AndroidNotificationBuilder builder)
	{
		CancelLocalNotification(builder.id);
		pending.Add(new LocalNotificationTemplate { id = builder.id, title = builder.title, message = builder.message, fireDate = DateTime.Now.AddSeconds(builder.seconds) });
	}

	public List<LocalNotificationTemplate> LoadPendingNotifications() { return pending.ToList(); }

	public void CancelLocalNotification(int id) { pending.RemoveAll(n => n.id == id); }
}

public static class ShareSheet
{
	public static readonly List<(string title, string message, string imagePath)> shared = new List<(string, string, string)>();

	public static void Show(string title, string message, string imagePath)
	{
		shared.Add((title, message, imagePath));
		Debug.Log("Share: " + title + " | " + message + " | " + imagePath);
	}
}
