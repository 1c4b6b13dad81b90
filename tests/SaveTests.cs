/*
 * Tests the persisted key-value save store and the helpers built on it. Each case writes values
 * through PlayerPrefsSerializer, then restarts, reloads, merges or runs frames, and asserts what
 * survives. The GameTest base supplies Restart, the data folder, scene loaders and object lookups.
 * Merge cases set the static merge preferences before building the other side as a SaveData by
 * hand, so each outcome depends on that order of calls.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Order = PlayerPrefsSerializer.SaveDataMergePreference.Order;

public class SaveTests : GameTest
{
    [Fact]
    public void ValuesSurviveARestart()
    {
        // Keys are written in one case and read back in another (Coins as coins, name as NAME), so
        // the reads below pass only if key lookup ignores case.
        PlayerPrefsSerializer.SetInt("Coins", 42);
        PlayerPrefsSerializer.SetString("name", "Aya");
        PlayerPrefsSerializer.Save();
        // Restart drops in-memory state, so the reads that follow must come from what Save wrote.
        Restart();
        Assert.Equal(42, PlayerPrefsSerializer.GetInt("coins"));
        Assert.Equal("Aya", PlayerPrefsSerializer.GetString("NAME"));
        string file = File.ReadAllText(Path.Combine(data, "PlayerPrefs.json"));
        // Neither the values nor the serializer's bare header: the save is encrypted.
        Assert.DoesNotContain("Aya", file);
        Assert.DoesNotContain("AAEAAAD/////", file);
    }

    [Fact]
    public void TheChosenCharacterIsKeptAcrossTwoRuns()
    {
        Scenes.Global();
        Scenes.MainMenu();
        // ChangeCharacter picks index 1 and only SetCharacter commits it; after restarting and
        // reloading both scenes, the choice must come back as kaitoaya with its object active.
        Obj("CharacterSelection").SendMessage("ChangeCharacter", 1);
        Obj("CharacterSelection").SendMessage("SetCharacter");
        Restart();
        Scenes.Global();
        Scenes.MainMenu();
        Assert.Equal("kaitoaya", Get<CharacterSelection>("CharacterSelection").selectedChar.internalName);
        Assert.True(Obj("kaitoaya").activeInHierarchy);
    }

    [Fact]
    public void ASaveFromAnotherDeviceOrUnreadableIsDropped()
    {
        PlayerPrefsSerializer.SetInt("coins", 5);
        PlayerPrefsSerializer.Save();
        Restart();
        // Changing the device id after saving makes the stored save belong to another device, and
        // InitData must then load no keys.
        SystemInfo.deviceUniqueIdentifier = "another-device";
        PlayerPrefsSerializer.InitData();
        Assert.False(PlayerPrefsSerializer.HasKey("coins"));

        PlayerPrefsSerializer.SetInt("coins", 5);
        // The stored savedata string is replaced with text that is not a save; InitData must also
        // drop the coins set just above, so reloading replaces in-memory data rather than adding
        // to it.
        PlayerPrefs.SetString("savedata", "not a save");
        PlayerPrefsSerializer.InitData();
        Assert.False(PlayerPrefsSerializer.HasKey("coins"));
    }

    [Fact]
    public void MergeFollowsThePreferences()
    {
        // Min keeps the smaller value (local 5 against 9), Max the larger (local 5 against 1).
        // RejectOther keeps the local int, float and string for mine and leaves minenew absent,
        // though the other side has it.
        PlayerPrefsSerializer.prefs = new PlayerPrefsSerializer.SaveDataMergePreference(new[] {
            new PlayerPrefsSerializer.MergePrefsArray { key = "low", order = Order.Min },
            new PlayerPrefsSerializer.MergePrefsArray { key = "high", order = Order.Max },
            new PlayerPrefsSerializer.MergePrefsArray { key = "mine", order = Order.RejectOther },
            new PlayerPrefsSerializer.MergePrefsArray { key = "minenew", order = Order.RejectOther },
        });
        // plain has no preference and takes the other side's 1, while level_3_score is expected to
        // keep the local 5 though it has no entry either.
        foreach (string key in new[] { "low", "high", "mine", "plain", "level_3_score" })
            PlayerPrefsSerializer.SetInt(key, 5);
        PlayerPrefsSerializer.SetFloat("mine", 5);
        PlayerPrefsSerializer.SetString("mine", "here");
        PlayerPrefsSerializer.SetString("title", "here");
        PlayerPrefsSerializer.SaveData other = new PlayerPrefsSerializer.SaveData();
        foreach (string key in new[] { "low", "high", "mine", "plain", "level_3_score" })
            other.dataInt[key] = key == "low" ? 9 : 1;
        // new exists only on the other side and is copied in as 7.
        other.dataInt["new"] = 7;
        other.dataInt["minenew"] = 7;
        other.dataFloat["mine"] = 1;
        other.dataString["mine"] = "there";
        other.dataString["title"] = "there";

        PlayerPrefsSerializer.Merge(other);

        Assert.Equal(5, PlayerPrefsSerializer.GetInt("low"));
        Assert.Equal(5, PlayerPrefsSerializer.GetInt("high"));
        Assert.Equal(5, PlayerPrefsSerializer.GetInt("mine"));
        Assert.Equal(5, PlayerPrefsSerializer.GetFloat("mine"));
        Assert.Equal(1, PlayerPrefsSerializer.GetInt("plain"));
        Assert.Equal(5, PlayerPrefsSerializer.GetInt("level_3_score"));
        Assert.Equal(7, PlayerPrefsSerializer.GetInt("new"));
        Assert.False(PlayerPrefsSerializer.HasKey("minenew"));
        Assert.Equal("here", PlayerPrefsSerializer.GetString("mine"));
        Assert.Equal("there", PlayerPrefsSerializer.GetString("title"));
        // A merge that changed values leaves the store marked dirty.
        Assert.True(PlayerPrefsSerializer.Dirty);
    }

    [Fact]
    public void AnotherPlayersSaveIsRefusedAndACloudSaveMergesOnce()
    {
        Social.localUser.authenticated = true;
        Social.localUser.id = "player-1";
        // With an authenticated user, UpdateCloud stamps the player id into check2.
        PlayerPrefsSerializer.UpdateCloud();
        Assert.Equal("player-1", PlayerPrefsSerializer.GetString("check2"));

        PlayerPrefsSerializer.SaveData other = new PlayerPrefsSerializer.SaveData();
        other.dataInt["coins"] = 3;
        other.dataString["check2"] = "player-2";
        // The other save carries a different check2, so it is refused as a whole and coins is not
        // imported.
        PlayerPrefsSerializer.Merge(other);
        Assert.False(PlayerPrefsSerializer.HasKey("coins"));

        PlayerPrefsSerializer.SetInt("coins", 3);
        PlayerPrefsSerializer.Save();
        // The stored encrypted string is reused as a cloud payload that holds coins = 3.
        string cloud = PlayerPrefs.GetString("savedata");
        PlayerPrefsSerializer.SetInt("coins", 1);
        // PrepareICloudMerge stages the payload, and the first MergeICloud applies it over the
        // local 1. The second finds nothing staged, so the later local 1 stays.
        PlayerPrefsSerializer.PrepareICloudMerge(cloud);
        PlayerPrefsSerializer.MergeICloud();
        Assert.Equal(3, PlayerPrefsSerializer.GetInt("coins"));
        PlayerPrefsSerializer.SetInt("coins", 1);
        PlayerPrefsSerializer.MergeICloud();
        Assert.Equal(1, PlayerPrefsSerializer.GetInt("coins"));

        // Bytes naming another type are refused before that type is built.
        PlayerPrefsSerializer.SerializeSave("other", new NotASave());
        // The payload is a serialized NotASave stored under the key other; the merge must reject
        // it before any deserialization callback runs.
        PlayerPrefsSerializer.PrepareICloudMerge(PlayerPrefs.GetString("other"));
        PlayerPrefsSerializer.MergeICloud();
        Assert.False(NotASave.built);
    }

    [System.Serializable]
    class NotASave
    {
        /// <summary>
        /// Set only by the OnDeserialized callback, so it records whether an instance was ever
        /// built.
        /// </summary>
        public static bool built;

        [System.Runtime.Serialization.OnDeserialized]
        void Built(System.Runtime.Serialization.StreamingContext context)
        {
            built = true;
        }
    }

    [Fact]
    public void AChangeIsSavedTwoSecondsAfterTheLastOne()
    {
        Scenes.Global();
        string file = Path.Combine(data, "PlayerPrefs.json");
        // With no change in 200 frames, no file is written.
        Frame.Run(200);
        Assert.False(File.Exists(file));

        PlayerPrefsSerializer.SetInt("coins", 1);
        Frame.Run(90);
        PlayerPrefsSerializer.SetInt("coins", 2);
        // The second change restarts the wait: 90 frames after it nothing is written, and 130
        // frames after it the file exists holding the last value, 2.
        Frame.Run(90);
        Assert.False(File.Exists(file));
        Frame.Run(40);
        Assert.True(File.Exists(file));
        Restart();
        Assert.Equal(2, PlayerPrefsSerializer.GetInt("coins"));
    }

    [Fact]
    public void StarTotalsReportTheirAchievements()
    {
        // 600 stars fully pass the 500 threshold (100) and reach 600/2500 = 24 percent of the
        // next. While unauthenticated, progress goes only to GameCenterManager.
        SaveUtilities.TotalStarsTapped = 600;
        Assert.Equal(600, SaveUtilities.TotalStarsTapped);
        Assert.Contains(("tap_500_stars", 100f), GameCenterManager.submitted);
        Assert.Contains(("tap_2500_stars", 24f), GameCenterManager.submitted);
        Assert.Empty(Social.reportedProgress);

        Social.localUser.authenticated = true;
        GameCenterManager.submitted.Clear();
        // Once authenticated, the 500-star progress goes to Social under a gp_ach_ prefixed id
        // instead.
        SaveUtilities.TotalStarsTapped = 700;
        Assert.Equal(700, SaveUtilities.TotalStarsTapped);
        Assert.DoesNotContain(GameCenterManager.submitted, s => s.id == "tap_500_stars");
        Assert.Equal("gp_ach_tap_500_stars", Social.reportedProgress.Single().id);
    }

    [Fact]
    public void TheFullVersionCountsOnlyThroughItsCallAndProgressNeverMovesBack()
    {
        // Writing the key by hand does not count; only UnlockFull turns the full version on.
        PlayerPrefsSerializer.SetString("fullVersion", "yes");
        Assert.False(SaveUtilities.HasFullVersion);
        SaveUtilities.UnlockFull();
        Assert.True(SaveUtilities.HasFullVersion);

        Scenes.Global();
        SaveUtilities.CompleteLevel(5, true);
        // Completing level 2 after level 5 leaves the last completed level at 5.
        SaveUtilities.CompleteLevel(2, true);
        Assert.Equal(5, SaveUtilities.LastCompletedLevel);

        LevelSaveData level = SaveUtilities.GetSaveData("isaoL2");
        level.SaveScore(900, true);
        // A lower score does not replace the stored 900.
        level.SaveScore(500, true);
        Assert.Equal(900, SaveUtilities.GetSaveData("isaoL2").scoreNormal);
    }
}
