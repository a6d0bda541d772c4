using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using UnityEngine;
using Xunit;

[CollectionDefinition("engine", DisableParallelization = true)]
public class EngineCollection
{
}

/// <summary>
/// Builds the start's scene afresh on an empty PlayerPrefs file of this test run.
/// </summary>
public static class TestScene
{
    [ModuleInitializer]
    internal static void Init()
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", Path.Combine(Path.GetTempPath(), "durak-tests-" + Environment.ProcessId + ".json"));
        Environment.SetEnvironmentVariable("DEBUG_LOG", "0");
    }

    public static GameObject Start(bool keepPrefs = false)
    {
        EngineLoop.Reset();
        if (keepPrefs)
        {
            PlayerPrefs.Reload();
        }
        else
        {
            PlayerPrefs.DeleteAll();
        }
        GameObject root = Scene.Build();
        EngineLoop.Run(0.5f);
        return root;
    }

    public static string Cmd(string line)
    {
        return Commands.Run(line);
    }

    // Frames with a little real time between them, for the server's answers, until done.
    public static void Until(Func<bool> done)
    {
        for (int i = 0; i < 1000 && !done(); i++)
        {
            EngineLoop.Frame(0.05f);
            Thread.Sleep(5);
        }
        Assert.True(done());
    }
}
