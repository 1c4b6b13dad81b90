/*
 * Loads sequence lines into a header map and an event list, counts the events by type, and writes
 * both back out. readSEQ adds to the events already held and overwrites header keys it meets
 * again, so a fresh instance is needed for a clean load.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

public class SequenceInfo
{
    public int totalStar;
    public int obstacleBack;
    public int obstacleFront;
    public int obstacleSide;
}

/// <summary>
/// Reads and writes a .seq: UTF-8 text, header lines "#Key=Value" (split at the first '='), then one
/// event a line "type;timeMs;zone", numbers in the invariant culture.
/// </summary>
public class SequenceParser
{
    private Dictionary<string, string> header = new Dictionary<string, string>();
    public List<Event> events = new List<Event>();

    public void readSEQ(string path)
    {
        foreach (string line in File.ReadAllLines(path))
        {
            int eq = line.IndexOf('=');
            if (line.StartsWith("#"))
            {
                // Only the first '=' splits, so "#Title=Song=2" gives the key "Title" and the
                // value "Song=2"; a '#' line with no '=' is dropped.
                if (eq > 0)
                {
                    header[line.Substring(1, eq - 1)] = line.Substring(eq + 1);
                }
            }
            else if (line.Trim().Length > 0)
            {
                // Fields past the third are ignored; fewer than three throws
                // IndexOutOfRangeException, and a non-numeric time or zone throws FormatException,
                // which ends the read with the earlier lines already kept.
                string[] parts = line.Split(';');
                events.Add(new Event(parts[0], int.Parse(parts[1], CultureInfo.InvariantCulture), float.Parse(parts[2], CultureInfo.InvariantCulture)));
            }
        }
    }

    public SequenceInfo GetInfo()
    {
        SequenceInfo si = new SequenceInfo();
        // Types match exactly and case-sensitively, so any other type counts in none of the four
        // totals.
        si.totalStar = events.Count(e => e.getType() == "star");
        si.obstacleBack = events.Count(e => e.getType() == "obstacleBack");
        si.obstacleFront = events.Count(e => e.getType() == "obstacleFront");
        si.obstacleSide = events.Count(e => e.getType() == "obstacleSide");
        return si;
    }

    public string GetHeaderOrValue(string key, string fallback)
    {
        string value;
        return header.TryGetValue(key, out value) ? value : fallback;
    }

    public Dictionary<string, string> getHeaderData()
    {
        // Returns the live dictionary, so a caller's changes show up in later writes.
        return header;
    }

    public void addHeaderEntry(string key, string value)
    {
        header[key] = value;
    }

    public void writeToFile(string path)
    {
        // Header lines go first, then the events in list order; a key holding '=' does not read
        // back the same, as "a=b" with value "c" returns as key "a" with value "b=c".
        IEnumerable<string> lines = header.Select(h => "#" + h.Key + "=" + h.Value)
            .Concat(events.Select(e => e.getType() + ";" + e.getTime().ToString(CultureInfo.InvariantCulture) + ";" + e.getZone().ToString(CultureInfo.InvariantCulture)));
        File.WriteAllLines(path, lines);
    }
}
