using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// The engine stand-in is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test launches the example's scene against its own ranking server, with no saved prefs.
/// </summary>
public abstract class SceneTest : IDisposable
{
    protected readonly RankingServer Server = new RankingServer(Scene.FreePort());
    protected Scene Scene;

    protected SceneTest() => PlayerPrefs.DeleteAll();

    /// <summary>Builds the scene, then runs the first frame, or the frames asked for.</summary>
    protected Scene Launch(int frames = 1)
    {
        Engine.Reset();
        Scene = new Scene(Server.Url);
        Frames(frames);
        return Scene;
    }

    protected static void Frames(int count)
    {
        for (int i = 0; i < count; i++) Engine.Frame();
    }

    /// <summary>What the device, the page and the log were told while the action ran.</summary>
    protected static string Printed(Action action)
    {
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try { action(); }
        finally { Console.SetOut(console); }
        return output.ToString();
    }

    /// <summary>A script's private state that no object of the scene shows, such as its pools.</summary>
    protected static T Private<T>(object script, string field) =>
        (T)script.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(script);

    protected static void Send(Component target, string message, object value = null) => target.gameObject.SendMessage(message, value);

    /// <summary>The game-over screen's Retry button, then the frames until the menu is back.</summary>
    protected void Retry()
    {
        Send(Scene.GameManager, "Retry");
        Frames(35);
    }

    protected static Color Invert(Color c) => new Color(1f - c.r, 1f - c.g, 1f - c.b);

    public void Dispose() => Server.Dispose();
}
