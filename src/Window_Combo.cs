/*
 * Drives the combo input window. Awake builds the known-combo list and hides the window, and Show
 * opens it with a time slowdown. AddGamepadButton adds an icon for each accepted button until four
 * are buffered. At four, the buffer is matched in order against the known combos and the result
 * goes to the player. A matched combo's name is shown with flashes and a scale tween, and then a
 * named timer hides the window. CancelCombo ends an open input early. The static methods forward
 * to the single instance, and Update keeps a direction arrow over the player's screen position.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using myNameSpace;

public class Window_Combo : MonoBehaviour {

    /// <summary>
    /// Set in Awake. Every static method here dereferences it, so Awake must have run past its init
    /// check first.
    /// </summary>
    public static Window_Combo instance;  // SINGLETON



    private Transform comboContainer;
    /// <summary>
    /// Buttons entered since the last clear, in order. They are matched against combos once there
    /// are four, and cleared after a match attempt or a cancel.
    /// </summary>
    private List<Player.GamepadButton> gamepadButtons;

    /// <summary>
    /// True from Show until four buttons are entered or the combo is cancelled. The window itself
    /// can stay visible after that until the hide timer fires.
    /// </summary>
    private bool comboActive;
    private Transform directionArrow;
    private GameObject knownCombos;
    /// <summary>
    /// Chain of sprite updaters built in SetupKnownComboList, one for each button of each combo
    /// row, and run by OnChangeInput.
    /// </summary>
    private MyUtils.DelVoid singleOnChangeInput;
    private MyUtils.DelVoid onChangeLanguage;
    /// <summary>
    /// Chain of row text updaters subscribed to Localization.onChangeLanguage. It is kept in a
    /// field so the whole chain can be unsubscribed on rebuild and in OnDestroy.
    /// </summary>
    private MyUtils.DelVoid comboTextsOnChangeLanguage;
    private BitmapFontLabel bitmapFontLabelComboName;
    public Transform pfWindow_Combo_Item;



    /*
     * Initialize the singleton so only one object exists
     * */
    private void Awake() {
        // If Overmap's init has not run, nothing below happens: instance is not assigned and the
        // window is not hidden.
        if (!Overmap.AlreadyRanInit()) return;
        instance = this;

        transform.localPosition = Vector3.zero;
        // Stored in a field so the same delegate can be removed from Localization.onChangeLanguage
        // in OnDestroy. It is invoked once right away to set the initial font and text.
        onChangeLanguage = () => {
            transform.Find("KnownCombos").Find("_0").Find("Label").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("KnownCombos").Find("_0").Find("Label").GetComponent<Text>().text = Localization.GetString(Localization.Key.KnownCombos);  // Known Combos
        };
        onChangeLanguage();
        Localization.onChangeLanguage += onChangeLanguage;

        // Parks every flash animation at its last frame. They only play again through PlayStart
        // when a combo is recognised.
        transform.Find("Button_1").Find("Flash").GetComponent<ImageAnimator>().StopAtLastFrame();
        transform.Find("Button_2").Find("Flash").GetComponent<ImageAnimator>().StopAtLastFrame();
        transform.Find("Button_3").Find("Flash").GetComponent<ImageAnimator>().StopAtLastFrame();
        transform.Find("Button_4").Find("Flash").GetComponent<ImageAnimator>().StopAtLastFrame();
        transform.Find("Flash_LeftUp").GetComponent<ImageAnimator>().StopAtLastFrame();
        transform.Find("Flash_LeftDown").GetComponent<ImageAnimator>().StopAtLastFrame();
        transform.Find("Flash_RightUp").GetComponent<ImageAnimator>().StopAtLastFrame();
        transform.Find("Flash_RightDown").GetComponent<ImageAnimator>().StopAtLastFrame();

        comboContainer = transform.Find("ComboContainer");
        directionArrow = transform.Find("DirectionArrow");

        gamepadButtons = new List<Player.GamepadButton>();
        comboActive = false;
        knownCombos = transform.Find("KnownCombos").gameObject;
        SetupKnownComboList();

        bitmapFontLabelComboName = transform.Find("ComboName_Label").GetComponent<BitmapFontLabel>();
        bitmapFontLabelComboName.SetText(string.Empty);
        bitmapFontLabelComboName.SetScale(130f);

        // The window starts hidden, and Show activates it.
        Hide_Instance();
    }



    private void SetupKnownComboList() {
        // Drops the handlers bound to the previous rows before those rows are destroyed. The
        // language chain is unsubscribed before the field is nulled, because removal needs the
        // same delegate. It is resubscribed after the loop.
        singleOnChangeInput = null;
        Localization.onChangeLanguage -= comboTextsOnChangeLanguage;
        comboTextsOnChangeLanguage = null;
        Transform container = transform.Find("KnownCombos").Find("Container");
        MyUtils.DestroyChildren(container);

        int index = 0;
        foreach (Player.Combo combo in GameState.comboInfo.GetKnownCombos()) {
            Transform comboTransform = Instantiate(pfWindow_Combo_Item);
            comboTransform.SetParent(container, false);
            var yourRectTransform2D = comboTransform.GetComponent<RectTransform>();
            // Rows stack downward 20 units apart, so the third combo (index 2) sits at y = -40.
            yourRectTransform2D.anchoredPosition = new Vector2(0f, -20 * index);

            // The row name is the combo's enum text. Show_Instance parses child names back into
            // Player.Combo, so the names must stay as written here.
            string comboNameString = string.Empty + combo;
            comboTransform.name = comboNameString;
            comboTransform.Find("Text").GetComponent<Text>().font = Localization.GetFont();
            comboTransform.Find("Text").GetComponent<Text>().text = ComboInfo.GetComboText(combo);
            var comboText = comboTransform.Find("Text").GetComponent<Text>();
            // This handler is removed on rebuild and in OnDestroy; the null check skips texts whose
            // rows were destroyed.
            comboTextsOnChangeLanguage += delegate () {
                if(comboText != null) {
                    comboText.font = Localization.GetFont();
                    comboText.text = ComboInfo.GetComboText(combo);
                }
            };

            comboTransform.Find("InsufficientBars").gameObject.SetActive(false);
            string costString = "";
            // Adds one "I" for each bar of cost, so a cost of 3 gives "III".
            for (int i = 0; i < ComboInfo.GetComboBarCost(combo); i++) {
                costString += "I";
            }
            comboTransform.Find("Cost").GetComponent<Text>().text = costString;

            // Indices 0 to 3 are read, so every combo's button array needs at least four entries.
            Player.GamepadButton[] buttons = ComboInfo.GetComboButtons(combo);
            for (int i = 0; i < 4; i++) {
                var buttonImage = comboTransform.Find("Button_" + (i + 1)).GetComponent<Image>();

                InputHandler.ButtonAction inputButton;
                switch (buttons[i]) {
                    // Any button not listed falls through to the X case and shows the Attack_X
                    // sprite.
                    default:
                    case Player.GamepadButton.X: inputButton = InputHandler.ButtonAction.Attack_X; break;
                    case Player.GamepadButton.Y: inputButton = InputHandler.ButtonAction.Attack_Y; break;
                    case Player.GamepadButton.A: inputButton = InputHandler.ButtonAction.Dash; break;
                    case Player.GamepadButton.B: inputButton = InputHandler.ButtonAction.Counter; break;
                }

                // buttonImage and inputButton are declared inside the loop, so each delegate
                // captures its own pair. The sprite is only set when the chain runs from
                // OnChangeInput.
                singleOnChangeInput += delegate () {
                    // On Change Input
                    buttonImage.sprite = InputHandler.GetSprite(inputButton);
                };
            }

            index++;
        }
        Localization.onChangeLanguage += comboTextsOnChangeLanguage;

        // Background height grows with the row count: three combos give 30 + 20 * 3 = 90.
        transform.Find("KnownCombos").Find("Background").GetComponent<RectTransform>().sizeDelta = new Vector2(220, 30 + 20 * index);
    }

    /// <summary>
    /// Rebuilds the rows from the current known combos, replacing the old rows and their handlers.
    /// </summary>
    public static void RefreshKnownComboList() {
        instance.SetupKnownComboList();
    }



    /*
     * Handles when the input changes schemes
     * */
    private void OnChangeInput() {
        // The chain is null when no combos are known, because SetupKnownComboList resets it and
        // the loop adds nothing.
        if (singleOnChangeInput != null) singleOnChangeInput();
    }



    /*
     * SubscribeTo InputChange
     * */
    private void Start() {
        // Removed again in OnDestroy, along with both language handlers.
        InputHandler.onChangeInput += OnChangeInput;
    }



    private void OnDestroy() {
        InputHandler.onChangeInput -= OnChangeInput;
        Localization.onChangeLanguage -= onChangeLanguage;
        Localization.onChangeLanguage -= comboTextsOnChangeLanguage;
    }



    /*
     * Move the DirectionArrow based on the Player input
     * */
    private void Update () {
        Vector3 dirVector = Vector3.zero;
        dirVector = InputHandler.GetMovementVectorNormalized();
        // Angle from the x axis in degrees. Input (0, 1) gives 90 and points up; a zero vector
        // gives Atan2(0, 0) = 0 and points right.
        float angle = Mathf.Atan2(dirVector.y, dirVector.x) * Mathf.Rad2Deg;
        directionArrow.localEulerAngles = new Vector3(0, 0, angle);

        // The player's world position is projected to the screen with the main camera, back to
        // world space with the UI camera, then into this window's local space. This keeps the
        // arrow over the player on the UI.
        Vector3 dirArrowWorldPos = Player.instance.GetPosition();
        dirArrowWorldPos = Camera.main.WorldToScreenPoint(dirArrowWorldPos);
        dirArrowWorldPos = UICanvas.uiCamera.ScreenToWorldPoint(dirArrowWorldPos);
        dirArrowWorldPos = transform.InverseTransformPoint(dirArrowWorldPos);
        dirArrowWorldPos.z = 0;  // UI Overlay
        directionArrow.localPosition = dirArrowWorldPos;
    }



    /// <summary>
    /// Reports input state, not visibility. The window can still be shown while the hide timer runs
    /// after a combo ends.
    /// </summary>
    public static bool IsActive() {
        return instance.comboActive;
    }



    public static void Hide() {
        instance.Hide_Instance();
    }

    private void Hide_Instance() {
        gameObject.SetActive(false);
    }




    /*
     * Show and reset all buttons, slow down the time
     * */
    public static void Show() {
        instance.Show_Instance();
    }

    private void Show_Instance() {
        // Applies the current input scheme's sprites to the known-combo rows before the window
        // appears.
        OnChangeInput();

        gameObject.SetActive(true);

        knownCombos.SetActive(true);

        bitmapFontLabelComboName.SetText(string.Empty);

        transform.Find("Button_1").gameObject.SetActive(true);
        transform.Find("Button_2").gameObject.SetActive(true);
        transform.Find("Button_3").gameObject.SetActive(true);
        transform.Find("Button_4").gameObject.SetActive(true);

        transform.Find("Button_1").Find("Flash").GetComponent<ImageAnimator>().StopAtLastFrame();
        transform.Find("Button_2").Find("Flash").GetComponent<ImageAnimator>().StopAtLastFrame();
        transform.Find("Button_3").Find("Flash").GetComponent<ImageAnimator>().StopAtLastFrame();
        transform.Find("Button_4").Find("Flash").GetComponent<ImageAnimator>().StopAtLastFrame();
        transform.Find("Flash_LeftUp").GetComponent<ImageAnimator>().StopAtLastFrame();
        transform.Find("Flash_LeftDown").GetComponent<ImageAnimator>().StopAtLastFrame();
        transform.Find("Flash_RightUp").GetComponent<ImageAnimator>().StopAtLastFrame();
        transform.Find("Flash_RightDown").GetComponent<ImageAnimator>().StopAtLastFrame();

        // Stops any pending hide from an earlier combo or cancel, so it cannot close this newly
        // opened window.
        FunctionTimer.StopAllTimer("WindowComboHide");
        TimeScaleManager.AddEffect(TimeScaleManager.Effect.Combo_Slowdown);
        comboActive = true;
        directionArrow.gameObject.SetActive(true);

        Sound_Manager.PlaySound(Sound.BulletTime_In, Player.instance.GetPosition());

        // Removes the button icons from the previous attempt.
        foreach (Transform child in comboContainer) {
            Destroy(child.gameObject);
        }

        Transform container = transform.Find("KnownCombos").Find("Container");
        int specialBars = Player.instance.GetSpecialsBars();
        // Flags rows the player can't afford: with 2 bars, a combo costing 3 shows
        // InsufficientBars.
        foreach (Transform child in container) {
            Player.Combo combo = MyUtils.GetEnumFromString<Player.Combo>(child.name);
            child.Find("InsufficientBars").gameObject.SetActive(specialBars < ComboInfo.GetComboBarCost(combo));
        }
    }



    public static void AddGamepadButton(Player.GamepadButton button) {
        instance.AddGamepadButton_Instance(button);
    }

    private void AddGamepadButton_Instance(Player.GamepadButton button) {
        // Disable anything you can't do in the Tutorial
        if (GameState_Tutorial.active && button != Player.GamepadButton.Y) return;

        // Icons run left to right, 40 units apart and 35 wide. With two buttons already buffered,
        // the new icon goes at x = 80.
        GameObject comboButtonGameObject = new GameObject("ComboButton", typeof(RectTransform), typeof(Image));
        comboButtonGameObject.transform.SetParent(comboContainer, false);
        comboButtonGameObject.transform.localScale = Vector3.one;
        comboButtonGameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(35, 35);
        comboButtonGameObject.transform.localPosition = new Vector3(gamepadButtons.Count * 40, 0, 0);
        Image comboButtonImage = comboButtonGameObject.GetComponent<Image>();
        switch (button) {
            default:
            case Player.GamepadButton.X: comboButtonImage.sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Attack_X); break;
            case Player.GamepadButton.Y: comboButtonImage.sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Attack_Y); break;
            case Player.GamepadButton.A: comboButtonImage.sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Dash); break;
            case Player.GamepadButton.B: comboButtonImage.sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Counter); break;
        }
        Sound_Manager.PlaySound(Sound.ComboButton, Player.instance.GetPosition());
        gamepadButtons.Add(button);

        // Check if combo is correct
        if (gamepadButtons.Count >= 4) {
            knownCombos.SetActive(false);

            Player.Combo? combo;
            // combo ends up null when no known combo matches the sequence or when the player
            // cannot activate the match.
            TryComboComplete(out combo);

            // Player.ComboCompleted receives the result even when it is null.
            Player.ComboCompleted(combo);
            
            ComboClear();

            // BulletTime_Out plays for every outcome except SuperSlash, including no match.
            if(combo != Player.Combo.SuperSlash || combo == null) Sound_Manager.PlaySound(Sound.BulletTime_Out, Player.instance.GetPosition());

            comboActive = false;
            directionArrow.gameObject.SetActive(false);

            // Only a recognised combo hides the four button slots, shows its name and plays the
            // flashes. A failed attempt goes straight to the hide timer.
            if (combo != null) {
                // Combo sequence finished
                transform.Find("Button_1").gameObject.SetActive(false);
                transform.Find("Button_2").gameObject.SetActive(false);
                transform.Find("Button_3").gameObject.SetActive(false);
                transform.Find("Button_4").gameObject.SetActive(false);

                foreach (Transform child in comboContainer) {
                    Destroy(child.gameObject);
                }

                switch (combo.Value) {
                    // Spike and any combo without its own case use the yellow SPIKE label.
                    default:
                        bitmapFontLabelComboName.SetText(Localization.GetStringBitmap(Localization.Key.Combo_Spike).ToUpper());  // SPIKE
                        bitmapFontLabelComboName.SetColor(MyUtils.GetColor255(255, 227, 0, 255));
                        break;
                    case Player.Combo.Whirlwind:
                        bitmapFontLabelComboName.SetText(Localization.GetStringBitmap(Localization.Key.Combo_Whirlwind).ToUpper());  // WHIRLWIND
                        bitmapFontLabelComboName.SetColor(MyUtils.GetColor255(0, 160, 255, 255));
                        break;
                    case Player.Combo.Healing:
                        bitmapFontLabelComboName.SetText(Localization.GetStringBitmap(Localization.Key.Combo_Healing).ToUpper());  // HEALING
                        bitmapFontLabelComboName.SetColor(MyUtils.GetColor255(36, 225, 0, 255));
                        break;
                    case Player.Combo.Inspire:
                        bitmapFontLabelComboName.SetText(Localization.GetStringBitmap(Localization.Key.Combo_Inspire).ToUpper());  // INSPIRE
                        bitmapFontLabelComboName.SetColor(MyUtils.GetColor255(36, 225, 0, 255));
                        break;
                    case Player.Combo.Shield:
                        bitmapFontLabelComboName.SetText(Localization.GetStringBitmap(Localization.Key.Combo_Shield).ToUpper());  // SHIELD
                        bitmapFontLabelComboName.SetColor(MyUtils.GetColor255(36, 225, 0, 255));
                        break;
                    case Player.Combo.Flurry:
                        bitmapFontLabelComboName.SetText(Localization.GetStringBitmap(Localization.Key.Combo_Flurry).ToUpper());  // FLURRY
                        bitmapFontLabelComboName.SetColor(MyUtils.GetColor255(255, 127, 28, 255));
                        break;
                    case Player.Combo.Earthshatter:
                        bitmapFontLabelComboName.SetText(Localization.GetStringBitmap(Localization.Key.Combo_Earthshatter).ToUpper());  // EARTHSHATTER
                        bitmapFontLabelComboName.SetColor(MyUtils.GetColor255(255, 127, 28, 255));
                        break;
                    case Player.Combo.Refresh:
                        bitmapFontLabelComboName.SetText(Localization.GetStringBitmap(Localization.Key.Combo_Refresh).ToUpper());  // REFRESH
                        bitmapFontLabelComboName.SetColor(MyUtils.GetColor255(36, 225, 0, 255));
                        break;
                    case Player.Combo.Bolt:
                        bitmapFontLabelComboName.SetText(Localization.GetStringBitmap(Localization.Key.Combo_Bolt).ToUpper());  // BOLT
                        bitmapFontLabelComboName.SetColor(MyUtils.GetColor255(255, 227, 0, 255));
                        break;
                    case Player.Combo.SuperSelf:
                        bitmapFontLabelComboName.SetText(Localization.GetStringBitmap(Localization.Key.Combo_SuperSelf).ToUpper());
                        bitmapFontLabelComboName.SetColor(MyUtils.GetColor255(255, 58, 242, 255));
                        break;
                    case Player.Combo.SuperSlash:
                        bitmapFontLabelComboName.SetText(Localization.GetStringBitmap(Localization.Key.Combo_SuperSlash).ToUpper()); // SUPERSLASH
                        bitmapFontLabelComboName.SetColor(MyUtils.GetColor255(255, 58, 242, 255));
                        break;
                }

                // Flash Position
                Transform rightmostLetter = bitmapFontLabelComboName.GetRightmostLetter();
                Transform leftmostLetter = bitmapFontLabelComboName.GetLeftmostLetter();
                if (leftmostLetter != null) {
                    Vector3 bitmapLabelPos = transform.Find("Flash_LeftUp").position;
                    bitmapLabelPos.x = leftmostLetter.position.x + leftmostLetter.GetComponent<SpriteRenderer>().bounds.size.x / 2f;
                    bitmapLabelPos.y = leftmostLetter.position.y - leftmostLetter.GetComponent<SpriteRenderer>().bounds.size.y / 2f;
                    transform.Find("Flash_LeftUp").position = bitmapLabelPos + new Vector3(-5f, 0f);
                    transform.Find("Flash_LeftDown").position = bitmapLabelPos + new Vector3(-5f, 0f);
                }
                if (rightmostLetter != null) {
                    Vector3 bitmapLabelPos = transform.Find("Flash_RightUp").position;
                    bitmapLabelPos.x = rightmostLetter.position.x + rightmostLetter.GetComponent<SpriteRenderer>().bounds.size.x / 2f;
                    bitmapLabelPos.y = rightmostLetter.position.y - rightmostLetter.GetComponent<SpriteRenderer>().bounds.size.y / 2f;
                    transform.Find("Flash_RightUp").position = bitmapLabelPos + new Vector3(5f, 0f);
                    transform.Find("Flash_RightDown").position = bitmapLabelPos + new Vector3(5f, 0f);
                }

                // Animate
                transform.Find("Flash_LeftUp").GetComponent<ImageAnimator>().PlayStart();
                transform.Find("Flash_LeftDown").GetComponent<ImageAnimator>().PlayStart();
                transform.Find("Flash_RightUp").GetComponent<ImageAnimator>().PlayStart();
                transform.Find("Flash_RightDown").GetComponent<ImageAnimator>().PlayStart();

                // Three chained scale tweens that ignore time scale, so they run at full speed
                // during the slowdown. They stretch to (1, 2.2) over 0 to 0.05 s, widen to (1.9,
                // 1.4) over 0.05 to 0.1 s, then ease back to (1, 1) over 0.1 to 0.2 s.
                LeanTween.scale(bitmapFontLabelComboName.gameObject, new Vector3(1f, 2.2f), .05f).setEase(LeanTweenType.linear).setIgnoreTimeScale(true);
                LeanTween.scale(bitmapFontLabelComboName.gameObject, new Vector3(1.9f, 1.4f), .05f).setEase(LeanTweenType.linear).setDelay(.05f).setIgnoreTimeScale(true);
                LeanTween.scale(bitmapFontLabelComboName.gameObject, new Vector3(1f, 1f), .1f).setEase(LeanTweenType.easeOutQuint).setDelay(.1f).setIgnoreTimeScale(true);
            }

            // SuperSlash and SuperSelf hide after 0.6 s, and every other outcome after 1 s. The
            // timer name lets Show_Instance stop it.
            if ((combo == Player.Combo.SuperSlash || combo == Player.Combo.SuperSelf) && combo != null) {
                FunctionTimer.NewTimer(Hide, .6f, "WindowComboHide", true, true);
            }
            else {
                FunctionTimer.NewTimer(Hide, 1f, "WindowComboHide", false, true);
            }
        }
    }

    public static void CancelCombo(bool hideInstant = false) {
        instance.CancelCombo_Instance(hideInstant);
    }

    /// <summary>
    /// Does nothing unless a combo is being entered.
    /// </summary>
    private void CancelCombo_Instance(bool hideInstant) {
        if (IsActive()) {
            ComboClear();
            Sound_Manager.PlaySound(Sound.BulletTime_Out, Player.instance.GetPosition());
            // Removes the slowdown that Show_Instance added.
            TimeScaleManager.RemoveEffect(TimeScaleManager.Effect.Combo_Slowdown);
            comboActive = false;
            directionArrow.gameObject.SetActive(false);
            // hideInstant closes the window at once. Otherwise it uses the same named hide timer
            // as a finished combo, which Show_Instance can stop.
            if (hideInstant) {
                Hide_Instance();
            } else {
                FunctionTimer.NewTimer(Hide, 1f, "WindowComboHide", false, true);
            }
        }
    }

    /// <summary>
    /// Requires an exact match in length and order: the buffer X, X, Y, A against X, X, Y, B fails
    /// at index 3.
    /// </summary>
    private bool IsComboCorrect(params Player.GamepadButton[] buttons) {
        if (gamepadButtons.Count == buttons.Length) {
            for (int i=0; i<gamepadButtons.Count; i++) {
                if (gamepadButtons[i] != buttons[i]) return false;
            }
            return true;
        } else {
            return false;
        }
    }

    /// <summary>
    /// Returns the first known combo, in GetKnownCombos order, whose buttons equal the buffer, or
    /// null if none do.
    /// </summary>
    private Player.Combo? ComboGetCompleted() {
        foreach (Player.Combo combo in GameState.comboInfo.GetKnownCombos()) {
            if (IsComboCorrect(ComboInfo.GetComboButtons(combo))) {
                return combo;
            }
        }
        return null;
    }

    private void ComboClear() {
        gamepadButtons.Clear();
    }

    /// <summary>
    /// TestEnoughComboBars runs on any match before CanActivateCombo decides. A match that cannot
    /// be activated is returned as null.
    /// </summary>
    private bool TryComboComplete(out Player.Combo? ret) {
        ret = ComboGetCompleted();
        if (ret != null) Player.instance.TestEnoughComboBars(ret.Value);
        if (ret != null && !Player.instance.CanActivateCombo(ret.Value)) ret = null;
        return ret != null;
    }
}
