using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from a reset engine and its own save folder.
public abstract class GameTest
{
    protected GameTest()
    {
        Engine.Reset();
        Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
    }

    // Registers a scene with its objects, loads it and runs its first frame.
    protected static void LoadScene(string path, int buildIndex, Action build)
    {
        Engine.RegisterScene(path, buildIndex, build);
        SceneManager.LoadScene(path);
        Engine.RunFrames(2);
    }

    protected static T Add<T>(string name, Vector2 position) where T : Component, new()
    {
        var o = new GameObject(name);
        o.transform.position = position;
        return o.AddComponent<T>();
    }
}
