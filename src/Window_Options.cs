/*
 * Builds a list of rows, each tied to a child object of the same name, and lets a CursorMenu walk
 * them in list order while recording the selected row. Update has three modes. While a rebind
 * waits, it scans every KeyCode for the next press. While the on-screen keyboard is open, it does
 * nothing. Otherwise it drives the cursor, left/right changes and back. Each change writes to
 * Options, and then RefreshAll rewrites every label and value from Options. The static instance
 * lets other code refresh the window or ask whether it is open.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The options window: volumes, video settings, key bindings and language. The back function
/// runs when it closes.
/// </summary>
public class Window_Options : MonoBehaviour, IMainMenuWindow {

    /// <summary>
    /// Set in Awake; IsVisible and RefreshAll_Static check it for null before use.
    /// </summary>
    private static Window_Options instance;

    public Window_RebindKey window_RebindKey;

    private delegate string DelValue();
    /// <summary>
    /// dir is -1 for left and 1 for right, as Update passes it.
    /// </summary>
    private delegate void DelChange(int dir);

    // One line of the window: its label, how its value reads, and what left/right or select do.
    private class Row {
        public string name;
        public DelValue value;
        public DelChange change;
        public MyUtils.DelVoid click;
        // Binding rows only: the key the row holds.
        public System.Func<KeyCode> key;
    }

    /// <summary>
    /// The order here is the order the cursor walks. Each name must match a child with Background,
    /// Text and Value children, or transform.Find returns null and the chained Find throws.
    /// </summary>
    private List<Row> rowList;
    private CursorMenu cursorMenu;
    /// <summary>
    /// Null until the cursor first selects a row; left/right does nothing while it is null.
    /// </summary>
    private Row selectedRow;
    private MyUtils.DelVoid backFunc;

    // While set, the next key pressed is bound to it.
    private System.Action<KeyCode> rebindFunc;
    // While set, the on-screen keyboard takes the keys.
    private bool typingChannel;

    private void Awake() {
        instance = this;
        transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

        rowList = new List<Row>();
        AddRow("MasterVolume", () => Options.GetAudioInt(Options.AudioType.Master) + "", dir => ChangeVolume(Options.AudioType.Master, dir), null);
        AddRow("MusicVolume", () => Options.GetAudioInt(Options.AudioType.Music) + "", dir => ChangeVolume(Options.AudioType.Music, dir), null);
        AddRow("SoundVolume", () => Options.GetAudioInt(Options.AudioType.Sound) + "", dir => ChangeVolume(Options.AudioType.Sound, dir), null);
        // Toggle rows ignore dir, so either direction flips the value.
        AddRow("VSync", () => Options.GetVSync() + "", dir => Options.SetVSync(!Options.GetVSync()), null);
        AddRow("AntiAliasing", () => Options.AA + "", dir => {
            // Unity's steps: off, 2, 4 and 8 samples.
            int[] steps = { 0, 2, 4, 8 };
            // With AA at 4 and dir 1, the index goes from 2 to 3, giving 8; at 8, a further 1
            // clamps back to 8. A value not in steps gives index -1, so either direction lands on
            // 0.
            Options.AA = steps[Mathf.Clamp(System.Array.IndexOf(steps, Options.AA) + dir, 0, steps.Length - 1)];
            QualitySettings.antiAliasing = Options.AA;
        }, null);
        AddRow("Fullscreen", () => Options.Fullscreen + "", dir => Options.Fullscreen = !Options.Fullscreen, null);
        AddRow("RunInBackground", () => Options.RunInBackground + "", dir => Options.SetRunInBackground(!Options.RunInBackground), null);
        AddRow("LowMemoryMode", () => Options.LowMemoryMode + "", dir => Options.LowMemoryMode = !Options.LowMemoryMode, null);
        // Cycle treats the enum's values as 0 to count-1 and wraps past either end.
        AddRow("UseSteamFriendsNames", () => Options.useSteamFriendsNames + "", dir => Options.useSteamFriendsNames = (Options.UseSteamFriendsName)Cycle((int)Options.useSteamFriendsNames, dir, System.Enum.GetValues(typeof(Options.UseSteamFriendsName)).Length), null);
        AddRow("Language", () => Localization.GetLanguageString(Options.language), dir => Options.SetLanguage((Localization.Language)Cycle((int)Options.language, dir, System.Enum.GetValues(typeof(Localization.Language)).Length)), null);

        AddKeyRow("Attack_X", () => Options.K_Attack_X, key => Options.K_Attack_X = key);
        AddKeyRow("Attack_Y", () => Options.K_Attack_Y, key => Options.K_Attack_Y = key);
        AddKeyRow("Counter", () => Options.K_Counter, key => Options.K_Counter = key);
        AddKeyRow("Dash", () => Options.K_Dash, key => Options.K_Dash = key);
        AddKeyRow("ComboWindow", () => Options.K_ComboWindow, key => Options.K_ComboWindow = key);
        AddKeyRow("Menu_Select", () => Options.K_Menu_Select, key => Options.K_Menu_Select = key);
        AddKeyRow("Menu_Back", () => Options.K_Menu_Back, key => Options.K_Menu_Back = key);
        AddKeyRow("Menu_Next", () => Options.K_Menu_Next, key => Options.K_Menu_Next = key);
        AddKeyRow("Menu_Prev", () => Options.K_Menu_Prev, key => Options.K_Menu_Prev = key);
        AddKeyRow("Menu_Action_1", () => Options.K_Menu_Action_1, key => Options.K_Menu_Action_1 = key);
        AddKeyRow("Menu_Action_2", () => Options.K_Menu_Action_2, key => Options.K_Menu_Action_2 = key);
        AddKeyRow("StartButton", () => Options.K_StartButton, key => Options.K_StartButton = key);
        AddKeyRow("SelectButton", () => Options.K_SelectButton, key => Options.K_SelectButton = key);
        AddKeyRow("RunOvermapSim", () => Options.K_RunOvermapSim, key => Options.K_RunOvermapSim = key);
        AddKeyRow("Menu_Up", () => Options.K_Move_Up, key => Options.K_Move_Up = key);
        AddKeyRow("Menu_Down", () => Options.K_Move_Down, key => Options.K_Move_Down = key);
        AddKeyRow("Menu_Left", () => Options.K_Move_Left, key => Options.K_Move_Left = key);
        AddKeyRow("Menu_Right", () => Options.K_Move_Right, key => Options.K_Move_Right = key);
        AddKeyRow("MoveSecondary_Up", () => Options.K_MoveSecondary_Up, key => Options.K_MoveSecondary_Up = key);
        AddKeyRow("MoveSecondary_Down", () => Options.K_MoveSecondary_Down, key => Options.K_MoveSecondary_Down = key);
        AddKeyRow("MoveSecondary_Left", () => Options.K_MoveSecondary_Left, key => Options.K_MoveSecondary_Left = key);
        AddKeyRow("MoveSecondary_Right", () => Options.K_MoveSecondary_Right, key => Options.K_MoveSecondary_Right = key);
        // Twitch and Back have no change function, so left/right does nothing on them; select runs
        // their click.
        AddRow("Twitch", () => Options.Twitch_ChannelName, null, Click_Twitch);
        AddRow("Back", () => string.Empty, null, Click_Back);

        cursorMenu = new CursorMenu();
        foreach (Row row in rowList) {
            // A copy per iteration keeps each closure on its own row; compilers before C# 5 shared
            // one foreach variable across all iterations.
            Row rowClosure = row;
            // The second callback is what sets selectedRow, which left/right and BindKey rely on.
            cursorMenu.AddCursorAction(
                () => transform.Find(rowClosure.name).Find("Background").gameObject.SetActive(false),
                () => {
                    selectedRow = rowClosure;
                    transform.Find(rowClosure.name).Find("Background").gameObject.SetActive(true);
                },
                () => { if (rowClosure.click != null) rowClosure.click(); });
        }
        cursorMenu.SetupCursorMatrix_UpDown(true);

        // RefreshAll also resets the fonts, so rows follow a language change even while hidden.
        MyUtils.DelVoid refreshLanguage = RefreshAll;
        Localization.onChangeLanguage += refreshLanguage;

        // The window starts hidden; Show refreshes the values and restarts the cursor.
        Hide();
    }

    private void OnDestroy() {
        // Delegate removal matches by target and method, so this new RefreshAll delegate removes
        // the one added in Awake.
        Localization.onChangeLanguage -= RefreshAll;
    }

    private void AddRow(string name, DelValue value, DelChange change, MyUtils.DelVoid click) {
        Row row = new Row();
        row.name = name;
        row.value = value;
        row.change = change;
        row.click = click;
        rowList.Add(row);
    }

    // A binding row: its label is the action it drives, select waits for the new key.
    private void AddKeyRow(string name, System.Func<KeyCode> getKey, System.Action<KeyCode> setKey) {
        AddRow(name, () => Options.GetKeyString(getKey()), null, () => Rebind(setKey));
        // Only binding rows set key; BindKey reads selectedRow.key, which is reachable only
        // through these rows.
        rowList[rowList.Count - 1].key = getKey;
    }

    private static int Cycle(int value, int dir, int count) {
        // C#'s % keeps the dividend's sign, so count is added before the second %. For value 0,
        // dir -1, count 3: -1 % 3 is -1, plus 3 is 2, and 2 % 3 is 2.
        return ((value + dir) % count + count) % count;
    }

    private void ChangeVolume(Options.AudioType audioType, int dir) {
        // Volume runs from 0 to 10; a press past either end leaves it unchanged.
        Options.SetAudio(audioType, Mathf.Clamp(Options.GetAudioInt(audioType) + dir, 0, 10));
    }

    private void Rebind(System.Action<KeyCode> setKey) {
        // The key is read from the next frame on, after the press that chose the row.
        rebindFunc = setKey;
        cursorMenu.active = false;
        window_RebindKey.Show();
    }

    private void Update() {
        if (rebindFunc != null) {
            // Every KeyCode is checked, mouse and joystick buttons included. When several go down
            // in one frame, the first in enum order is bound.
            foreach (KeyCode keyCode in System.Enum.GetValues(typeof(KeyCode))) {
                if (keyCode != KeyCode.None && Input.GetKeyDown(keyCode)) {
                    BindKey(keyCode);
                    break;
                }
            }
            // Returning here keeps the cursor, left/right and back from acting until a key is
            // bound.
            return;
        }
        // Only the keyboard's callback clears this.
        if (typingChannel) return;

        cursorMenu.Update();
        if (selectedRow != null && selectedRow.change != null) {
            if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Left)) ChangeSelected(-1);
            if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Right)) ChangeSelected(1);
        }
        if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Back)) {
            Click_Back();
        }
    }

    private void ChangeSelected(int dir) {
        selectedRow.change(dir);
        // Every row is rewritten, because a language change alters all fonts.
        RefreshAll();
    }

    private void BindKey(KeyCode keyCode) {
        // A key that already moves the cursor or selects is handed the key it replaces, so menus
        // stay usable (Options.CheckKeyUsed).
        Options.CheckKeyUsed(keyCode, selectedRow.key());
        // The new key is stored in Options before it is applied, saved and announced.
        rebindFunc(keyCode);
        rebindFunc = null;
        window_RebindKey.Hide();
        Options.SetRewiredKeybinds();
        Options.Save();
        InputHandler.TriggerOnChangeInput();
        RefreshAll();
        // The cursor comes back only here, after the binding is complete.
        cursorMenu.active = true;
    }

    // The channel name is typed on the on-screen keyboard; OK keeps it and connects to its chat.
    private void Click_Twitch() {
        typingChannel = true;
        Window_GamepadKeyboard.Show("TWITCH", Options.Twitch_ChannelName, delegate (string str) {
            typingChannel = false;
            Options.SetTwitch_ChannelName(str);
            // Connects right away with the name just set.
            TwitchIrc_Single.Connect();
            RefreshAll();
        }, 25, true, true, false, true);
    }

    private void Click_Back() {
        // Saves on every close, by the Back row or the back button, before backFunc runs.
        Options.Save();
        Hide();
        if (backFunc != null) backFunc();
    }

    private void RefreshAll() {
        foreach (Row row in rowList) {
            Transform rowTransform = transform.Find(row.name);
            rowTransform.Find("Text").GetComponent<Text>().font = Localization.GetFont();
            // The label is the row name in capitals, not a localized string; only its font follows
            // the language.
            rowTransform.Find("Text").GetComponent<Text>().text = row.name.ToUpper();
            rowTransform.Find("Value").GetComponent<Text>().font = Localization.GetFont();
            rowTransform.Find("Value").GetComponent<Text>().text = row.value();
        }
    }

    public static bool IsVisible() {
        // activeSelf reads the window's own flag, whatever its parents' state.
        return instance != null && instance.gameObject.activeSelf;
    }

    // Shows the current Options values again.
    public static void RefreshAll_Static() {
        if (instance != null) instance.RefreshAll();
    }

    public void Show() {
        gameObject.SetActive(true);
        RefreshAll();
        cursorMenu.active = true;
        // Each opening starts again on the first row.
        cursorMenu.SelectFirstAction();
    }

    public void Hide() {
        gameObject.SetActive(false);
    }

    public void SetBackFunc(MyUtils.DelVoid backFunc) {
        // Kept until replaced; when it is null, closing only saves and hides.
        this.backFunc = backFunc;
    }
}
