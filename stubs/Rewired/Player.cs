// Stand-in for Rewired's Player: actions read by name from the keys of the player's keyboard map.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public class Player
    {
        // GetButtonRepeating: true on the press frame, then once every REPEAT_INTERVAL seconds
        // after the button has been held for REPEAT_DELAY seconds (unscaled time).
        const float REPEAT_DELAY = 0.4f;
        /// <summary>
        /// Both values are fixed for every action here, while Rewired takes repeat timing from each
        /// action's Input Behavior; with these values, a key held from its press frame repeats at
        /// 0.4, 0.5, 0.6 seconds and so on.
        /// </summary>
        const float REPEAT_INTERVAL = 0.1f;

        readonly ControllerHelper controllerHelper;

        // Repeat state per action id, refreshed once a frame (repeatCount -1: not held).
        readonly float[] pressTime;
        readonly int[] repeatCount;
        readonly bool[] repeatingNow;
        int refreshedFrame = -1;

        internal Player(Controller keyboard, KeyboardMap keyboardMap)
        {
            controllerHelper = new ControllerHelper(this, keyboard, keyboardMap);
            pressTime = new float[ReInput.actionNames.Length];
            repeatCount = new int[ReInput.actionNames.Length];
            repeatingNow = new bool[ReInput.actionNames.Length];
            for (int actionId = 0; actionId < repeatCount.Length; actionId++)
            {
                repeatCount[actionId] = -1;
            }
        }

        public ControllerHelper controllers { get { return controllerHelper; } }

        public bool GetButton(string actionName)
        {
            int actionId = GetActionIdOrLog(actionName);
            if (actionId < 0) return false;
            Refresh();
            return IsHeld(actionId);
        }

        public bool GetButtonDown(string actionName)
        {
            int actionId = GetActionIdOrLog(actionName);
            if (actionId < 0) return false;
            Refresh();
            bool down = false;
            foreach (ActionElementMap elementMap in ElementMapsOf(actionId))
            {
                // Keys are read straight from Unity's Input class, not from Rewired's own input
                // sources.
                if (Input.GetKeyDown(elementMap.keyCode)) down = true;
            }
            // A second key of the same action pressed while the first is held is no new press.
            foreach (ActionElementMap elementMap in ElementMapsOf(actionId))
            {
                if (Input.GetKey(elementMap.keyCode) && !Input.GetKeyDown(elementMap.keyCode)) down = false;
            }
            return down;
        }

        public bool GetButtonRepeating(string actionName)
        {
            int actionId = GetActionIdOrLog(actionName);
            if (actionId < 0) return false;
            Refresh();
            return repeatingNow[actionId];
        }

        // -1 to 1: the sum of the held keys' contributions (Positive +1, Negative -1), clamped.
        public float GetAxis(string actionName)
        {
            int actionId = GetActionIdOrLog(actionName);
            if (actionId < 0) return 0f;
            Refresh();
            float value = 0f;
            foreach (ActionElementMap elementMap in ElementMapsOf(actionId))
            {
                if (Input.GetKey(elementMap.keyCode))
                {
                    value += elementMap.axisContribution == Pole.Positive ? 1f : -1f;
                }
            }
            // The value jumps straight to -1, 0 or 1, while Rewired can ease a keyboard axis with
            // digital axis simulation, so that there the value ramps over several frames.
            return Mathf.Clamp(value, -1f, 1f);
        }

        int GetActionIdOrLog(string actionName)
        {
            int actionId = ReInput.GetActionId(actionName);
            if (actionId < 0)
            {
                Debug.LogError("Rewired: the action \"" + actionName + "\" does not exist.");
            }
            return actionId;
        }

        IEnumerable<ActionElementMap> ElementMapsOf(int actionId)
        {
            foreach (KeyboardMap map in controllerHelper.maps.keyboardMaps)
            {
                foreach (ActionElementMap elementMap in map.buttonMaps)
                {
                    if (elementMap.actionId == actionId) yield return elementMap;
                }
            }
        }

        bool IsHeld(int actionId)
        {
            foreach (ActionElementMap elementMap in ElementMapsOf(actionId))
            {
                if (Input.GetKey(elementMap.keyCode)) return true;
            }
            return false;
        }

        // Runs once a frame, on the first query of that frame: updates the repeat state of every
        // action and which controller was last active.
        void Refresh()
        {
            // Repeat and last-active state change only on frames where some query calls this,
            // whereas Rewired updates every frame; a key pressed and released between two queried
            // frames gives no repeat.
            if (refreshedFrame == Time.frameCount) return;
            refreshedFrame = Time.frameCount;
            float now = Time.unscaledTime;
            for (int actionId = 0; actionId < repeatingNow.Length; actionId++)
            {
                repeatingNow[actionId] = false;
                if (!IsHeld(actionId))
                {
                    repeatCount[actionId] = -1;
                    continue;
                }
                controllerHelper.SetKeyboardActive();
                if (repeatCount[actionId] < 0)
                {
                    // Press frame.
                    pressTime[actionId] = now;
                    repeatCount[actionId] = 0;
                    repeatingNow[actionId] = true;
                    continue;
                }
                // The small margin keeps whole frames from landing just short of a step.
                float held = now - pressTime[actionId] + 0.0001f;
                int count = held < REPEAT_DELAY ? 0 : Mathf.FloorToInt((held - REPEAT_DELAY) / REPEAT_INTERVAL) + 1;
                if (count > repeatCount[actionId])
                {
                    repeatCount[actionId] = count;
                    repeatingNow[actionId] = true;
                }
            }
        }

        public sealed class ControllerHelper
        {
            readonly Player player;
            readonly Controller keyboard;
            readonly List<Controller> controllerList = new List<Controller>();
            readonly MapHelper mapHelper;
            Controller lastActiveController;

            internal ControllerHelper(Player player, Controller keyboard, KeyboardMap keyboardMap)
            {
                this.player = player;
                this.keyboard = keyboard;
                if (keyboard != null) controllerList.Add(keyboard);
                mapHelper = new MapHelper(keyboardMap);
            }

            public MapHelper maps { get { return mapHelper; } }

            public int joystickCount
            {
                get
                {
                    int count = 0;
                    foreach (Controller controller in controllerList)
                    {
                        if (controller.type == ControllerType.Joystick) count++;
                    }
                    return count;
                }
            }

            public void AddController(Controller controller, bool removeFromOtherPlayers)
            {
                if (controller == null) return;
                if (removeFromOtherPlayers)
                {
                    foreach (Player other in ReInput.players.All)
                    {
                        if (other != player) other.controllers.controllerList.Remove(controller);
                    }
                }
                if (!controllerList.Contains(controller)) controllerList.Add(controller);
            }

            public bool ContainsController(Controller controller)
            {
                return controllerList.Contains(controller);
            }

            public void ClearControllersOfType(ControllerType controllerType)
            {
                controllerList.RemoveAll(controller => controller.type == controllerType);
                if (lastActiveController != null && lastActiveController.type == controllerType) lastActiveController = null;
            }

            // Null until one of the player's controllers has given input.
            public Controller GetLastActiveController()
            {
                player.Refresh();
                return lastActiveController;
            }

            internal void SetKeyboardActive()
            {
                // Only the keyboard is ever marked active here, while Rewired tracks whichever of
                // the player's controllers gave input last.
                if (keyboard != null && controllerList.Contains(keyboard)) lastActiveController = keyboard;
            }

            public sealed class MapHelper
            {
                internal readonly List<KeyboardMap> keyboardMaps = new List<KeyboardMap>();

                internal MapHelper(KeyboardMap keyboardMap)
                {
                    if (keyboardMap != null) keyboardMaps.Add(keyboardMap);
                }

                // The map of the given category and layout, or null when the player has none.
                public T GetMap<T>(int categoryId, int layoutId) where T : class
                {
                    foreach (KeyboardMap map in keyboardMaps)
                    {
                        if (map.categoryId == categoryId && map.layoutId == layoutId && map is T) return map as T;
                    }
                    return null;
                }
            }
        }
    }
}
