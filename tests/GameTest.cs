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

    protected static void Seconds(float seconds) => Engine.RunFrames((int)Math.Round(seconds / 0.02f));

    // The global object, made on first use, brings the sound manager with it.
    protected static SoundManager Sound()
    {
        Assert.NotNull(GameGlobal.instance);
        return SoundManager.instance;
    }

    protected static T Add<T>(string name, Vector2 position = default) where T : Component, new()
    {
        var o = new GameObject(name);
        o.transform.position = position;
        return o.AddComponent<T>();
    }
}
