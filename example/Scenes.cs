// The engine's part: builds what the game's scenes would hold, every serialized field set as a scene
// file would. An object holding one of the game's components is named after its class; an object a
// field points at is named after the field. Every screen but the main menu starts inactive.
using System.Reflection;
using Analytics_Flurry;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The helper methods at the bottom carry the construction rules: roots are built inactive, wired,
/// then switched on or left off, and Fill fills only the fields still empty, so a value set by hand
/// before Fill survives.
/// </summary>
public static class Scenes
{
    public static void BuildAll(string seqFile)
    {
        Global();
        MainMenu();
        Editor(seqFile);
        Library();
        Results();
    }

    /// <summary>The objects that live across scenes.</summary>
    public static void Global()
    {
        // Built inactive because in Unity a component added to an active object wakes at once, and
        // GlobalScript.Awake calls saveHelper.Init, so saveHelper and its mergePrefs must be
        // assigned before global is activated below.
        GameObject global = Obj("Global", null, false);
        GlobalScript gs = Add<GlobalScript>("GlobalScript", global);
        gs.inAppPurchaseManager = Add<InAppPurchaseManager>("InAppPurchaseManager", gs.gameObject);
        gs.levelUnlock = Add<LevelUnlock>("LevelUnlock", gs.gameObject);
        gs.levelUnlock.levels = new LevelButton[13];
        // Thirteen buttons named Level01 to Level13, level n at index n-1 as LevelUnlock expects;
        // Fill gives each one its four completion markers as inactive children.
        for (int i = 0; i < 13; i++)
            gs.levelUnlock.levels[i] = Fill(Add<LevelButton>("Level" + (i + 1).ToString("D2"), gs.levelUnlock.gameObject));
        gs.notificationScheduler = Add<NotificationScheduler>("NotificationScheduler", gs.gameObject);
        gs.notificationScheduler.notifications = Resources.Load<NotificationListAsset>("Notifications");
        gs.saveHelper = Add<SaveHelperScript>("SaveHelperScript", gs.gameObject);
        // Read by saveHelper.Init when GlobalScript wakes, so these must be in place before the
        // activation at the end of this method.
        gs.saveHelper.mergePrefs = new[] {
            MergePref("check1", PlayerPrefsSerializer.SaveDataMergePreference.Order.RejectOther),
            MergePref("total_stars", PlayerPrefsSerializer.SaveDataMergePreference.Order.Max),
            MergePref("total_perfect_stars", PlayerPrefsSerializer.SaveDataMergePreference.Order.Max),
            MergePref("first_fail", PlayerPrefsSerializer.SaveDataMergePreference.Order.Max),
            MergePref("pmcf_unlocked", PlayerPrefsSerializer.SaveDataMergePreference.Order.Max),
        };
        Add<LoadSceneHelper>("LoadSceneHelper", global);
        Add<SoundFX>("SoundFX", global).bankAsset = Resources.Load<SoundBankAsset>("SoundBanks");
        Add<MenuSounds>("MenuSounds", global);
        ScreenFade fade = Fill(Add<ScreenFade>("ScreenFade", global));
        // A CanvasGroup at alpha 0 is fully transparent, so the fade cover starts out hiding
        // nothing.
        fade.gameObject.AddComponent<CanvasGroup>().alpha = 0f;
        Add<Flurry>("Flurry", global);
        Add<LihServerCommunication>("LihServerCommunication", global);
        // Activation wakes every component under Global together, GlobalScript with its fields
        // already set.
        global.SetActive(true);
    }

    public static void MainMenu()
    {
        // Inactive while it is wired, like Global, so the menu's scripts wake with their fields
        // set when it is switched on below.
        GameObject menu = Obj("MainMenu", null, false);
        Add<BackButton>("BackButton", menu);
        Fill(Add<ButtonScript>("ButtonScript", menu));
        Add<ScreenshotScript>("ScreenshotScript", menu);
        CharacterSelection cs = Fill(Add<CharacterSelection>("CharacterSelection", menu), "previewObject");
        // charList is an asset type Fill skips, so it is loaded here.
        cs.charList = Resources.Load<CharacterListAsset>("Characters");
        // Fill makes every field a sibling under CharacterSelection; moving the text under the
        // button ties its visibility to the button's, since an object shows only while all its
        // parents are active.
        cs.buyNowText.transform.SetParent(cs.buyButton.transform, false);
        Add<AN_PlusShareListener>("AN_PlusShareListener", menu);
        menu.SetActive(true);
    }

    public static void Editor(string seqFile)
    {
        // This root is never activated here, so LoadSave.Start, which reads the .seq into
        // CreatorDust, waits until the screen is opened.
        GameObject editor = Obj("CreatorUI", null, false);
        // Fill creates musicPlayer, songTitle, savePopUp and DustZone; loadSave is a script type
        // Fill skips, so it is assigned below.
        CreatorUI ui = Fill(editor.AddComponent<CreatorUI>());
        ui.musicPlayer.clip = new AudioClip { name = "track", length = 185f };
        ui.songTitle.text = "First Light";
        // Fill leaves GameObject fields inactive, so DustZone is switched on here to start out
        // shown.
        ui.DustZone.SetActive(true);
        ui.loadSave = Add<LoadSave>("LoadSave", editor);
        // A name relative to persistentDataPath; Main copies track.seq into that folder before
        // building, so the first load finds it.
        ui.loadSave.seqFile = seqFile;

        SoundWaveform wave = Add<SoundWaveform>("SoundWaveform", editor);
        wave.transform.localPosition = new Vector3(0, 300, 0);
        wave.data = Obj("data", wave.gameObject).transform;
        wave.data.sizeDelta = new Vector2(18500, 400);

        CreatorDust dust = Add<Image>("CreatorDust", editor).gameObject.AddComponent<CreatorDust>();
        dust.transform.localPosition = new Vector3(0, 300, 0);
        dust.transform.sizeDelta = new Vector2(40, 40);
        dust.musicScroll = wave;
        dust.musicPlayer = ui.musicPlayer;
        dust.soundWave = wave.data;
        // The template sits under a separate Prefabs root that is never activated, so the template
        // itself never shows or wakes.
        dust.prefabDustImage = Add<Image>("prefabDustImage", Obj("Prefabs", null, false));
        // Fill runs after the hand assignments so it creates objects only for fields still null;
        // run earlier, it would make placeholders that those assignments then replace, leaving
        // stray children.
        Fill(dust);

        CreatorPlayMenu play = Add<CreatorPlayMenu>("CreatorPlayMenu", editor);
        play.whenToggles = new[] { Toggle("whenToggles[0]", play, true), Toggle("whenToggles[1]", play, false), Toggle("whenToggles[2]", play, false) };
        play.modeToggles = new[] { Toggle("modeToggles[0]", play, true), Toggle("modeToggles[1]", play, false) };
        play.record = Toggle("record", play, false);

        CreatorTimer timer = Add<Text>("CreatorTimer", editor).gameObject.AddComponent<CreatorTimer>();
        timer.music = ui.musicPlayer;
        // timer.music is set before Fill so the timer shares the editor's player instead of
        // getting a fresh one.
        Fill(timer);

        Add<Animator>("CreatorStarAnim", editor).gameObject.AddComponent<CreatorStarAnim>();
    }

    public static void Library()
    {
        GameObject library = Obj("CreatorLibrary", null, false);
        CreatorLibrary lib = Fill(library.AddComponent<CreatorLibrary>());
        // errorPopUp came from Fill inactive; with errorCode under it, the code shows only once
        // showErrorPopUp has opened the popup.
        lib.errorCode.transform.SetParent(lib.errorPopUp.transform, false);
        lib.tracksLists = Add<TracksLists>("TracksLists", library);
        lib.downloadScript = Add<DownloadScript>("DownloadScript", library);
        Fill(Add<TrackUpload>("TrackUpload", library)).ui = lib;
    }

    /// <summary>What the gameplay scene leaves running, and the results screen over it.</summary>
    public static void Results()
    {
        // Activated only after the engine is wired: GameEngine.Awake publishes itself in
        // GameUtilities.engine, which LevelProgress.CurrentSettings reads.
        GameObject gameplay = Obj("Gameplay", null, false);
        // Fill gives the engine a music AudioSource child that Awake stores in
        // GameUtilities.audioObject; Score, LevelProgress and Kit are types Fill skips, so they
        // are set next.
        GameEngine engine = Fill(Add<GameEngine>("GameEngine", gameplay));
        engine.score = engine.gameObject.AddComponent<Score>();
        engine.progressScript = engine.gameObject.AddComponent<LevelProgress>();
        // CurrentSettings picks hardSettings for Hard and UserHard and normalSettings otherwise,
        // so Difficulty Normal needs 0.6 and UserHard 0.7.
        engine.progressScript.normalSettings = new ProgressSettings { percentRequired = 0.6f };
        engine.progressScript.hardSettings = new ProgressSettings { percentRequired = 0.7f };
        engine.CurrentKit = new Kit { asset = ScriptableObject.CreateInstance<KitAsset>() };
        Add<Animator>("RitualAnimation", gameplay).gameObject.AddComponent<RitualAnimation>();
        // Kept so the results screen below gets this same flare.
        RitualFlare flare = Add<RitualFlare>("RitualFlare", gameplay);
        gameplay.SetActive(true);
        // The gameplay scene records the run on video.
        Everyplay.StartRecording();

        GameObject results = Obj("ScoreDisplay", null, false);
        ScoreDisplay sd = Fill(results.AddComponent<ScoreDisplay>());
        sd.flare = flare;
        // Fill made this Text active; it is hidden so the social record line starts off.
        sd.socialRecordText.gameObject.SetActive(false);
        sd.starsCollected = new[] { Add<Image>("starsCollected[0]", results), Add<Image>("starsCollected[1]", results), Add<Image>("starsCollected[2]", results) };
        // leaderBoardButton is a GameObject Fill created inactive; it gets an Image so it can join
        // the array with the three new buttons.
        sd.buttons = new[] { Add<Image>("RetryButton", results), Add<Image>("MainMenuButton", results), Add<Image>("ShareButton", results), sd.leaderBoardButton.AddComponent<Image>() };
    }

    static GameObject Obj(string name, GameObject parent, bool active = true)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
            go.transform.SetParent(parent.transform, false);
        // A child made active under an inactive root still waits: it wakes only once every object
        // above it is active.
        go.SetActive(active);
        return go;
    }

    static T Add<T>(string name, GameObject parent) where T : Component, new()
    {
        return Obj(name, parent).AddComponent<T>();
    }

    static Toggle Toggle(string name, Component parent, bool isOn)
    {
        // The toggle hangs under the menu's own object, so it shows and wakes with that object.
        Toggle toggle = Add<Toggle>(name, parent.gameObject);
        toggle.isOn = isOn;
        return toggle;
    }

    static PlayerPrefsSerializer.MergePrefsArray MergePref(string key, PlayerPrefsSerializer.SaveDataMergePreference.Order order)
    {
        return new PlayerPrefsSerializer.MergePrefsArray { key = key, order = order };
    }

    /// <summary>
    /// Gives each unset public GameObject, Text, Image, RawImage, Animator, AudioSource, CanvasGroup and
    /// Sprite field of the component an object (inactive for a plain GameObject) named after the field;
    /// the fields named in runtimeOnly are set by the script itself and stay empty.
    /// </summary>
    static T Fill<T>(T component, params string[] runtimeOnly) where T : Component
    {
        // Public instance fields only, inherited ones included, so private and internal references
        // are never filled.
        foreach (FieldInfo f in component.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            // Value-type fields are never null, so they are always skipped here.
            if (f.GetValue(component) != null || System.Array.IndexOf(runtimeOnly, f.Name) >= 0) continue;
            GameObject parent = component.gameObject;
            // Any other type, such as a string or another script, gives null and the field stays
            // unset; a Sprite is not a component, so it is a loose object with no parent.
            object value =
                f.FieldType == typeof(GameObject) ? Obj(f.Name, parent, false) :
                f.FieldType == typeof(Text) ? Add<Text>(f.Name, parent) :
                f.FieldType == typeof(Image) ? Add<Image>(f.Name, parent) :
                f.FieldType == typeof(RawImage) ? Add<RawImage>(f.Name, parent) :
                f.FieldType == typeof(Animator) ? Add<Animator>(f.Name, parent) :
                f.FieldType == typeof(AudioSource) ? Add<AudioSource>(f.Name, parent) :
                f.FieldType == typeof(CanvasGroup) ? Add<CanvasGroup>(f.Name, parent) :
                f.FieldType == typeof(Scrollbar) ? Add<Scrollbar>(f.Name, parent) :
                f.FieldType == typeof(Sprite) ? new Sprite { name = f.Name } : null;
            if (value != null) f.SetValue(component, value);
        }
        return component;
    }
}
