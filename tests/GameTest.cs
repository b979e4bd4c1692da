using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is static: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the game afresh: a new engine, new settings folder and the game's statics reset.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected GameTest()
    {
        EngineHost.Reset(null, typeof(BuilderManager).Assembly);
    }

    public void Dispose()
    {
        try { Directory.Delete(EngineHost.DataFolder, true); } catch (IOException) { }
    }

    /// <summary>A new object in the active scene with one component.</summary>
    protected static T Make<T>(string name = null) where T : Component
    {
        return new GameObject(name ?? typeof(T).Name).AddComponent<T>();
    }
}
