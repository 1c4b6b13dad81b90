using UnityEngine;

/// <summary>
/// The running game's shared objects, set by those objects when they wake.
/// </summary>
public static class GameUtilities {
	public static GameEngine engine;
	public static SoundFX soundFX;
	public static AudioSource audioObject;
}
