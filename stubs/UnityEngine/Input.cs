// Stand-in for Unity's legacy Input: keys fed by the host (down for one frame, held, typed text); no mouse, no joystick.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
        private static readonly Dictionary<KeyCode, int> holdFrames = new Dictionary<KeyCode, int>();
        private static readonly List<Event> guiEvents = new List<Event>();
        private static string typed = "";

        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }

        // No virtual buttons or axes are set up here (no joystick): they answer as released.
        public static bool GetButton(string buttonName) { return false; }
        public static bool GetButtonDown(string buttonName) { return false; }
        public static bool GetButtonUp(string buttonName) { return false; }
        public static float GetAxis(string axisName) { return 0f; }

        public static Vector3 mousePosition { get { return Vector3.zero; } }

        public static string inputString { get { return typed; } }

        // ---- fed by the host, before the frame ----

        // The key goes down at the next frame and stays down for the given number of frames.
        public static void Hold(KeyCode key, int frames)
        {
            if (!held.Contains(key)) down.Add(key);
            held.Add(key);
            holdFrames[key] = System.Math.Max(1, frames);
            Event e = new Event();
            e.type = EventType.KeyDown;
            e.keyCode = key;
            guiEvents.Add(e);
        }

        public static void Press(KeyCode key) { Hold(key, 1); }

        // Characters typed at the next frame: OnGUI key events and inputString.
        public static void Type(string text)
        {
            typed += text;
            foreach (char c in text)
            {
                Event e = new Event();
                e.type = EventType.KeyDown;
                e.character = c;
                e.keyCode = KeyFor(c);
                if (char.IsUpper(c)) e.modifiers = EventModifiers.Shift;
                guiEvents.Add(e);
            }
        }

        private static KeyCode KeyFor(char c)
        {
            if (c >= 'a' && c <= 'z') return (KeyCode)((int)KeyCode.A + (c - 'a'));
            if (c >= 'A' && c <= 'Z') return (KeyCode)((int)KeyCode.A + (c - 'A'));
            if (c >= '0' && c <= '9') return (KeyCode)((int)KeyCode.Alpha0 + (c - '0'));
            switch (c)
            {
                case ' ': return KeyCode.Space;
                case '-': return KeyCode.Minus;
                case '_': return KeyCode.Underscore;
                case '\n': return KeyCode.Return;
                case '\b': return KeyCode.Backspace;
                case '.': return KeyCode.Period;
                case ',': return KeyCode.Comma;
                case '@': return KeyCode.At;
            }
            return KeyCode.None;
        }

        internal static List<Event> TakeGuiEvents()
        {
            List<Event> events = new List<Event>(guiEvents);
            guiEvents.Clear();
            Event repaint = new Event();
            repaint.type = EventType.Repaint;
            events.Add(repaint);
            return events;
        }

        // After the frame: keys whose time is over go up; down and up last one frame.
        internal static void EndFrame()
        {
            down.Clear();
            up.Clear();
            typed = "";
            foreach (KeyCode key in new List<KeyCode>(holdFrames.Keys))
            {
                holdFrames[key]--;
                if (holdFrames[key] <= 0)
                {
                    holdFrames.Remove(key);
                    held.Remove(key);
                    up.Add(key);
                }
            }
        }

        public static void ResetInput()
        {
            held.Clear();
            down.Clear();
            up.Clear();
            holdFrames.Clear();
            guiEvents.Clear();
            typed = "";
        }
    }
}
