/// <summary>
/// One event of a track: its type (star, dust, obstacleBack, obstacleFront, obstacleSide), its time in
/// ms and its zone.
/// </summary>
public class Event
{
    private string type;
    private int time;
    private float zone;

    public Event(string type, int timeMs, float zone)
    {
        this.type = type;
        this.time = timeMs;
        this.zone = zone;
    }

    public Event(Event e) : this(e.type, e.time, e.zone)
    {
    }

    public int getTime()
    {
        return time;
    }

    public float getZone()
    {
        return zone;
    }

    public string getType()
    {
        return type;
    }
}
