/*
 * Holds one play's results: score, grade counts, best combo and two ratios kept between 0 and 1.
 */
using UnityEngine;

public class Score : MonoBehaviour {
	public int ScoreValue;
	/// <summary>
	/// Perfect, Great, Good, Miss.
	/// </summary>
	public int[] scoreGrades = new int[4];
	public int MaxCombo;
	[Range(0,1)]
	public float DustCatched;
	[Range(0,1)]
	public float DustCatchedPrecision;

	public int TappedStars {
		// Indices 0 to 2 count as tapped, and index 3 alone counts as missed.
		get { return scoreGrades[0] + scoreGrades[1] + scoreGrades[2]; }
	}

	public int MissedStars {
		get { return scoreGrades[3]; }
	}
}
