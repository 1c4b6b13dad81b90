/*
 * Fades its CanvasGroup to opaque over real seconds and then loads the named scene; the last
 * awakened instance is reachable statically.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class ScreenFade : MonoBehaviour {
	public static ScreenFade Instance;

	public Text title;
	public Text subtitle;

	void Awake() {
		Instance = this;
	}

	public void SetText(string titleText, string subtitleText) {
		title.text = titleText;
		subtitle.text = subtitleText;
	}

	public void FadeIn(float seconds, string scene) {
		StartCoroutine(Fade(seconds, scene));
	}

	IEnumerator Fade(float seconds, string scene) {
		CanvasGroup group = GetComponent<CanvasGroup>();
		// Unscaled time keeps the fade going when timeScale is 0, and 0 seconds skips straight to
		// opaque.
		for (float t = 0f; t < seconds; t += Time.unscaledDeltaTime) {
			group.alpha = t / seconds;
			yield return null;
		}
		group.alpha = 1f;
		SceneManager.LoadScene(scene);
	}
}
