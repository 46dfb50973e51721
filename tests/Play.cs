using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The engine stand-in keeps its objects in static state: one run at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts a run the way the README does (GameSession, as the host's console loop), on a save folder of its own.
/// </summary>
public static class Play
{
    /// <summary>A new player's first start: an empty save.</summary>
    public static GameSession New(int seed = 1)
    {
        return GameSession.Start(NewSaveDir(), seed);
    }

    /// <summary>
    /// A returning player past the tutorial, with these save keys (int, float or string) written first;
    /// then the title's Start goes on into GameScene.
    /// </summary>
    public static GameSession InGame(int seed = 1, params (string key, object value)[] keys)
    {
        GameSession s = Returning(seed, keys);
        s.Do("tap Normal");
        s.Do("tap Start");
        s.Do("wait 2");
        return s;
    }

    /// <summary>
    /// Carries out a command; "call Type.Method [ARG]" is the test's own call of a public method of the scene's live
    /// component (an event raised, a result reached directly), which no control on screen reaches.
    /// </summary>
    public static string Do(GameSession s, string command)
    {
        if (!command.StartsWith("call "))
        {
            return s.Do(command);
        }
        // The scene's first frame runs before any input, as in the session.
        s.Do("scene");
        string[] a = command.Substring(5).Split(' ', 2);
        int dot = a[0].LastIndexOf('.');
        System.Type type = typeof(PlayerData).Assembly.GetType(a[0].Substring(0, dot));
        MethodInfo m = type.GetMethods().First(x => x.Name == a[0].Substring(dot + 1) && x.GetParameters().Length == a.Length - 1);
        Component target = EngineHost.AllObjects().Where(o => o.activeInHierarchy).Select(o => o.GetComponent(type)).First(c => c != null);
        m.Invoke(target, a.Skip(1).Select(arg => GameSession.Parse(arg, m.GetParameters()[0].ParameterType)).ToArray());
        return s.Do("wait 0.1");
    }

    /// <summary>A returning player past the tutorial, at the title.</summary>
    public static GameSession Returning(int seed = 1, params (string key, object value)[] keys)
    {
        string dir = NewSaveDir();
        EngineHost.PersistentDataPath = dir;
        var all = new List<(string, object)>
        {
            ("PlayerData.IsFirstBoot", 0),
            ("PlayerData.PlayerName", "Hero"),
            ("TutorialController.Phase", 20),
            ("TutorialController.IsPassed", 1),
        };
        all.AddRange(keys);
        foreach (var (key, value) in all)
        {
            if (value is int i) PreviewLabs.PlayerPrefs.SetInt(key, i);
            else if (value is float f) PreviewLabs.PlayerPrefs.SetFloat(key, f);
            else PreviewLabs.PlayerPrefs.SetString(key, (string)value);
        }
        PreviewLabs.PlayerPrefs.Save();
        return GameSession.Start(dir, seed);
    }

    public static string NewSaveDir()
    {
        string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }
}
