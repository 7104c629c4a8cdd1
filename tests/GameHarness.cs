using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Starts the game as the host does, on one thread that stays the game's main thread for every test
/// (ThreadsManager names the first thread that calls it "main"), with fresh statics and a fresh data folder.
/// </summary>
public static class GameHarness
{
    static readonly BlockingCollection<Action> work = new BlockingCollection<Action>();

    static GameHarness()
    {
        new Thread(() => { foreach (Action a in work.GetConsumingEnumerable()) a(); }) { IsBackground = true }.Start();
    }

    /// <summary>Runs the action on the game's main thread and rethrows what it threw.</summary>
    public static void Run(Action action)
    {
        Exception error = null;
        using (var done = new ManualResetEventSlim())
        {
            work.Add(() => { try { action(); } catch (Exception e) { error = e; } done.Set(); });
            done.Wait();
        }
        if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
    }

    /// <summary>A new launch of the game: statics as a new process has them, the data folder kept or new.</summary>
    public static void Launch(string dataPath = null)
    {
        dataPath = dataPath ?? NewDataFolder();
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", dataPath);
        ResetStatics(typeof(MainMenu).Assembly);
        Engine.Reset();
        Scenes.RegisterAll();
        SceneManager.LoadScene(0);
        Engine.Frames(2);
    }

    /// <summary>Creates a new world of that size from the menu, as a player does, and waits until play starts.</summary>
    public static void NewWorld(int size = 0, string dataPath = null)
    {
        Launch(dataPath);
        ClickButton(LanguageSet.GetText(EnumWords.Play));
        ClickButton(LanguageSet.GetText(EnumWords.New));
        ClickButton(LanguageSet.GetText(size == 0 ? EnumWords.Small : size == 1 ? EnumWords.Medium : EnumWords.Large));
        ClickButton(LanguageSet.GetText(EnumWords.Create));
        WaitForPlay();
    }

    /// <summary>Runs frames until the world has loaded and play runs, then closes the first-play help.</summary>
    public static void WaitForPlay()
    {
        WaitUntil(() => CharacterInputController.state == CharacterInputController.GameState.running);
        if (HelpGUI.showHelp) ClickButton("Close");
    }

    public static void WaitUntil(Func<bool> condition, int seconds = 60)
    {
        var watch = System.Diagnostics.Stopwatch.StartNew();
        while (!condition())
        {
            if (watch.Elapsed.TotalSeconds > seconds) throw new TimeoutException("the game did not get there in time");
            Engine.Frame();
            Thread.Sleep(0);
        }
    }

    public static string NewDataFolder()
    {
        string path = Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(path);
        return path;
    }

    static List<(FieldInfo field, object value)> initialStatics;

    /// <summary>
    /// Puts every static field of the game back to the value it had before the first launch
    /// (collections copied afresh), as a new process would have it.
    /// </summary>
    static void ResetStatics(Assembly assembly)
    {
        if (initialStatics == null)
        {
            initialStatics = new List<(FieldInfo, object)>();
            foreach (Type type in assembly.GetTypes().Where(t => !t.IsGenericTypeDefinition))
            {
                RuntimeHelpers.RunClassConstructor(type.TypeHandle);
                foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsLiteral && !f.IsInitOnly) initialStatics.Add((f, Copy(f.GetValue(null))));
                }
            }
        }
        foreach ((FieldInfo field, object value) in initialStatics) field.SetValue(null, Copy(value));
    }

    static object Copy(object value)
    {
        if (value is Array array) return array.Clone();
        if (value is ICollection && value.GetType().IsGenericType) return Activator.CreateInstance(value.GetType(), value);
        return value;
    }

    /// <summary>Clicks the first button drawn with this text in the last frame, at its centre.</summary>
    public static void ClickButton(string text)
    {
        GUI.DrawnItem item = GUI.Drawn.First(d => d.Kind == "button" && d.Text == text);
        InputDevice.Click(item.ScreenRect.x + item.ScreenRect.width / 2, item.ScreenRect.y + item.ScreenRect.height / 2);
        Engine.Frames(2);
    }

    public static bool Shows(string text)
    {
        return GUI.Drawn.Any(d => d.Text == text);
    }

    public static void Key(KeyCode key)
    {
        InputDevice.KeyDown(key);
        Engine.Frame();
        InputDevice.KeyUp(key);
        Engine.Frame();
    }
}
