/*
 * Base of every test class: the constructor gives each test a new engine and data folder and puts
 * static settings back, and the helpers drive the engine one frame at a time. Run advances
 * UnityHost.Frame, while Load and Send follow their action with a tenth of a second of frames, so
 * scripts react before any assertion. The engine's state is static and shared, so the assembly
 * attribute runs the tests one after another.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts each test on a fresh engine, an empty data folder and the desktop build in English,
/// with the example's scenes.
/// </summary>
public abstract class GameTest
{
    static readonly FieldInfo[] platformFields = typeof(Platform).GetFields();
    /// <summary>
    /// Snapshot of every Platform field, taken before any test changes one. The constructor copies
    /// it back, so a flag a test toggles does not leak into the next.
    /// </summary>
    static readonly object[] desktop = platformFields.Select(f => f.GetValue(null)).ToArray();

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", Directory.CreateTempSubdirectory().FullName);
        // Unset here because the update-notice test sets it.
        Environment.SetEnvironmentVariable("CONFIG_SERVER_URL", null);
        UnityHost.Reset();
        Scenes.Register();
        for (int i = 0; i < platformFields.Length; i++)
            platformFields[i].SetValue(null, desktop[i]);
        Trl.SetLanguage("EN");
        // StartGameWaitsForTheCloudLoginAndAStartedLoad sets this true, so each test starts with
        // it false.
        CloudSave_Controller.Instance.loggingIn = false;
    }

    protected static void Run(float seconds)
    {
        // Runs frames until t reaches seconds, so Run(0.1f) gives about five frames and Run(0)
        // gives none.
        for (float t = 0; t < seconds; t += UnityHost.frameTime)
            UnityHost.Frame();
    }

    protected static void Load(string level)
    {
        Application.LoadLevel(level);
        Run(0.1f);
    }

    protected static string Text(string name) => GameObject.Find(name).GetComponent<TextMesh>().text;

    protected static void Send(string name, string message, object value = null)
    {
        GameObject.Find(name).SendMessage(message, value);
        Run(0.1f);
    }

    /// <summary>What the game prints while the action runs.</summary>
    protected static string Log(Action action)
    {
        // Debug.Log writes through Console.WriteLine, so swapping Console.Out captures it; finally
        // restores the console even when the action throws.
        TextWriter console = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        return log.ToString();
    }

    /// <summary>The texts of the shown objects of that name.</summary>
    protected static string[] Texts(string name) => Resources.FindObjectsOfTypeAll(typeof(TextMesh)).Cast<TextMesh>()
        .Where(t => t.name == name && t.gameObject.activeInHierarchy).Select(t => t.text).ToArray();

    /// <summary>
    /// Save file the game writes in the data folder; tests prepare and read it directly.
    /// </summary>
    protected static string SavePath => Path.Combine(Application.persistentDataPath, "save.txt");
}
