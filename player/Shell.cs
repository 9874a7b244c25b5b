// The player's typed commands, one a line: they advance frames and feed the engine's input (buttons, fields,
// sliders, keys, axes, touches), print what the screen shows, and quit.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Turns each typed line into engine actions: Run splits off the command word and Command
/// dispatches it, and every command that feeds input then advances frames through Frames so the
/// game reacts before the next line is read. uGUI widgets are found as components, IMGUI widgets
/// through GUI.Drawn and the GUI queue methods. WidgetName lets a widget be named by its parent
/// object. The level field is the only state kept between commands: Frames compares it with
/// EngineHost.loadedLevel after each frame and prints a line when the level changes.
/// </summary>
public class Shell
{
    readonly TextWriter output;
    /// <summary>
    /// Starts at -1 so the first frame after Main loads level 0 prints that level as loaded.
    /// </summary>
    int level = -1;

    public const string Help =
        "frames [N]          advance N frames (1/60 s each; default 1)\n" +
        "wait SECONDS        advance frames for that long, at the speed of the clock\n" +
        "click LABEL|NAME    press a button by its label or object name (uGUI or IMGUI)\n" +
        "type [#N] TEXT      type into the first (or N-th) input field\n" +
        "slider NAME|#N V    move a slider (uGUI by object name, IMGUI by index) to V\n" +
        "key KEY             press and release a key (escape, k, l, ...)\n" +
        "axis NAME V         set an input axis (-1..1), e.g. Throttle1NG 0.5\n" +
        "touch ID X Y        touch (or move) finger ID at screen pixel X,Y\n" +
        "release ID          lift finger ID\n" +
        "screen              print the level, texts, buttons, sliders, fields, pictures and cameras on screen\n" +
        "help                this list\n" +
        "quit                leave";

    public Shell(TextWriter output)
    {
        this.output = output;
    }

    /// Runs one command line; false once the game is to end.
    public bool Run(string line)
    {
        // A null separator splits on whitespace, and the count of 2 keeps the rest of the line as
        // one argument: "type hello world" gives "type" and "hello world". Lines starting with #
        // are ignored.
        string[] w = line.Trim().Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0 || w[0].StartsWith("#"))
            return true;
        // Only format, index and overflow errors are caught. For example "axis Throttle1NG" with
        // no value reads a[1] out of range and prints the bad-arguments line; other exceptions are
        // not caught.
        try
        {
            Command(w[0].ToLowerInvariant(), w.Length > 1 ? w[1].Trim() : "");
        }
        catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is OverflowException)
        {
            output.WriteLine("bad arguments for '" + w[0] + "' (help lists the commands)");
        }
        // Main's read loop ends once this returns false, that is once EngineHost.quitRequested is
        // set after the command ran.
        return !EngineHost.quitRequested;
    }

    void Command(string cmd, string arg)
    {
        switch (cmd)
        {
            case "help": output.WriteLine(Help); break;
            case "quit": case "exit": Application.Quit(); break;
            case "frames": Frames(arg.Length > 0 ? int.Parse(arg) : 1); break;
            case "wait": Wait(Num(arg)); break;
            case "screen": output.Write(ScreenText()); break;
            case "click": Click(arg); break;
            case "type": TypeText(arg); break;
            case "slider": MoveSlider(arg); break;
            case "key": PressKey(arg); break;
            case "axis":
                string[] a = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                Input.SetAxis(a[0], Num(a[1]));
                Frames(1);
                break;
            case "touch":
                string[] t = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                // Numbers go through Num, so "12.5" parses with a dot whatever the machine's
                // culture; the finger ID must be an integer.
                Input.TouchAt(int.Parse(t[0]), new Vector2(Num(t[1]), Num(t[2])));
                Frames(1);
                break;
            case "release": Input.ReleaseTouch(int.Parse(arg)); Frames(1); break;
            default: output.WriteLine("unknown command '" + cmd + "' (help lists them)"); break;
        }
    }

    static float Num(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    public void Frames(int n)
    {
        // Stops early once a quit is requested, so no frames run after the game ends.
        for (int i = 0; i < n && !EngineHost.quitRequested; i++)
        {
            EngineHost.Frame();
            if (EngineHost.loadedLevel != level)
            {
                level = EngineHost.loadedLevel;
                output.WriteLine("-- level " + level + " loaded");
            }
        }
    }

    void Wait(float seconds)
    {
        // Rounds up to whole frames: 0.5 s at 1/60 s is 30 frames, 0.51 s is 31. Each frame then
        // sleeps its own length, so the wait also takes about that long in real time.
        int n = (int)Math.Ceiling(seconds / EngineHost.frameDeltaTime);
        for (int i = 0; i < n && !EngineHost.quitRequested; i++)
        {
            Frames(1);
            System.Threading.Thread.Sleep((int)(EngineHost.frameDeltaTime * 1000));
        }
    }

    // UIUtil puts each widget on an object of its own, named by the menu: that name stands for the widget
    static string WidgetName(Component c)
    {
        Transform p = c.transform.parent;
        // A parent named "Panel" holds several widgets, so the widget's own name is used then.
        return p != null && p.name != "Panel" ? p.name : c.name;
    }

    static string Label(Button b)
    {
        Text t = b.GetComponentInChildren<Text>();
        return t != null ? t.text : "";
    }

    static Button[] Buttons() => UnityEngine.Object.FindObjectsOfType<Button>().Where(b => b.isActiveAndEnabled).ToArray();

    void Click(string what)
    {
        Button[] bs = Buttons();
        // Search order: exact uGUI label, then uGUI widget or object name. An exact IMGUI button
        // text also counts as found. Only when neither matches is a case-insensitive label prefix
        // tried, first on uGUI and then on IMGUI texts. A uGUI button found this way wins over an
        // IMGUI one.
        Button b = bs.FirstOrDefault(x => Label(x) == what) ?? bs.FirstOrDefault(x => WidgetName(x) == what || x.name == what);
        bool gui = GUI.Drawn.Any(g => g.kind == "Button" && g.text == what);
        if (b == null && !gui)
            b = bs.FirstOrDefault(x => Label(x).StartsWith(what, StringComparison.OrdinalIgnoreCase));
        if (b == null && !gui)
        {
            string guiText = GUI.Drawn.Where(g => g.kind == "Button").Select(g => g.text)
                .FirstOrDefault(s => s.StartsWith(what, StringComparison.OrdinalIgnoreCase));
            if (guiText == null)
            {
                output.WriteLine("no button '" + what + "' on screen");
                return;
            }
            // The full IMGUI text replaces the prefix, so QueuePress gets the text the button is
            // drawn with.
            what = guiText;
            gui = true;
        }
        if (b != null)
            b.Press();
        else
            GUI.QueuePress(what);
        // Click, type and slider commands advance two frames after their input; key presses run
        // one frame down and one up.
        Frames(2);
    }

    void TypeText(string arg)
    {
        int index = 0;
        // "#N" picks the N-th field counting from 0. Indices past the uGUI fields go on into IMGUI
        // fields: with two uGUI fields, "#3" is IMGUI field 1.
        if (arg.StartsWith("#"))
        {
            string[] p = arg.Split(' ', 2);
            index = int.Parse(p[0].Substring(1));
            arg = p.Length > 1 ? p[1] : "";
        }
        InputField[] fields = UnityEngine.Object.FindObjectsOfType<InputField>().Where(f => f.isActiveAndEnabled).ToArray();
        if (index < fields.Length)
            fields[index].Type(arg);
        else
            GUI.QueueText(index - fields.Length, arg);
        Frames(2);
    }

    void MoveSlider(string arg)
    {
        string[] p = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        float v = Num(p[1]);
        // "#N" addresses an IMGUI slider by index; any other first word is matched against uGUI
        // slider names.
        if (p[0].StartsWith("#"))
            GUI.QueueSlider(int.Parse(p[0].Substring(1)), v);
        else
        {
            Slider s = UnityEngine.Object.FindObjectsOfType<Slider>().FirstOrDefault(x => x.isActiveAndEnabled && (WidgetName(x) == p[0] || x.name == p[0]));
            if (s == null)
            {
                output.WriteLine("no slider '" + p[0] + "' on screen");
                return;
            }
            s.value = v;
        }
        Frames(2);
    }

    void PressKey(string name)
    {
        // Key names are case-insensitive KeyCode names, so "escape" gives KeyCode.Escape.
        if (!Enum.TryParse(name, true, out KeyCode k))
        {
            output.WriteLine("no key '" + name + "'");
            return;
        }
        // The key is down for one frame and up again on the next.
        Input.PressKey(k);
        Frames(1);
        Input.ReleaseKey(k);
        Frames(1);
    }

    /// What the screen shows: the level, then each active widget in the order it was made.
    public static string ScreenText()
    {
        var sb = new System.Text.StringBuilder();
        sb.AppendLine("level " + EngineHost.loadedLevel);
        foreach (Component c in UnityEngine.Object.FindObjectsOfType<UnityEngine.EventSystems.UIBehaviour>())
        {
            // Text inside a button or input field is left out, since it already shows as that
            // widget's label or value; newlines print as " / ".
            if (c is Button b && b.isActiveAndEnabled)
                sb.AppendLine("  button [" + WidgetName(b) + "] " + Label(b).Replace("\n", " / "));
            else if (c is Slider s && s.isActiveAndEnabled)
                sb.AppendLine("  slider [" + WidgetName(s) + "] " + s.value.ToString("0.###", CultureInfo.InvariantCulture));
            else if (c is InputField f && f.isActiveAndEnabled)
                sb.AppendLine("  field [" + WidgetName(f) + "] " + f.text);
            else if (c is Text t && t.isActiveAndEnabled && t.text.Length > 0
                     && t.GetComponentInParent<Button>() == null && t.GetComponentInParent<InputField>() == null)
                sb.AppendLine("  text " + t.text.Replace("\n", " / "));
        }
        foreach (GUIItem g in GUI.Drawn)
            if (g.text.Length > 0 || g.kind == "Slider")
                sb.AppendLine("  gui " + g);
        foreach (GUITexture t in UnityEngine.Object.FindObjectsOfType<GUITexture>().Where(t => t.isActiveAndEnabled))
            sb.AppendLine("  picture [" + t.name + "] at " + t.pixelInset.center.x.ToString("0", CultureInfo.InvariantCulture) + "," + t.pixelInset.center.y.ToString("0", CultureInfo.InvariantCulture));
        foreach (Camera c in Camera.allCameras)
            sb.AppendLine("  camera [" + c.name + "] at " + c.transform.position + " looking " + c.transform.forward);
        return sb.ToString();
    }
}
