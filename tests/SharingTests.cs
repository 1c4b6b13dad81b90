/*
 * Tests sharing a user-made track with a catalogue server. The constructor writes a track's seq,
 * seb and m4a files and stale list caches, starts a local CatalogueServer, points CreatorLibrary
 * at it and opens the library scene. Each case may record a won validation run through
 * LoadSceneHelper, sends shareTrack to the upload object and runs frames. It then checks renamed
 * files, the server's stored fields and which popup shows.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class SharingTests : GameTest
{
    readonly CatalogueServer server;
    readonly GameObject upload;

    public SharingTests()
    {
        // The header gives title, artist, duration and link; the two star lines and one
        // obstacleSide line become nbStars 2 and nbObstacles 1 on the server.
        File.WriteAllLines(Path.Combine(data, "mine.seq"), new[] { "#Title=Night Drive", "#Artist=Aya", "#Duration=200", "#SoundCloudID=555", "#m4a=file://@DATA@/mine.m4a", "star;1000;0", "star;2000;1", "obstacleSide;3000;0" });
        File.WriteAllText(Path.Combine(data, "mine.seb"), "beats");
        File.WriteAllText(Path.Combine(data, "mine.m4a"), "music");
        Directory.CreateDirectory(Application.temporaryCachePath);
        // Stale cached lists that a successful share must delete.
        File.WriteAllText(Path.Combine(Application.temporaryCachePath, "top100.cache"), "old list");
        File.WriteAllText(Path.Combine(data, "myPlaytracks.tmp"), "old list");
        server = new CatalogueServer(Path.Combine(data, "catalogue"));
        CreatorLibrary.lihServer = server.Url;
        Scenes.Global();
        Scenes.Library();
        Obj("CreatorLibrary").SetActive(true);
        upload = Obj("TrackUpload");
    }

    public override void Dispose()
    {
        // A case may already have disposed the server to make it fail.
        server.Dispose();
        base.Dispose();
    }

    void WinValidationRun()
    {
        // Records a validation run won with 900 points, which the upload checks before sending.
        LoadSceneHelper.Instance.Add("score", 900);
        LoadSceneHelper.Instance.Add("SharingValidation", true);
        LoadSceneHelper.Instance.Add("SharingSuccess", true);
    }

    void Share(Playtrack track)
    {
        upload.SendMessage("shareTrack", track);
        Frame.Run(2);
    }

    [Fact]
    public void AValidatedTrackIsUploadedAndRenamedToItsCatalogueId()
    {
        Social.localUser.authenticated = true;
        WinValidationRun();
        Playtrack mine = new Playtrack("mine.seq");
        Share(mine);

        // The server assigns id 1. The local files are renamed to it, and the seb and m4a paths
        // inside the seq are rewritten to match.
        Assert.Equal("1.seq", mine.getSEQFile());
        Assert.Contains("#Author=", File.ReadAllLines(Path.Combine(data, "catalogue", "1.seq")));
        Assert.Equal(new[] { "1.m4a", "1.seb", "1.seq" }, Directory.GetFiles(data).Select(Path.GetFileName).Where(f => f.StartsWith("1") || f.StartsWith("mine")).OrderBy(f => f));
        string[] seq = File.ReadAllLines(Path.Combine(data, "1.seq"));
        Assert.Contains("#seb=@DATA@/1.seb", seq);
        Assert.Contains("#m4a=file://@DATA@/1.m4a", seq);
        Assert.Equal("beats", File.ReadAllText(Path.Combine(data, "1.seb")));
        Assert.Equal(new[] { "Night Drive", "200", "Aya", "2", "1", "1", "555", "900", "beats" },
            new[] { "title", "duration", "artist", "nbStars", "nbObstacles", "origin", "link", "score", "seb" }.Select(k => server.tracks[1][k]));
        Assert.False(File.Exists(Path.Combine(Application.temporaryCachePath, "top100.cache")));
        Assert.False(File.Exists(Path.Combine(data, "myPlaytracks.tmp")));
        Assert.Equal(new[] { "1.seq" }, Get<TracksLists>("TracksLists").myPlaytracks.Select(p => p.getSEQFile()));
        Assert.True(Obj("trackShared").activeSelf);
        Assert.False(Obj("sharingPopUp").activeSelf);
        Assert.Equal("gp_ach_first_created_track", Social.reportedProgress.Single().id);

        // The flags are spent: the next track is validated again, then gets the next id.
        File.WriteAllText(Path.Combine(data, "two.seq"), "#Title=Two");
        File.WriteAllText(Path.Combine(data, "two.seb"), "");
        Playtrack two = new Playtrack("two.seq");
        // Without a new validation run, this share only asks for validation, and nothing reaches
        // the server.
        Share(two);
        Assert.True(Obj("validateTrackPopUp").activeSelf);
        Assert.Single(server.tracks);
        WinValidationRun();
        Share(two);
        Assert.Equal("2.seq", two.getSEQFile());
    }

    [Fact]
    public void AnUnvalidatedTrackIsPlayedFirst()
    {
        Share(new Playtrack("mine.seq"));
        Assert.True(Obj("validateTrackPopUp").activeSelf);
        // validate gives the track to DownloadScript and, within 40 frames, loads Gameplay with
        // the seq path, UserNormal difficulty and the SharingValidation flag.
        upload.SendMessage("validate");
        Frame.Run(40);
        Assert.False(Obj("validateTrackPopUp").activeSelf);
        Assert.Equal("mine.seq", Get<DownloadScript>("DownloadScript").trackToPlay.getSEQFile());
        Assert.Equal("1", LoadSceneHelper.Instance.GetData("SharingValidation", null));
        Assert.Equal(data + "/mine.seq", LoadSceneHelper.Instance.GetData("seqPath", null));
        Assert.Equal(GameDifficulty.UserNormal, LoadSceneHelper.Instance.GetData("difficulty", null));
        Assert.Equal("Gameplay", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void ACatalogueTrackAServerErrorOrNoInternetStopTheShare()
    {
        WinValidationRun();
        // A track flagged as coming from the catalogue fails with code 5 and clears the validation
        // flag.
        Share(new Playtrack("mine.seq", true));
        Assert.Equal("5", Get<Text>("errorCode").text);
        Assert.False(LoadSceneHelper.Instance.KeyExists("SharingValidation"));
        Assert.Empty(server.tracks);

        // With the server gone, the error popup shows an empty code and the local seq is not
        // renamed.
        server.Dispose();
        Obj("errorPopUp").SetActive(false);
        WinValidationRun();
        Share(new Playtrack("mine.seq"));
        Assert.True(Obj("errorPopUp").activeSelf);
        Assert.Equal("", Get<Text>("errorCode").text);
        Assert.True(File.Exists(Path.Combine(data, "mine.seq")));

        // With no reachability, the share stops at the no-internet popup.
        Application.internetReachability = NetworkReachability.NotReachable;
        Share(new Playtrack("mine.seq"));
        Assert.True(Obj("noInternetPopUp").activeSelf);
    }
}
