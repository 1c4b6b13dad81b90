// Stand-in for Unity's scene manager and analytics (not the engine): no scene files are loaded, the
// scene asked for is recorded and printed; analytics events are kept in a list and printed.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name;
	}

	public static class SceneManager
	{
		static string active = "MainMenu";

		public static void LoadScene(string sceneName)
		{
			active = sceneName;
			Debug.Log("LoadScene " + sceneName);
		}

		public static Scene GetActiveScene() { return new Scene { name = active }; }
		internal static void Reset() { active = "MainMenu"; }
	}
}

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult { Ok }

	public static class Analytics
	{
		public static readonly List<(string name, IDictionary<string, object> data)> events = new List<(string, IDictionary<string, object>)>();

		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			events.Add((customEventName, eventData));
			Debug.Log("Analytics " + customEventName + " " + string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value)));
			return AnalyticsResult.Ok;
		}
	}
}
