using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class EditorTests : GameTest
{
    readonly CreatorUI ui;
    readonly CreatorDust dust;

    public EditorTests()
    {
        File.WriteAllLines(Path.Combine(data, "song.seq"), new[] { "#Title=Song", "star;1000;0", "dust;2000;0.25", "dust;2000;0.75", "star;9000;1" });
        Scenes.Global();
        Scenes.Editor("song.seq");
        Obj("CreatorUI").SetActive(true);
        Frame.Run(1);
        ui = Get<CreatorUI>("CreatorUI");
        dust = Get<CreatorDust>("CreatorDust");
    }

    static int DustImages()
    {
        return GameObject.FindGameObjectsWithTag("Dust").Length;
    }

    string[] SavedLines()
    {
        return File.ReadAllLines(Path.Combine(data, "song.seq"));
    }

    [Fact]
    public void DustRecordedDuringThePreviewIsSavedIntoTheTrackWhenPlayed()
    {
        Assert.Equal(new[] { 2f, 2.001f }, dust.getDust().Keys);
        // Drawn at the time's x and the zone's height inside the waveform.
        Assert.Equal(new[] { (200f, 210f), (200f, 390f) }, GameObject.FindGameObjectsWithTag("Dust").Select(d => (d.transform.localPosition.x, d.transform.position.y)));

        ui.musicPlayer.Play();
        Obj("CreatorDust").SendMessage("switchAddingDustMode");
        Assert.Equal(Color.yellow, Get<RawImage>("playBar").color);
        Input.mousePosition = new Vector3(0, 480, 0);
        Obj("CreatorDust").SendMessage("beginDrag");
        Frame.Run(60);
        Obj("CreatorDust").SendMessage("switchAddingDustMode");
        Assert.Equal(Color.white, Get<Image>("arrowUp").color);
        Assert.Equal(480f, dust.transform.position.y, 0.01f);

        List<float> recorded = ui.actions.Single().getListOfCreatedDust();
        Assert.Equal(dust.getDust().Keys.Where(k => k < 1.5f), recorded);
        Assert.Equal(1f, dust.getDust()[recorded.Last()]);
        Assert.Equal(0.5f, dust.getDust()[recorded.First()], 0.001f);

        Obj("CreatorPlayMenu").SendMessage("play");
        Assert.True(Obj("savePopUp").activeSelf);
        Frame.Run(40);
        Assert.False(Obj("savePopUp").activeSelf);
        Assert.Equal("Gameplay", SceneManager.GetActiveScene().name);
        Assert.Equal("<b>First Light</b>\nBuilding Level", LoadSceneHelper.Instance.GetData("title", null));
        Assert.Equal(GameDifficulty.UserNormal, LoadSceneHelper.Instance.GetData("difficulty", null));
        Assert.Equal(true, LoadSceneHelper.Instance.GetData("CanShare", null));

        string[] lines = SavedLines();
        Assert.Equal(new[] { "#Title=Song" }, lines.Take(1));
        Assert.Equal(recorded.Count + 2, lines.Count(l => l.StartsWith("dust;")));
        Assert.Contains("dust;2001;0.75", lines);
        Assert.Contains("star;9000;1", lines);
    }

    [Fact]
    public void EachStepKeepsOneSampleAndEverySecondSampleDrawsAnImage()
    {
        ui.musicPlayer.time = 10f;
        ui.musicPlayer.Play();
        dust.switchAddingDustMode();
        Frame.Run(3);
        Assert.Equal(new[] { 10f }, dust.getDust().Keys.Where(k => k >= 10f).Select(k => (float)System.Math.Round(k, 3)));
        Assert.Equal(3, DustImages());
        Frame.Run(9);
        float[] samples = dust.getDust().Keys.Where(k => k >= 10f).ToArray();
        // Seven samples in twelve frames: the time of an undrawn sample is sampled again, then drawn.
        Assert.Equal(new[] { 10f, 10.05f, 10.1f, 10.15f }, samples.Select(k => (float)System.Math.Round(k, 3)));
        Assert.Equal(2 + 4, DustImages());
    }

    [Fact]
    public void ErasedDustIsMarkedAndLeftOutOfTheSave()
    {
        ui.musicPlayer.time = 1.9f;
        ui.musicPlayer.Play();
        dust.switchDeletingDustMode();
        Assert.Equal(Color.red, Get<Image>("arrowDown").color);
        Frame.Run(12);
        Assert.Equal(-1f, dust.getDust()[2f]);
        Assert.Equal(-1f, dust.getDust()[2.001f]);
        Assert.Equal(0, DustImages());

        StartSave();
        Assert.DoesNotContain(SavedLines(), l => l.StartsWith("dust;"));
    }

    void StartSave()
    {
        Obj("CreatorPlayMenu").SendMessage("play");
        Frame.Run(2);
    }

    [Fact]
    public void ThePlayMenuStartsAtTheBeginningThePlayHeadOrTenSecondsEarlier()
    {
        ui.musicPlayer.time = 25f;
        Get<Toggle>("whenToggles[0]").isOn = false;
        Get<Toggle>("whenToggles[1]").isOn = true;
        Get<Toggle>("modeToggles[0]").isOn = false;
        Get<Toggle>("modeToggles[1]").isOn = true;
        Get<Toggle>("record").isOn = true;
        StartSave();
        Assert.Equal(25f, LoadSceneHelper.Instance.GetData("musicoffset", null));
        Assert.Equal(false, LoadSceneHelper.Instance.GetData("CanShare", null));
        Assert.Equal(GameDifficulty.UserHard, LoadSceneHelper.Instance.GetData("difficulty", null));
        Assert.Equal(true, LoadSceneHelper.Instance.GetData("record", null));

        Get<Toggle>("whenToggles[1]").isOn = false;
        StartSave();
        Assert.Equal(15f, LoadSceneHelper.Instance.GetData("musicoffset", null));
        ui.musicPlayer.time = 4f;
        StartSave();
        Assert.Equal(0f, LoadSceneHelper.Instance.GetData("musicoffset", null));

        Get<CreatorPlayMenu>("CreatorPlayMenu").PlayTrack(false);
        Assert.Equal(4f, LoadSceneHelper.Instance.GetData("musicoffset", null));
        Obj("CreatorPlayMenu").SendMessage("cancel");
        Assert.False(Obj("CreatorPlayMenu").activeSelf);
    }

    [Fact]
    public void TheCursorFollowsAPointerInsideTheWaveformOnly()
    {
        Input.mousePosition = new Vector3(0, 200, 0);
        dust.beginDrag();
        Input.mousePosition = new Vector3(0, 600, 0);
        dust.drag();
        Frame.Run(60);
        Assert.Equal(200f, dust.transform.position.y, 0.01f);
        dust.endDrag();
        Input.mousePosition = new Vector3(0, 450, 0);
        dust.drag();
        Frame.Run(3);
        Assert.True(dust.transform.position.y > 200f && dust.transform.position.y < 450f);
    }

    [Fact]
    public void TheTimerShowsTheScrollbarsTimeWhileItIsHeld()
    {
        Get<Scrollbar>("scrollbar").value = 0.5f;
        Obj("CreatorTimer").SendMessage("onDown");
        Assert.Equal("1:32", Get<Text>("CreatorTimer").text);
        Get<Scrollbar>("scrollbar").value = 0.04f;
        Obj("CreatorTimer").SendMessage("onValueChanged");
        Assert.Equal("0:07", Get<Text>("CreatorTimer").text);
        Obj("CreatorTimer").SendMessage("onUp");
        Get<Scrollbar>("scrollbar").value = 0.5f;
        Obj("CreatorTimer").SendMessage("onValueChanged");
        Assert.Equal("0:07", Get<Text>("CreatorTimer").text);
    }

    [Fact]
    public void ATappedStarPlaysFastSitsInItsCellAndDiesWithItsAnimation()
    {
        CreatorStarAnim star = Get<CreatorStarAnim>("CreatorStarAnim");
        Assert.Equal(2f, star.GetComponent<Animator>().speed);
        Assert.Equal(new[] { "Tapped" }, star.GetComponent<Animator>().triggers);
        star.SetPosition(0, 0);
        Assert.Equal(new Vector2(0f, 2f / 3f), star.transform.anchorMin);
        Assert.Equal(new Vector2(1f / 7f, 1f), star.transform.anchorMax);
        Frame.Run(2);
        Assert.False(star == null);
        star.GetComponent<Animator>().Play("StarDead");
        Frame.Run(1);
        Assert.True(star == null);
    }
}
