// Stand-in for Unity's legacy Input (keys, mouse, touches, typed text) fed by the stub-only InputDevice, plus Cursor.
using System;
using System.Collections.Generic;

namespace UnityEngine {
    public enum TouchPhase {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4
    }

    public struct Touch {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    /// <summary>
    /// Unity's CursorLockMode also has Confined (2), which this stub lacks; setting lockState or
    /// visible here only stores the value and moves or hides no cursor.
    /// </summary>
    public enum CursorLockMode {
        None = 0,
        Locked = 1
    }

    public static class Cursor {
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
    }

    public static class Input {
        static HashSet<KeyCode> held = new HashSet<KeyCode>();
        static HashSet<KeyCode> down = new HashSet<KeyCode>();
        static HashSet<KeyCode> up = new HashSet<KeyCode>();
        static bool[] mouseHeld = new bool[3], mouseDown = new bool[3], mouseUp = new bool[3];
        static Vector3 mousePos;
        static List<Touch> touchList = new List<Touch>();
        static string typed = "";

        public static Vector3 mousePosition { get { return mousePos; } }
        public static string inputString { get { return typed; } }
        public static int touchCount { get { return touchList.Count; } }

        public static Touch GetTouch(int index) {
            return touchList[index];
        }

        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
        /// <summary>
        /// The device only ever presses button 0, so buttons 1 and 2 always read false here, unlike
        /// Unity, which reports the right and middle buttons; any index past 2 throws from the
        /// array.
        /// </summary>
        public static bool GetMouseButton(int button) { return mouseHeld[button]; }
        public static bool GetMouseButtonDown(int button) { return mouseDown[button]; }

        // No smoothing: -1, 0 or 1 from the keys.
        public static float GetAxis(string axisName) {
            switch (axisName) {
                case "Horizontal":
                    return Axis(KeyCode.D, KeyCode.RightArrow, KeyCode.A, KeyCode.LeftArrow);
                case "Vertical":
                    return Axis(KeyCode.W, KeyCode.UpArrow, KeyCode.S, KeyCode.DownArrow);
                default:
                    throw new ArgumentException("Input Axis " + axisName + " is not setup.");
            }
        }

        static float Axis(KeyCode pos, KeyCode pos2, KeyCode neg, KeyCode neg2) {
            float v = 0;
            if (held.Contains(pos) || held.Contains(pos2)) v += 1;
            if (held.Contains(neg) || held.Contains(neg2)) v -= 1;
            return v;
        }

        internal static void Reset() {
            held.Clear();
            down.Clear();
            up.Clear();
            Array.Clear(mouseHeld, 0, 3);
            Array.Clear(mouseDown, 0, 3);
            Array.Clear(mouseUp, 0, 3);
            mousePos = Vector3.zero;
            touchList.Clear();
            typed = "";
            InputDevice.Clear();
        }

        // Start of a frame: last frame's edges end, finished touches go, the others stand still,
        // then queued events apply in order; an event on a key, button or finger already changed
        // this frame waits (with all after it) for the next frame.
        internal static void ApplyQueued() {
            down.Clear();
            up.Clear();
            Array.Clear(mouseDown, 0, 3);
            Array.Clear(mouseUp, 0, 3);
            typed = "";
            touchList.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
            for (int i = 0; i < touchList.Count; i++) {
                Touch t = touchList[i];
                t.phase = TouchPhase.Stationary;
                t.deltaPosition = Vector2.zero;
                touchList[i] = t;
            }
            HashSet<string> used = new HashSet<string>();
            foreach (InputDevice.Event e in InputDevice.Take(used)) Apply(e);
        }

        static void Apply(InputDevice.Event e) {
            switch (e.kind) {
                case InputDevice.Kind.KeyDown:
                    if (held.Add(e.key)) down.Add(e.key);
                    break;
                case InputDevice.Kind.KeyUp:
                    if (held.Remove(e.key)) up.Add(e.key);
                    break;
                case InputDevice.Kind.MouseDown:
                    // The mouse position only changes when a click goes down, unlike Unity, which
                    // follows the pointer every frame; the GUI y (origin top left) is flipped by
                    // Screen.height into screen space, so a click at y 10 on a 600-high screen
                    // gives 590.
                    mousePos = new Vector3(e.x, Screen.height - e.y, 0);
                    mouseHeld[0] = true;
                    mouseDown[0] = true;
                    break;
                case InputDevice.Kind.MouseUp:
                    if (mouseHeld[0]) mouseUp[0] = true;
                    mouseHeld[0] = false;
                    break;
                case InputDevice.Kind.Type:
                    typed = e.text;
                    break;
                case InputDevice.Kind.Touch:
                    ApplyTouch(e);
                    break;
            }
        }

        static void ApplyTouch(InputDevice.Event e) {
            int i = touchList.FindIndex(t => t.fingerId == e.finger);
            // A new finger always starts with tapCount 1 and keeps it, unlike Unity, which counts
            // quick repeated taps at the same place.
            Touch touch = i >= 0 ? touchList[i] : new Touch { fingerId = e.finger, tapCount = 1 };
            Vector2 pos = float.IsNaN(e.x) ? touch.position : new Vector2(e.x, e.y);
            if (e.phase == TouchPhase.Began || i < 0) {
                touch.position = pos;
                touch.deltaPosition = Vector2.zero;
            } else {
                touch.deltaPosition = pos - touch.position;
                touch.position = pos;
            }
            touch.phase = e.phase;
            if (i >= 0) touchList[i] = touch; else touchList.Add(touch);
        }
    }

    // Stub-only: the host's device. Events are queued and applied at the start of the next Engine.Frame().
    public static class InputDevice {
        internal enum Kind { KeyDown, KeyUp, MouseDown, MouseUp, Touch, Type }

        internal struct Event {
            public Kind kind;
            public KeyCode key;
            public int finger;
            public TouchPhase phase;
            public float x, y;
            public string text;
            public string Channel {
                get {
                    switch (kind) {
                        case Kind.KeyDown:
                        case Kind.KeyUp: return "key" + (int)key;
                        case Kind.MouseDown:
                        case Kind.MouseUp: return "mouse";
                        case Kind.Touch: return "finger" + finger;
                        default: return "type";
                    }
                }
            }
        }

        static List<Event> queue = new List<Event>();

        public static void KeyDown(KeyCode k) { Add(new Event { kind = Kind.KeyDown, key = k }); }
        public static void KeyUp(KeyCode k) { Add(new Event { kind = Kind.KeyUp, key = k }); }

        // A GUI point (origin top left): button 0 goes down there next frame and up the frame after.
        public static void Click(float x, float y) {
            Add(new Event { kind = Kind.MouseDown, x = x, y = y });
            Add(new Event { kind = Kind.MouseUp });
        }

        // A screen point (origin bottom left). NaN for x keeps the finger where it was (for Ended).
        public static void Touch(int fingerId, TouchPhase phase, float x, float y) {
            Add(new Event { kind = Kind.Touch, finger = fingerId, phase = phase, x = x, y = y });
        }

        public static void Type(string text) { Add(new Event { kind = Kind.Type, text = text }); }

        static void Add(Event e) {
            lock (queue) queue.Add(e);
        }

        internal static List<Event> Take(HashSet<string> used) {
            List<Event> taken = new List<Event>();
            lock (queue) {
                while (queue.Count > 0 && used.Add(queue[0].Channel)) {
                    taken.Add(queue[0]);
                    queue.RemoveAt(0);
                }
            }
            return taken;
        }

        internal static void Clear() {
            lock (queue) queue.Clear();
        }
    }
}
