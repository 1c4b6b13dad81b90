using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class CreatorLibrary : MonoBehaviour
{
    /// <summary>
    /// The catalogue server's address: a setting, pointed by the host at its server.
    /// </summary>
    public static string lihServer = string.Empty;

    public GameObject noInternetPopUp;
    public TracksLists tracksLists;
    public DownloadScript downloadScript;
    public GameObject errorPopUp;
    public Text errorCode;

    public void showErrorPopUp(string code)
    {
        errorCode.text = code;
        errorPopUp.SetActive(true);
    }

    /// <summary>
    /// Like CreatorPlayMenu: the track and difficulty go to LoadSceneHelper, then Gameplay loads.
    /// </summary>
    public IEnumerator playCoroutine(string seqPath, GameDifficulty difficulty)
    {
        LoadSceneHelper.Instance.Add("seqPath", seqPath);
        LoadSceneHelper.Instance.Add("difficulty", difficulty);
        yield return null;
        if (ScreenFade.Instance != null)
        {
            ScreenFade.Instance.FadeIn(0.5f, "Gameplay");
        }
        else
        {
            SceneManager.LoadScene("Gameplay");
        }
    }
}
