using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Linq;

public class TracksLists : MonoBehaviour
{
    public List<Playtrack> myPlaytracks = new List<Playtrack>();

    /// <summary>
    /// The player's tracks: one for each .seq in persistentDataPath.
    /// </summary>
    public void refreshMyPlaytracks()
    {
        myPlaytracks = Directory.GetFiles(Application.persistentDataPath, "*.seq").OrderBy(f => f)
            .Select(f => new Playtrack(Path.GetFileName(f))).ToList();
    }
}
