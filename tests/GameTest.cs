using System;
using System.IO;
using Play;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game through Play's host and scenes, with saves in a file of its own.</summary>
public abstract class GameTest : IDisposable
{
    readonly string prefs = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
    protected Host host;

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", prefs);
        Engine.Reset();
    }

    public void Dispose() => File.Delete(prefs);

    /// <summary>Starts the program again: the world is cleared and saves are read from the file.</summary>
    protected void Start(string scene = "Main")
    {
        host = new Host();
        host.Start(scene);
    }

    protected void Do(params string[] commands)
    {
        foreach (var c in commands) host.Run(c);
    }

    protected static GameObject Go(string name) => Engine.Named(name);
    protected static T Get<T>(string name) where T : Component => Go(name).GetComponent<T>();
    protected static Vector3 Pos(string name) => Go(name).transform.position;
    protected static bool Active(string name) => Go(name) != null && Go(name).activeInHierarchy;
    protected static IngameController Ingame => UnityEngine.Object.FindObjectOfType<IngameController>();

    protected static void SaveSlot1(int level, int souls, params string[] stages) =>
        SaveManager.Save(0, new PlayerData("Iris", level, souls, stages.Length == 8 ? stages : new[] { "000", "000", "000", "000", "000", "000", "000", "000" }));

    /// <summary>A new game in slot 1, then Stage1.</summary>
    protected void PlayStage1()
    {
        Start();
        Do("click startBtn", "click saveSlot1", "click startPopupStartBtn", "click st1Btn");
    }

    protected static int Count(string name)
    {
        int n = 0;
        foreach (var g in UnityEngine.Object.FindObjectsOfType<GameObject>()) if (g.name == name) n++;
        return n;
    }
}
