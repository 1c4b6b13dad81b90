using System.IO;
using System.Linq;
using Analytics_Flurry;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class ResultsTests : GameTest
{
    GameEngine engine;

    public ResultsTests()
    {
        Build();
    }

    void Build()
    {
        Scenes.Global();
        Scenes.Results();
        engine = GameUtilities.engine;
    }

    /// <summary>What a finished run leaves, then the results screen opened.</summary>
    void Finish(float progress, int story = 3, GameDifficulty difficulty = GameDifficulty.Normal, int score = 123456, params int[] orbs)
    {
        engine.levelNumberText = "Level " + story;
        engine.uid = story > 0 ? "isaoL" + story : "user_77";
        engine.Difficulty = difficulty;
        engine.score.ScoreValue = score;
        engine.score.scoreGrades = new[] { 50, 10, 5, 0 };
        engine.progressScript.progress = progress;
        engine.collectedStars = orbs.ToList();
        LoadSceneHelper.Instance.Add("isao", story > 0);
        LoadSceneHelper.Instance.Add("Story_level", story);
        Obj("ScoreDisplay").SetActive(false);
        Obj("ScoreDisplay").SetActive(true);
    }

    void Animate()
    {
        Obj("ScoreDisplay").SendMessage("LaunchAnimation");
        Frame.Run(600);
    }

    static string TextOf(string name)
    {
        return Get<Text>(name).text;
    }

    [Fact]
    public void AWonStoryLevelIsGradedRecordedAndReported()
    {
        Social.localUser.authenticated = true;
        Finish(0.93f, 3, GameDifficulty.Normal, 123456, 0, 1, 2);
        Assert.False(Get<Image>("RetryButton").raycastTarget);
        Animate();

        Assert.Equal("A", TextOf("finalGrade"));
        Assert.True(Obj("normalGrade").activeSelf);
        Assert.Equal("123 456", TextOf("scoreValue"));
        Assert.Equal("New Record\n123 456", TextOf("scoreMax"));
        Assert.Equal(0.93f.ToString("P0"), TextOf("progressPercent"));
        Assert.Equal("50", TextOf("scorePerfect"));
        Assert.All(new[] { 0, 1, 2 }, i => Assert.Equal("collectibleStarFull", Get<Image>("starsCollected[" + i + "]").sprite.name));
        Assert.True(Get<Image>("RetryButton").raycastTarget);
        Assert.Equal(0f, Time.timeScale);

        Assert.True(Obj("Level03").GetComponent<LevelButton>().normalComplete.activeSelf);
        Assert.True(Obj("Level03").GetComponent<LevelButton>().normalAllOrbs.activeSelf);
        Assert.Contains((123456L, "gp_lb_level_03_normal"), Social.reportedScores);
        Assert.Equal(new[] { "StoryComplete_03", "StarInfo_03", "FunnelStory_03" }, Get<Flurry>("Flurry").events.Select(e => e.name));
        Assert.Equal("Complete_Story_03", Analytics.events.Single().name);

        Restart();
        LevelSaveData save = SaveUtilities.GetSaveData("isaoL3");
        Assert.Equal(123456, save.scoreNormal);
        Assert.True(save.AllStarsNormal);
        Assert.False(save.star1H);
        Assert.Equal(3, SaveUtilities.LastCompletedLevel);
    }

    [Fact]
    public void TheGradeFollowsTheProgressAndAFailBelowTheRequiredPart()
    {
        // Each case on a fresh screen, as each run opens the scene anew.
        foreach ((float progress, int story, GameDifficulty difficulty, string grade) in new[] {
            (0.65f, 0, GameDifficulty.UserNormal, "C"), (0.85f, 0, GameDifficulty.UserNormal, "B"), (0.995f, 0, GameDifficulty.UserNormal, "A"),
            (0.997f, 0, GameDifficulty.UserNormal, "S"), (0.65f, 2, GameDifficulty.Hard, "Fail"), (0.1f, 13, GameDifficulty.Hard, "C") })
        {
            Restart();
            Build();
            Finish(progress, story, difficulty);
            Assert.Equal(grade, Get<ScoreDisplay>("ScoreDisplay").finalGradeString);
        }
    }

    [Fact]
    public void AFailedRunKeepsItsOrbsAndRetriesAndShowsTheFirstFailsOnly()
    {
        engine.retryCount = 2;
        LoadSceneHelper.Instance.Add("SharingValidation", true);
        LoadSceneHelper.Instance.Add("SharingSuccess", true);
        for (int run = 1; run <= 4; run++)
        {
            Finish(0.3f, 5, GameDifficulty.Normal, 1000, 0);
            Animate();
            Assert.True(Obj("failGrade").activeSelf);
            Assert.Equal(run <= 3, Obj("firstFailCanvas").activeSelf);
            Obj("firstFailCanvas").SetActive(false);
        }
        Assert.Equal("collectibleStarEmpty", Get<Image>("starsCollected[0]").sprite.name);
        Assert.Equal("1 000", TextOf("scoreMax"));
        Assert.False(LoadSceneHelper.Instance.KeyExists("SharingSuccess"));
        Assert.Equal(2, engine.retryCount);
        Assert.False(SaveUtilities.GetSaveData("isaoL5").star1N);
        Assert.False(SaveUtilities.LevelCompleted(5, true));
        Assert.Equal(1000, SaveUtilities.GetSaveData("isaoL5").scoreNormal);
    }

    [Fact]
    public void AScreenShownAgainTakesTheNewRunsMode()
    {
        Social.localUser.authenticated = true;
        Finish(0.8f, 4, GameDifficulty.UserHard, 700);
        Finish(0.8f, 4, GameDifficulty.Normal, 800);
        Assert.Equal((800L, "gp_lb_level_04_normal"), Social.reportedScores.Single());
    }

    [Fact]
    public void TheLastStoryLevelSchedulesTheEndingAndLeavesTheSpecialWay()
    {
        engine.cheat = true;
        Finish(0.5f, 13, GameDifficulty.Hard, 5000);
        Assert.Equal(new[] { 30 }, SA_Singleton<AndroidNotificationManager>.Instance.LoadPendingNotifications().Select(n => n.id));
        Assert.True(SaveUtilities.LevelCompleted(13, true) && SaveUtilities.LevelCompleted(13, false));
        Assert.Empty(Get<Flurry>("Flurry").events);
        Assert.Empty(Analytics.events);

        Obj("ScoreDisplay").SendMessage("TransitionMainMenu");
        Assert.Equal(13, LoadSceneHelper.Instance.GetData("Story_level", 0));
        Animate();
        Obj("ScoreDisplay").SendMessage("TransitionMainMenu");
        Assert.False(LoadSceneHelper.Instance.KeyExists("Story_level"));
        Frame.Run(400);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void TheButtonsWorkOnlyOnceTheAnimationHasEnded()
    {
        Finish(0.8f, 4, GameDifficulty.Hard, 777);
        Obj("ScoreDisplay").SendMessage("Retry");
        Assert.Equal(0, engine.retryCount);
        Animate();
        Assert.Equal(0, engine.retryCount);

        Obj("ScoreDisplay").SendMessage("TogglePanel");
        Obj("ScoreDisplay").SendMessage("TogglePanel");
        Assert.Equal(Animator.StringToHash("Base Layer.Ritual_HidePanel"), Get<Animator>("panelAnimator").GetCurrentAnimatorStateInfo(0).fullPathHash);
        Frame.Run(91);
        Obj("ScoreDisplay").SendMessage("TogglePanel");
        Assert.Equal(Animator.StringToHash("Base Layer.Ritual_Showpanel"), Get<Animator>("panelAnimator").GetCurrentAnimatorStateInfo(0).fullPathHash);

        Obj("ScoreDisplay").SendMessage("ShareScreen");
        Assert.Equal(("My score", "I scored 777 on Level 4!"), (ShareSheet.shared.Single().title, ShareSheet.shared.Single().message));

        Obj("ScoreDisplay").SendMessage("DisplayLeaderboard");
        Assert.Equal("level_04_hard", SA_Singleton<UM_GameServiceManager>.Instance.shown.Single());
        Application.platform = RuntimePlatform.Android;
        Obj("ScoreDisplay").SendMessage("DisplayLeaderboard");
        Assert.Equal("You are not signed in.", Get<AndroidMessage>("AndroidMessage").title);
        Social.localUser.authenticated = true;
        Obj("ScoreDisplay").SendMessage("DisplayLeaderboard");
        Assert.Equal("gp_lb_level_04_hard", GooglePlayGames.PlayGamesPlatform.Instance.shown.Single());

        Obj("ScoreDisplay").SendMessage("ResetValues");
        Assert.Equal("0", TextOf("scoreValue"));
        Assert.False(Obj("normalGrade").activeSelf);

        Obj("ScoreDisplay").SendMessage("Retry");
        Assert.Equal(1, engine.retryCount);
        Assert.Equal("Gameplay", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void ARecordingIsStoppedWithTheLevelAndSharedOnceTheServiceAnswers()
    {
        Finish(0.8f, 4, GameDifficulty.Normal, 4200);
        Obj("ScoreDisplay").SendMessage("LaunchAnimation");
        Frame.Run(300);
        Assert.False(Everyplay.IsRecording());
        Assert.Equal("Level 4", Everyplay.metadata["level_name"]);
        Assert.Equal("4 200", Everyplay.metadata["level_score"]);
        Frame.Run(300);
        Assert.Equal(1, Everyplay.sharingModalsShown);
    }

    [Fact]
    public void ASharedUserTrackComparesWithItsRecordReportsThePlayAndOffersToShare()
    {
        using CatalogueServer server = new CatalogueServer(Path.Combine(data, "catalogue"));
        CreatorLibrary.lihServer = server.Url;
        LoadSceneHelper.Instance.Add("TrackShared", true);
        LoadSceneHelper.Instance.Add("SocialName", "Mika");
        LoadSceneHelper.Instance.Add("SocialScore", 100);
        LoadSceneHelper.Instance.Add("Remote_UID", "9");
        LoadSceneHelper.Instance.Add("Remote_Name", "Aya");
        LoadSceneHelper.Instance.Add("CanShare", true);
        Finish(0.9f, 0, GameDifficulty.UserHard, 150);
        Assert.False(Obj("leaderBoardButton").activeSelf);
        Assert.Equal("You beat Mika's record of 100!", TextOf("socialRecordText"));
        Assert.Equal(new[] { "9", "77", "150", "1" }, new[] { "uid", "track", "score", "success" }.Select(k => server.plays.Single()[k]));
        Animate();
        Assert.True(Obj("socialRecordText").activeSelf);
        Assert.True(Obj("sharePopup").activeSelf);
        Assert.Equal(150, SaveUtilities.GetSaveData("user_77").scoreHard);
        Obj("ScoreDisplay").SendMessage("AcceptShare");
        Assert.True(LoadSceneHelper.Instance.KeyExists("SharingValidation") && LoadSceneHelper.Instance.KeyExists("SharingSuccess"));
    }
}
