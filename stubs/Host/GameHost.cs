// Stand-in for Unity's player: the frame loop, the scene switch and the input the typed commands feed (keys, text, a pointer).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Host
{
    public static class GameHost
    {
        // Builds the scene (after a fresh start of the engine) and leaves it ready for its first frame.
        public static void Start(string scene)
        {
            EngineLoop.ResetAll();
            Time.ResetClock();
            Input.ResetInput();
            PlayerPrefs.Reload();
            EngineLoop.SceneBuilder = Scenes.Build;
            // GAME_WEB points WebClient (the newsletter) at the web stand-in, as it does WWW.
            System.Net.WebRequest.DefaultWebProxy = WWW.StandInProxy();
            EngineLoop.SwitchScene(scene);
        }

        // Runs frames until the count is reached or the game quits.
        public static void Frames(int count)
        {
            for (int i = 0; i < count && !EngineLoop.QuitRequested; i++) EngineLoop.Frame();
        }

        // Every active object that shows text: its path and its text.
        public static List<string> Screen()
        {
            List<string> lines = new List<string>();
            foreach (GameObject go in EngineLoop.LiveObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.GetComponents<Component>())
                {
                    Behaviour b = c as Behaviour;
                    if (b != null && !b.enabled) continue;
                    string text = TextOf(c);
                    if (!string.IsNullOrEmpty(text)) lines.Add(PathOf(go.transform) + ": " + text);
                }
                // An object that takes the pointer is shown too, so that `click` can reach it.
                if (go.GetComponents<IPointerClickHandler>().Length + go.GetComponents<IPointerEnterHandler>().Length > 0) lines.Add(PathOf(go.transform) + " [click]");
            }
            return lines;
        }

        // The active object at a path as `screen` prints it; Find is not used, as it makes missing children on blanks.
        private static GameObject ActiveAt(string path)
        {
            string[] names = path.Trim().Split('/');
            foreach (GameObject go in EngineLoop.LiveObjects())
            {
                if (go.transform.parent != null || go.name != names[0] || !go.activeInHierarchy) continue;
                Transform t = go.transform;
                for (int i = 1; i < names.Length && t != null; i++)
                {
                    Transform next = null;
                    foreach (Transform child in t)
                    {
                        if (child.name != names[i] || !child.gameObject.activeSelf) continue;
                        next = child;
                        break;
                    }
                    t = next;
                }
                if (t != null) return t.gameObject;
            }
            return null;
        }

        // Typed text, a frame for each run of capitals with Shift held down and for each run between them with Shift up,
        // as a keyboard gives it.
        private static void Type(string text)
        {
            bool shift = false;
            int start = 0;
            for (int i = 0; i <= text.Length; i++)
            {
                bool letter = i < text.Length && char.IsLetter(text[i]);
                if (i < text.Length && (!letter || char.IsUpper(text[i]) == shift)) continue;
                if (i > start)
                {
                    if (shift) Input.Hold(KeyCode.LeftShift, 1);
                    Input.Type(text.Substring(start, i - start));
                    Frames(1);
                }
                start = i;
                shift = letter && char.IsUpper(text[i]);
            }
        }

        private static string TextOf(Component c)
        {
            Type t = c.GetType();
            PropertyInfo p = t.GetProperty("text", BindingFlags.Public | BindingFlags.Instance);
            if (p != null && p.PropertyType == typeof(string) && p.GetIndexParameters().Length == 0) return (string)p.GetValue(c);
            FieldInfo f = t.GetField("text", BindingFlags.Public | BindingFlags.Instance);
            if (f != null && f.FieldType == typeof(string)) return (string)f.GetValue(c);
            return null;
        }

        private static string PathOf(Transform t)
        {
            StringBuilder sb = new StringBuilder(t.name);
            for (Transform p = t.parent; p != null; p = p.parent) sb.Insert(0, p.name + "/");
            return sb.ToString();
        }

        // One typed command; answers false when the host should stop.
        public static bool Command(string line)
        {
            string[] parts = line.Trim().Split(new[] { ' ' }, 2);
            string verb = parts[0].ToLowerInvariant();
            string rest = parts.Length > 1 ? parts[1] : "";
            try
            {
                switch (verb)
                {
                    case "":
                        return true;
                    case "frames":
                        Frames(int.Parse(rest));
                        break;
                    case "press":
                        Input.Press(ParseKey(rest));
                        Frames(1);
                        break;
                    case "hold":
                        string[] holdArgs = rest.Split(' ');
                        int holdFrames = int.Parse(holdArgs[1]);
                        Input.Hold(ParseKey(holdArgs[0]), holdFrames);
                        Frames(holdFrames);
                        break;
                    case "type":
                        Type(rest);
                        break;
                    case "click":
                        GameObject target = ActiveAt(rest);
                        if (target == null) Console.WriteLine("Nothing to click at " + rest);
                        else EventSystem.current.Click(target);
                        Frames(1);
                        break;
                    case "screen":
                        foreach (string shown in Screen()) Console.WriteLine(shown);
                        break;
                    case "scene":
                        Console.WriteLine(EngineLoop.ActiveSceneName);
                        break;
                    case "quit":
                        return false;
                    default:
                        Console.WriteLine("Unknown command: " + verb + " (frames N, press KEY, hold KEY N, type TEXT, click PATH, screen, scene, quit)");
                        break;
                }
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
            {
                Console.WriteLine("Bad command: " + line + " (" + e.Message + ")");
            }
            return !EngineLoop.QuitRequested;
        }

        private static KeyCode ParseKey(string name)
        {
            return (KeyCode)Enum.Parse(typeof(KeyCode), name.Trim(), true);
        }
    }
}
