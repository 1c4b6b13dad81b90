using UnityEngine;

public class DownloadScript : MonoBehaviour
{
    public Playtrack trackToPlay;

    /// <summary>
    /// Keeps the track the next game plays.
    /// </summary>
    public void setTrackToPlay(Playtrack pt)
    {
        trackToPlay = pt;
    }
}
