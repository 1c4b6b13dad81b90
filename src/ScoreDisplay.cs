/*
 * Drives the end-of-level results screen. OnEnable reads the difficulty and the level's save data,
 * then CalculateScore decides pass or fail, picks the letter grade, and records best scores, orbs,
 * achievements, leaderboard entries and analytics before flushing preferences. LaunchAnimation
 * then runs ScoreAnimation, which counts up the statistics, freezes game time, reveals the three
 * orbs, counts up the main score and progress, and shows the grade. Buttons ignore clicks and
 * canContinue stays false until that sequence ends, which gates Retry, TogglePanel and
 * TransitionMainMenu. State is shared through LoadSceneHelper keys and GameUtilities.engine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Globalization;
using GooglePlayGames;
using UnityEngine.Analytics;
using Analytics_Flurry;
using I2.Loc;

public class ScoreDisplay : MonoBehaviour {

    /// <summary>
    /// Assigned in OnEnable only while empty and cleared in OnDestroy, so the reference stays with
    /// the first enabled instance.
    /// </summary>
    public static ScoreDisplay Instance { get; set; }

    public CanvasGroup gradeCanvas;
    public RitualFlare flare;

    public Score scoreObject;

    public Text scorePerfect, scoreGreat, scoreGood, scoreMiss, scoreCombo, scoreValue, scoreMax, levelNumber, levelName, progressPercent, socialRecordText;

    public GameObject firstFailCanvas, shareTrackCanvas, rateTrackCanvas, normalGrade, failGrade, sharePopup;

    /// <summary>
    /// Set in OnEnable: hardMode for Hard and UserHard, userMode for UserNormal and UserHard.
    /// firstFail is set only when a non-user level fails and FirstFail reports true.
    /// </summary>
    private bool firstFail, newRecord ,userMode, hardMode;
    public string leaderboardId;

    public Text finalGrade;
    public string finalGradeString;

    public Image sliderProgress;

    public Text dustCollectedText, dustPrecisionText;

    public bool fail;

    public Image[] starsCollected;
    public Sprite collectibleStarEmpty;
    public Sprite collectibleStarFull;

    /// <summary>
    /// Collected flag per orb, indexed 0 to 2. CalculateScore fills it, and OrbsAnimation and the
    /// analytics orb count read it.
    /// </summary>
    public bool[] starsStatus;

    public Animator mainAnimator;
    public Animator starAnimator;
    public Animator panelAnimator;
    public GameObject leaderBoardButton;

    public void OnDestroy() {
        Instance = null;
    }

    public Image[] buttons;

    /// <summary>
    /// Best score stored before this run, for the hard or the normal slot. It is read before
    /// SaveScore, so the count-up can show the moment the old best is overtaken.
    /// </summary>
    int maxScore;
    LevelSaveData levelSave;


    void OnEnable () {
        lastLevel = false;
        RitualAnimation.Instance.StartAnimation ();
        leaderboardId = string.Empty;
        levelNumber.text = GameUtilities.engine.levelNumberText;
        levelName.text = GameUtilities.engine.levelNameText;
        GameUtilities.soundFX.PlaySound ("ritualAmbiance", 2f, GameUtilities.engine.CurrentKit.asset.musicNumber);
        panelStatus = true;
        hardMode = userMode = firstFail = false;

        switch (GameUtilities.engine.Difficulty) {
            case GameDifficulty.Normal:
                break;
            case GameDifficulty.Hard:
                hardMode = true;
                break;
            case GameDifficulty.Relax:
                break;
            case GameDifficulty.UserNormal:
                userMode = true;
                break;
            case GameDifficulty.UserHard:
                userMode = true;
                hardMode = true;
                break;
        }

        // Clicks stay blocked until ScoreAnimation finishes and re-enables them.
        canContinue = false;
        foreach (Image b in buttons)
            b.raycastTarget = false;

        // Must load before CalculateScore, which reads the stored best scores from it and writes
        // the new record and orbs back to it.
        levelSave = SaveUtilities.GetSaveData(GameUtilities.engine.uid, (bool)LoadSceneHelper.Instance.GetData("isao", false), (int)LoadSceneHelper.Instance.GetData("Story_level", 0));

        scoreObject = GameUtilities.engine.score;
        CalculateScore ();
        // Kept hidden until ScoreAnimation reveals the grade.
        gradeCanvas.alpha = 0f;
        if (Instance == null)
            Instance = this;
    }

    public void LaunchAnimation() {
        StartCoroutine(ScoreAnimation());
    }

    /// <summary>
    /// Works out pass or fail and the grade from final progress, then persists the results and
    /// reports them to leaderboards and analytics.
    /// </summary>
    void CalculateScore() {
        socialRecordText.text = string.Empty;
        // Every orb starts empty and transparent, tinted red in hard mode. OrbsAnimation later
        // raises the alpha.
        starsStatus = new bool[3];
        Color c = hardMode ? new Color (1f, 0.5f, 0.5f, 0f) : new Color (1f, 1f, 1f, 0f);
        foreach (Image star in starsCollected) {
            star.sprite = collectibleStarEmpty;
            star.color = c;
        }
        // Indices outside 0 to 2 are ignored, so an out-of-range entry cannot index past the three
        // orbs.
        foreach (int star in GameUtilities.engine.collectedStars) {
            if (star < 3 && star >= 0) {
                starsCollected [star].sprite = collectibleStarFull;
                starsStatus [star] = true;
            }
        }
        float finalProgress = GameUtilities.engine.progressScript.FinalProgress ();
        int storyLevel = (int)LoadSceneHelper.Instance.GetData("Story_level", 0);
        // Story level 13 is never marked as a fail, whatever its progress.
        if (finalProgress < GameUtilities.engine.progressScript.CurrentSettings.percentRequired && storyLevel != 13) {
            fail = true;
            finalGradeString = "Fail";
            if(!userMode) {
                // When FirstFail is true, the flag is stored through SetFirstFail and
                // ScoreAnimation later shows firstFailCanvas. User levels skip this step.
                if (SaveUtilities.FirstFail()) {
                    SaveUtilities.SetFirstFail();
                    firstFail = true;
                }
                else
                    firstFail = false;
            }
        } else {
            if(!userMode && hardMode) {
                SaveUtilities.CompleteAchievement("first_hard_level_completed", true);
            }
            if(!userMode && finalProgress > 0.996f) {
                SaveUtilities.CompleteAchievement("first_100_percent", true);
            }
            firstFail = fail = false;
            // Progress below 0.7 gives C, below 0.9 gives B, below 0.996 gives A, and anything
            // higher gives S. For example, 0.85 gives B and 0.997 gives S.
            finalGradeString = finalProgress < 0.7f ? "C" : finalProgress < 0.9f ? "B" : finalProgress < 0.996f ? "A" : "S";
        }
        flare.factor = 0.2f;

        // The "score" key keeps the highest value seen. A stored 900 and a run of 750 leave 900.
        if (LoadSceneHelper.Instance.KeyExists ("score"))
            LoadSceneHelper.Instance.Add ("score", Mathf.Max ((int)LoadSceneHelper.Instance.GetData ("score", 0), scoreObject.ScoreValue));
        else
            LoadSceneHelper.Instance.Add ("score", scoreObject.ScoreValue);

        maxScore = hardMode ? levelSave.scoreHard : levelSave.scoreNormal;
        // The comparison is strict, so matching the old best is not a new record.
        if (scoreObject.ScoreValue > maxScore) {
            newRecord = true;
            levelSave.SaveScore(scoreObject.ScoreValue, !hardMode);
        }
        if(!userMode) {
            if ((bool)LoadSceneHelper.Instance.GetData("isao", false) && !fail)
                SaveUtilities.CompleteLevel(storyLevel, !hardMode);
            // Only story levels 1 to 13 get a leaderboard. Level 5 on hard, for example, gives
            // "level_05_hard".
            if (storyLevel > 0 && storyLevel < 14) {
                if(storyLevel == 13)
                    lastLevel = true;
                else
                    lastLevel = false;
                leaderBoardButton.SetActive(true);
                leaderboardId = string.Format("level_{0}_{1}", storyLevel.ToString("D2"), hardMode ? "hard" : "normal");
                SaveUtilities.SendToLeaderboard(leaderboardId, scoreObject.ScoreValue);

                if(scoreObject.MissedStars == 0) {
                    SaveUtilities.CompleteAchievement("complete_level_without_miss", true);
                }
                // A run counts as only-perfect when it has no Great, no Good, no misses and every
                // tap was Perfect. At least one tap is required, so an empty run does not qualify.
                if(scoreObject.scoreGrades[1] == 0 && scoreObject.scoreGrades[2] == 0 && scoreObject.MissedStars == 0 && scoreObject.TappedStars == scoreObject.scoreGrades[0] && scoreObject.TappedStars > 0) {
                    SaveUtilities.CompleteAchievement("complete_level_only_perfect", true);
                }
                if(scoreObject.DustCatched >= 0.8f) {
                    SaveUtilities.CompleteAchievement("first_80dustcollected", true);
                }
            }
        } else {
            // User levels have no leaderboard. When the track was shared, the score is compared
            // with the sharer's score.
            leaderBoardButton.SetActive(false);
            if((bool)LoadSceneHelper.Instance.GetData("TrackShared", false)) {
                int socialScore = (int)LoadSceneHelper.Instance.GetData("SocialScore", 0);
                string socialName = (string)LoadSceneHelper.Instance.GetData("SocialName", "SorbetFraise");
                // Picks the beaten or the not-beaten term, maps its placeholders onto {0} and {1},
                // then fills in the sharer's name and score.
                socialRecordText.text = string.Format(ScriptLocalization.GetOrTerm(scoreObject.ScoreValue > socialScore ? "SOCIAL_RECORD_BATTU" : "SOCIAL_RECORD_NONBATTU").Replace("{٠}", "{0}").Replace("{١}", "{1}"), socialName, socialScore);
                StartCoroutine(SendPlay());
                SaveUtilities.CompleteAchievement("first_download_and_play", true);
            }
        }
        // Story progress is stored only on a pass. Analytics are skipped when engine.cheat is set.
        if (storyLevel > 0 && storyLevel < 14) {
            if (!fail) {
                LoadSceneHelper.Instance.Add ("Story", storyLevel);
                PlayerPrefsSerializer.SetInt ("pendingstory", storyLevel);
            }
            if (!GameUtilities.engine.cheat) {
                string keystoryLevel = string.Empty;
                try {
                    keystoryLevel = storyLevel.ToString("D2");
                } catch {
                    Debug.Log("storyLevel string error");
                    keystoryLevel = "error";
                }

                // Counts the collected orbs for the analytics payloads.
                int nbStars = 0;
                for (int i = 0; i < 3; i++)
                {
                    if (starsStatus[i])
                        nbStars++;
                }

                string key = "StoryComplete_" + keystoryLevel;
                if (Flurry.Instance != null) {
                    Flurry.Instance.LogEvent(key,
                        new Dictionary<string, string>()
                        {
                            { "Hard", hardMode ? "1" : "0" },
                            { "TotalOrbs", nbStars.ToString() },
                            { "DustCollected", scoreObject.DustCatched.ToString() },
                            { "Score", scoreObject.ScoreValue.ToString() },
                            { "Percent", finalProgress.ToString() },
                            { "MaxCombo", scoreObject.MaxCombo.ToString() },
                            { "MissCount", scoreObject.MissedStars.ToString() },
                            { "TapCount", scoreObject.TappedStars.ToString() },
                            { "RetryCount", GameUtilities.engine.retryCount.ToString() }
                        });

                    key = "StarInfo_" + keystoryLevel;
                    Flurry.Instance.LogEvent(key,
                        new Dictionary<string, string>()
                        {
                            { "Hard", hardMode ? "1" : "0" },
                            { "PerfectCount", scoreObject.scoreGrades[0].ToString() },
                            { "GreatCount", scoreObject.scoreGrades[1].ToString() },
                            { "GoodCount", scoreObject.scoreGrades[2].ToString() },
                            { "MissCount", scoreObject.scoreGrades[3].ToString() },
                            { "MaxCombo", scoreObject.MaxCombo.ToString() },
                            { "Score", scoreObject.ScoreValue.ToString() },
                            { "Percent", finalProgress.ToString() }
                        });

                    key = "Complete_Story_" + keystoryLevel;
                    Analytics.CustomEvent(key, new Dictionary<string, object> {
                        { "score", scoreObject.ScoreValue },
                        { "stars", nbStars },
                        { "progressPercent", finalProgress },
                        { "tapCount", scoreObject.TappedStars },
                        { "tapMiss", scoreObject.MissedStars },
                        { "maxCombo", scoreObject.MaxCombo },
                        { "dustCatched", scoreObject.DustCatched },
                        { "dustPrecision", scoreObject.DustCatchedPrecision },
                        { "retryCount", GameUtilities.engine.retryCount },
                        { "hardMode", hardMode }
                    });
                    // The funnel event is logged only for a pass.
                    if (!fail) {
                        key = "FunnelStory_" + keystoryLevel;
                        Flurry.Instance.LogEvent(key,
                            new Dictionary<string, string>());
                    }
                }
            }
        }
        // Orbs are saved and retryCount is reset only on a pass, after the analytics above have
        // already reported the count.
        if (!fail) {
            levelSave.SaveStars(GameUtilities.engine.collectedStars, !hardMode);
            GameUtilities.engine.retryCount = 0;
        }
        // Uses the "n" format with a space as group separator and no decimals, so 12345 shows as
        // "12 345".
        scoreMax.text = maxScore.ToString("n", new NumberFormatInfo() { NumberGroupSeparator = " ", NumberDecimalDigits = 0 });
        PlayerPrefsSerializer.Save ();
    }

    /// <summary>
    /// Counts real time, so waits keep running after ScoreAnimation sets Time.timeScale to 0, where
    /// WaitForSeconds would stall. A value of zero or less ends immediately, and any positive value
    /// waits at least one frame.
    /// </summary>
    IEnumerator WaitForUnscaledSeconds(float seconds) {
        float ratio = 0f;
        while (ratio < seconds) {
            yield return null;
            ratio += Time.unscaledDeltaTime;
        }
    }

    IEnumerator ScoreAnimation() {
        int score = scoreObject.ScoreValue;
        GameUtilities.soundFX.PlaySound("statisticsloop", 0, 0);
        yield return StartCoroutine (StatsAnimation (1f));
        GameUtilities.soundFX.StopBank ("statisticsloop", 0.2f);
        // Game time is frozen from here on, so every later wait and count-up uses unscaled time.
        Time.timeScale = 0f;
        yield return StartCoroutine (OrbsAnimation (1f));
        yield return StartCoroutine (MainScoreAnimation ());
        yield return StartCoroutine(WaitForUnscaledSeconds(0.5f));
        finalGrade.text = finalGradeString;
        if (fail)
            failGrade.SetActive(true);
        else 
            normalGrade.SetActive(true);
        gradeCanvas.alpha = 1f;
        GameUtilities.engine.PlaySound("RitualScore" + (fail ? "Fail" : finalGradeString));
        LoadSceneHelper.Instance.Remove ("SharingSuccess");
        // On a fail, every orb flag is cleared and the orbs are replayed so they all turn empty.
        if (fail) {
            for (int i = 0; i < 3; i++)
                starsStatus [i] = false;
            yield return StartCoroutine (OrbsAnimation (1f));
        } else {
            // SharingSuccess was cleared above and is added back only for a pass when
            // SharingValidation exists.
            if (LoadSceneHelper.Instance.KeyExists ("SharingValidation"))
                LoadSceneHelper.Instance.Add ("SharingSuccess", true);
        }
        if (firstFail) {
            firstFailCanvas.SetActive (true);
        }
        if (userMode && !fail) {
            // The share popup needs CanShare plus a remote uid and a name that differ from their
            // defaults.
            if ((bool)LoadSceneHelper.Instance.GetData ("CanShare", false) && (string)LoadSceneHelper.Instance.GetData ("Remote_UID", "0") != "0" && (string)LoadSceneHelper.Instance.GetData ("Remote_Name", "Playtracker") != "Playtracker") {
                sharePopup.SetActive (true);
            }
        }
        if (Everyplay.IsRecording ()) {
            NumberFormatInfo nfi = new NumberFormatInfo () {
                NumberGroupSeparator = " ",
                NumberDecimalDigits = 0
            };
            Everyplay.SetMetadata ("level_name", GameUtilities.engine.levelNumberText);
            Everyplay.SetMetadata ("level_score", score.ToString ("n", nfi));
            Everyplay.StopRecording ();
            // The handler is attached after stopping and detaches itself when it fires.
            Everyplay.RecordingStopped += Everyplay_RecordingStopped;
        }
        if (userMode && (bool)LoadSceneHelper.Instance.GetData ("TrackShared", false)) {
            socialRecordText.gameObject.SetActive (true);
        }
        // Unlocks Retry, panel toggling and the menu transition.
        canContinue = true;
        foreach (Image b in buttons)
            b.raycastTarget = true;
    }

    /// <summary>
    /// Opens the sharing modal, then unsubscribes so later recording stops don't open it again.
    /// </summary>
    void Everyplay_RecordingStopped()
    {
        Everyplay.ShowSharingModal ();
        Everyplay.RecordingStopped -= Everyplay_RecordingStopped;
    }

    /// <summary>
    /// Starts seven counters in parallel and waits their shared duration, so they all finish
    /// together.
    /// </summary>
    IEnumerator StatsAnimation(float duration) {
        StartCoroutine(ScoreLerp(scoreMiss, 0, scoreObject.scoreGrades[3], duration));
        StartCoroutine(ScoreLerp(scoreGood, 0, scoreObject.scoreGrades[2], duration));
        StartCoroutine(ScoreLerp(scoreCombo, 0, scoreObject.MaxCombo, duration));
        StartCoroutine(ScoreLerp(scoreGreat, 0, scoreObject.scoreGrades[1], duration));
        StartCoroutine(ScoreLerp(scorePerfect, 0, scoreObject.scoreGrades[0], duration));
        // Turns a fraction into a rounded percent: 0.456 becomes (int)(45.6 + 0.5) = 46, shown as
        // "46%".
        StartCoroutine(ScoreLerp(dustPrecisionText, 0, (int)(scoreObject.DustCatchedPrecision * 100f + 0.5f), duration, string.Empty, "%"));
        StartCoroutine(ScoreLerp(dustCollectedText, 0, (int)(scoreObject.DustCatched * 100f + 0.5f), duration, string.Empty, "%"));
        yield return StartCoroutine(WaitForUnscaledSeconds(duration));
    }

    /// <summary>
    /// Reveals the orbs one at a time. With a duration of 1, it waits 0.25 s before each of the
    /// three orbs, then a final 0.25 s.
    /// </summary>
    IEnumerator OrbsAnimation(float duration) {
        float realDuration = duration / 4f;
        // Copies the first orb's current colour and forces alpha to 1, so the hard-mode tint is
        // kept.
        Color c = starsCollected [0].color;
        c.a = 1f;
        for (int i = 0; i < 3; i++) {
            yield return StartCoroutine(WaitForUnscaledSeconds(realDuration));
            starsCollected [i].color = c;
            starsCollected [i].sprite = starsStatus [i] ? collectibleStarFull : collectibleStarEmpty;
            if (starsStatus [i])
                GameUtilities.engine.PlaySound ("scoreshot");
        }
        yield return StartCoroutine(WaitForUnscaledSeconds(realDuration));
    }

    /// <summary>
    /// Counts up for progress × 2 seconds, filling the slider by 0.5 per second. Progress 0.85 runs
    /// for 1.7 s and ends with the fill at 0.85, the same time the score reaches its full value.
    /// </summary>
    IEnumerator MainScoreAnimation() {
        NumberFormatInfo nfi = new NumberFormatInfo() { NumberGroupSeparator = " ", NumberDecimalDigits = 0 };
        int score = scoreObject.ScoreValue;
        float progress = GameUtilities.engine.progressScript.FinalProgress();
        float timing = progress * 2f;
        string newRecordString = I2.Loc.ScriptLocalization.GetOrTerm("GAMEPLAY_NEW_RECORD", "New Record");
        AudioSource src = GameUtilities.soundFX.PlaySound ("scoreLoop", 0, 0);
        for (float ratio = 0f; ratio < timing; ratio += Time.unscaledDeltaTime) {
            sliderProgress.fillAmount = (ratio / 2f);
            int value = (int)Mathf.Lerp(0f, score, (ratio / timing));
            string text = value.ToString("n", nfi);
            scoreValue.text = text;
            // The best-score label follows the count once it passes the old best.
            if (value > maxScore)
                scoreMax.text = text;
            // Subtracting 0.005 keeps P0 rounding at or below the true value, so 0.996 shows "99%"
            // rather than "100%".
            progressPercent.text = (ratio / 2f - 0.005f).ToString("P0");
            flare.factor = Mathf.Lerp (0.2f, 0.6f, ratio / 2f);
            yield return null;
        }
        flare.factor = Mathf.Lerp (0.2f, 0.6f, progress);
        // The final value keeps the offset only below 0.6. A final progress of 0.996 therefore
        // shows "100%".
        progressPercent.text = (progress < 0.6 ? progress-0.005f : progress).ToString("P0");
        GameUtilities.soundFX.StopBank ("scoreLoop", 1f);
        sliderProgress.fillAmount = progress;
        string t = score.ToString("n", nfi);
        scoreValue.text = t;
        // Prefixes the localized new-record label only when CalculateScore flagged a record.
        if (score > maxScore)
            scoreMax.text = (newRecord ? newRecordString : string.Empty) + t;
        yield return null;
    }

    /// <summary>
    /// Counts linearly from the initial value to the final value. From 0 to 250 over 1 s, it shows
    /// 125 at 0.5 s. The loop exits before f reaches the duration, so the last line writes the
    /// exact final value with the prefix and suffix.
    /// </summary>
    IEnumerator ScoreLerp(Text textObject, int initialValue, int finalValue, float duration = 1f, string baseText = "", string endText = "") {
        int range = finalValue - initialValue;
        NumberFormatInfo nfi = new NumberFormatInfo() { NumberGroupSeparator = " ", NumberDecimalDigits = 0 };
        for (float f = 0f; f < duration; f += Time.unscaledDeltaTime) {
            textObject.text = string.Format("{0}{1}{2}", baseText, ((int)(initialValue + (((f) / duration) * range))).ToString("n", nfi), endText);
            yield return null;
        }
        textObject.text = string.Format("{0}{1}{2}", baseText, finalValue.ToString("n", nfi), endText);
    }

    /// <summary>
    /// Ignored until the results sequence finishes. Running coroutines are stopped before the
    /// engine resets.
    /// </summary>
    public void Retry(){
        if (!canContinue)
            return;
        StopAllCoroutines ();
        GameUtilities.soundFX.StopBank ("ritualAmbiance", 4f);
        GameUtilities.engine.Reset();
    }

    /// <summary>
    /// On Android, the player must be signed in, and the id is mapped to its Android leaderboard id
    /// through the settings. On other platforms an empty id is skipped; OnEnable clears the id, and
    /// only story levels 1 to 13 outside user mode set it again.
    /// </summary>
    public void DisplayLeaderboard() {
        if (UnityEngine.Application.platform == RuntimePlatform.Android) {
            if (!UnityEngine.Social.localUser.authenticated) {
                GlobalScript.NotConnected();
            } else {
                UM_Leaderboard lb = UltimateMobileSettings.Instance.GetLeaderboardById(leaderboardId);
                if (lb != null) {
                    GooglePlayGames.PlayGamesPlatform.Instance.ShowLeaderboardUI(lb.AndroidId);
                }
            }
        }
        else 
        {
            if (!string.IsNullOrEmpty(leaderboardId))
                SA_Singleton<UM_GameServiceManager>.Instance.ShowLeaderBoardUI(leaderboardId);
        }
    }

    /// <summary>
    /// Returns every counter, label and grade object to its zero state and makes the orbs fully
    /// transparent.
    /// </summary>
    public void ResetValues() {
        for (int i = 0; i < 3; i++)
            starsCollected[i].color = Color.clear;
        socialRecordText.gameObject.SetActive(false);
        socialRecordText.text = string.Empty;
        finalGrade.text = string.Empty;
        scorePerfect.text = "0";
        scoreGreat.text = "0";
        scoreGood.text = "0";
        scoreMiss.text = "0";
        scoreCombo.text = "0";
        scoreValue.text = "0";
        scoreMax.text = "0";
        dustPrecisionText.text = "0%";
        newRecord = false;
        maxScore = 0;
        dustCollectedText.text = "0%";
        fail = false;
        sliderProgress.fillAmount = 0f;
        progressPercent.text = "0%";
        normalGrade.SetActive(false);
        failGrade.SetActive(false);
        GameUtilities.audioObject.volume = 1f;
    }

    /// <summary>
    /// canContinue is cleared at once, so repeated taps cannot start the transition twice. The
    /// Story_level and CanShare keys are removed on the way out.
    /// </summary>
    public void TransitionMainMenu() {
        if (canContinue) {
            LoadSceneHelper.Instance.Remove("CanShare");
            canContinue = false;
            starAnimator.Play("RitualStar_End");
            mainAnimator.Play("Ritual_End");
            panelAnimator.Play("Ritual_HidePanel");
            Resources.UnloadUnusedAssets();
            LoadSceneHelper.Instance.Remove("Story_level");
            GameUtilities.soundFX.StopBank("ritualAmbiance", 4f);
            StartCoroutine(MainMenuTransition());
        }
    }

    bool canContinue;
    /// <summary>
    /// Unscaled time of the last panel toggle, used to space toggles apart.
    /// </summary>
    float lastToggle;
    /// <summary>
    /// True while the panel is shown. OnEnable sets it to true.
    /// </summary>
    bool panelStatus;
    /// <summary>
    /// True after story level 13 outside user mode, which sends the exit to MainMenuSpecial.
    /// </summary>
    bool lastLevel;

    /// <summary>
    /// Waits for the end animation with the end sound in the middle, ramps the flare from its
    /// current value to 6 over 2 s, then loads the menu.
    /// </summary>
    public IEnumerator MainMenuTransition() {
        RitualAnimation.Instance.TriggerEndAnimation();
        // Special 1 uses fixed waits of 7.5 s and 1.5 s. Any other value splits endDelay in half
        // around the sound.
        if (RitualAnimation.Instance.Special == 1) {
            yield return StartCoroutine(WaitForUnscaledSeconds(7.5f));
            if(MenuSounds.Instance != null)
                MenuSounds.Instance.PlaySfx("RitualEnd");
            yield return StartCoroutine(WaitForUnscaledSeconds(1.5f));
        } else {
            yield return StartCoroutine(WaitForUnscaledSeconds(RitualAnimation.Instance.endDelay / 2f));
            if(MenuSounds.Instance != null)
                MenuSounds.Instance.PlaySfx("RitualEnd");
            yield return StartCoroutine(WaitForUnscaledSeconds(RitualAnimation.Instance.endDelay / 2f));
        }
        float begin = flare.factor;
        float end = 6f;
        float duration = 2f;
        for (float ratio = 0f; ratio < duration; ratio += Time.unscaledDeltaTime) {
            flare.factor = Mathf.Lerp (begin, end, ratio / duration);
            yield return null;
        }
        if (lastLevel)
            GameUtilities.engine.MainMenuSpecial();
        else
            GameUtilities.engine.MainMenu();
        yield break;
    }

    /// <summary>
    /// Toggles are at least 1.5 s apart in unscaled time and only allowed after the results finish.
    /// </summary>
    public void TogglePanel() {
        if(canContinue && Time.unscaledTime > (lastToggle + 1.5f)) {
            panelAnimator.Play(panelStatus ? "Ritual_HidePanel" : "Ritual_Showpanel");
            panelStatus = !panelStatus;
            lastToggle = Time.unscaledTime;
        }
    }

    /// <summary>
    /// Fills the {score} and {Playtrackname} tokens of the localized message. Android uses a
    /// separate message term.
    /// </summary>
    public void ShareScreen() {
        NumberFormatInfo nfi = new NumberFormatInfo() { NumberGroupSeparator = " ", NumberDecimalDigits = 0 };
        GlobalScript.Instance.ShareScreenshot (ScriptLocalization.GetOrTerm ("SOCIAL_SHARE_SCORE_TITLE"), ScriptLocalization.GetOrTerm (Application.platform == RuntimePlatform.Android ? "SOCIAL_SHARE_SCORE_MESSAGE_GOOGLE" : "SOCIAL_SHARE_SCORE_MESSAGE")
            .Replace ("{score}", scoreObject.ScoreValue.ToString ("n", nfi))
            .Replace ("{Playtrackname}", GameUtilities.engine.levelNumberText));
    }

    /// <summary>
    /// Marks the share as validated and successful, then leaves. Leaving still requires
    /// canContinue.
    /// </summary>
    public void AcceptShare() {
        GameUtilities.engine.fromEditor = false;
        LoadSceneHelper.Instance.Add ("SharingValidation", true);
        LoadSceneHelper.Instance.Add ("SharingSuccess", true);
        TransitionMainMenu ();
    }

    /// <summary>
    /// Reports this play of a shared track with the remote uid, the local uid without its "user_"
    /// prefix, the score, and whether it passed.
    /// </summary>
    public IEnumerator SendPlay() {
        LihServerCommunication.LihServerResponse response = new LihServerCommunication.LihServerResponse ();
        yield return StartCoroutine (LihServerCommunication.Instance.ReportPlay ((string)LoadSceneHelper.Instance.GetData ("Remote_UID", "0"), GameUtilities.engine.uid.Replace ("user_", string.Empty), scoreObject.ScoreValue, !fail, response));
    }
}
