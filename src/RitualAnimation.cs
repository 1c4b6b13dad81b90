/*
 * Exposes the last awakened instance statically and drives its Animator: one call plays the start
 * state, another sets the End trigger.
 */
using UnityEngine;

public class RitualAnimation : MonoBehaviour {
	public static RitualAnimation Instance;

	public int Special;
	public float endDelay = 3f;

	void Awake() {
		Instance = this;
	}

	public void StartAnimation() {
		GetComponent<Animator>().Play("Ritual_Start");
	}

	public void TriggerEndAnimation() {
		GetComponent<Animator>().SetTrigger("End");
	}
}
