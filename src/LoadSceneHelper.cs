using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Carries values from one scene to the next; keys are case-sensitive.
/// </summary>
public class LoadSceneHelper : MonoBehaviour {
	public static LoadSceneHelper Instance;

	public Dictionary<string, object> Data = new Dictionary<string, object>();

	void Awake() {
		Instance = this;
	}

	public void Add(string key, object value) {
		Data[key] = value;
	}

	public object GetData(string key, object fallback) {
		object value;
		return Data.TryGetValue(key, out value) ? value : fallback;
	}

	public bool KeyExists(string key) {
		return Data.ContainsKey(key);
	}

	public void Remove(string key) {
		Data.Remove(key);
	}
}
