using UnityEngine;

/// <summary>
/// The track's waveform: x follows time at pixelsPerSecond, and a world y inside it is a zone from 0
/// (bottom) to 1 (top) for a cursor of the given height, whose centre stays half its height inside.
/// </summary>
public class SoundWaveform : MonoBehaviour
{
    public RectTransform data;
    public float pixelsPerSecond = 100f;

    public float getXPositionByTime(float time)
    {
        return time * pixelsPerSecond;
    }

    public float getRealDataHeight()
    {
        return data.rect.height;
    }

    public float ratioPosition(float y, float cursorHeight)
    {
        return Mathf.Clamp((y - bottom(cursorHeight)) / (getRealDataHeight() - cursorHeight), 0f, 1f);
    }

    public float zonePositionF(float zone, float cursorHeight)
    {
        return bottom(cursorHeight) + zone * (getRealDataHeight() - cursorHeight);
    }

    private float bottom(float cursorHeight)
    {
        return transform.position.y - getRealDataHeight() * 0.5f + cursorHeight * 0.5f;
    }
}
