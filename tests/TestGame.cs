/*
 * Gives each test a freshly booted game. Start clears the host, the loader and resource caches and
 * two singletons, points every path setting into a new temporary folder, boots the example host
 * and runs one frame. Frames then advances the host by fixed time steps. Lua runs code in the
 * LuaManager's Lua environment, read through reflection.
 */
using System;
using System.IO;
using System.Reflection;
using Framework;
using Game;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Test classes marked Game share this collection; with the assembly setting above, no tests run in
/// parallel, since they share static game state.
/// </summary>
[CollectionDefinition("Game", DisableParallelization = true)]
public class GameCollection
{
}

/// <summary>Starts the game as example/ does, in a fresh world with its folders in a new temporary folder.</summary>
public static class TestGame
{
    public static string Start()
    {
        Host.Reset();
        LoaderCache.RemoveAllLoaders();
        ResCache.RemoveAllResources();
        foreach (var type in new[] { typeof(Singleton<ResManager>), typeof(Singleton<LuaTouchManager>) })
        {
            // Clearing the private static _instance lets the next access build a new singleton
            // instead of reusing one bound to the previous test's world.
            type.GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        }
        var dir = TempDir();
        Application.persistentDataPath = dir + "/persistent";
        Application.streamingAssetsPath = dir + "/streaming";
        PathConfig.AppCache = $"{Application.persistentDataPath}/AppCache";
        // {0} and {1} are filled by PathConfig.SetupPath; with AppCache and version 1.0, LocalPath
        // becomes AppCache/1.0.
        PathConfig.LocalPath = "{0}/{1}";
        PathConfig.LocalResPath = "{0}/{1}/Res";
        PathConfig.LocalProgramPath = "{0}/{1}/Lua";
        PathConfig.LocalFileUrl = "file:///{0}/{1}";
        PathConfig.AppResPath = $"{Application.streamingAssetsPath}/Res";
        PathConfig.LocalSharePath = Application.persistentDataPath;
        PathConfig.LocalShareResPath = $"{Application.persistentDataPath}/Res";
        PathConfig.LocalShareProgramPath = $"{Application.persistentDataPath}/Lua";
        PathConfig.LocalShareAddonProgramPath = $"{Application.persistentDataPath}/AddonLua";
        PathConfig.LocalShareFileUrl = $"file:///{Application.persistentDataPath}";
        PathConfig.AppFileUrl = Application.streamingAssetsPath;
        ExampleHost.Boot();
        // One frame runs so that work deferred to the first frame has happened before Start
        // returns.
        Host.Frame();
        return dir;
    }

    public static void Frames(int n, float dt = 1f / 60f)
    {
        for (var i = 0; i < n; i++)
        {
            // Each call advances the game one frame of dt seconds; the default is one sixtieth.
            Host.Frame(dt);
        }
    }

    /// <summary>Runs Lua text in the started game's LuaManager environment.</summary>
    public static object[] Lua(string code)
    {
        var env = (XLua.LuaEnv)typeof(LuaManager).GetField("_luaEnv", BindingFlags.Instance | BindingFlags.NonPublic)
            .GetValue(LuaManager.Instance);
        return env.DoString(code);
    }

    public static string TempDir()
    {
        // The GUID in N form makes each folder name unique.
        var dir = Path.Combine(Path.GetTempPath(), "program-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }
}
