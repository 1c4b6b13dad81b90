using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in's state is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts on a reset engine with an empty data folder, as a first start.</summary>
public abstract class GameTest : IDisposable
{
    protected readonly string data = Directory.CreateTempSubdirectory("game-test").FullName;
    readonly StringWriter output = new StringWriter();
    readonly TextWriter console = Console.Out;

    protected GameTest()
    {
        Console.SetOut(output);
        Restart();
    }

    /// <summary>What the program does on a start: a fresh engine on the same data folder.</summary>
    protected void Restart()
    {
        Frame.Reset();
        Application.persistentDataPath = data;
        Application.temporaryCachePath = Path.Combine(data, "cache");
        Directory.SetCurrentDirectory(data);
        PlayerPrefsSerializer.prefs = new PlayerPrefsSerializer.SaveDataMergePreference();
        PlayerPrefsSerializer.InitData();
    }

    /// <summary>What the stand-ins and scripts printed so far.</summary>
    protected string Printed { get { return output.ToString(); } }

    protected static GameObject Obj(string name)
    {
        return Program.Find(name);
    }

    protected static T Get<T>(string name)
    {
        return Obj(name).GetComponent<T>();
    }

    public virtual void Dispose()
    {
        Console.SetOut(console);
        Directory.SetCurrentDirectory(Path.GetTempPath());
        Directory.Delete(data, true);
    }
}
