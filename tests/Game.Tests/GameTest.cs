using System;
using System.IO;
using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Base of every test class: its own data folder, and a fresh engine started at the given scene.
public abstract class GameTest : IDisposable
{
    protected readonly string dataFolder;

    protected GameTest()
    {
        dataFolder = Path.Combine(Path.GetTempPath(), "GameTests", GetType().Name + "_" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dataFolder);
        Environment.SetEnvironmentVariable("GAME_DATA", dataFolder);
        Directory.SetCurrentDirectory(dataFolder);
    }

    protected void Start(string scene) { GameHost.Start(scene); }
    protected void Frames(int count) { GameHost.Frames(count); }

    public virtual void Dispose()
    {
        EngineLoop.ResetAll();
        Time.timeScale = 1f;
    }
}
