// The start: registers the levels, loads level 0 and runs the game by the commands typed on standard input
// (help lists them); the game's log is printed as it goes. End of input quits.
using System;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        Levels.Register();
        EngineHost.LoadLevelNow(0);
        var shell = new Shell(Console.Out);
        shell.Frames(1);
        Console.WriteLine("type commands (help lists them)");
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (!shell.Run(line))
                break;
        }
        PlayerPrefs.Save();
    }
}
