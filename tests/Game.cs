// The harness the tests share: a fresh engine with its own data folder and the player's levels, level 0 loaded;
// frames run until a condition holds; commands typed as at the player's prompt.
using System;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using UnityEngine;

public static class Game
{
    public static Shell shell;
    public static readonly StringWriter output = new StringWriter();

    /// A fresh engine (no objects, settings or input), a fresh persistentDataPath, the log kept quiet, level 0 loaded.
    public static void Start()
    {
        string dir = Path.Combine(Path.GetTempPath(), "simtest-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable(Application.DataPathSetting, dir);
        EngineHost.Reset();
        Debug.echo = false;
        Levels.Register();
        EngineHost.LoadLevelNow(0);
        output.GetStringBuilder().Clear();
        shell = new Shell(output);
    }

    /// Runs frames (letting the loading thread work between them) until the condition holds; false if it never does.
    public static bool RunUntil(Func<bool> condition, int maxFrames = 2000)
    {
        for (int i = 0; i < maxFrames; i++)
        {
            if (condition()) return true;
            EngineHost.Frame();
            Thread.Sleep(1);
        }
        return condition();
    }

    /// Starts the game and runs it to the main menu (level 1, its menu built); false if it never gets there.
    public static bool ToMainMenu()
    {
        Start();
        return RunUntil(() => EngineHost.loadedLevel == 1 && Screen().Contains("Start"));
    }

    /// Runs a command as typed at the player's prompt.
    public static void Do(string command) => shell.Run(command);

    public static string Screen() => Shell.ScreenText();

    /// A file of the tests' data folder (tests/data).
    public static string Data(string name, [CallerFilePath] string here = "") => Path.Combine(Path.GetDirectoryName(here), "data", name);

    /// Runs the action as on a device whose numbers have a decimal comma (and a dot between thousands).
    public static void InCommaLocale(Action action)
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        var comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
        comma.NumberFormat.NumberDecimalSeparator = ",";
        comma.NumberFormat.NumberGroupSeparator = ".";
        CultureInfo.CurrentCulture = comma;
        try { action(); }
        finally { CultureInfo.CurrentCulture = culture; }
    }
}
