/// <summary>
/// A track of the library, by its .seq file in persistentDataPath.
/// </summary>
public class Playtrack
{
    private string seqFile;
    private bool inDataBase;

    public Playtrack(string seqFile) : this(seqFile, false)
    {
    }

    /// <summary>
    /// inDataBase is true for a track that came from the online catalogue.
    /// </summary>
    public Playtrack(string seqFile, bool inDataBase)
    {
        this.seqFile = seqFile;
        this.inDataBase = inDataBase;
    }

    public string getSEQFile()
    {
        return seqFile;
    }

    public void setSEQFile(string f)
    {
        seqFile = f;
    }

    public bool isInDataBase()
    {
        return inDataBase;
    }
}
