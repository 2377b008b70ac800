/*
 * Wraps Rewired so the rest of the game reads input through named button actions and cached
 * movement axes instead of calling Rewired directly. Init must run first: it fetches the Rewired
 * players, fills the fake-input table and hooks Update and LateUpdate into Dont_Destroy_Creator's
 * frame callbacks. Each Update runs any queued one-shot onUpdate work and moves a controller to
 * the main player when Select or Start is pressed on it. It then checks which device was used last
 * and samples both stick axes. Fake inputs are set in a queued onUpdate handler and, for a press,
 * cleared in a queued onLateUpdate handler, so GetButton and GetButtonDown see them for one frame.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using Rewired;
	
/*
 * This class handled all the inputs and supports connecting controllers.
 * There is a list a actions, with the functions "GetButton" and "GetButtonDown".
 * 
 * These input use the player that has the index:  InputHandler.playerId = 0;
 * 
 * This class has global functions for setting what was the last input device used if the controller was disconnect.
 * 
 * There is also Fake Input system, were you can FakeInput just like if it would have happen by the user, 
 * but were you choose exactly what [ButtonAction] and after how long it should start.
 * 
 */

public static class InputHandler {
	
	/// <summary>
	/// GetButton, GetButtonRepeating and GetButtonDown pass the member's ToString() as the Rewired
	/// action name. Each member name must match a Rewired action exactly, so renaming a member cuts
	/// it off from its action.
	/// </summary>
	public enum ButtonAction
	{
		Attack_X            ,
		Attack_Y            ,
		Counter             ,
		Dash                ,
		ComboWindow         ,
		Menu_Down           ,
		Menu_Up             ,
		Menu_Left           ,
		Menu_Right          ,
		Menu_Select         ,
		Menu_Back           ,
		Menu_Next           ,
		Menu_Prev           ,
		StartButton         ,
		SelectButton        ,
		RunOvermapSim        ,
		Menu_Action_1       ,
		Menu_Action_2       ,
        Gamepad_CapsLock    ,
        Gamepad_Delete      ,
    }

    private static string[] connectedJoysticks;

    //Input platform buttons match:
    private static Dictionary<string, string> PlatformKeys;
    /// <summary>
    /// When an entry is true, GetButton and GetButtonDown report that action as pressed whatever
    /// the hardware does.
    /// </summary>
    static Dictionary<ButtonAction, bool> FakeInputButtonActionDic;
    public enum FakeInputStateAction
    {
        Press,
        Hold
    }

    public enum InputDevice
    {
        Gamepad,
        Keyboard
    }
    public enum GamepadType {
        Xbox,
        Playstation,
        SteamController
    }
    /// <summary>
    /// Guards Init so the Rewired event and the frame callbacks are subscribed only once.
    /// </summary>
    static bool isInit = false;
    /// <summary>
    /// Stays Keyboard until CheckLastActiveInputDevice sees a joystick become the main player's
    /// last active controller.
    /// </summary>
    public static InputDevice activeInputDevice = InputDevice.Keyboard;
    public static GamepadType activeGamepadType = GamepadType.Xbox;
    private static bool hasConnectedController = false;

    /// <summary>
    /// Fired whenever the main player's last active controller changes, including to null, and also
    /// on demand through TriggerOnChangeInput.
    /// </summary>
    public static MyUtils.DelVoid onChangeInput;
    public static MyUtils.DelVoid onControllerDisconnected;
    public static MyUtils.DelVoid onControllerReconnected;
    /// <summary>
    /// One-shot queues: Update and LateUpdate null each one before invoking it, so each subscriber
    /// runs once.
    /// </summary>
    public static MyUtils.DelVoid onUpdate;
    public static MyUtils.DelVoid onLateUpdate;

    public static int playerId = 0;
    public static Rewired.Player player;
    /// <summary>
    /// Rewired player 1 collects every joystick. Pressing Select or Start on one of them hands that
    /// joystick to the main player in HandleSelectController.
    /// </summary>
    public static Rewired.Player playerSelectController;
    static Controller lastActiveController;
    static bool waitForMenuReset = false;

    /// <summary>
    /// Filled once per Update, so the Get…Vector methods return this frame's sample and need no
    /// Rewired call.
    /// </summary>
    static Vector3 movementVector = Vector3.zero;
    static Vector3 movementVectorNormalized = Vector3.zero;
    static Vector3 secondaryMovementVector = Vector3.zero;
    static Vector3 secondaryMovementVectorNormalized = Vector3.zero;
    static Vector3 Vector3zero = Vector3.zero;

    public static void Init()
    {
        if (InputHandler.isInit) return;
        InputHandler.isInit = true;

        InputHandler.player = ReInput.players.GetPlayer(InputHandler.playerId);
        InputHandler.lastActiveController = null;
        // Keeps newly plugged-in joysticks flowing to the selection player, so a fresh controller
        // can claim the main player by pressing Select or Start.
        playerSelectController = ReInput.players.GetPlayer(1);

        ReInput.ControllerConnectedEvent += InputHandler.OnControllerConnected;

        //Setup platforms buttons:
        PlatformKeys = new Dictionary<string, string>();
        string platformButtonString = string.Empty;

        // Set a generic platform tag for each platform
		switch(Application.platform) {
		    default:
            case RuntimePlatform.WindowsEditor:
            case RuntimePlatform.WindowsPlayer:
                platformButtonString = "";
                break;
            case RuntimePlatform.LinuxPlayer:
                platformButtonString = "L_";
                break;
            case RuntimePlatform.OSXEditor:
            case RuntimePlatform.OSXPlayer:
                platformButtonString = "M_";
                break;
		}


        InputHandler.PlatformKeys["AButton"] = platformButtonString + "AButton";
        InputHandler.PlatformKeys["BButton"] = platformButtonString + "BButton";
        InputHandler.PlatformKeys["XButton"] = platformButtonString + "XButton";
        InputHandler.PlatformKeys["YButton"] = platformButtonString + "YButton";

        InputHandler.PlatformKeys["LeftJoystickHorizontal"] = platformButtonString + "LeftJoystickHorizontal";
        InputHandler.PlatformKeys["LeftJoystickVertical"] = platformButtonString + "LeftJoystickVertical";
        InputHandler.PlatformKeys["RightJoystickHorizontal"] = platformButtonString + "RightJoystickHorizontal";
        InputHandler.PlatformKeys["RightJoystickVertical"] = platformButtonString + "RightJoystickVertical";

        InputHandler.PlatformKeys["LBumper"] = platformButtonString + "LBumper";
        InputHandler.PlatformKeys["RBumper"] = platformButtonString + "RBumper";

        InputHandler.PlatformKeys["SelectButton"] = platformButtonString + "SelectButton";
        InputHandler.PlatformKeys["StartButton"] = platformButtonString + "StartButton";

        
        //Setup values:
        FakeInputButtonActionDic = new Dictionary<ButtonAction, bool>();
        // Adds one false entry per enum value, so GetButton and GetButtonDown can index the table
        // without a missing-key exception after Init.
        foreach (ButtonAction itemButtonAction in Enum.GetValues(typeof(ButtonAction))) 
        {
            FakeInputButtonActionDic[itemButtonAction] = false;
        }

        // Update and LateUpdate are private and run only through these callbacks.
        Dont_Destroy_Creator.updateFunc += Update;
        Dont_Destroy_Creator.lateUpdateFunc += LateUpdate;

    }

    public static void ClearChangeInputFuncs()
    {
        onChangeInput = null;
    }

    public static Sprite GetSpriteGamepad(ButtonAction buttonAction)
    {
        return SpriteHolder.GetSprite(activeGamepadType, buttonAction);
        
    }

    
    /// <summary>
    /// A gamepad shows the sprite for the active gamepad type. A keyboard shows the sprite for the
    /// key bound in Options, tinted per action. Actions without a case here, such as
    /// Gamepad_CapsLock, get the empty-key sprite.
    /// </summary>
    public static Sprite GetSprite(ButtonAction buttonAction)
    {

        if (activeInputDevice == InputDevice.Gamepad) 
        {
            return SpriteHolder.GetSprite(activeGamepadType, buttonAction);
        } 

        //Else, is a keyboard key:
        switch (buttonAction) 
        {
            //Attack:

            case ButtonAction.Attack_X:               return SpriteHolder.GetSpriteBlue(Options.K_Attack_X);
            case ButtonAction.Attack_Y:               return SpriteHolder.GetSpriteYellow(Options.K_Attack_Y);
            case ButtonAction.Counter:                return SpriteHolder.GetSpriteRed(Options.K_Counter);

            case ButtonAction.Dash:                   return SpriteHolder.GetSpriteGreen(Options.K_Dash);
            case ButtonAction.ComboWindow:            return SpriteHolder.GetSprite(Options.K_ComboWindow);

            //Menu:
            case ButtonAction.Menu_Down:              return SpriteHolder.GetSprite(Options.K_Move_Down);
            case ButtonAction.Menu_Up:                return SpriteHolder.GetSprite(Options.K_Move_Up);
            case ButtonAction.Menu_Left:              return SpriteHolder.GetSprite(Options.K_Move_Left);
            case ButtonAction.Menu_Right:             return SpriteHolder.GetSprite(Options.K_Move_Right);
            case ButtonAction.Menu_Select:return SpriteHolder.GetSpriteGreen(Options.K_Menu_Select);
            case ButtonAction.Menu_Back:              return SpriteHolder.GetSpriteRed(Options.K_Menu_Back);
            case ButtonAction.Menu_Next:              return SpriteHolder.GetSprite(Options.K_Menu_Next);            
            case ButtonAction.Menu_Prev:              return SpriteHolder.GetSprite(Options.K_Menu_Prev);

            case ButtonAction.StartButton:            return SpriteHolder.GetSprite(Options.K_StartButton);                     
            case ButtonAction.SelectButton:           return SpriteHolder.GetSprite(Options.K_SelectButton);
            
            case ButtonAction.RunOvermapSim:          return SpriteHolder.GetSprite(Options.K_RunOvermapSim);

            case ButtonAction.Menu_Action_1:          return SpriteHolder.GetSpriteBlue(Options.K_Menu_Action_1);
            case ButtonAction.Menu_Action_2:          return SpriteHolder.GetSpriteYellow(Options.K_Menu_Action_2);


            default:                                  return SpriteHolder.instance.keyboardEmptyKey;
        }

    }


    /// <summary>
    /// Any face button other than Y, A or B, and any other button, falls through default to
    /// Attack_X.
    /// </summary>
    public static ButtonAction GetButtonAction(Player.GamepadButton gamepadButton)
    {

        switch (gamepadButton)
        {
            default:
            case Player.GamepadButton.X: return ButtonAction.Attack_X;
            case Player.GamepadButton.Y: return ButtonAction.Attack_Y;
            case Player.GamepadButton.A: return ButtonAction.Dash;
            case Player.GamepadButton.B: return ButtonAction.Counter;
        }

    }

    private static void Update()
    {

        // The delegate is copied and the field nulled before the call. A handler that queues more
        // onUpdate work therefore adds it to a fresh delegate that runs on the next frame rather
        // than this one.
        if (onUpdate != null) 
        {
            var tmpDlegate = onUpdate;
            onUpdate = null;
            tmpDlegate();
        }

        
        // The selection step runs before the device check. A controller handed to the main player
        // this frame is then part of that player when its last active controller is read.
        HandleSelectController();

        InputHandler.CheckLastActiveInputDevice();

        movementVector.x = player.GetAxis ("Move_Horizontal");
        movementVector.y = player.GetAxis ("Move_Vertical");
        // A zero vector normalizes to zero. A diagonal of (1, 1) becomes about (0.707, 0.707), so
        // diagonal movement is no faster than straight movement.
        movementVectorNormalized = movementVector.normalized;

        secondaryMovementVector.x = player.GetAxis ("MoveSecondary_Horizontal");
        secondaryMovementVector.y = player.GetAxis ("MoveSecondary_Vertical");
        secondaryMovementVectorNormalized = secondaryMovementVector.normalized;

    }
    
    /// <summary>
    /// Set when the active device switches to a gamepad, and cleared in the same frame's
    /// LateUpdate. Until then, GetButtonDown returns false, so the press that woke the gamepad does
    /// not also trigger a menu or attack.
    /// </summary>
    static bool ignoreNextFrameInputs;

    private static void LateUpdate()
    {

        if (onLateUpdate != null)
        {
            var tmpDlegate = onLateUpdate;
            onLateUpdate = null;
            tmpDlegate();
        }

        // Cleared after the onLateUpdate work, so the suppression lasts at most to the end of the
        // frame it was set in.
        ignoreNextFrameInputs = false;

    }
 

    private static void HandleSelectController()
    {
        // When the selection player holds no joysticks, every connected joystick is added to it.
        // The true argument tells Rewired to remove the joystick from any other player, including
        // the main one.
        if (playerSelectController.controllers.joystickCount == 0)
        {
            foreach (Rewired.Joystick joystick in Rewired.ReInput.controllers.Joysticks)
            {
                UnityEngine.Debug.Log("Assigning controller to playerSelectController: " + joystick.name);
                playerSelectController.controllers.AddController (joystick, true);
            }
        }

        if (playerSelectController.GetButtonDown("Menu_Select") || playerSelectController.GetButtonDown("StartButton"))
        {
            var controller = playerSelectController.controllers.GetLastActiveController();
            // The handover happens only when the pressed controller is not already the main
            // player's. All of the main player's joysticks are cleared first, so only one gamepad
            // drives it, while keyboard assignment is left alone. The false argument keeps the
            // joystick on the selection player too.
            if (!player.controllers.ContainsController(controller))
            {
                UnityEngine.Debug.Log("Controller in use: " + controller.name);
                player.controllers.ClearControllersOfType(ControllerType.Joystick);
                player.controllers.AddController(controller, false);
            }
        }
    }

    private static void OnControllerConnected(ControllerStatusChangedEventArgs args)
    {
        // Only joysticks are routed. Other controller types that connect are ignored here.
        if (args.controllerType != ControllerType.Joystick) return;
        var joystick = ReInput.controllers.GetJoystick(args.controllerId);
        playerSelectController.controllers.AddController(joystick, true);
    }
    
    private static void CheckLastActiveInputDevice()
    {

        // Rewired returns null here when the main player has no controller it can report.
        Controller newController = player.controllers.GetLastActiveController();

        if (lastActiveController != newController)
        {
            //If controller Disconnect
            if (newController == null)
            {
                UnityEngine.Debug.Log ("Controller Disconnected!");
                lastActiveController = newController;
                // A null controller keeps the current activeInputDevice. The disconnect callback
                // fires only if a gamepad was the active device.
                if (IsActiveInput_Gamepad() && onControllerDisconnected != null) onControllerDisconnected();
                if (onControllerReconnected != null) onControllerReconnected();
            } else {
                lastActiveController = newController;
                //If still there were not disconnect, then set the new Input device:

                switch (lastActiveController.type)
                {
                    // Any type other than Joystick, such as mouse or custom controllers, counts as
                    // keyboard input.
                    default:
                    case ControllerType.Keyboard:
                        activeInputDevice = InputDevice.Keyboard;
                        UnityEngine.Debug.Log("Activated Input Device: " + activeInputDevice);
                        break;

                    case ControllerType.Joystick:
                        
                        activeInputDevice = InputDevice.Gamepad;
                        // Xbox is assumed unless the lower-cased controller name contains one of
                        // the listed words. A name like "Sony DualShock 4" becomes Playstation.
                        activeGamepadType = GamepadType.Xbox;
                        UnityEngine.Debug.Log("Controller Info: " + lastActiveController.name + "; " + lastActiveController.hardwareName + "; " + lastActiveController.hardwareIdentifier + "; " + (lastActiveController as Joystick).hardwareTypeGuid);
                        if (lastActiveController.name.ToLower().Contains("dualshock") ||
                            lastActiveController.name.ToLower().Contains("sony") ||
                            lastActiveController.name.ToLower().Contains("playstation") ||
                            lastActiveController.name.ToLower().Contains("ps3") ||
                            lastActiveController.name.ToLower().Contains("ps4"))
                        {
                            activeGamepadType = GamepadType.Playstation;
                        }

                        UnityEngine.Debug.Log("Activated Input Device: " + activeInputDevice + "; " + activeGamepadType);

                        // Suppresses GetButtonDown for the rest of this frame, until LateUpdate
                        // clears the flag.
                        ignoreNextFrameInputs = true;
                        break;

                }
            } 

            //If there is a function attach, call it:
            if (onChangeInput != null) onChangeInput();




        }
    }

	public static bool IsActiveInput_Gamepad()
    {
		return activeInputDevice == InputDevice.Gamepad;
	}
    public static bool IsActiveInput_Keyboard()
    {
        return activeInputDevice == InputDevice.Keyboard;
    }

    public static void TriggerOnChangeInput()
    {
        if (onChangeInput != null)
            onChangeInput();
    }
        


	/// <summary>
	/// Queued through onUpdate, so it takes effect at InputHandler's next Update, either later this
	/// frame or on the next one. With Press, the flag is true from that Update until the same
	/// frame's LateUpdate, which gives one frame of input. With Hold, the flag is left true and is
	/// not cleared by this method.
	/// </summary>
	public static void FakeInputButtonActionState(ButtonAction buttonAction, FakeInputStateAction fakeInputStateAction = FakeInputStateAction.Press)
    {
        UnityEngine.Debug.Log("FakeInputButtonActionState( " + buttonAction + " , " + fakeInputStateAction + " )");

        InputHandler.onUpdate += () =>
        {
            InputHandler.FakeInputButtonActionDic[buttonAction] = true;
            if (fakeInputStateAction == FakeInputStateAction.Press) {

                InputHandler.onLateUpdate += () => { InputHandler.FakeInputButtonActionDic[buttonAction] = false; };

            }
        };

    }

    /// <summary>
    /// This functions setup a timer and trigger a fake input when the [timer] is done.
    /// The input name is [ButtonAction buttonAction];
    /// If [FakeInputStateAction] is Press, then trigger the button once during the frame;
    /// If [FakeInputStateAction] is Hold, then trigger the button until is disable later;
    /// </summary>
	public static void FakeInputButtonActionStateTimer(ButtonAction buttonAction, float timer, FakeInputStateAction fakeInputStateAction = FakeInputStateAction.Press)
    {
        // Waits for FunctionTimer to fire after timer, then queues the fake input, which takes
        // effect at the following InputHandler Update.
        FunctionTimer.NewTimer( () => FakeInputButtonActionState( buttonAction, fakeInputStateAction), timer);
    }

    public static bool GetButton(ButtonAction buttonAction)
    {
        // A fake entry overrides the hardware. A held fake action reads as down until its entry is
        // set back to false.
        if (FakeInputButtonActionDic[buttonAction]) return true;
        return InputHandler.player.GetButton(buttonAction.ToString());
	}
    public static bool GetButtonRepeating(ButtonAction buttonAction)
    {
        return InputHandler.player.GetButtonRepeating(buttonAction.ToString());
	}
	public static bool GetButtonDown(ButtonAction buttonAction)
    {
        // The ignore check comes before the fake check, so even a fake press is swallowed in a
        // frame when a gamepad just became active.
        if (ignoreNextFrameInputs) return false;
        if (FakeInputButtonActionDic[buttonAction]) return true;
        return InputHandler.player.GetButtonDown(buttonAction.ToString());
	}

	/// <summary>
	/// Returns the raw axes sampled in this frame's Update. Each component runs from -1 to 1, so
	/// the magnitude can exceed 1 on diagonals.
	/// </summary>
	public static Vector3 GetMovementVector()
	{
		return movementVector;
	}

	public static Vector3 GetMovementVectorNormalized()
	{
		return movementVectorNormalized;
	}

	public static Vector3 GetSecondaryMovementVector()
	{
		return secondaryMovementVector;
	}

	public static Vector3 GetSecondaryMovementVectorNormalized()
	{
		return secondaryMovementVectorNormalized;
	}

}
