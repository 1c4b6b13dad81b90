// Stand-ins for the game services, video recording, analytics and billing (none is rebuilt): each one
// prints or records what it is asked. Billing knows no price and answers every purchase unpaid; only a
// test's own call to Billing.ApproveForTest makes one succeed.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class GameCenterManager
{
	public static readonly List<(string id, float percent)> submitted = new List<(string, float)>();

	public static void SubmitAchievement(float percent, string achievementId, bool notifyComplete)
	{
		submitted.Add((achievementId, percent));
		Debug.Log("Achievement " + achievementId + " " + percent + "%");
	}
}

namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();
		public readonly List<string> shown = new List<string>();

		public void ShowLeaderboardUI(string leaderboardId)
		{
			shown.Add(leaderboardId);
			Debug.Log("Play Games leaderboard " + leaderboardId);
		}
	}
}

public class UM_GameServiceManager : SA_Singleton<UM_GameServiceManager>
{
	public readonly List<string> shown = new List<string>();

	public void ShowLeaderBoardUI(string leaderboardId)
	{
		shown.Add(leaderboardId);
		Debug.Log("Game service leaderboard " + leaderboardId);
	}
}

public static class IOSNativeUtility
{
	public static void RedirectToAppStoreRatingPage(string appleId) { Debug.Log("App Store rating page " + appleId); }
}

public class UM_Achievement
{
	public string Id { get; set; }
	public string AndroidId { get; set; }
}

public class UM_Leaderboard
{
	public string Id { get; set; }
	public string AndroidId { get; set; }
}

// Read from src/Resources/UltimateMobileSettings.json.
public class UltimateMobileSettings
{
	static UltimateMobileSettings instance;
	public static UltimateMobileSettings Instance { get { return instance ??= Resources.Load<UltimateMobileSettings>("UltimateMobileSettings"); } }

	public List<UM_Achievement> Achievements = new List<UM_Achievement>();
	public List<UM_Leaderboard> Leaderboards = new List<UM_Leaderboard>();

	public UM_Achievement GetAchievementById(string id) { return Achievements.FirstOrDefault(a => a.Id == id); }
	public UM_Leaderboard GetLeaderboardById(string id) { return Leaderboards.FirstOrDefault(l => l.Id == id); }
}

public static class Everyplay
{
	public static event Action RecordingStopped;
	static bool recording;
	public static readonly Dictionary<string, object> metadata = new Dictionary<string, object>();
	public static int sharingModalsShown;

	public static void Show() { Debug.Log("Everyplay shown"); }
	public static void StartRecording() { recording = true; }
	public static bool IsRecording() { return recording; }
	public static void SetMetadata(string key, object value) { metadata[key] = value; }

	// The service reports the stop on a later frame.
	public static void StopRecording()
	{
		recording = false;
		Frame.nextFrame.Add(() => RecordingStopped?.Invoke());
	}

	public static void ShowSharingModal()
	{
		sharingModalsShown++;
		Debug.Log("Everyplay sharing modal");
	}

	internal static void Reset()
	{
		RecordingStopped = null;
		recording = false;
		metadata.Clear();
		sharingModalsShown = 0;
	}
}

namespace Analytics_Flurry
{
	public enum EventRecordStatus { Success }

	public class Flurry : MonoBehaviour
	{
		public static Flurry Instance { get; private set; }
		public readonly List<(string name, Dictionary<string, string> parameters)> events = new List<(string, Dictionary<string, string>)>();

		void Awake() { Instance = this; }

		public EventRecordStatus LogEvent(string eventName, Dictionary<string, string> parameters)
		{
			events.Add((eventName, parameters));
			Debug.Log("Flurry " + eventName + " " + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value)));
			return EventRecordStatus.Success;
		}
	}
}

public static class Billing
{
	static readonly HashSet<string> approved = new HashSet<string>();

	public static string GetPrice(string productId) { return string.Empty; }

	public static bool Purchase(string productId)
	{
		bool paid = approved.Contains(productId);
		Debug.Log("Purchase " + productId + (paid ? ": paid" : ": not paid"));
		return paid;
	}

	public static void ApproveForTest(string productId) { approved.Add(productId); }

	internal static void Reset() { approved.Clear(); }
}

// Clears what the stand-ins above and the Android ones hold; called by Frame.Reset.
internal static class StandIns
{
	internal static void Reset()
	{
		GameCenterManager.submitted.Clear();
		GooglePlayGames.PlayGamesPlatform.Instance.shown.Clear();
		Everyplay.Reset();
		Billing.Reset();
		ShareSheet.shared.Clear();
	}
}
