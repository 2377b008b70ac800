/*
 * Shows an on-screen letter keyboard that a gamepad cursor or a physical keyboard can drive to
 * enter a short text, which is passed to a caller-supplied callback when OK is chosen. Show
 * rebuilds the letter buttons each time, stores their cursor actions in a 10-by-3 grid, and links
 * each key to its neighbours before setting up the cursor menu. Typed keys arrive through OnGUI,
 * while Shift and the gamepad caps and delete buttons are read in Update. All these paths edit the
 * shared text string and the capsLockActive flag, and the flag also sets the case of the key
 * captions.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Window_GamepadKeyboard : MonoBehaviour {

    /// <summary>
    /// One letter button: the built transform, the uppercase letter it types, and the cursor action
    /// whose index is used to link neighbours.
    /// </summary>
    private class KeyInfo {
        public Transform transform;
        public string letter;
        public CursorMenu.Single cursorMenuSingle;
    }

    private static Window_GamepadKeyboard instance;

    private CursorMenu cursorMenu;
    private MyUtils.DelVoid_String okFunc;
    private Transform buttons;
    /// <summary>
    /// Text typed so far; AddLetter, Backspace and Click_Ok change it, and each change is copied to
    /// the Text child.
    /// </summary>
    private string text;
    /// <summary>
    /// When true the next letter is uppercased and key captions show capitals; CapsLock flips it
    /// and re-cases the captions to match.
    /// </summary>
    private bool capsLockActive;
    private int maxChars;
    private bool b_AcceptSpecialChars;
    private bool b_ForceLowerCase;
    private bool b_AutoCapslock;
    private bool b_AutoTrim;

    /// <summary>
    /// Indexed [column, row]: row 0 holds 10 keys, row 1 holds 9 and row 2 holds 7, and the unused
    /// cells on the right stay null, so loops skip null cells.
    /// </summary>
    private KeyInfo[,] keyInfoArr;
    private MyUtils.DelVoid setFontsHandler;

    /// <summary>
    /// Runs once: sets localized captions for the fixed OK, caps lock and delete buttons and
    /// repeats that on language change, then hides the window until Show.
    /// </summary>
    private void Awake() {
        instance = this;
        transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        
        MyUtils.DelVoid SetFonts = () => {
            transform.Find("OkBtn").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("CapsLock").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Delete").Find("Text").GetComponent<Text>().font = Localization.GetFont();

            transform.Find("OkBtn").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Ok).ToUpper();
            transform.Find("CapsLock").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.CapsLock);
            transform.Find("Delete").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Delete);
        };
        SetFonts();
        // The handler is removed in OnDestroy so the delegate does not keep this object referenced
        // after it is destroyed.
        setFontsHandler = SetFonts;
        Localization.onChangeLanguage += setFontsHandler;

        buttons = transform.Find("Buttons");
        cursorMenu = new CursorMenu();
        
        cursorMenu.SetupDirections();
        cursorMenu.SelectFirstAction();

        Hide_Instance();
    }

    private void OnDestroy() {
        if (setFontsHandler != null) Localization.onChangeLanguage -= setFontsHandler;
    }

    /// <summary>
    /// Returns a closure that shows or hides the Background child of the named button; used as the
    /// highlight actions of the fixed Space and OK buttons.
    /// </summary>
    private MyUtils.DelVoid SetBackgroundVisibility(Transform parent, string transformName, bool visibility) {
        return () => {
            parent.Find(transformName).Find("Background").gameObject.SetActive(visibility);
        };
    }

    /// <summary>
    /// Builds one letter key: a dark 60x60 backing, a light 60x60 highlight that starts hidden and
    /// is toggled by the key's cursor actions, and a centred label. Keys are placed 70 units apart,
    /// so the backings leave 10-unit gaps; the zero-size root and text rects depend on overflow
    /// wrapping to show the label.
    /// </summary>
    private Transform BuildButton(Transform parent, Vector2 anchoredPosition, string text) {
        GameObject gameObject = new GameObject("Button", typeof(RectTransform));

        RectTransform rectTransform = gameObject.GetComponent<RectTransform>();
        rectTransform.SetParent(parent, false);
        rectTransform.anchoredPosition = anchoredPosition;
        rectTransform.sizeDelta = Vector2.zero;
        gameObject.transform.localScale = Vector3.one;

        GameObject bgGameObjectBlack = new GameObject("BackgroundBlack", typeof(RectTransform), typeof(Image));
        RectTransform bgRectTransformBlack = bgGameObjectBlack.GetComponent<RectTransform>();
        bgRectTransformBlack.SetParent(gameObject.transform, false);
        bgRectTransformBlack.anchoredPosition = Vector2.zero;
        bgRectTransformBlack.sizeDelta = new Vector2(70f - 10f, 70f - 10f);
        bgGameObjectBlack.GetComponent<Image>().color = new Color(0f / 255f, 0f / 255f, 0f / 255f, 0.2f);

        GameObject bgGameObjectWhite = new GameObject("BackgroundWhite", typeof(RectTransform), typeof(Image));
        RectTransform bgRectTransformWhite = bgGameObjectWhite.GetComponent<RectTransform>();
        bgRectTransformWhite.SetParent(gameObject.transform, false);
        bgRectTransformWhite.anchoredPosition = Vector2.zero;
        bgRectTransformWhite.sizeDelta = new Vector2(70f - 10f, 70f - 10f);
        bgGameObjectWhite.GetComponent<Image>().color = new Color(255f / 255f, 255f / 255f, 255f / 255f, 0.2f);
        bgGameObjectWhite.SetActive(false);

        GameObject textGameObject = new GameObject("Text", typeof(RectTransform), typeof(Text));
        RectTransform textRectTransform = textGameObject.GetComponent<RectTransform>();
        textRectTransform.SetParent(gameObject.transform, false);
        textRectTransform.anchoredPosition = Vector2.zero;
        textRectTransform.sizeDelta = Vector2.zero;
        Text textScript = textGameObject.GetComponent<Text>();
        textScript.text = text;
        textScript.font = SpriteHolder.instance.f_Curzon_Regular;
        textScript.fontSize = 40;
        textScript.horizontalOverflow = HorizontalWrapMode.Overflow;
        textScript.verticalOverflow = VerticalWrapMode.Overflow;
        textScript.alignment = TextAnchor.MiddleCenter;

        return gameObject.transform;
    }

    /// <summary>
    /// Physical Shift acts as a held shift: pressing it turns caps on and releasing it turns caps
    /// off, with the flag checked first so neither edge toggles the wrong way. The gamepad buttons
    /// toggle caps and delete directly.
    /// </summary>
    private void Update() {
        cursorMenu.Update();
        if (Input.GetKeyDown(KeyCode.LeftShift) || Input.GetKeyDown(KeyCode.RightShift)) {
            if (!capsLockActive) CapsLock();
        }
        if (Input.GetKeyUp(KeyCode.LeftShift) || Input.GetKeyUp(KeyCode.RightShift)) {
            if (capsLockActive) CapsLock();
        }
        if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Gamepad_CapsLock)) CapsLock();
        if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Gamepad_Delete)) Backspace();
    }

    private void OnGUI() {
        HandleKeys();
    }

    /// <summary>
    /// Letters A to Z use the KeyCode name, a capital letter, and AddLetter applies the case;
    /// Return confirms. Digits, hyphen and underscore go through the second switch only when
    /// special characters are allowed, so Alpha1 is otherwise ignored.
    /// </summary>
    private void HandleKeys() {
        Event e = Event.current;

        if (e != null) {
            if (e.isKey) {
                // Keyboard Key was pressed
                if (e.keyCode != KeyCode.None) {
                    if (e.type == EventType.KeyDown) {
                        switch (e.keyCode) {
                            case KeyCode.A:
                            case KeyCode.B:
                            case KeyCode.C:
                            case KeyCode.D:
                            case KeyCode.E:
                            case KeyCode.F:
                            case KeyCode.G:
                            case KeyCode.H:
                            case KeyCode.I:
                            case KeyCode.J:
                            case KeyCode.K:
                            case KeyCode.L:
                            case KeyCode.M:
                            case KeyCode.N:
                            case KeyCode.O:
                            case KeyCode.P:
                            case KeyCode.Q:
                            case KeyCode.R:
                            case KeyCode.S:
                            case KeyCode.T:
                            case KeyCode.U:
                            case KeyCode.V:
                            case KeyCode.W:
                            case KeyCode.X:
                            case KeyCode.Y:
                            case KeyCode.Z:
                                AddLetter("" + e.keyCode);
                                break;
                            case KeyCode.Space:
                                AddLetter(" ");
                                break;
                            case KeyCode.CapsLock:
                                CapsLock();
                                break;
                            case KeyCode.Backspace:
                                Backspace();
                                break;
                            case KeyCode.Return:
                                Click_Ok();
                                break;
                        }
                        if (b_AcceptSpecialChars) {
                            switch (e.keyCode) {
                                case KeyCode.Underscore:
                                    AddLetter("_");
                                    break;
                                case KeyCode.Minus:
                                    // Only Shift alone, with no other modifier flag, gives an
                                    // underscore; anything else types a hyphen.
                                    if (e.modifiers == EventModifiers.Shift) AddLetter("_"); else AddLetter("-");
                                    break;
                                case KeyCode.Alpha0: AddLetter("0"); break;
                                case KeyCode.Alpha1: AddLetter("1"); break;
                                case KeyCode.Alpha2: AddLetter("2"); break;
                                case KeyCode.Alpha3: AddLetter("3"); break;
                                case KeyCode.Alpha4: AddLetter("4"); break;
                                case KeyCode.Alpha5: AddLetter("5"); break;
                                case KeyCode.Alpha6: AddLetter("6"); break;
                                case KeyCode.Alpha7: AddLetter("7"); break;
                                case KeyCode.Alpha8: AddLetter("8"); break;
                                case KeyCode.Alpha9: AddLetter("9"); break;

                                case KeyCode.Keypad0: AddLetter("0"); break;
                                case KeyCode.Keypad1: AddLetter("1"); break;
                                case KeyCode.Keypad2: AddLetter("2"); break;
                                case KeyCode.Keypad3: AddLetter("3"); break;
                                case KeyCode.Keypad4: AddLetter("4"); break;
                                case KeyCode.Keypad5: AddLetter("5"); break;
                                case KeyCode.Keypad6: AddLetter("6"); break;
                                case KeyCode.Keypad7: AddLetter("7"); break;
                                case KeyCode.Keypad8: AddLetter("8"); break;
                                case KeyCode.Keypad9: AddLetter("9"); break;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Stores the options, shows the title and preset text, then destroys the previous buttons and
    /// rebuilds every key and a new cursor menu. maxChars limits AddLetter only, so a longer
    /// presetText is kept as given.
    /// </summary>
    private void Show_Instance(string title, string presetText, MyUtils.DelVoid_String okFunc, int maxChars, bool b_AcceptSpecialChars, bool b_ForceLowerCase = false, bool b_AutoCapslock = true, bool b_AutoTrim = false) {
        gameObject.SetActive(true);

        this.okFunc = okFunc;
        this.maxChars = maxChars;
        this.b_AcceptSpecialChars = b_AcceptSpecialChars;
        this.b_ForceLowerCase = b_ForceLowerCase;
        this.b_AutoCapslock = b_AutoCapslock;
        this.b_AutoTrim = b_AutoTrim;

        transform.Find("Title").GetComponent<Text>().text = title;
        text = presetText;
        transform.Find("Text").GetComponent<Text>().text = text;
        
        cursorMenu = new CursorMenu();
        
        // Keys are built with uppercase captions, so the flag starts true to match them before the
        // case rules below adjust both.
        capsLockActive = true;

        MyUtils.DestroyChildren(buttons);

        string lettRow1 = "QWERTYUIOP";
        keyInfoArr = new KeyInfo[10, 3];

        {
            int row = 0;
            for (int i = 0; i < lettRow1.Length; i++) {
                KeyInfo keyInfo = new KeyInfo();
                string letter = "" + lettRow1[i];
                keyInfo.transform = BuildButton(buttons, new Vector2(70f * i, -row * 70f), letter);
                keyInfo.letter = "" + lettRow1[i];
                // The three actions turn the key's highlight off, turn it on, and type the letter;
                // typing from the cursor is skipped while the keyboard is the active input, since
                // keyboard letters already arrive through HandleKeys.
                keyInfo.cursorMenuSingle = cursorMenu.AddCursorAction(
                    () => { keyInfo.transform.Find("BackgroundWhite").gameObject.SetActive(false); },
                    () => { keyInfo.transform.Find("BackgroundWhite").gameObject.SetActive(true); },
                    () => { if (!InputHandler.IsActiveInput_Keyboard()) AddLetter(letter); }
                );

                keyInfoArr[i, row] = keyInfo;
            }
        }

        string lettRow2 = "ASDFGHJKL";
        {
            int row = 1;
            for (int i = 0; i < lettRow2.Length; i++) {
                KeyInfo keyInfo = new KeyInfo();
                string letter = "" + lettRow2[i];
                keyInfo.transform = BuildButton(buttons, new Vector2(70f * i, -row * 70f), letter);
                keyInfo.letter = "" + lettRow2[i];
                keyInfo.cursorMenuSingle = cursorMenu.AddCursorAction(
                    () => { keyInfo.transform.Find("BackgroundWhite").gameObject.SetActive(false); },
                    () => { keyInfo.transform.Find("BackgroundWhite").gameObject.SetActive(true); },
                    () => { if (!InputHandler.IsActiveInput_Keyboard()) AddLetter(letter); }
                );

                keyInfoArr[i, row] = keyInfo;
            }
        }

        string lettRow3 = "ZXCVBNM";
        {
            int row = 2;
            for (int i = 0; i < lettRow3.Length; i++) {
                KeyInfo keyInfo = new KeyInfo();
                string letter = "" + lettRow3[i];
                keyInfo.transform = BuildButton(buttons, new Vector2(70f * i, -row * 70f), letter);
                keyInfo.letter = "" + lettRow3[i];
                keyInfo.cursorMenuSingle = cursorMenu.AddCursorAction(
                    () => { keyInfo.transform.Find("BackgroundWhite").gameObject.SetActive(false); },
                    () => { keyInfo.transform.Find("BackgroundWhite").gameObject.SetActive(true); },
                    () => { if (!InputHandler.IsActiveInput_Keyboard()) AddLetter(letter); }
                );

                keyInfoArr[i, row] = keyInfo;
            }
        }

        // Set directions
        for (int y = 0; y < keyInfoArr.GetLength(1); y++) {
            for (int x = 0; x < keyInfoArr.GetLength(0); x++) {
                if (keyInfoArr[x, y] != null) {
                    CursorMenu.Single single = keyInfoArr[x, y].cursorMenuSingle;

                    // Right
                    if (x + 1 < keyInfoArr.GetLength(0) && keyInfoArr[x + 1, y] != null) {
                        // Links are set in pairs, so each key points left and right within its row
                        // and down and up to the same column of the next row when a key exists
                        // there. P at [9,0] has no key at [9,1], so its down link stays unset
                        // here.
                        single.rightIndex = keyInfoArr[x + 1, y].cursorMenuSingle.index;
                        keyInfoArr[x + 1, y].cursorMenuSingle.leftIndex = single.index;
                    }
                    // Down
                    if (y + 1 < keyInfoArr.GetLength(1) && keyInfoArr[x, y + 1] != null) {
                        single.downIndex = keyInfoArr[x, y + 1].cursorMenuSingle.index;
                        keyInfoArr[x, y + 1].cursorMenuSingle.upIndex = single.index;
                    }
                }
            }
        }

        // Wrap left-right for the 3 rows
        for (int y = 0; y < keyInfoArr.GetLength(1); y++) {
            // Finds each row's rightmost key by scanning from the right past null cells and joins
            // it with column 0, so Q and P, A and L, and Z and M wrap to each other.
            CursorMenu.Single lastX = null;
            for (int x = keyInfoArr.GetLength(0) - 1; x >= 0; x--) {
                if (keyInfoArr[x, y] != null) {
                    lastX = keyInfoArr[x, y].cursorMenuSingle;
                    break;
                }
            }
            keyInfoArr[0, y].cursorMenuSingle.leftIndex = lastX.index;
            lastX.rightIndex = keyInfoArr[0, y].cursorMenuSingle.index;
        }

        CursorMenu.Single singleSpace = cursorMenu.AddCursorAction(
            SetBackgroundVisibility(transform, "SpaceBtn", false),
            SetBackgroundVisibility(transform, "SpaceBtn", true),
            () => { AddLetter(" "); }
        );
        CursorMenu.Single singleOk = cursorMenu.AddCursorAction(
            SetBackgroundVisibility(transform, "OkBtn", false),
            SetBackgroundVisibility(transform, "OkBtn", true),
            Click_Ok
        );
        // From Space, up goes to V at [3,2] and down goes to OK; OK leads back up to Space.
        singleSpace.upIndex = keyInfoArr[3, 2].cursorMenuSingle.index;
        singleSpace.downIndex = singleOk.index;
        singleOk.upIndex = singleSpace.index;

        // Fill in missing "Downs"
        for (int y = 0; y < keyInfoArr.GetLength(1); y++) {
            for (int x = 0; x < keyInfoArr.GetLength(0); x++) {
                if (keyInfoArr[x, y] != null) {
                    CursorMenu.Single single = keyInfoArr[x, y].cursorMenuSingle;
                    // A downIndex of -1 is treated as no link; that covers the whole bottom row
                    // plus P, K and L, which now move down to Space.
                    if (single.downIndex == -1) single.downIndex = singleSpace.index;
                }
            }
        }

        // With forced lower case, CapsLock only clears the flag and the auto-caps step cannot set
        // it again. Otherwise caps is on for empty text or text ending in a space and off
        // otherwise: preset "Ann " starts in caps, "Ann" does not.
        if (b_ForceLowerCase) CapsLock();
        if (b_AutoCapslock) {
            if (text == "") {
                if (!capsLockActive) CapsLock();
            } else if (text.Substring(text.Length - 1, 1) == " ") {
                if (!capsLockActive) CapsLock();
            } else {
                if (capsLockActive) CapsLock();
            }
        }

        cursorMenu.SetupDirections();
        cursorMenu.SelectFirstAction();
    }

    /// <summary>
    /// Appends one character in the current case, then ends caps unless Shift is held, so typing a
    /// then b in a fresh empty window gives "Ab". With maxChars 5 and text "Hello", further letters
    /// are dropped.
    /// </summary>
    private void AddLetter(string letter) {
        if (text.Length >= maxChars) {
            // Already at max chars
            return;
        }
        text += (capsLockActive ? letter.ToUpper() : letter.ToLower());
        transform.Find("Text").GetComponent<Text>().text = text;

        if (capsLockActive && !Input.GetKey(KeyCode.LeftShift) && !Input.GetKey(KeyCode.RightShift)) CapsLock();
        // For a space typed in caps, the line above has just turned caps off, so this turns it
        // back on to capitalize the next word.
        if (letter == " " && !capsLockActive) {
            if (b_AutoCapslock) CapsLock();
        }
    }

    /// <summary>
    /// Clears the OK highlight and hides the window before calling okFunc, so a callback that
    /// reopens the keyboard is not undone by the hide. With auto-trim, " Ann " reaches the callback
    /// as "Ann".
    /// </summary>
    private void Click_Ok() {
        transform.Find("OkBtn").Find("Background").gameObject.SetActive(false);

        Hide_Instance();

        if (b_AutoTrim) text = text.Trim();
        okFunc(text);
    }

    /// <summary>
    /// Captions are re-cased from their own current text, so they always follow the flag.
    /// </summary>
    private void CapsLock() {
        if (b_ForceLowerCase) {
            capsLockActive = false;
        } else {
            capsLockActive = !capsLockActive;
        }

        for (int y = 0; y < keyInfoArr.GetLength(1); y++) {
            for (int x = 0; x < keyInfoArr.GetLength(0); x++) {
                if (keyInfoArr[x, y] != null) {
                    keyInfoArr[x, y].transform.Find("Text").GetComponent<Text>().text =
                        capsLockActive ?
                        (keyInfoArr[x, y].transform.Find("Text").GetComponent<Text>().text).ToUpper() :
                        (keyInfoArr[x, y].transform.Find("Text").GetComponent<Text>().text).ToLower();
                }
            }
        }
    }

    /// <summary>
    /// Lengths 0 and 1 both become the empty string, which avoids Substring on empty text.
    /// Auto-caps then follows the Show rule: deleting back to "Ann " turns caps on, to "An" turns
    /// it off.
    /// </summary>
    private void Backspace() {
        if (text.Length > 1) {
            text = text.Substring(0, text.Length - 1);
        } else {
            text = "";
        }

        transform.Find("Text").GetComponent<Text>().text = text;

        if (b_AutoCapslock) {
            if (text == "") {
                if (!capsLockActive) CapsLock();
            } else if (text.Substring(text.Length - 1, 1) == " ") {
                if (!capsLockActive) CapsLock();
            } else {
                if (capsLockActive) CapsLock();
            }
        }
    }

    public static void Hide() {
        instance.Hide_Instance();
    }

    private void Hide_Instance() {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Static entry point forwarding to the instance set in Awake; special characters default to
    /// off here.
    /// </summary>
    public static void Show(string title, string presetText, MyUtils.DelVoid_String okFunc, int maxChars, bool b_AcceptSpecialChars = false, bool b_ForceLowerCase = false, bool b_AutoCapslock = true, bool b_AutoTrim = false) {
        instance.Show_Instance(title, presetText, okFunc, maxChars, b_AcceptSpecialChars, b_ForceLowerCase, b_AutoCapslock, b_AutoTrim);
    }

    /// <summary>
    /// Reads the window's own active flag (activeSelf), not whether its parents are active.
    /// </summary>
    public static bool IsVisible_Static() {
        return instance.IsVisible();
    }

    private bool IsVisible() {
        return gameObject.activeSelf;
    }
}
