// Stand-in for Rewired's ReInput (the input manager): two players, the keyboard, no joysticks.
using System;
using System.Collections.Generic;

namespace Rewired
{
    public sealed class ReInput
    {
        // The Rewired configuration asset: every action by name, its id being its index.
        // The button actions carry the names of InputHandler.ButtonAction; the last four are axes.
        internal static readonly string[] actionNames = new string[] {
            "Attack_X", "Attack_Y", "Counter", "Dash", "ComboWindow",
            "Menu_Down", "Menu_Up", "Menu_Left", "Menu_Right", "Menu_Select", "Menu_Back", "Menu_Next", "Menu_Prev",
            "StartButton", "SelectButton", "RunOvermapSim", "Menu_Action_1", "Menu_Action_2",
            "Gamepad_CapsLock", "Gamepad_Delete",
            "Move_Horizontal", "Move_Vertical", "MoveSecondary_Horizontal", "MoveSecondary_Vertical",
        };

        static PlayerHelper playerHelper;
        static ControllerHelper controllerHelper;

        // Never raised: no joystick is ever connected here.
        public static event Action<ControllerStatusChangedEventArgs> ControllerConnectedEvent;

        public static PlayerHelper players
        {
            get
            {
                if (playerHelper == null) playerHelper = new PlayerHelper();
                return playerHelper;
            }
        }

        public static ControllerHelper controllers
        {
            get
            {
                if (controllerHelper == null) controllerHelper = new ControllerHelper();
                return controllerHelper;
            }
        }

        // Returns -1 for a name that is not an action.
        internal static int GetActionId(string actionName)
        {
            return Array.IndexOf(actionNames, actionName);
        }

        public sealed class PlayerHelper
        {
            // Player 0 owns the keyboard and its map; player 1 holds the joysticks, of which there are none.
            readonly Player[] playerArr;

            internal PlayerHelper()
            {
                playerArr = new Player[] {
                    new Player(new Controller(0, "Keyboard", ControllerType.Keyboard), KeyboardMap.CreateDefault()),
                    new Player(null, null),
                };
            }

            internal Player[] All { get { return playerArr; } }

            public Player GetPlayer(int playerId)
            {
                return playerArr[playerId];
            }
        }

        public sealed class ControllerHelper
        {
            readonly IList<Joystick> joystickList = new List<Joystick>().AsReadOnly();

            internal ControllerHelper()
            {
            }

            public IList<Joystick> Joysticks { get { return joystickList; } }

            public Joystick GetJoystick(int joystickId)
            {
                foreach (Joystick joystick in joystickList)
                {
                    if (joystick.id == joystickId) return joystick;
                }
                return null;
            }
        }
    }
}
