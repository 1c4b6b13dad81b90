/*
 * Builds one form per server command and hands it to post, which sends it to
 * CreatorLibrary.lihServer and writes the outcome into the caller's response object. The caller
 * runs the returned enumerator as a coroutine and reads response only after it ends.
 */
using UnityEngine;
using System.Collections;
using System.IO;

/// <summary>
/// Posts forms to the catalogue server at CreatorLibrary.lihServer.
/// </summary>
public class LihServerCommunication : MonoBehaviour
{
    public static LihServerCommunication Instance;

    public class LihServerResponse
    {
        public bool error;
        public string text;
    }

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// No yield here, so the form is built and both files read when this is called; a missing file
    /// throws from the call itself, while the request starts only once the coroutine runs.
    /// </summary>
    public IEnumerator ShareTrack(string remoteUid, string title, string duration, string artist, string nbStars, string nbObstacles, string genre, string origin, string link, string artwork, string seqPath, string sebPath, string score, LihServerResponse response)
    {
        WWWForm form = new WWWForm();
        form.AddField("cmd", "shareTrack");
        form.AddField("uid", remoteUid);
        form.AddField("title", title);
        form.AddField("duration", duration);
        form.AddField("artist", artist);
        form.AddField("nbStars", nbStars);
        form.AddField("nbObstacles", nbObstacles);
        form.AddField("genre", genre);
        form.AddField("origin", origin);
        form.AddField("link", link);
        form.AddField("artwork", artwork);
        form.AddField("score", score);
        form.AddField("seq", File.ReadAllText(seqPath));
        form.AddField("seb", File.ReadAllText(sebPath));
        return post(form, response);
    }

    public IEnumerator ReportPlay(string remoteUid, string trackUid, int score, bool success, LihServerResponse response)
    {
        WWWForm form = new WWWForm();
        form.AddField("cmd", "reportPlay");
        form.AddField("uid", remoteUid);
        form.AddField("track", trackUid);
        form.AddField("score", score.ToString());
        form.AddField("success", success ? "1" : "0");
        return post(form, response);
    }

    private IEnumerator post(WWWForm form, LihServerResponse response)
    {
        WWW www = new WWW(CreatorLibrary.lihServer, form);
        yield return www;
        // A failed request or a body of exactly "error" counts as an error; text is kept in either
        // case.
        response.error = www.error != null || www.text == "error";
        response.text = www.text;
    }
}
