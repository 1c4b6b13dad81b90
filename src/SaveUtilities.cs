/*
 * Static accessors over PlayerPrefsSerializer keys for full-version and unlock flags, one-time
 * hint flags, tap counters, story level completion and per-level star data. Also reports
 * achievements and leaderboard scores through Unity's Social API when a user is signed in. Most
 * setters only mark the save dirty; a few call Save at once.
 */
using UnityEngine;

public class SaveUtilities {


	public static string registerType = string.Empty;
	public static string registerAuth = string.Empty;
	public static string registerCountry = "??";
	public static bool canRegister = false;
	public static bool useAndroidObb = false;


	public static bool HasFullVersion{
		// True only when the stored string is exactly ok; a missing key reads as empty and gives
		// false.
		get { return CheckFull(PlayerPrefsSerializer.GetString("fullVersion", string.Empty)); }
	}

	static bool CheckFull(string s)
	{
		return s == "ok";
	}
	public static void UnlockFull(){
		PlayerPrefsSerializer.SetString("fullVersion", "ok");
		// Saved at once instead of waiting for the delayed save.
		PlayerPrefsSerializer.Save();
	}


	public static bool PMCFUnlocked()
	{
		return PlayerPrefsSerializer.GetInt("pmcf_unlocked", 0) >= 1;
	}
	public static void UnlockPMCF(){
		PlayerPrefsSerializer.SetInt("pmcf_unlocked", 1);
		PlayerPrefsSerializer.Save();
	}


	public static bool FirstFail()
	{
		// True for the first three failures: SetFirstFail raises the count through 1, 2 and 3, and
		// at 3 this turns false.
		return PlayerPrefsSerializer.GetInt("first_fail", 0) < 3;
	}
	public static void SetFirstFail(){
		PlayerPrefsSerializer.SetInt("first_fail", PlayerPrefsSerializer.GetInt("first_fail", 0) + 1);
		PlayerPrefsSerializer.Save();
	}



	public static int TotalStarsTapped{
		get
		{
			return PlayerPrefsSerializer.GetInt("total_stars", 0);
		}
		set
		{

			// For each threshold the stored total had not reached, progress is submitted as a
			// percentage capped at 100; prev 400 and value 450 give 90, 18 and 4.5 percent. The
			// total is stored only when it grows, and every threshold at or below value is
			// reported complete on each set.
			var prev = TotalStarsTapped;
			if (prev < 500)
				GameCenterManager.SubmitAchievement(Mathf.Min(100f * (value / 500f), 100f), "tap_500_stars", value >= 500);
			if (prev < 2500)
				GameCenterManager.SubmitAchievement(Mathf.Min(100f * (value / 2500f), 100f), "tap_2500_stars", value >= 2500);
			if (prev < 10000)
				GameCenterManager.SubmitAchievement(Mathf.Min(100f * (value / 10000f), 100f), "tap_10000_stars", value >= 10000);

			if (value > prev)			
				PlayerPrefsSerializer.SetInt("total_stars", value);
			if (value >= 500)
				CompleteAchievement("tap_500_stars", true);
			if (value >= 2500)
				CompleteAchievement("tap_2500_stars", true);
			if (value >= 10000)
				CompleteAchievement("tap_10000_stars", true);

		}
	}

	public static int TotalPerfectStarsTapped{
		get
		{
			return PlayerPrefsSerializer.GetInt("total_perfect_stars", 0);
		}
		set
		{
			// Same pattern as TotalStarsTapped, with one threshold of 10000.
			var prev = TotalPerfectStarsTapped;
			if (prev < 10000)
				GameCenterManager.SubmitAchievement(Mathf.Min(100f * (value / 10000f), 100f), "tap_10000_perfect", value >= 10000);
			if (value > prev)				
				PlayerPrefsSerializer.SetInt("total_perfect_stars", value);
			if (value >= 10000)
				CompleteAchievement("tap_10000_perfect", true);				
		}
	}







	/// <summary>
	/// first load ever
	/// </summary>
	public static bool FirstLoad()
	{
		// Needs both no completed story level and an unset first_load flag; SetFirstLoad does not
		// call Save, so the flag is written with the next delayed save.
		return LastCompletedLevel < 1 && PlayerPrefsSerializer.GetInt("first_load", 0) == 0;
	}

	public static void SetFirstLoad()
	{
		PlayerPrefsSerializer.SetInt("first_load", 1);
	}

	public static LevelSaveData GetSaveData(string uid, bool story = false, int number = 0)
	{

		return new LevelSaveData(uid, story, number);
	}
	
	public static int LastUnlockedLevel
	{
		get
		{
			return LastCompletedLevel + 1;
		}
	}
	
	public static int LastCompletedLevel
	{
		get
		{

			return PlayerPrefsSerializer.GetInt("story_level_completed", 0);
		}
	}
	
	/// <summary>
	/// story_level_completed only grows, and reaching 13 replaces the progress notifications with
	/// StoryComplete. Finishing on hard also marks normal complete, and levels is indexed from 1.
	/// For example, CompleteLevel(5, false) with 3 completed stores 5, sets story_level_5_h and, if
	/// missing, story_level_5_n.
	/// </summary>
	public static void CompleteLevel(int i, bool normal)
	{
		if (i > LastCompletedLevel) {
			PlayerPrefsSerializer.SetInt("story_level_completed", i);
			
			if (i == 13) {

				GlobalScript.Instance.notificationScheduler.UnscheduleGroup("progress");
				GlobalScript.Instance.notificationScheduler.ScheduleNotifications("StoryComplete");
				
			}
		}

		
		if (!LevelCompleted(i, normal))
		{
			PlayerPrefsSerializer.SetInt("story_level_"+i+"_"+(normal?"n":"h"), 1);
			GlobalScript.Instance.levelUnlock.levels[i-1].SetLevelComplete(normal);
		}
		if (!normal && !LevelCompleted(i, true))
		{
			PlayerPrefsSerializer.SetInt("story_level_"+i+"_n", 1);
			GlobalScript.Instance.levelUnlock.levels[i-1].SetLevelComplete(true);
		}
	}
	
	
	public static bool LevelCompleted(int i, bool normal)
	{
		return PlayerPrefsSerializer.GetInt("story_level_"+i+"_"+(normal?"n":"h"), 0) != 0;
	}

	public static bool FirstFall{
		get{
			return PlayerPrefsSerializer.GetInt("firstFall", 0) == 0;
		}
	}
	
	public static void SetFirstFall(){
		PlayerPrefsSerializer.SetInt("firstFall", 1);
	}

	public static bool FirstJumpOrb{
		get{
			return PlayerPrefsSerializer.GetInt("firstJumpOrb", 0) == 0;
		}
	}
	
	public static void SetFirstJumpOrb(){
		PlayerPrefsSerializer.SetInt("firstJumpOrb", 1);
	}


	public static int LastStorySeen
	{
		get{
			return PlayerPrefsSerializer.GetInt("last_story_seen", 0);
		}

		set{
			PlayerPrefsSerializer.SetInt("last_story_seen", value);
			PlayerPrefsSerializer.Save();
		}
	}


	public static bool FirstSoundCloudQuery
	{
		get
		{
			return PlayerPrefsSerializer.GetInt("scquery", 0) == 0;
		}
		// The assigned value is ignored: any assignment sets the flag once and saves, so the
		// getter stays false from then on.
		set
		{
			if (PlayerPrefsSerializer.GetInt("scquery", 0) == 0)
			{
				PlayerPrefsSerializer.SetInt("scquery", 1);
				PlayerPrefsSerializer.Save();
			}
		}
	}


	/// <summary>
	/// Requires all three normal and all three hard stars in each of levels 1 to 13; each check
	/// builds a LevelSaveData, which loads that level's stored values.
	/// </summary>
	public static bool AllOrbs()
	{
		for (int i=1; i<=13; i++)
		{
			if (!AllOrbsLevel(i))
				return false;
		}

		return true;
	}

	public static bool AllOrbsLevel(int level, bool normal)
	{
		var levelSaveData = SaveUtilities.GetSaveData("isaoL" + level.ToString());

		return normal ? levelSaveData.AllStarsNormal : levelSaveData.AllStarsHard;
	}

	public static bool AllOrbsLevel(int level)
	{
		var levelSaveData = SaveUtilities.GetSaveData("isaoL" + level.ToString());

		return levelSaveData.AllStarsNormal && levelSaveData.AllStarsHard;
	}

	public static void CompleteAchievement(string ach, bool show = true)
	{
		
		// Does nothing unless a user is signed in and the id is found in the settings; progress is
		// reported as 100 under the AndroidId, and the callback's result is ignored.
		if (!Social.localUser.authenticated) return;

		UM_Achievement achiv = UltimateMobileSettings.Instance.GetAchievementById(ach);
		if (achiv != null)
		{
			Social.ReportProgress(achiv.AndroidId, 100.0, (bool val) => {
			});
		}
		
	}

	public static void SendToLeaderboard(string leaderboard, int score)
	{
		
		if (!Social.localUser.authenticated) return;
		
		UM_Leaderboard leaderboardData = UltimateMobileSettings.Instance.GetLeaderboardById(leaderboard);
		if (leaderboardData != null)
		{
			Social.ReportScore(score, leaderboardData.AndroidId, (bool val) => {
			});
		}
		
	}

	public static void CheckFollowersAchievement(int followers)
	{
		// Thresholds are cumulative: 600 followers reports all four, and 50 reports all but
		// 500_followers.
		if (followers > 499)
		{
			CompleteAchievement("500_followers");
		}
		if (followers > 49)
		{
			CompleteAchievement("50_followers");
		}
		if (followers > 9)
		{
			CompleteAchievement("10_followers");
		}
		if (followers > 0)
		{
			CompleteAchievement("first_follower");
		}
	}


}
