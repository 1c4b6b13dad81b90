/*
 * Serializable audio data: an asset holds a named list of banks, each with clips, tag, volume
 * factor and loop and priority flags. SoundEvent pairs a bank name with a delay.
 */
using UnityEngine;
using System;

public class SoundBankAsset : ScriptableObject {
	public SoundBank[] bankList;
	public string bankName;
}

[Serializable]
public class SoundEvent {
	public string soundBankName;
	public float delay;
}

[Serializable]
public class SoundBank {
	public string soundbankName;
	public AudioClip[] clips;
	public string tag;
	public float volumeFactor = 0.45f;
	public bool loop;
	public bool priority;
}
