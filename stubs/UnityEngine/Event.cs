// Stand-in for Unity's IMGUI Event: the current OnGUI event (key presses fed by the host, then a repaint).
using System;

namespace UnityEngine
{
    public class Event
    {
        public static Event current;

        public EventType type;
        public KeyCode keyCode;
        public char character;
        public EventModifiers modifiers;

        public bool isKey { get { return type == EventType.KeyDown || type == EventType.KeyUp; } }
        public bool shift { get { return (modifiers & EventModifiers.Shift) != 0; } }
        public bool control { get { return (modifiers & EventModifiers.Control) != 0; } }

        public void Use() { type = EventType.Used; }
    }

    /// <summary>
    /// Unity's EventType has more values, such as drag and command events; these keep Unity's
    /// numbers.
    /// </summary>
    public enum EventType
    {
        MouseDown = 0,
        MouseUp = 1,
        MouseMove = 2,
        MouseDrag = 3,
        KeyDown = 4,
        KeyUp = 5,
        ScrollWheel = 6,
        Repaint = 7,
        Layout = 8,
        Used = 12
    }

    [Flags]
    public enum EventModifiers
    {
        None = 0,
        Shift = 1,
        Control = 2,
        Alt = 4,
        Command = 8,
        Numeric = 16,
        CapsLock = 32,
        FunctionKey = 64
    }
}
