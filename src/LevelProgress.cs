using UnityEngine;
using System;

public class LevelProgress : MonoBehaviour {
	[Range(0,1)]
	public float progress;
	public ProgressSettings normalSettings;
	public ProgressSettings hardSettings;

	/// <summary>
	/// The part of the level reached in the run, 0 to 1.
	/// </summary>
	public float FinalProgress() {
		return Mathf.Clamp(progress, 0f, 1f);
	}

	public ProgressSettings CurrentSettings {
		get {
			GameDifficulty d = GameUtilities.engine.Difficulty;
			return d == GameDifficulty.Hard || d == GameDifficulty.UserHard ? hardSettings : normalSettings;
		}
	}
}

[Serializable]
public class ProgressSettings {
	/// <summary>
	/// The progress needed to pass.
	/// </summary>
	public float percentRequired;
}
