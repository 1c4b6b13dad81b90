using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The .seq being edited (a file in persistentDataPath): its dust goes to CreatorDust when the editor
/// opens, and save() writes CreatorDust's dust back in place of it.
/// </summary>
public class LoadSave : MonoBehaviour
{
    public string seqFile;

    private bool saveFinished = true;

    private string seqPath
    {
        get { return Application.persistentDataPath + '/' + seqFile; }
    }

    void Start()
    {
        SequenceParser sp = new SequenceParser();
        sp.readSEQ(seqPath);
        CreatorDust creatorDust = FindObjectOfType<CreatorDust>();
        foreach (Event e in sp.events.Where(e => e.getType() == "dust"))
        {
            creatorDust.addDust(e);
        }
    }

    public IEnumerator save()
    {
        saveFinished = false;
        SequenceParser sp = new SequenceParser();
        sp.readSEQ(seqPath);
        sp.events.RemoveAll(e => e.getType() == "dust");
        // Zone -1 marks erased dust, which is left out.
        foreach (KeyValuePair<float, float> d in FindObjectOfType<CreatorDust>().getDust().Where(d => d.Value >= 0))
        {
            sp.events.Add(new Event("dust", (int)System.Math.Round(d.Key * 1000f), d.Value));
        }
        sp.events = sp.events.OrderBy(e => e.getTime()).ToList();
        sp.writeToFile(seqPath);
        yield return null;
        saveFinished = true;
    }

    public bool isSaveFinished()
    {
        return saveFinished;
    }
}
