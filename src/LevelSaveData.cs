/*
 * Loads one level's best normal and hard scores and three star flags per difficulty through
 * PlayerPrefsSerializer. The keys start with "level_", the uid and an underscore. The constructor
 * reads everything once. SaveStars and SaveScore write new values and then refresh the matching
 * fields. In a story level, the level's unlock entry is told when all three stars of a difficulty
 * first become set.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelSaveData
{

	public string uid;

	public int scoreNormal;
	public int scoreHard;
	
	public bool star1N;	// normal
	public bool star2N;
	public bool star3N;

	public bool star1H;	// hard
	public bool star2H;
	public bool star3H;

	private bool story;
	private int number;


	string key;

	/// <summary>
	/// An empty uid builds no key and loads nothing, so every field keeps its default and both save
	/// methods return at once.
	/// </summary>
	public LevelSaveData(string uid, bool story = false, int number = 0)
	{
		this.uid = uid;
		this.story = story;
		this.number = number;

		if (uid != string.Empty)
		{
			key = string.Format("level_{0}_", uid);

			scoreHard = PlayerPrefsSerializer.GetInt(key + "scoreHard");
			scoreNormal = PlayerPrefsSerializer.GetInt(key + "scoreNormal");
			
			// Stored star indices are zero-based while the fields are one-based: star1N is read
			// from star0N.
			star1N = PlayerPrefsSerializer.GetInt(key + "star0N") == 1;
			star2N = PlayerPrefsSerializer.GetInt(key + "star1N") == 1;
			star3N = PlayerPrefsSerializer.GetInt(key + "star2N") == 1;
			
			star1H = PlayerPrefsSerializer.GetInt(key + "star0H") == 1;
			star2H = PlayerPrefsSerializer.GetInt(key + "star1H") == 1;
			star3H = PlayerPrefsSerializer.GetInt(key + "star2H") == 1;
		}

	}
	
	public LevelSaveData()
	{

	}


	public bool AllStarsNormal
	{
		get
		{
			return star1N && star2N && star3N;
		}
	}
	
	public bool AllStarsHard
	{
		get
		{
			return star1H && star2H && star3H;
		}
	}



	/// <summary>
	/// Each entry of stars is a zero-based index that is set to 1 and never cleared. For example,
	/// stars [0, 2] with normal true sets star0N and star2N, leaves star1N as stored, and then
	/// reads all three back. The number given to the constructor is used as a 1-based index into
	/// levels.
	/// </summary>
	public void SaveStars(List<int> stars, bool normal)
	{

		if (uid == string.Empty) return;

		foreach (var i in stars)
		{
			PlayerPrefsSerializer.SetInt(string.Format("level_{0}_star{1}{2}", uid, i, normal? "N" : "H"), 1);
		}

		if (normal)
		{

			var before = AllStarsNormal; // caching the before value for comparison after saving the new value
			star1N = PlayerPrefsSerializer.GetInt(key + "star0N") == 1;
			star2N = PlayerPrefsSerializer.GetInt(key + "star1N") == 1;
			star3N = PlayerPrefsSerializer.GetInt(key + "star2N") == 1;

			if (story && AllStarsNormal && !before)
				GlobalScript.Instance.levelUnlock.levels[number-1].SetStarsComplete(normal);
		}else
		{

			var before = AllStarsHard; // caching the before value for comparison after saving the new value
			star1H = PlayerPrefsSerializer.GetInt(key + "star0H") == 1;
			star2H = PlayerPrefsSerializer.GetInt(key + "star1H") == 1;
			star3H = PlayerPrefsSerializer.GetInt(key + "star2H") == 1;
			
			if (story && AllStarsHard && !before)
				GlobalScript.Instance.levelUnlock.levels[number-1].SetStarsComplete(normal);
		}
	}

	public void SaveScore(int score, bool normal)
	{
		if (uid == string.Empty) return;

		// Only a higher score is kept: with scoreNormal at 1200, a score of 1200 or 1100 writes
		// nothing.
		if (score > (normal ? scoreNormal : scoreHard))
		{
			PlayerPrefsSerializer.SetInt(key + (normal ? "scoreNormal" : "scoreHard"), score);
			if (normal) scoreNormal = score; else scoreHard = score;
		}
	}
	
}
