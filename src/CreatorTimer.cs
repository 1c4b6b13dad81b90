/*
 * Shows the music time that matches the scrollbar position, in a panel that is visible while the
 * scrollbar is held.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreatorTimer : MonoBehaviour
{

    public AudioSource music;
    public Scrollbar scrollbar;
    public GameObject panel;

    private Text timerText;
    void Awake()
    {
        timerText = GetComponent<Text>();
    }

    public void onDown()
    {
        panel.SetActive(true);
        updateTimer();
    }

    public void onValueChanged()
    {
        if (panel.activeInHierarchy)
        {
            updateTimer();
        }
    }

    public void onUp()
    {
        panel.SetActive(false);
    }

    private void updateTimer()
    {
        // The scrollbar value scales the clip length: 200 s at 0.5 gives 100 s, shown as 1:40.
        // Seconds below 10 get a leading zero and minutes get none.
        float sec = Mathf.Floor(music.clip.length * scrollbar.value);
        float min = 0;
        while (sec >= 60)
        {
            min++;
            sec -= 60;
        }
        timerText.text = min.ToString() + ":" + (sec < 10 ? "0" + sec.ToString() : sec.ToString());
    }
}
