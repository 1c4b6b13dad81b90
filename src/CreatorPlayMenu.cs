/*
 * Stores the launch settings for a test play of the edited track in LoadSceneHelper, then saves
 * the track and loads the Gameplay scene. PlayTrack and play both fill in the keys and then run
 * coroutinePlay, which waits for the save to finish before switching scenes.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class CreatorPlayMenu : MonoBehaviour
{
    public Toggle[] whenToggles;
    public Toggle[] modeToggles;
    public Toggle record;

    private CreatorUI ui;

    private void OnEnable()
    {
        ui = FindObjectOfType<CreatorUI>();
    }

    public void PlayTrack(bool fromStart)
    {
        if (record.isOn)
        {
            LoadSceneHelper.Instance.Add("record", true);
        }
        LoadSceneHelper.Instance.Add("musicoffset", fromStart ? 0f : ui.musicPlayer.time);
        LoadSceneHelper.Instance.Add("CanShare", fromStart);
        LoadSceneHelper.Instance.Add("difficulty", GameDifficulty.UserNormal);

        StartCoroutine(coroutinePlay());
    }

    public void play()
    {
        if (whenToggles[0].isOn)
        {
            LoadSceneHelper.Instance.Add("musicoffset", 0f);
            LoadSceneHelper.Instance.Add("CanShare", true);
        }
        else
        {
            // whenToggles[1] starts from the current music time; any other choice starts ten
            // seconds earlier but not below zero, so 6 s gives 0 and 25 s gives 15. Only a start
            // from the beginning allows sharing.
            LoadSceneHelper.Instance.Data["musicoffset"] = whenToggles[1].isOn ? ui.musicPlayer.time : Mathf.Max(0f, ui.musicPlayer.time - 10f);
            LoadSceneHelper.Instance.Add("CanShare", false);
        }

        // Only modeToggles[1] selects hard; every other toggle state falls back to normal.
        if (modeToggles[0].isOn)
            LoadSceneHelper.Instance.Add("difficulty", GameDifficulty.UserNormal);
        else if (modeToggles[1].isOn)
            LoadSceneHelper.Instance.Add("difficulty", GameDifficulty.UserHard);
        else
            LoadSceneHelper.Instance.Add("difficulty", GameDifficulty.UserNormal);
        if (record.isOn)
        {
            LoadSceneHelper.Instance.Add("record", true);
        }

        StartCoroutine(coroutinePlay());
    }
    public void cancel()
    {
        gameObject.SetActive(false);
    }
    IEnumerator coroutinePlay()
    {
        StartCoroutine(ui.loadSave.save());

        ui.savePopUp.SetActive(true);

        // The save runs as its own coroutine; this loop polls its finish flag once per frame while
        // the save pop-up is shown.
        while (!ui.loadSave.isSaveFinished())
        {
            yield return new WaitForEndOfFrame();
        }

        ui.savePopUp.SetActive(false);

        LoadSceneHelper.Instance.Add("title", "<b>" + ui.songTitle.text + "</b>\nBuilding Level");
        LoadSceneHelper.Instance.Add("editor", true);
        // Without a ScreenFade instance, the scene loads directly, with no fade or text.
        if (ScreenFade.Instance != null)
        {
            ScreenFade.Instance.SetText(ui.songTitle.text, I2.Loc.ScriptLocalization.Get("GAMEPLAY_BUILDING"));
            ScreenFade.Instance.FadeIn(0.5f, "Gameplay");
        }
        else
        {
            SceneManager.LoadScene("Gameplay");
        }
    }
}
