/*
 * Only holds a public float, factor, for other code to read or set.
 */
using UnityEngine;

public class RitualFlare : MonoBehaviour {
	public float factor;
}
