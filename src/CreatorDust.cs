/*
 * Captures dust samples while the music preview plays: each sample maps a music time in seconds to
 * a value from musicScroll.ratioPosition of this handle's height, and is drawn as an image in the
 * dust zone. Update advances a shared time cursor, previousAddedDustTime, by
 * dustCaptationFrequencySec, either storing samples in adding mode or marking them removed in
 * deleting mode. The switch methods toggle these modes, reset the cursor and recolour the
 * controls, and leaving adding mode hands the newly created times to CreatorUI as a CreatorAction.
 * The drag methods set a goal y that Update moves the handle toward.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

class CreatorDust : MonoBehaviour {

    public SoundWaveform musicScroll;
    public AudioSource musicPlayer;
    public Image prefabDustImage;
    public RectTransform soundWave;
    public RawImage playBar;
    public Image arrowUp;
    public Image arrowDown;

    public float dustCaptationFrequencySec = 0.05f;

    /// <summary>
    /// Music time in seconds mapped to the sampled value; a removed sample keeps its key with the
    /// value -1.
    /// </summary>
    private Dictionary<float, float> dust = new Dictionary<float, float>();
    private List<float> createdDust = new List<float>();
    private bool oneDustOnTwo = true;
    private bool addingDustMode;
    private float previousAddedDustTime;
    private Color baseColor = Color.white;
    private CreatorUI uiInterface;
    private bool deletingDustMode;
    private float goal;

	void OnEnable () {
        previousAddedDustTime = 0f;
        addingDustMode = false;
        uiInterface = FindObjectOfType<CreatorUI>();
        deletingDustMode = false;
        baseColor = playBar.color;
	}

    void Update()
    {
        if (addingDustMode && uiInterface.isInPreview())
        {
            if (previousAddedDustTime + dustCaptationFrequencySec <= musicPlayer.time)
            {
                float sampleTime = previousAddedDustTime + dustCaptationFrequencySec;
                float posX = musicScroll.getXPositionByTime(sampleTime);
                deleteDustTimeInterval(sampleTime, sampleTime + dustCaptationFrequencySec);
                // A key already present, including one marked -1 by a deletion, is overwritten and
                // not added to createdDust.
                if (!dust.ContainsKey(sampleTime))
                {
                    dust.Add(sampleTime, musicScroll.ratioPosition(this.transform.position.y, GetComponent<RectTransform>().rect.height));
                    createdDust.Add(sampleTime);
                }
                else
                {
                    dust[sampleTime] = musicScroll.ratioPosition(this.transform.position.y, GetComponent<RectTransform>().rect.height);
                }
                // The cursor only advances on every other pass, so each time step is sampled over
                // two frames: with cursor 1.05 and step 0.05, one frame stores 1.10 without an
                // image, and the next overwrites 1.10 with the newer height, draws its image and
                // moves the cursor to 1.10.
                if (oneDustOnTwo)
                {
                    Image dustImage = Instantiate(prefabDustImage);
                    dustImage.transform.SetParent(uiInterface.DustZone.transform);
                    dustImage.gameObject.tag = "Dust";
                    dustImage.transform.position = new Vector3(0, this.transform.position.y, 0);
                    dustImage.GetComponent<RectTransform>().localPosition = new Vector3(posX, dustImage.GetComponent<RectTransform>().localPosition.y, 0);
                    previousAddedDustTime = sampleTime;
                }
                oneDustOnTwo = !oneDustOnTwo;
            }
        }
        else if (deletingDustMode && uiInterface.isInPreview())
        {
            if (previousAddedDustTime + dustCaptationFrequencySec <= musicPlayer.time)
            {
                // Deleting mode walks the same cursor and clears the span (previous, sample] on
                // each frame that it catches up.
                float sampleTime = previousAddedDustTime + dustCaptationFrequencySec;
                deleteDustTimeInterval(previousAddedDustTime, sampleTime);
                previousAddedDustTime = sampleTime;
            }
        }

        // A goal of 0 means no target; beginDrag and drag set it, and moving or endDrag reset it
        // to 0.
        if (goal != 0)
        {
            moving();
        }
    }

    public void addDust(Event e, bool display = true)
    {
        // Keys must be unique, so a duplicate time is moved on by 1 ms until it is free.
        if (dust.ContainsKey(e.getTime() / 1000f))
        {
            float time = e.getTime() / 1000f + 0.001f;
            while (dust.ContainsKey(time))
                time += 0.001f;
            dust.Add(time, e.getZone());
        }
        else
        {
            // Event times are in milliseconds; dividing by 1000 keys them in seconds like the
            // captured samples, so 1500 becomes 1.5.
            dust.Add(e.getTime() / 1000f, e.getZone());
        }
        if (display)
        {
            Image dustImage = Instantiate(prefabDustImage);
            dustImage.transform.SetParent(uiInterface.DustZone.transform, false);
            dustImage.gameObject.tag = "Dust";
            dustImage.transform.position = new Vector3(0, musicScroll.zonePositionF(e.getZone(), GetComponent<RectTransform>().rect.height), 0);
            dustImage.GetComponent<RectTransform>().localPosition = new Vector3(musicScroll.getXPositionByTime(e.getTime() / 1000f), dustImage.GetComponent<RectTransform>().localPosition.y, 0);
        }
    }

    private void moving()
    {
        float speed = 0;
        float height = musicScroll.data.rect.height;
        float diff = Mathf.Abs(goal - transform.position.y);

        // Farther than 15 units away, the handle moves at the data height per second; between 5
        // and 15 units, at a fifth of that; within 5 units it snaps to the goal and clears it. For
        // example, a height of 200 and a distance of 40 give 200 per second, scaled by the frame
        // time.
        if (diff > 5f)
        {
            if (diff < 15f)
            {
                speed = goal < transform.position.y ? -(height * 0.2f) : (height * 0.2f);
            }
            else
            {
                speed = goal < transform.position.y ? -height : height;
            }
        }
        else
        {
            transform.position = new Vector3(transform.position.x, goal, transform.position.z);
            speed = 0;
            goal = 0;
        }

        speed = Mathf.Clamp(speed, -height, height);

        transform.Translate(0, speed * Time.deltaTime, 0);
    }

    private void deleteDustTimeInterval(float beg, float end)
    {
        // Keys are collected first so the dictionary is not modified while its keys are
        // enumerated; matched samples keep their key and get the value -1 instead of being
        // removed.
        List<float> toDelete = new List<float>();
        foreach (float key in dust.Keys)
        {
            if (key > beg && key <= end)
            {
                toDelete.Add(key);
            }
        }
        foreach (float t in toDelete)
        {
            dust[t] = -1;
        }
        GameObject[] go = GameObject.FindGameObjectsWithTag("Dust");
        float xMin = musicScroll.getXPositionByTime(beg);
        float xMax = musicScroll.getXPositionByTime(end);
        // Images are matched by x position within the interval's span, with both ends included;
        // DestroyImmediate removes them at once, so a later tag search in the same frame no longer
        // finds them.
        foreach (GameObject g in go)
        {
            if (g.transform.localPosition.x >= xMin && g.transform.localPosition.x <= xMax)
            {
                DestroyImmediate(g);
            }
        }
    }

    public void switchAddingDustMode()
    {
        if (addingDustMode)
        {
            addingDustMode = false;
            deletingDustMode = false;
            playBar.color = baseColor;

            // A copy is logged because createdDust is cleared when adding mode starts again.
            uiInterface.addAction(new CreatorAction(new List<float>(createdDust)));

            GetComponent<Image>().color = Color.white;
            arrowUp.color = Color.white;
            arrowDown.color = Color.white;
        }
        else
        {
            // Starting 0.05 s back makes the first sample land on the current time when the step
            // is the default 0.05; for example, a time of 10.0 gives a cursor of 9.95 and a first
            // sample at 10.0.
            previousAddedDustTime = musicPlayer.time - 0.05f;
            addingDustMode = true;
            deletingDustMode = false;
            playBar.color = Color.yellow;
            createdDust.Clear();

            GetComponent<Image>().color = Color.yellow;
            arrowUp.color = Color.yellow;
            arrowDown.color = Color.yellow;
        }
    }

    public void switchDeletingDustMode()
    {
        if (deletingDustMode)
        {
            addingDustMode = false;
            deletingDustMode = false;
            playBar.color = baseColor;

            GetComponent<Image>().color = Color.white;
            arrowUp.color = Color.white;
            arrowDown.color = Color.white;
        }
        else
        {
            previousAddedDustTime = musicPlayer.time - 0.05f;
            addingDustMode = false;
            deletingDustMode = true;
            playBar.color = Color.red;

            GetComponent<Image>().color = Color.red;
            arrowUp.color = Color.red;
            arrowDown.color = Color.red;
        }
    }

    public Dictionary<float, float> getDust()
    {
        return dust;
    }

    public void beginDrag()
    {
        goal = Input.mousePosition.y;
    }

    public void drag()
    {
        // Mouse y is accepted only inside the waveform's real data band, centred on musicScroll;
        // outside it, the previous goal is kept.
        float botMin = musicScroll.transform.position.y - musicScroll.getRealDataHeight() * 0.5f;
        float topMax = musicScroll.transform.position.y + musicScroll.getRealDataHeight() * 0.5f;

        if (Input.mousePosition.y >= botMin && Input.mousePosition.y <= topMax)
            goal = Input.mousePosition.y;
    }

    public void endDrag()
    {
        goal = 0;
    }
}
