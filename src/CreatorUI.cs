/*
 * Holds the editor screen's references; preview counts as running exactly while musicPlayer plays,
 * and addAction appends each editing step to actions in order.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class CreatorUI : MonoBehaviour
{
    public AudioSource musicPlayer;
    public Text songTitle;
    public GameObject savePopUp;
    public GameObject DustZone;
    public LoadSave loadSave;

    internal List<CreatorAction> actions = new List<CreatorAction>();

    public bool isInPreview()
    {
        return musicPlayer.isPlaying;
    }

    internal void addAction(CreatorAction action)
    {
        actions.Add(action);
    }
}
