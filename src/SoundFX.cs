using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Plays the banks of a SoundBankAsset, one AudioSource a bank, fading in and out on unscaled time.
/// </summary>
public class SoundFX : MonoBehaviour {
	public SoundBankAsset bankAsset;

	private Dictionary<string, AudioSource> sources = new Dictionary<string, AudioSource>();
	// The newest fade of a source wins; an older one stops at its next step.
	private Dictionary<AudioSource, int> fades = new Dictionary<AudioSource, int>();

	void Awake() {
		GameUtilities.soundFX = this;
	}

	/// <summary>
	/// An unknown bank plays nothing and returns null.
	/// </summary>
	public AudioSource PlaySound(string bank, float fadeSeconds, int clipIndex) {
		SoundBank soundBank = bankAsset.bankList.FirstOrDefault(b => b.soundbankName == bank);
		if (soundBank == null)
			return null;
		AudioSource src;
		if (!sources.TryGetValue(bank, out src)) {
			src = gameObject.AddComponent<AudioSource>();
			sources.Add(bank, src);
		}
		src.clip = soundBank.clips[clipIndex];
		src.loop = soundBank.loop;
		src.Stop();
		src.Play();
		StartCoroutine(Fade(src, 0f, soundBank.volumeFactor, fadeSeconds, false));
		return src;
	}

	public void StopBank(string bank, float fadeSeconds) {
		AudioSource src;
		if (sources.TryGetValue(bank, out src) && src.isPlaying)
			StartCoroutine(Fade(src, src.volume, 0f, fadeSeconds, true));
	}

	IEnumerator Fade(AudioSource src, float from, float to, float seconds, bool stop) {
		int fade = fades[src] = (fades.ContainsKey(src) ? fades[src] : 0) + 1;
		for (float t = 0f; t < seconds; t += Time.unscaledDeltaTime) {
			src.volume = Mathf.Lerp(from, to, t / seconds);
			yield return null;
			if (fades[src] != fade)
				yield break;
		}
		src.volume = to;
		if (stop)
			src.Stop();
	}
}
