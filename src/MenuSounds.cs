/*
 * Plays named menu sounds through GameUtilities.soundFX, which must be set first; Instance points
 * at the last one awoken.
 */
using UnityEngine;

public class MenuSounds : MonoBehaviour {
	public static MenuSounds Instance;

	void Awake() {
		Instance = this;
	}

	public void PlaySfx(string sfx) {
		GameUtilities.soundFX.PlaySound(sfx, 0f, 0);
	}

	public void ValidSound() {
		PlaySfx("Valid");
	}

	public void CancelSound() {
		PlaySfx("Cancel");
	}
}
