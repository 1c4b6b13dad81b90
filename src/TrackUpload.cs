/*
 * Shares a player-made track with the server after it has been played for validation. shareTrack
 * needs internet and the score, SharingValidation and SharingSuccess keys in LoadSceneHelper;
 * without the keys it shows the validation pop-up, and validate then sets SharingValidation and
 * starts playing the track. With the keys, sharingTrackCoroutine reads the track's .seq header and
 * uploads it with its .seb through LihServerCommunication. copyToGoodIndex then renames the local
 * files to the id the server returns, deletes the cached track lists and refreshes the track list.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using SimpleJSON;

class TrackUpload : MonoBehaviour
{

    public CreatorLibrary ui;
    public GameObject sharingPopUp;
    public GameObject validateTrackPopUp;
    public GameObject trackShared;

    private int newID;
    private bool trackAddedToDB;
    /// <summary>
    /// Set by shareTrack when validation is still needed, and read back by validate.
    /// </summary>
    private Playtrack playtrackToValidate;

    public void shareTrack(Playtrack pt)
    {
        if (!SocialInitialization.isInternet())
        {
            ui.noInternetPopUp.SetActive(true);
            return;
        }
        if(LoadSceneHelper.Instance.KeyExists("score") && LoadSceneHelper.Instance.KeyExists("SharingValidation") && LoadSceneHelper.Instance.KeyExists("SharingSuccess"))
        {
            // The two flags are consumed here while score stays, so sharing again needs another
            // validation play.
            LoadSceneHelper.Instance.Remove("SharingValidation");
            LoadSceneHelper.Instance.Remove("SharingSuccess");

            sharingPopUp.SetActive(true);
            StartCoroutine(sharingTrackCoroutine(pt));
        }
        else
        {
            validateTrackPopUp.SetActive(true);
            playtrackToValidate = pt;
        }
    }

    IEnumerator sharingTrackCoroutine(Playtrack pt)
    {
        // A track already in the database is not shared again and gets error pop-up "5".
        if (!pt.isInDataBase())
        {
            SequenceParser sp = new SequenceParser();
            sp.readSEQ(Application.persistentDataPath + '/' + pt.getSEQFile());
            SequenceInfo si = sp.GetInfo();
            string musicName = sp.GetHeaderOrValue("Title", "Untitled");
            string length = sp.GetHeaderOrValue("Duration", "0");
            string artistName = sp.GetHeaderOrValue("SCContributor", sp.GetHeaderOrValue("Artist", "Unknown"));
            string nbStars = si.totalStar.ToString();
            string nbObstacles = (si.obstacleBack + si.obstacleFront + si.obstacleSide).ToString();
            string genreName = sp.GetHeaderOrValue("Genre", "0");
            // The SoundCloudID header decides the origin: if it is present, the origin is
            // SOUNDCLOUD and its id is the link; otherwise the origin is ITUNES and the
            // iTunesTrackID header is the link.
            ImportMusicMethod origin = (sp.getHeaderData().ContainsKey("SoundCloudID") ? ImportMusicMethod.SOUNDCLOUD : ImportMusicMethod.ITUNES);
            string originName = ((int)origin).ToString();
            string link = origin == ImportMusicMethod.SOUNDCLOUD ? sp.GetHeaderOrValue("SoundCloudID", string.Empty) : sp.GetHeaderOrValue("iTunesTrackID", string.Empty);
            string thumbnailLink = sp.GetHeaderOrValue("artWorkURL", string.Empty);
            string seqPath = (Application.persistentDataPath + '/' + pt.getSEQFile()).Trim();
            // The .seb path swaps the last character of the .seq path, so ".../12.seq" becomes
            // ".../12.seb"; the Trim beforehand keeps trailing whitespace from being that
            // character.
            string sebPath = seqPath.Remove(seqPath.Length - 1, 1) + "b";
            string score = ((int)LoadSceneHelper.Instance.GetData("score", 0)).ToString();

            if (!sp.getHeaderData().ContainsKey("Artist"))
            {
                sp.getHeaderData().Add("Artist", "Unknown");
            }
            // The header edits are written back so the uploaded file carries them.
            sp.getHeaderData()["Author"] = (string)LoadSceneHelper.Instance.GetData("Remote_Name", string.Empty);
            sp.writeToFile(seqPath);

            LihServerCommunication.LihServerResponse response = new LihServerCommunication.LihServerResponse();
            yield return StartCoroutine(LihServerCommunication.Instance.ShareTrack((string)LoadSceneHelper.Instance.GetData("Remote_UID", "0"), musicName, length, artistName, nbStars, nbObstacles, genreName, originName, link, thumbnailLink, seqPath, sebPath, score, response));
            
            if (!response.error)
            {
                // Any failure reading the first result's id_musicTrack leaves newID at 0, and the
                // files are then renamed to 0.seq and 0.seb.
                try
                {
                    this.newID = JSON.Parse(response.text)[0]["id_musicTrack"].AsInt;
                }
                catch
                {
                    this.newID = 0;
                }
                yield return StartCoroutine(copyToGoodIndex(pt, false));
            }
            else
            {
                ui.showErrorPopUp(string.Empty);
            }
        }
        else
        {
            ui.showErrorPopUp("5");
        }
    }

    IEnumerator addTrackInDataBase(Playtrack pt)
    {
        yield return null;
    }

    IEnumerator copyToGoodIndex(Playtrack pt, bool onlyUpload)
    {
        // A track already named after newID needs no renaming.
        if ((Application.persistentDataPath + '/' + pt.getSEQFile()).CompareTo(Application.persistentDataPath + '/' + this.newID + ".seq") == 0)
        {
            onlyUpload = true;
        }

        if (!onlyUpload)
        {
            SequenceParser sp = new SequenceParser();
            sp.readSEQ(Application.persistentDataPath + '/' + pt.getSEQFile());

            if (sp.getHeaderData().ContainsKey("m4a"))
            {
                // Existing targets are deleted first because File.Move fails when the destination
                // already exists.
                if (System.IO.File.Exists(Application.persistentDataPath + '/' + this.newID + ".m4a"))
                {
                    System.IO.File.Delete(Application.persistentDataPath + '/' + this.newID + ".m4a");
                }
                System.IO.File.Move(sp.getHeaderData()["m4a"].Replace("@DATA@", Application.persistentDataPath).Substring("file://".Length), Application.persistentDataPath + '/' + this.newID + ".m4a");
                sp.getHeaderData()["m4a"] = "file://@DATA@/" + this.newID.ToString() + ".m4a";
            }

            if (System.IO.File.Exists(Application.temporaryCachePath + '/' + this.newID + ".seq.jpg"))
            {
                System.IO.File.Delete(Application.temporaryCachePath + '/' + this.newID + ".seq.jpg");
            }


            sp.addHeaderEntry("seb", "@DATA@/" + this.newID.ToString() + ".seb");

            // The header changes are written under the old name before the move, so the renamed
            // .seq carries the new m4a and seb entries.
            sp.writeToFile(Application.persistentDataPath + '/' + pt.getSEQFile());
            sp = null;

            if (System.IO.File.Exists(Application.persistentDataPath + '/' + this.newID + ".seq"))
                System.IO.File.Delete(Application.persistentDataPath + '/' + this.newID + ".seq");
            System.IO.File.Move(Application.persistentDataPath + '/' + pt.getSEQFile(), Application.persistentDataPath + '/' + this.newID + ".seq");

            if (System.IO.File.Exists(Application.persistentDataPath + '/' + this.newID + ".seb"))
                System.IO.File.Delete(Application.persistentDataPath + '/' + this.newID + ".seb");
            System.IO.File.Move(Application.persistentDataPath + '/' + pt.getSEQFile().Substring(0, pt.getSEQFile().Length - 1) + 'b', Application.persistentDataPath + '/' + this.newID + ".seb");
        
            // The Playtrack is pointed at the renamed .seq so that later calls to getSEQFile name
            // the moved file.
            pt.setSEQFile(this.newID + ".seq");
        }

        sharingPopUp.SetActive(false);
        // The local and cached track lists, with their .date companions, are removed before the
        // list is refreshed.
        System.IO.File.Delete(Application.persistentDataPath + "/myPlaytracks.tmp");

        if(System.IO.File.Exists(Application.temporaryCachePath + "/myPlaytracks.cache"))
        {
            System.IO.File.Delete(Application.temporaryCachePath + "/myPlaytracks.cache");
        }

        if (System.IO.File.Exists(Application.temporaryCachePath + "/myPlaytracks.cache.date"))
        {
            System.IO.File.Delete(Application.temporaryCachePath + "/myPlaytracks.cache.date");
        }

        if (System.IO.File.Exists(Application.temporaryCachePath + "/top100.cache"))
        {
            System.IO.File.Delete(Application.temporaryCachePath + "/top100.cache");
        }

        if (System.IO.File.Exists(Application.temporaryCachePath + "/top100.cache.date"))
        {
            System.IO.File.Delete(Application.temporaryCachePath + "/top100.cache.date");
        }

        ui.tracksLists.refreshMyPlaytracks();
        trackShared.SetActive(true);
        SaveUtilities.CompleteAchievement("first_created_track", true);
        yield return null;
    }

    /// <summary>
    /// Sends the file's text as a form field, along with its name and the trackUpload command; a
    /// network error or a reply of exactly "error" shows pop-up "7".
    /// </summary>
    IEnumerator uploadTrack(string filePath, string fileName)
    {
        string sData = System.IO.File.ReadAllText(filePath);

        WWWForm form = new WWWForm();
        form.AddField("filename", fileName);
        form.AddField("file", sData);
        form.AddField("cmd", "trackUpload");

        WWW www = new WWW(CreatorLibrary.lihServer, form);
        yield return www;
        
        if (www.error != null || www.text == "error")
        {
            ui.showErrorPopUp("7");
        }
    }

    public void validate()
    {
        LoadSceneHelper.Instance.Add("SharingValidation", "1");
        validateTrackPopUp.SetActive(false);
        ui.downloadScript.setTrackToPlay(playtrackToValidate);
        // Plays the stored track at normal difficulty from its path under persistent data.
        StartCoroutine(ui.playCoroutine(Application.persistentDataPath + "/" + playtrackToValidate.getSEQFile(), GameDifficulty.UserNormal));
    }
}
