using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts each test on a fresh engine and an empty data folder, with the example's scenes.</summary>
public abstract class GameTest
{
    protected GameTest()
    {
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", Directory.CreateTempSubdirectory().FullName);
        UnityHost.Reset();
        Scenes.Register();
    }

    protected static void Run(float seconds)
    {
        for (float t = 0; t < seconds; t += UnityHost.frameTime)
            UnityHost.Frame();
    }
}
