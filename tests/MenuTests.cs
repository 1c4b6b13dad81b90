using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MenuTests : GameTest
{
    public MenuTests()
    {
        Scenes.Global();
        Scenes.MainMenu();
        Frame.Run(1);
    }

    [Fact]
    public void EscapeAsksTheBackHandlersNewestFirstAndStopsAtTheFirstThatAnswersTrue()
    {
        BackButton back = Get<BackButton>("BackButton");
        List<string> asked = new List<string>();
        Frame.PressKey(KeyCode.Escape);
        Frame.Run(1);
        back.Add(() => { asked.Add("old"); return false; });
        back.Add(() => { asked.Add("dialog"); return true; });
        back.Add(() => { asked.Add("new"); return false; });
        Frame.PressKey(KeyCode.Escape);
        Frame.Run(2);
        Assert.Equal(new[] { "new", "dialog" }, asked);

        back.Clear();
        Frame.PressKey(KeyCode.Escape);
        Frame.Run(1);
        Assert.Equal(2, asked.Count);
    }

    [Fact]
    public void ButtonsPlayTheirAnimationSoundsAndAddresses()
    {
        GameObject button = Obj("ButtonScript");
        button.SendMessage("Press");
        Assert.Equal(Animator.StringToHash("Base Layer.Pressed"), Get<Animator>("controller").GetCurrentAnimatorStateInfo(0).fullPathHash);
        button.SendMessage("ValidSound");
        Assert.Equal("Valid_0", Get<AudioSource>("SoundFX").clip.name);

        button.SendMessage("OpenWebPageLoc", "APP_TITLE");
        button.SendMessage("OpenWebPageLoc", "NO_SUCH_TERM");
        Assert.Contains("OpenURL The Game", Printed);
        Assert.Contains("OpenURL http://www.game-site.example", Printed);

        button.SendMessage("PMCFApp");
        Assert.DoesNotContain("store", Printed);
        Application.platform = RuntimePlatform.Android;
        button.SendMessage("PMCFApp");
        Application.platform = RuntimePlatform.IPhonePlayer;
        button.SendMessage("PMCFApp");
        Assert.Contains("OpenURL https://play.google.com/store/apps/details?id=YOUR_ANDROID_APP_ID", Printed);
        Assert.Contains("App Store rating page YOUR_IOS_APP_ID", Printed);

        Object.Destroy(Obj("MenuSounds"));
        button.SendMessage("CancelSound");
        Assert.DoesNotContain("Exception", Printed);
    }

    [Fact]
    public void ABankFadesInToItsVolumePlaysTheAskedClipAndFadesOutWhenStopped()
    {
        AudioSource source = GameUtilities.soundFX.PlaySound("ritualAmbiance", 1f, 2);
        Assert.Equal("ritualAmbiance_2", source.clip.name);
        Assert.True(source.loop);
        Frame.Run(30);
        Assert.Equal(0.225f, source.volume, 0.01f);
        Frame.Run(40);
        Assert.Equal(0.45f, source.volume);
        GameUtilities.soundFX.StopBank("ritualAmbiance", 0.5f);
        Frame.Run(15);
        Assert.True(source.isPlaying && source.volume < 0.45f);
        Frame.Run(20);
        Assert.Equal(0f, source.volume);
        Assert.False(source.isPlaying);
        Assert.Null(GameUtilities.soundFX.PlaySound("NoSuchBank", 0f, 0));
    }

    [Fact]
    public void F12SavesScreenshotsUnderTheFirstFreeNumbers()
    {
        File.WriteAllText("Screenshot_001.png", "taken before");
        for (int i = 0; i < 3; i++)
        {
            Frame.PressKey(KeyCode.F12);
            Frame.Run(1);
        }
        Assert.True(File.Exists(Path.Combine(data, "Screenshot_000.png")));
        Assert.Equal("taken before", File.ReadAllText("Screenshot_001.png"));
        Assert.True(File.Exists(Path.Combine(data, "Screenshot_002.png")));
        Assert.True(File.Exists(Path.Combine(data, "Screenshot_003.png")));
    }

    [Fact]
    public void TheCharacterMenuShowsOnePreviewAndTheButtonsOfTheCharacter()
    {
        GameObject menu = Obj("CharacterSelection");
        Assert.Equal(" - ", Get<UnityEngine.UI.Text>("buyNowText").text.Substring("Buy now".Length));
        Assert.True(Obj("kaito").activeInHierarchy);
        Assert.True(Obj("customizeButton").activeSelf);

        menu.SendMessage("ChangeCharacter", 2);
        Assert.True(Obj("daniel").activeInHierarchy);
        Assert.DoesNotContain(Frame.Objects, o => o.name == "kaito");
        Assert.False(Obj("customizeButton").activeSelf);
        Assert.True(Obj("buyButton").activeSelf);
        Assert.False(Obj("okButton").activeSelf);
        menu.SendMessage("ChangeCharacter", 2);
        Assert.Single(Frame.Objects, o => o.name == "daniel");

        menu.SetActive(false);
        Assert.DoesNotContain(Frame.Objects, o => o.name == "daniel");
        menu.SetActive(true);
        menu.SendMessage("ChangeCharacter", 1);
        menu.SendMessage("Customize");
        Frame.Run(70);
        Assert.Equal("KaitoAdventure", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void TheSpecialCharacterStaysLockedWhenBillingAnswersUnpaid()
    {
        GameObject menu = Obj("CharacterSelection");
        menu.SendMessage("ChangeCharacter", 2);
        menu.SendMessage("UnlockLastChoice");
        Frame.Run(2);
        Assert.False(SaveUtilities.PMCFUnlocked());
        Assert.Equal("Error", Get<AndroidMessage>("AndroidMessage").title);
        Assert.True(menu.activeSelf);

        Billing.ApproveForTest("character_special");
        menu.SendMessage("UnlockLastChoice");
        Frame.Run(2);
        Assert.True(SaveUtilities.PMCFUnlocked());
        Assert.False(menu.activeSelf);
        menu.SetActive(true);
        Assert.True(Obj("okButton").activeSelf);
        Assert.False(Obj("buyButton").activeSelf);
        Restart();
        Assert.Equal(2, PlayerPrefsSerializer.GetInt("selectedchar"));
    }

    [Fact]
    public void ThePhonesAnswersReachTheScripts()
    {
        AndroidMessage popup = AndroidMessage.Create("Title", "Message");
        List<AndroidDialogResult> results = new List<AndroidDialogResult>();
        popup.ActionComplete += results.Add;
        popup.gameObject.SendMessage("onDismissed", "0");
        Assert.Equal(new[] { AndroidDialogResult.CLOSED }, results);
        Assert.True(popup == null);

        List<bool> shares = new List<bool>();
        Get<AN_PlusShareListener>("AN_PlusShareListener").AttachBuilderCallback(r => shares.Add(r.IsSucceeded));
        Obj("AN_PlusShareListener").SendMessage("OnPlusShareCallback", "TRUE");
        Obj("AN_PlusShareListener").SendMessage("OnPlusShareCallback", "false");
        Obj("AN_PlusShareListener").SendMessage("OnPlusShareCallback", "maybe");
        Assert.Equal(new[] { true, false }, shares);
    }
}
