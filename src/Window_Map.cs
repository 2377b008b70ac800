/*
 * Runs the in-game overmap window: an overlay with its own map camera that takes over from the
 * minimap and hero list while open. While open it starts in view mode; a button turns on a cursor
 * that the stick moves across the map, and the squad buttons then send that squad to the spot
 * under the cursor. Positions are converted between map-UI coordinates and world coordinates
 * through the map camera's orthographic size and half the width of the map sprite. Time-tick
 * events refresh the reinforcement countdowns and the multiplayer ping while visible. Static
 * wrappers forward to the one instance stored in Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using CodeControl;
using Random = UnityEngine.Random;
using Event = myNameSpace.Event_Trigger;

public class Window_Map : MonoBehaviour
{
    public static Window_Map instance;
    public Camera cameraUI;
    public Camera cameraMap;
    public GameObject cameraMapGameObject;

    private Vector3 cursorPosition;
    private Transform cursorEnableTrans;
    private Transform cursorTrans;
    private Text cursorText;
    private Transform squadIconContainer;
    private float mapSpriteSize;
    private bool cursorEnabled;

    private Text enemyReinforcementsText;
    private Text friendlyReinforcementsText;

    private MyUtils.DelVoid singleOnChangeInput;
    private MyUtils.DelVoid SetFontText;

    /// <summary>
    /// If the overmap has not run its init, Awake returns before anything is set up, so instance is
    /// not stored and the static calls have nothing to use.
    /// </summary>
    private void Awake()
    {
        if (!Overmap.AlreadyRanInit())
        {
            return;
        }

        instance = this;

        // Kept in a field so OnDestroy can remove the same delegate from the language event.
        SetFontText = () =>
        {
            transform.Find("Map").Find("Controls").Find("Squad_X").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Map").Find("Controls").Find("Squad_Y").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Map").Find("Controls").Find("Squad_A").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Map").Find("Controls").Find("Squad_B").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Map").Find("CloseMap").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Map").Find("CursorEnable").Find("Text").GetComponent<Text>().font = Localization.GetFont();

            transform.Find("Map").Find("Controls").Find("Squad_X").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.SetWaypoint).ToUpper();
            transform.Find("Map").Find("Controls").Find("Squad_Y").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.SetWaypoint).ToUpper();
            transform.Find("Map").Find("Controls").Find("Squad_A").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.SetWaypoint).ToUpper();
            transform.Find("Map").Find("Controls").Find("Squad_B").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.SetWaypoint).ToUpper();
            transform.Find("Map").Find("CloseMap").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.CloseMap).ToUpper();
            transform.Find("Map").Find("CursorEnable").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.EnableCursor).ToUpper();
        };
        SetFontText();
        Localization.onChangeLanguage += SetFontText;

        // Half the map sprite's width is the scale for the UI/world conversions; a sprite 800 wide
        // gives 400, so a UI x of 400 lands at the map's right edge.
        mapSpriteSize = transform.Find("Map").Find("MapBackground").GetComponent<RectTransform>().sizeDelta.x / 2f;
        cursorTrans = transform.Find("Map").Find("Cursor");
        squadIconContainer = transform.Find("Map").Find("SquadIconContainer");
        // cursorPosition is never reset, so the cursor comes back where it was last left.
        cursorTrans.localPosition = cursorPosition;
        cursorText = cursorTrans.Find("Text").GetComponent<Text>();
        cursorText.font = Localization.GetFont();
        cursorText.text = string.Empty;

        cursorEnableTrans = transform.Find("Map").Find("CursorEnable");

        enemyReinforcementsText = transform.Find("EnemyReinforcementsText").GetComponent<Text>();
        friendlyReinforcementsText = transform.Find("FriendlyReinforcementsText").GetComponent<Text>();
        enemyReinforcementsText.text = string.Empty;
        friendlyReinforcementsText.text = string.Empty;
        enemyReinforcementsText.font = Localization.GetFont();
        friendlyReinforcementsText.font = Localization.GetFont();

        // One prompt per squad, in button order; with 2 player squads only X and Y are shown.
        transform.Find("Map").Find("Controls").Find("Squad_X").gameObject.SetActive(GameState.playerSquadList.Count >= 1);
        transform.Find("Map").Find("Controls").Find("Squad_Y").gameObject.SetActive(GameState.playerSquadList.Count >= 2);
        transform.Find("Map").Find("Controls").Find("Squad_A").gameObject.SetActive(GameState.playerSquadList.Count >= 3);
        transform.Find("Map").Find("Controls").Find("Squad_B").gameObject.SetActive(GameState.playerSquadList.Count >= 4);
        
        // The controls stay hidden until the cursor is turned on.
        transform.Find("Map").Find("Controls").gameObject.SetActive(false);
        transform.Find("PressToRequestReinforcements").gameObject.SetActive(false);

        if (!Multiplayer.IsActive())
        {
            // Outside multiplayer the ping text is cleared once here; Event_Callback only writes
            // it while multiplayer is active.
            transform.Find("MultiplayerPing").GetComponent<Text>().text = string.Empty;
        }
        
        // Starts hidden, which also removes the map's time-scale effect and shows the minimap and
        // hero list.
        Hide_Instance();
        Event_Speaker.Add_Listener(Event_Callback, this.GetType().Name);
    }

    /// <summary>
    /// Updates every button prompt sprite for the current input device; singleOnChangeInput holds
    /// the per-icon refreshes that LocateSquadIcons built.
    /// </summary>
    private void OnChangeInput()
    {
        if (singleOnChangeInput != null)
        {
            singleOnChangeInput();
        }

        transform.Find("PressToRequestReinforcements").Find("PressToRequestReinforcementsIcon").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Menu_Prev);
        transform.Find("Map").Find("CursorEnable").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.ComboWindow);
        transform.Find("Map").Find("CloseMap").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.SelectButton);
        transform.Find("Map").Find("Controls").Find("Squad_X").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Attack_X);
        transform.Find("Map").Find("Controls").Find("Squad_Y").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Attack_Y);
        transform.Find("Map").Find("Controls").Find("Squad_A").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Dash);
        transform.Find("Map").Find("Controls").Find("Squad_B").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Counter);
    }


    private void Start()
    {
        // Subscribed in Start, after the Awake setup, and removed again in OnDestroy.
        InputHandler.onChangeInput += OnChangeInput;
    }

    private void OnDestroy()
    {
        InputHandler.onChangeInput -= OnChangeInput;
        Localization.onChangeLanguage -= SetFontText;
    }

    private void Event_Callback(Event trigger, object obj)
    {
        // All events are ignored while the map is hidden.
        if (!IsVisible())
        {
            return;
        }

        switch (trigger)
        {
            case Event.Time_Tick:
                RefreshReinforcementsTimer();
                if (Multiplayer.IsActive())
                {
                    transform.Find("MultiplayerPing").GetComponent<Text>().text = "PING: " + Multiplayer.GetRTT();
                }
                break;
        }
    }

    /// <summary>
    /// Unity does not call Update on an inactive object, so all of this runs only while the map is
    /// shown.
    /// </summary>
    private void Update()
    {
        if (IsCursorEnabled())
        {
            Vector3 moveDir = Vector3.zero;

            moveDir = InputHandler.GetMovementVectorNormalized();

            // Moves at 350 UI units per second of unscaled time, so it still moves while the map
            // slows time; half a second at full stick moves 175 units.
            cursorPosition += moveDir * Time.unscaledDeltaTime * 350f;
            // Clamps each axis to the range -395 to 395; pushing right from x = 390 for a
            // 0.1-second frame would reach 425 and is set back to 395.
            if (cursorPosition.x < -395)
            {
                cursorPosition.x = -395;
            }
            if (cursorPosition.x > 395)
            {
                cursorPosition.x = 395;
            }
            if (cursorPosition.y < -395)
            {
                cursorPosition.y = -395;
            }
            if (cursorPosition.y > 395)
            {
                cursorPosition.y = 395;
            }
            cursorTrans.localPosition = cursorPosition;

            // Each squad button looks up the squad bound to that gamepad button; a missing squad
            // (fewer squads than buttons) is skipped.
            if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Attack_X))
            {
                Squad squad = Squad.GetSquadWithButton(Player.GamepadButton.X);
                if (squad != null)
                {
                    SquadMoveTo(squad);
                }
            }
            if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Attack_Y))
            {
                Squad squad = Squad.GetSquadWithButton(Player.GamepadButton.Y);
                if (squad != null)
                {
                    SquadMoveTo(squad);
                }
            }
            if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Dash))
            {
                Squad squad = Squad.GetSquadWithButton(Player.GamepadButton.A);
                if (squad != null)
                {
                    SquadMoveTo(squad);
                }
            }
            if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Counter))
            {
                Squad squad = Squad.GetSquadWithButton(Player.GamepadButton.B);
                if (squad != null)
                {
                    SquadMoveTo(squad);
                }
            }
            // Closes the map; in the tutorial village the player can close it only once the
            // tutorial allows it.
            if (InputHandler.GetButtonDown(InputHandler.ButtonAction.SelectButton))
            {
                if (GameState_TutorialVillage.IsActive())
                {
                    if (GameState_TutorialVillage.CanPlayerCloseMap())
                    {
                        Hide_Instance();
                    }
                }
                else
                {
                    Hide_Instance();
                }
            }
        }
        else
        {
            // In view mode the cursor can be turned on only when the current node allows player
            // squads.
            if (GameHandler.overmapNode.CanUsePlayerSquads())
            {
                if (InputHandler.GetButtonDown(InputHandler.ButtonAction.ComboWindow))
                {
                    CursorEnable(true);
                }
            }
        }
    }

    /// <summary>
    /// Shows a countdown for each side that has requested reinforcements, taking the seconds from
    /// the roamer the node returns.
    /// </summary>
    private void RefreshReinforcementsTimer()
    {
        Overmap_Roamer overmap_Roamer;
        if (GameHandler.overmapNode.HasRequestedReinforcements(out overmap_Roamer, true))
        {
            int seconds = overmap_Roamer.GetSecondsToArriveAtReinforceNode();
            // In the last 10 seconds the colour alternates each second: 9 is red, 8 white, 7 red.
            if (seconds < 10)
            {
                enemyReinforcementsText.color = seconds % 2 == 0 ? new Color(1f, 1f, 1f) : new Color(1f, 0f, 0f);
            }
            else
            {
                enemyReinforcementsText.color = new Color(1f, 1f, 1f);
            }

            enemyReinforcementsText.text = "ENEMY REINFORCMENTS ARRIVING IN " + seconds.ToString() + " SECONDS";
        }
        else
        {
            enemyReinforcementsText.text = string.Empty;
        }
        if (GameHandler.overmapNode.HasRequestedReinforcements(out overmap_Roamer, false))
        {
            int seconds = overmap_Roamer.GetSecondsToArriveAtReinforceNode();
            if (seconds < 10)
            {
                friendlyReinforcementsText.color = seconds % 2 == 0 ? new Color(1f, 1f, 1f) : new Color(1f, 0f, 0f);
            }
            else
            {
                friendlyReinforcementsText.color = new Color(1f, 1f, 1f);
            }
            friendlyReinforcementsText.text = "FRIENDLY REINFORCEMENTS ARRIVING IN " + seconds.ToString() + " SECONDS";
        }
        else if (GameHandler.overmapNode.IsRequestingPlayerReinforcements())
        {
            friendlyReinforcementsText.text = string.Empty;
        }
    }

    /// <summary>
    /// Reads the stored instance, so it needs Awake to have completed first.
    /// </summary>
    public static bool IsCursorEnabled()
    {
        return instance.cursorEnabled;
    }

    /// <summary>
    /// The cursor and the "enable cursor" prompt are shown opposite to each other; the squad
    /// controls follow the cursor.
    /// </summary>
    private void CursorEnable(bool enable)
    {
        cursorEnabled = enable;
        cursorTrans.gameObject.SetActive(cursorEnabled);
        cursorEnableTrans.gameObject.SetActive(!cursorEnabled);
        transform.Find("Map").Find("Controls").gameObject.SetActive(cursorEnabled);
        // The time-scale effect is added on enabling but is not removed here; Hide_Instance
        // removes it.
        if (enable)
        {
            TimeScaleManager.AddEffect(TimeScaleManager.Effect.Window_Map, true);
        }

        // When the node does not allow player squads, the prompt and the controls are hidden
        // whatever the flag says.
        if (!GameHandler.overmapNode.CanUsePlayerSquads())
        {
            cursorEnableTrans.gameObject.SetActive(false);
            transform.Find("Map").Find("Controls").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Forces squad behaviour first, then sets the target, redraws the icons so the new target
    /// shows, and broadcasts the change.
    /// </summary>
    private void SquadMoveTo(Squad squad)
    {
        squad.SetBehaviourType(Unit.BehaviourType.Squad);
        squad.SetMoveTo(ConvertPosFromUIToWorld(cursorPosition));
        LocateSquadIcons();
        Event_Speaker.Broadcast(Event.SquadSetMoveTo);
    }

    private bool IsCursorInsideFollowPlayerSquare()
    {
        RectTransform followPlayerTrans = transform.Find("Map").Find("FollowPlayerSquare").GetComponent<RectTransform>();
        return cursorPosition.x > followPlayerTrans.anchoredPosition.x &&
               cursorPosition.y > followPlayerTrans.anchoredPosition.y &&
               cursorPosition.x < followPlayerTrans.anchoredPosition.x + followPlayerTrans.sizeDelta.x &&
               cursorPosition.y < followPlayerTrans.anchoredPosition.y + followPlayerTrans.sizeDelta.y;
    }

    /// <summary>
    /// Scales the UI position into the -1 to 1 range, then by the camera's orthographic size around
    /// the camera's position; with size 400, orthographic size 50 and a cursor at (200, 0), the
    /// target is 25 units right of the camera, with z set to 0.
    /// </summary>
    private Vector3 ConvertPosFromUIToWorld(Vector3 pos)
    {
        pos /= mapSpriteSize;// Normalize

        Vector3 worldPos = cameraMapGameObject.transform.position + pos * cameraMap.orthographicSize;
        worldPos.z = 0f;

        return worldPos;
    }

    /// <summary>
    /// Works backwards from UI to world, using the camera's local space; with the numbers above, a
    /// point 25 units right of the camera maps to a UI x of 200.
    /// </summary>
    private Vector3 ConvertPosFromWorldToUI(Vector3 pos)
    {
        Vector3 cameraRelative = cameraMapGameObject.transform.InverseTransformPoint(pos);

        Vector3 worldPos = new Vector3(cameraRelative.x / cameraMap.orthographicSize, cameraRelative.y / cameraMap.orthographicSize);

        return new Vector3(worldPos.x * mapSpriteSize, worldPos.y * mapSpriteSize);
    }

    private void Show_Instance()
    {
        // Prompts are refreshed before showing, so a device change while hidden is picked up.
        OnChangeInput();
        Window_Info.ShowLiveCounters();

        Window_Minimap.Hide();
        Window_HeroInfoList.Hide();

        gameObject.SetActive(true);
        cameraMapGameObject.SetActive(true);
        // Every opening starts in view mode with the cursor off.
        CursorEnable(false);

        LocateSquadIcons();
    }

    /// <summary>
    /// Rebuilds all squad icons at each friendly squad's move target, each sized 30 by 30.
    /// </summary>
    private void LocateSquadIcons()
    {
        // The old per-icon refreshes are dropped before their icons are destroyed, and each new
        // icon adds its own.
        singleOnChangeInput = null;
        MyUtils.DestroyChildren(squadIconContainer);
        foreach (Squad squad in Squad.GetFriendlySquadList())
        {
            GameObject iconGameObject = new GameObject("Squad_" + squad.GetGamepadButton(), typeof(RectTransform), typeof(Image));
            iconGameObject.name = "Squad_" + squad.GetGamepadButton();
            iconGameObject.transform.SetParent(squadIconContainer, false);
            Vector3 pos = squad.GetMoveTo();
            iconGameObject.GetComponent<RectTransform>().anchoredPosition = ConvertPosFromWorldToUI(pos);
            iconGameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(30f, 30f);
            Image image = iconGameObject.GetComponent<Image>();
            InputHandler.ButtonAction inputButton;
            // Any button other than Y, A or B falls back to the X sprite.
            switch (squad.GetGamepadButton())
            {
                default:
                case Player.GamepadButton.X: inputButton = InputHandler.ButtonAction.Attack_X; break;
                case Player.GamepadButton.Y: inputButton = InputHandler.ButtonAction.Attack_Y; break;
                case Player.GamepadButton.A: inputButton = InputHandler.ButtonAction.Dash; break;
                case Player.GamepadButton.B: inputButton = InputHandler.ButtonAction.Counter; break;
            }
            singleOnChangeInput += () =>
            {
                // The check skips an image whose object has been destroyed.
                if (image != null)
                {
                    image.sprite = InputHandler.GetSprite(inputButton);
                }
            };
            image.sprite = InputHandler.GetSprite(inputButton);
        }
    }

    public static void Hide()
    {
        instance.Hide_Instance();
    }

    /// <summary>
    /// Reverses Show_Instance and also removes the time-scale effect that CursorEnable adds.
    /// </summary>
    private void Hide_Instance()
    {
        TimeScaleManager.RemoveEffect(TimeScaleManager.Effect.Window_Map);

        Window_Info.HideLiveCounters();

        Window_Minimap.Show();
        Window_HeroInfoList.Show();

        gameObject.SetActive(false);
        cameraMapGameObject.SetActive(false);
    }

    public static void Show()
    {
        instance.Show_Instance();
    }

    public static void ToggleShow()
    {
        instance.ToggleShow_Instance();
    }

    public static bool IsVisible_Static()
    {
        return instance.IsVisible();
    }

    private bool IsVisible()
    {
        return gameObject.activeSelf;
    }

    /// <summary>
    /// Uses the same tutorial rule as the select button in Update, so the map cannot be toggled
    /// shut in the tutorial village until closing is allowed.
    /// </summary>
    private void ToggleShow_Instance()
    {
        if (IsVisible())
        {
            if (GameState_TutorialVillage.IsActive())
            {
                if (GameState_TutorialVillage.CanPlayerCloseMap())
                {
                    Hide_Instance();
                }
            }
            else
            {
                Hide_Instance();
            }
        }
        else
        {
            Show_Instance();
        }
    }

}
