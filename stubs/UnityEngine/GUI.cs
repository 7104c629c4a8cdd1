// Stand-in for Unity's immediate-mode GUI: hit testing of clicks and typed text, and a record of what each frame drew.
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine {
    public class GUI {
        public delegate void WindowFunction(int id);

        // Stub-only: one control drawn in a frame, with its rect on the screen (origin top left).
        public struct DrawnItem {
            public string Kind;
            public string Text;
            public Rect ScreenRect;
        }

        // A group, window or scroll view: the offset of its content (GUI space) and its clip (screen space).
        struct Clip {
            public Vector2 Offset;
            public Rect Screen;
        }

        // Stub-only: the items of the last finished frame.
        public static List<DrawnItem> Drawn = new List<DrawnItem>();

        static List<DrawnItem> drawing = new List<DrawnItem>();
        static List<Clip> clips = new List<Clip>();
        static bool clickUsed;
        static bool inputUsed;
        static string nextControlName;
        static string focusName;
        static int focusIndex = -1;
        static int textFieldCount;
        static GUISkin s_Skin;
        static GUISkin defaultSkin = new GUISkin();

        public static bool changed;
        public static int depth;
        public static Matrix4x4 matrix = Matrix4x4.identity;
        /// <summary>
        /// The colour is only held: recorded items carry no colour, while Unity tints the controls
        /// drawn after it is set.
        /// </summary>
        public static Color color = Color.white;
        public static bool enabled = true;

        public static GUISkin skin {
            get { return s_Skin ?? defaultSkin; }
            set { s_Skin = value; }
        }

        // Stub-only: starts a new frame's record; the frame's click is not used yet.
        public static void BeginFrame() {
            drawing = new List<DrawnItem>();
            clips.Clear();
            changed = false;
            clickUsed = false;
            inputUsed = false;
            textFieldCount = 0;
            nextControlName = null;
        }

        // Stub-only: publishes the frame's record as Drawn; a click no control took is dropped.
        public static void EndFrame() {
            Drawn = drawing;
            drawing = new List<DrawnItem>();
            clickUsed = true;
        }

        // Stub-only: the frame loop calls this before each OnGUI, as Unity starts every OnGUI afresh.
        public static void BeginCall() {
            changed = false;
            depth = 0;
            matrix = Matrix4x4.identity;
            clips.Clear();
            s_Skin = null;
            color = Color.white;
            enabled = true;
            nextControlName = null;
        }

        // Stub-only: forgets everything, for tests.
        public static void Reset() {
            Drawn = new List<DrawnItem>();
            BeginFrame();
            BeginCall();
            focusName = null;
            focusIndex = -1;
            defaultSkin = new GUISkin();
        }

        public static void BeginGroup(Rect position) {
            Push(position, new Vector2(position.x, position.y));
        }

        public static void EndGroup() {
            Pop();
        }

        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) {
            scrollPosition.x = Mathf.Clamp(scrollPosition.x, 0, Mathf.Max(viewRect.width - position.width, 0));
            scrollPosition.y = Mathf.Clamp(scrollPosition.y, 0, Mathf.Max(viewRect.height - position.height, 0));
            // No scrollbars are drawn or clickable, and the clip is the whole position rect. Unity
            // takes room for scrollbars when the content is larger.
            Push(position, new Vector2(position.x - scrollPosition.x - viewRect.x, position.y - scrollPosition.y - viewRect.y));
            return scrollPosition;
        }

        public static void EndScrollView() {
            Pop();
        }

        // Runs the window's function at once, inside the window rect as a group.
        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text) {
            // Unity calls a window's function later, after the OnGUI that declared it, and can
            // return a moved rect. Here the function runs at once and the rect comes back
            // unchanged.
            Record("window", text, clientRect);
            nextControlName = null;
            BeginGroup(clientRect);
            func(id);
            EndGroup();
            return clientRect;
        }

        public static void Box(Rect position, GUIContent content) {
            Record("box", TextOf(content), position);
        }

        public static void Box(Rect position, string text) {
            Record("box", text, position);
        }

        public static void Label(Rect position, string text) {
            Label(position, text, skin.label);
        }

        public static void Label(Rect position, string text, GUIStyle style) {
            // The style goes unused here, whereas Unity draws with it.
            Record("label", text, position);
        }

        public static void DrawTexture(Rect position, Texture image) {
            if (image == null) return;
            Record("texture", image.name, position);
        }

        public static bool Button(Rect position, string text, GUIStyle style) {
            return DoButton(position, text);
        }

        public static bool Button(Rect position, Texture image, GUIStyle style) {
            return DoButton(position, image == null ? "" : image.name);
        }

        public static bool Button(Rect position, GUIContent content, GUIStyle style) {
            return DoButton(position, TextOf(content));
        }

        public static bool Toggle(Rect position, bool value, GUIContent content, GUIStyle style) {
            nextControlName = null;
            if (Record("toggle", TextOf(content), position) && TakeClick(position)) {
                value = !value;
                changed = true;
            }
            return value;
        }

        public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue) {
            nextControlName = null;
            if (Record("slider", "", position) && TakeClick(position)) {
                Rect r = ToScreen(position);
                // The value jumps to the click point on mouse-down only. There is no thumb and no
                // dragging, unlike Unity's slider, which follows a drag.
                float t = r.width > 0 ? Mathf.Clamp01((ClickPoint().x - r.x) / r.width) : 0;
                float v = leftValue + (rightValue - leftValue) * t;
                if (v != value) changed = true;
                value = v;
            }
            return value;
        }

        // A click gives it the keyboard focus; with the focus it takes the frame's Input.inputString ('\b' deletes).
        public static string TextField(Rect position, string text, GUIStyle style) {
            string controlName = nextControlName;
            nextControlName = null;
            int index = textFieldCount++;
            if (text == null) text = "";
            bool visible = Record("textfield", text, position);
            if (visible && TakeClick(position)) {
                focusName = controlName;
                focusIndex = controlName == null ? index : -1;
            }
            bool focused = focusName != null ? focusName == controlName : focusIndex == index;
            // Only the first focused text field of a frame takes the typed text, which is read
            // from Input.inputString rather than Unity's keyboard events. No cursor position is
            // kept, so typing always appends and backspace always cuts the last character.
            if (focused && !inputUsed) {
                inputUsed = true;
                string typed = Input.inputString;
                if (!string.IsNullOrEmpty(typed)) {
                    string value = text;
                    foreach (char c in typed) {
                        if (c == '\b') {
                            if (value.Length > 0) value = value.Substring(0, value.Length - 1);
                        } else if (c != '\n' && c != '\r') {
                            value += c;
                        }
                    }
                    if (value != text) {
                        changed = true;
                        text = value;
                        if (visible) {
                            DrawnItem item = drawing[drawing.Count - 1];
                            item.Text = text;
                            drawing[drawing.Count - 1] = item;
                        }
                    }
                }
            }
            return text;
        }

        // The name goes to the next Button, Toggle, Slider or TextField (labels, boxes and textures take none).
        public static void SetNextControlName(string name) {
            nextControlName = name;
        }

        public static void FocusControl(string name) {
            focusName = string.IsNullOrEmpty(name) ? null : name;
            focusIndex = -1;
        }

        static bool DoButton(Rect position, string text) {
            nextControlName = null;
            return Record("button", text, position) && TakeClick(position);
        }

        static string TextOf(GUIContent content) {
            if (content == null) return "";
            if (string.IsNullOrEmpty(content.text) && content.image != null) return content.image.name ?? "";
            return content.text ?? "";
        }

        // Records the control if any of it is inside the current clip; says whether it is.
        static bool Record(string kind, string text, Rect position) {
            Rect screen = ToScreen(position);
            Rect clip = CurrentClip();
            bool visible = clip.width > 0 && clip.height > 0
                && screen.xMin < clip.xMax && screen.xMax > clip.xMin
                && screen.yMin < clip.yMax && screen.yMax > clip.yMin;
            if (visible) {
                DrawnItem item = new DrawnItem();
                item.Kind = kind;
                item.Text = text ?? "";
                item.ScreenRect = screen;
                drawing.Add(item);
            }
            return visible;
        }

        // The frame's click, if no control took it yet and it lands in the visible part of the control.
        static bool TakeClick(Rect position) {
            if (clickUsed || !enabled || !Input.GetMouseButtonDown(0)) return false;
            Rect visible = Intersect(ToScreen(position), CurrentClip());
            if (!visible.Contains(ClickPoint())) return false;
            clickUsed = true;
            focusName = null;
            focusIndex = -1;
            return true;
        }

        static Vector2 ClickPoint() {
            Vector3 m = Input.mousePosition;
            return new Vector2(m.x, Screen.height - m.y);
        }

        static Rect ToScreen(Rect r) {
            Vector2 o = clips.Count > 0 ? clips[clips.Count - 1].Offset : Vector2.zero;
            Vector3 a = matrix.MultiplyPoint(new Vector3(r.x + o.x, r.y + o.y, 0));
            Vector3 b = matrix.MultiplyPoint(new Vector3(r.x + r.width + o.x, r.y + r.height + o.y, 0));
            float x0 = Mathf.Min(a.x, b.x), y0 = Mathf.Min(a.y, b.y);
            return new Rect(x0, y0, Mathf.Max(a.x, b.x) - x0, Mathf.Max(a.y, b.y) - y0);
        }

        static Rect CurrentClip() {
            return clips.Count > 0 ? clips[clips.Count - 1].Screen : new Rect(0, 0, Screen.width, Screen.height);
        }

        static Rect Intersect(Rect a, Rect b) {
            float x0 = Mathf.Max(a.xMin, b.xMin), y0 = Mathf.Max(a.yMin, b.yMin);
            float x1 = Mathf.Min(a.xMax, b.xMax), y1 = Mathf.Min(a.yMax, b.yMax);
            return new Rect(x0, y0, Mathf.Max(x1 - x0, 0), Mathf.Max(y1 - y0, 0));
        }

        // contentOffset: where the content's origin lies, relative to the parent's content.
        static void Push(Rect position, Vector2 contentOffset) {
            Clip c = new Clip();
            c.Screen = Intersect(ToScreen(position), CurrentClip());
            Vector2 o = clips.Count > 0 ? clips[clips.Count - 1].Offset : Vector2.zero;
            c.Offset = o + contentOffset;
            clips.Add(c);
        }

        static void Pop() {
            if (clips.Count > 0) clips.RemoveAt(clips.Count - 1);
        }
    }
}
