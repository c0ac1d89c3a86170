// Stand-in for Unity 4.6's GUI layer and IMGUI: GUIElement, GUITexture, GUIText (screen rects, hit tests), RectOffset, GUISkin, GUIStyle, GUI, Event.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    public enum TextAnchor { UpperCenter = 1 }

    // the events OnGUI is called for: a click's press, the repaint of each frame, and the layout pass before each
    public enum EventType { MouseDown = 0, Repaint = 7, Layout = 8 }
    public sealed class Event
    {
        public static Event current { get; set; }
        public EventType type { get; set; }
    }

    public class RectOffset
    {
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
        public int left { get; set; }
        public int right { get; set; }
        public int top { get; set; }
        public int bottom { get; set; }
    }

    public class GUIElement : Behaviour
    {
        public Rect GetScreenRect() { return ScreenRect(); }
        internal virtual Rect ScreenRect() { return new Rect(0, 0, 0, 0); }
        public bool HitTest(Vector3 screenPosition) { return GetScreenRect().Contains(screenPosition); }
    }

    public sealed class GUITexture : GUIElement
    {
        public Color color { get; set; } = new Color(0.5f, 0.5f, 0.5f, 0.5f);
        public Texture texture { get; set; }
        public Rect pixelInset { get; set; }
        public RectOffset border { get; set; } = new RectOffset(0, 0, 0, 0);
        internal override Rect ScreenRect()
        {
            Vector3 p = transform.position, s = transform.localScale;
            Rect i = pixelInset;
            float w = Screen.width, h = Screen.height;
            return new Rect((p.x - s.x * 0.5f) * w + i.x, (p.y - s.y * 0.5f) * h + i.y, s.x * w + i.width, s.y * h + i.height);
        }
    }

    public sealed class GUIText : GUIElement
    {
        public string text { get; set; }
        public Vector2 pixelOffset { get; set; }
        public int fontSize { get; set; }
        public Color color { get; set; } = Color.white;
        /// <summary>
        /// The rect is guessed as half a font size per character of the longest tag-stripped line,
        /// by one font size per line, whereas Unity measures the real glyphs.
        /// </summary>
        internal override Rect ScreenRect()
        {
            string[] lines = Regex.Replace(text ?? "", "<[^>]*>", "").Split('\n');
            int chars = 0;
            foreach (string l in lines) chars = Math.Max(chars, l.Length);
            float size = fontSize > 0 ? fontSize : 16f, width = chars * size * 0.5f, height = lines.Length * size;
            Vector3 p = transform.position;
            float x = p.x * Screen.width + pixelOffset.x, top = p.y * Screen.height + pixelOffset.y;
            return new Rect(x, top - height, width, height);
        }
    }

    public sealed class GUIStyle
    {
        static GUIStyle s_none;
        internal GUIStyle() { }
        public GUIStyle(GUIStyle other) { richText = other.richText; alignment = other.alignment; }
        public static GUIStyle none { get { return s_none ?? (s_none = new GUIStyle()); } }
        public bool richText { get; set; }
        public TextAnchor alignment { get; set; }
    }

    public sealed class GUISkin : Object
    {
        internal GUISkin() { }
        public Font font { get; set; }
        public GUIStyle label { get; set; } = new GUIStyle();
        public GUIStyle button { get; set; } = new GUIStyle();
        public GUIStyle verticalScrollbar { get; set; } = new GUIStyle();
        public GUIStyle horizontalScrollbar { get; set; } = new GUIStyle();
    }

    public class GUI
    {
        static GUISkin s_skin, s_default;
        public static GUISkin skin { get { return s_skin != null ? s_skin : s_default ?? (s_default = new GUISkin()); } set { s_skin = value; } }
        public static int depth { get; set; }
        internal static void ResetState() { s_skin = s_default = null; depth = 0; }

        static bool MouseIn(Rect r) { Vector3 m = Input.mousePosition; return r.Contains(new Vector2(m.x, Screen.height - m.y)); }

        public static void Label(Rect position, string text) { }
        /// <summary>
        /// True on the MouseDown event inside the rect, whereas Unity's button fires when the press
        /// is released inside it.
        /// </summary>
        public static bool Button(Rect position, string text) { return Event.current != null && Event.current.type == EventType.MouseDown && MouseIn(position); }
        /// <summary>
        /// The typed text replaces the whole string while the mouse is over the field, whereas
        /// Unity edits at the cursor of the focused field.
        /// </summary>
        public static string TextField(Rect position, string text) { return Input.typedText != null && MouseIn(position) ? Input.typedText : text; }
        public static void Box(Rect position, string text, GUIStyle style) { }
        /// <summary>
        /// Returns the position unchanged, so nothing scrolls here, unlike Unity.
        /// </summary>
        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect, bool alwaysShowHorizontal, bool alwaysShowVertical) { return scrollPosition; }
        public static void EndScrollView(bool handleScrollWheel) { }
    }
}
