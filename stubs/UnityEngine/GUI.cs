// Stand-in for the game engine's immediate-mode GUI (UnityEngine.GUI): nothing is drawn; each frame's OnGUI
// calls are recorded (kind, rect, text) for the host to read, and GUI.Button returns true once for a press the
// host queued by the button's text; GUI.HorizontalSlider/TextField/Toggle return values the host queued.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public enum TextClipping { Overflow, Clip }
    public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }
    public enum ImagePosition { ImageLeft, ImageAbove, ImageOnly, TextOnly }

    public class RectOffset
    {
        public int left, right, top, bottom;
        public RectOffset() { }
        public RectOffset(int l, int r, int t, int b) { left = l; right = r; top = t; bottom = b; }
    }

    public class GUIStyleState
    {
        public Color textColor = Color.white;
        public Texture2D background;
    }

    public class GUIStyle
    {
        public string name = "";
        public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState(), active = new GUIStyleState(), focused = new GUIStyleState(),
            onNormal = new GUIStyleState(), onHover = new GUIStyleState(), onActive = new GUIStyleState(), onFocused = new GUIStyleState();
        public Font font;
        public int fontSize;
        public FontStyle fontStyle;
        public TextAnchor alignment;
        public TextClipping clipping;
        public Vector2 contentOffset;
        public float fixedWidth, fixedHeight;
        public bool wordWrap, richText = true, stretchWidth, stretchHeight;
        public RectOffset border = new RectOffset(), margin = new RectOffset(), padding = new RectOffset(), overflow = new RectOffset();
        public ImagePosition imagePosition;
        public GUIStyle() { }
        public GUIStyle(GUIStyle o)
        {
            name = o.name; font = o.font; fontSize = o.fontSize; fontStyle = o.fontStyle; alignment = o.alignment; clipping = o.clipping;
            contentOffset = o.contentOffset; fixedWidth = o.fixedWidth; fixedHeight = o.fixedHeight; wordWrap = o.wordWrap;
            normal = Copy(o.normal); hover = Copy(o.hover); active = Copy(o.active); focused = Copy(o.focused);
            onNormal = Copy(o.onNormal); onHover = Copy(o.onHover); onActive = Copy(o.onActive); onFocused = Copy(o.onFocused);
        }
        static GUIStyleState Copy(GUIStyleState s) => new GUIStyleState { textColor = s.textColor, background = s.background };
        public static implicit operator GUIStyle(string name) => GUI.skin.GetStyle(name);
        public static GUIStyle none => new GUIStyle();
        public Vector2 CalcSize(GUIContent c) => new Vector2((c.text ?? "").Length * Math.Max(fontSize, 12) * 0.6f, Math.Max(fontSize, 12) * 1.2f);
    }

    public class GUIContent
    {
        public string text = "", tooltip = "";
        public Texture image;
        public GUIContent() { }
        public GUIContent(string text) { this.text = text; }
        public GUIContent(Texture image) { this.image = image; }
        public GUIContent(string text, Texture image) { this.text = text; this.image = image; }
        public static GUIContent none => new GUIContent();
    }

    public class GUISkin : Object
    {
        readonly Dictionary<string, GUIStyle> styles = new Dictionary<string, GUIStyle>(StringComparer.OrdinalIgnoreCase);
        public Font font;
        public GUIStyle box => GetStyle("box");
        public GUIStyle button => GetStyle("button");
        public GUIStyle label => GetStyle("label");
        public GUIStyle textField => GetStyle("textfield");
        public GUIStyle toggle => GetStyle("toggle");
        public GUIStyle window => GetStyle("window");
        public GUIStyle horizontalSlider => GetStyle("horizontalSlider");
        public GUIStyle horizontalSliderThumb => GetStyle("horizontalSliderThumb");
        public GUIStyle verticalSlider => GetStyle("verticalSlider");
        public GUIStyle verticalSliderThumb => GetStyle("verticalSliderThumb");
        public GUIStyle GetStyle(string name)
        {
            if (!styles.TryGetValue(name, out GUIStyle s)) styles[name] = s = new GUIStyle { name = name };
            return s;
        }
        public GUIStyle FindStyle(string name) => GetStyle(name);
    }

    /// One widget an OnGUI call drew this frame.
    public struct GUIItem
    {
        public string kind, text;
        public Rect rect;
        public float value;
        public override string ToString() => kind + " \"" + text + "\"" + (kind == "Slider" ? " " + value : "");
    }

    public static class GUI
    {
        static readonly List<GUIItem> current = new List<GUIItem>();
        static List<GUIItem> last = new List<GUIItem>();
        static readonly List<string> pressed = new List<string>();
        static readonly Dictionary<int, float> sliderValues = new Dictionary<int, float>();
        static readonly Dictionary<int, string> fieldValues = new Dictionary<int, string>();
        static int sliderIndex, fieldIndex;
        public static GUISkin skin = new GUISkin();
        public static Matrix4x4 matrix = Matrix4x4.identity;
        public static Color color = Color.white, backgroundColor = Color.white, contentColor = Color.white;
        public static bool enabled = true, changed;
        public static int depth;

        // ---- the host's side ----
        /// What the last frame's OnGUI calls drew.
        public static IReadOnlyList<GUIItem> Drawn => last;
        /// Queues a press of the button with this text for the next OnGUI.
        public static void QueuePress(string text) => pressed.Add(text);
        /// Queues a value for the n-th slider (in drawing order) of the next OnGUI.
        public static void QueueSlider(int index, float value) => sliderValues[index] = value;
        public static void QueueText(int index, string value) => fieldValues[index] = value;
        internal static void BeginFrame() { current.Clear(); sliderIndex = 0; fieldIndex = 0; }
        internal static void EndFrame() { last = current.ToList(); pressed.Clear(); sliderValues.Clear(); fieldValues.Clear(); }
        internal static void Reset() { current.Clear(); last = new List<GUIItem>(); pressed.Clear(); sliderValues.Clear(); skin = new GUISkin(); matrix = Matrix4x4.identity; }

        static void Add(string kind, Rect r, string text, float value = 0) => current.Add(new GUIItem { kind = kind, rect = r, text = text ?? "", value = value });
        static bool Take(string text)
        {
            int i = pressed.IndexOf(text ?? "");
            if (i < 0 || !enabled) return false;
            pressed.RemoveAt(i);
            changed = true;
            return true;
        }

        // ---- the game's side ----
        public static bool Button(Rect r, string text) { Add("Button", r, text); return Take(text); }
        public static bool Button(Rect r, string text, GUIStyle s) => Button(r, text);
        public static bool Button(Rect r, GUIContent c) => Button(r, c.text);
        public static bool Button(Rect r, GUIContent c, GUIStyle s) => Button(r, c.text);
        public static bool Button(Rect r, Texture t) => Button(r, t?.name ?? "");
        public static bool Button(Rect r, Texture t, GUIStyle s) => Button(r, t?.name ?? "");
        public static bool RepeatButton(Rect r, string text) => Button(r, text);
        public static void Label(Rect r, string text) => Add("Label", r, text);
        public static void Label(Rect r, string text, GUIStyle s) => Add("Label", r, text);
        public static void Label(Rect r, GUIContent c) => Add("Label", r, c.text);
        public static void Label(Rect r, GUIContent c, GUIStyle s) => Add("Label", r, c.text);
        public static void Label(Rect r, Texture t) => Add("Image", r, t?.name);
        public static void Box(Rect r, string text) => Add("Box", r, text);
        public static void Box(Rect r, string text, GUIStyle s) => Add("Box", r, text);
        public static void Box(Rect r, GUIContent c) => Add("Box", r, c.text);
        public static void Box(Rect r, Texture t) => Add("Image", r, t?.name);
        public static void DrawTexture(Rect r, Texture t) => Add("Image", r, t?.name);
        public static void DrawTexture(Rect r, Texture t, ScaleMode m) => Add("Image", r, t?.name);
        public static void DrawTexture(Rect r, Texture t, ScaleMode m, bool alpha) => Add("Image", r, t?.name);
        public static float HorizontalSlider(Rect r, float v, float min, float max) => Slider(r, v, min, max);
        public static float HorizontalSlider(Rect r, float v, float min, float max, GUIStyle s, GUIStyle t) => Slider(r, v, min, max);
        public static float VerticalSlider(Rect r, float v, float top, float bottom) => Slider(r, v, Math.Min(top, bottom), Math.Max(top, bottom));
        public static float VerticalSlider(Rect r, float v, float top, float bottom, GUIStyle s, GUIStyle t) => VerticalSlider(r, v, top, bottom);
        static float Slider(Rect r, float v, float min, float max)
        {
            int i = sliderIndex++;
            if (sliderValues.TryGetValue(i, out float q) && enabled) { v = Mathf.Clamp(q, min, max); sliderValues.Remove(i); changed = true; }
            Add("Slider", r, "#" + i, v);
            return v;
        }
        public static string TextField(Rect r, string text) => Field(r, text);
        public static string TextField(Rect r, string text, int max) => Field(r, text);
        public static string TextField(Rect r, string text, GUIStyle s) => Field(r, text);
        public static string TextArea(Rect r, string text) => Field(r, text);
        public static string PasswordField(Rect r, string text, char mask) => Field(r, text);
        static string Field(Rect r, string text)
        {
            int i = fieldIndex++;
            if (fieldValues.TryGetValue(i, out string q) && enabled) { text = q; fieldValues.Remove(i); changed = true; }
            Add("TextField", r, text);
            return text;
        }
        public static bool Toggle(Rect r, bool v, string text) { Add("Toggle", r, text, v ? 1 : 0); return Take(text) ? !v : v; }
        public static bool Toggle(Rect r, bool v, string text, GUIStyle s) => Toggle(r, v, text);
        public static bool Toggle(Rect r, bool v, GUIContent c) => Toggle(r, v, c.text);
        public static int Toolbar(Rect r, int sel, string[] texts)
        {
            for (int i = 0; i < texts.Length; i++) if (Button(r, texts[i])) sel = i;
            return sel;
        }
        public static int SelectionGrid(Rect r, int sel, string[] texts, int cols) => Toolbar(r, sel, texts);
        public static void BeginGroup(Rect r) { }
        public static void EndGroup() { }
        public static Vector2 BeginScrollView(Rect r, Vector2 pos, Rect view) => pos;
        public static void EndScrollView() { }
        public static Rect Window(int id, Rect r, WindowFunction f, string title) { Add("Window", r, title); f(id); return r; }
        public delegate void WindowFunction(int id);
        public static void DragWindow() { }
        public static void FocusControl(string name) { }
        public static void SetNextControlName(string name) { }
    }

    public static class GUILayout
    {
        public static bool Button(string text, params GUILayoutOption[] o) => GUI.Button(new Rect(), text);
        public static void Label(string text, params GUILayoutOption[] o) => GUI.Label(new Rect(), text);
        public static void BeginHorizontal(params GUILayoutOption[] o) { }
        public static void EndHorizontal() { }
        public static void BeginVertical(params GUILayoutOption[] o) { }
        public static void EndVertical() { }
        public static void Space(float p) { }
        public static GUILayoutOption Width(float w) => new GUILayoutOption();
        public static GUILayoutOption Height(float h) => new GUILayoutOption();
    }
    public sealed class GUILayoutOption { }

    public static class GUIUtility
    {
        public static int hotControl, keyboardControl;
        public static void ScaleAroundPivot(Vector2 s, Vector2 p) { }
        public static void RotateAroundPivot(float a, Vector2 p) { }
    }

    public enum EventType { MouseDown, MouseUp, MouseMove, MouseDrag, KeyDown, KeyUp, ScrollWheel, Repaint, Layout, Used }
    public class Event
    {
        public static Event current { get; } = new Event();
        public EventType type = EventType.Repaint;
        public Vector2 mousePosition;
        public KeyCode keyCode;
        public char character;
        public void Use() { type = EventType.Used; }
    }
}
