using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

/// <summary>
/// What a finished run leaves for the results screen, and the ways out of it.
/// </summary>
public class GameEngine : MonoBehaviour {
	public string levelNumberText;
	public string levelNameText;
	public string uid;
	public GameDifficulty Difficulty;
	public Score score;
	public List<int> collectedStars = new List<int>();
	public LevelProgress progressScript;
	public Kit CurrentKit;
	public bool cheat;
	public int retryCount;
	public bool fromEditor;
	public AudioSource music;

	void Awake() {
		GameUtilities.engine = this;
		GameUtilities.audioObject = music;
	}

	public void PlaySound(string soundName) {
		GameUtilities.soundFX.PlaySound(soundName, 0f, 0);
	}

	public void Reset() {
		retryCount++;
		Time.timeScale = 1f;
		SceneManager.LoadScene("Gameplay");
	}

	public void MainMenu() {
		Time.timeScale = 1f;
		ScreenFade.Instance.FadeIn(1f, "MainMenu");
	}

	public void MainMenuSpecial() {
		// After story level 13: the same way out; only the menu differs, opening on the ending that
		// ScoreDisplay queued under "Story".
		MainMenu();
	}
}

[Serializable]
public class Kit {
	public KitAsset asset;
}

public class KitAsset : ScriptableObject {
	public int musicNumber;
}
