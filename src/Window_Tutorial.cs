/*
 * Runs the on-screen tutorial overlay. It is a full-screen panel with one child object for each
 * State value, and each child is switched on and off by name through the static Show(State) and
 * Hide(State) calls. Awake builds a delegate that writes the localized font and text into every
 * child and places the inline button icons. Awake runs that delegate once and registers it with
 * Localization.onChangeLanguage and Dont_Destroy_Creator.mainThreadCaller, and OnDestroy removes
 * both registrations. Button icons are refreshed from InputHandler whenever the input changes and
 * again on every Show. The static methods reach the component through a single instance field, so
 * they depend on Awake having finished its setup.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using myNameSpace;


public class Window_Tutorial : MonoBehaviour {

    /// <summary>
    /// Set only when Awake passes its MainMenuHandler.alreadyInit check; while it is null, every
    /// static method here throws a NullReferenceException.
    /// </summary>
    private static Window_Tutorial instance;

    /// <summary>
    /// Each value is used as a child name: Show and Hide look the child up with the value's name,
    /// so renaming a value without renaming its child breaks that lookup.
    /// </summary>
    public enum State {
        None,
        MinionDamage,
        Controls,
        ComboBarFull,
        ComboBarFull_2,
        ExecuteCombo,
        VillageNode,
        VillageNode_OpenMap,
        VillageNode_Map,
        VillageNode_MapSendSquad,
        VillageNode_CloseMap,
        VillageNode_TakeOver,
        IncomingReinforcements,
        VillageNode_TakeOverNextCapturePoint,
        HeroInvulnAngle,
        ComboBarReminder,
        DashReminder,
        MultiplayerControls_Chat,
    }

    /// <summary>
    /// Value most recently passed to Show_Instance; the Hide calls do not reset it.
    /// </summary>
    private State state;
    /// <summary>
    /// Kept in a field so the same delegate instance can be removed from both events in OnDestroy;
    /// it stays null when Awake returns early.
    /// </summary>
    private MyUtils.DelVoid update;



    private void Awake() {
        // Before the main menu has initialised, setup is skipped completely: instance stays unset,
        // nothing is subscribed and the window is not hidden here.
        if (!MainMenuHandler.alreadyInit) {
            return;
        }
        instance = this;
        // With zero offsets the rect's edges sit exactly on its anchors, so it covers the anchor
        // area of its parent.
        transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        transform.GetComponent<RectTransform>().offsetMin = Vector2.zero; // left, bottom
        transform.GetComponent<RectTransform>().offsetMax = Vector2.zero; // right, top



        // Fonts are assigned before texts. Each LocateTransformInTextPosition call comes after its
        // Text has received the new string, because it is given both that Text and the Icon to
        // place.
        update = delegate () {

            transform.Find("MinionDamage").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Controls").Find("Text_Attack").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Controls").Find("Text_Dash").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Controls").Find("Text_Counter").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("ComboBarFull").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("ComboBarFull_2").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("ExecuteCombo").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("VillageNode").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("VillageNode_OpenMap").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("VillageNode_Map").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("VillageNode_MapSendSquad").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("VillageNode_CloseMap").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("VillageNode_TakeOver").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("VillageNode_TakeOverNextCapturePoint").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("IncomingReinforcements").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("HeroInvulnAngle").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("ComboBarReminder").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("DashReminder").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("MultiplayerControls_Chat").Find("Text_Chat").GetComponent<Text>().font = Localization.GetFont();

            transform.Find("MinionDamage").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.PressCorrectButton);
            transform.Find("Controls").Find("Text_Attack").GetComponent<Text>().text = Localization.GetString(Localization.Key.Controls_Attack);
            transform.Find("Controls").Find("Text_Dash").GetComponent<Text>().text = Localization.GetString(Localization.Key.Controls_Dash);
            // Joins the Stun and Controls_Counter strings with a slash into one label.
            transform.Find("Controls").Find("Text_Counter").GetComponent<Text>().text = Localization.GetString(Localization.Key.Stun) + "/" + Localization.GetString(Localization.Key.Controls_Counter);
            transform.Find("ComboBarFull").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.ThisIsTheComboBar);
            transform.Find("ComboBarFull_2").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.WhenFullPress);
            Localization.LocateTransformInTextPosition(transform.Find("ComboBarFull_2").Find("Text"), transform.Find("ComboBarFull_2").Find("Icon"), false);
            transform.Find("ExecuteCombo").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.AimTowardsTheMinions) + "\n" + Localization.GetString(Localization.Key.ExecuteTheSpikeCombo);
            transform.Find("VillageNode").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.ThisIsAVillageNode) + "\n" + Localization.GetString(Localization.Key.WeMustDestroyAllEnemyCamps);
            transform.Find("VillageNode_OpenMap").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.PressToOpenTheMap);
            Localization.LocateTransformInTextPosition(transform.Find("VillageNode_OpenMap").Find("Text"), transform.Find("VillageNode_OpenMap").Find("Icon"), false);
            transform.Find("VillageNode_Map").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.HereYouSeeTheMap) + "\n" + Localization.GetString(Localization.Key.PressToEnableTheCursor);
            Localization.LocateTransformInTextPosition(transform.Find("VillageNode_Map").Find("Text"), transform.Find("VillageNode_Map").Find("Icon"), false);
            transform.Find("VillageNode_MapSendSquad").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.MoveTheCursor) + "\n" + Localization.GetString(Localization.Key.PressToSendSquad);
            Localization.LocateTransformInTextPosition(transform.Find("VillageNode_MapSendSquad").Find("Text"), transform.Find("VillageNode_MapSendSquad").Find("Icon"), false);
            transform.Find("VillageNode_CloseMap").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.PressToCloseMap);
            Localization.LocateTransformInTextPosition(transform.Find("VillageNode_CloseMap").Find("Text"), transform.Find("VillageNode_CloseMap").Find("Icon"), false);

            transform.Find("VillageNode_TakeOver").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.NowTakeOverThatCamp);
            transform.Find("VillageNode_TakeOverNextCapturePoint").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.NowSendYourUnits);
            transform.Find("IncomingReinforcements").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.IncomingReinforcements);
            transform.Find("HeroInvulnAngle").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.AttackTheEnemyKnight) + "\n" + Localization.GetString(Localization.Key.BlueAngleRepresentsInvulnerable);
            // string.ToUpper() without arguments uses the current culture's casing rules.
            transform.Find("ComboBarReminder").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Combo).ToUpper();

            transform.Find("DashReminder").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Controls_Dash);

            transform.Find("MultiplayerControls_Chat").Find("Text_Chat").GetComponent<Text>().text = Localization.GetString(Localization.Key.Controls_Chat);

        };
        // Runs once now so the labels are filled before the first frame, then again each time
        // either event invokes it, for example after a language change.
        update();
        Dont_Destroy_Creator.mainThreadCaller += update;
        Localization.onChangeLanguage += update;



        // Starts with every tutorial panel inactive. The null check skips any value that has no
        // matching child instead of failing, and the loop variable shadows the state field.
        foreach (State state in Enum.GetValues(typeof(State))) {
            if (transform.Find("" + state) != null) {
                transform.Find("" + state).gameObject.SetActive(false);
            }
        }

        // The whole window is hidden last, after every panel is off, so a later Show reveals only
        // the panels it activates.
        Hide_Instance();
    }

    // Change sprite icons
    private void OnChangeInput() {
        // Each Image takes the sprite InputHandler returns for a fixed ButtonAction; for example,
        // the open-map and close-map icons both use SelectButton. This runs on every input change
        // and at the start of each Show_Instance.
        transform.Find("ComboBarFull_2").Find("Icon").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.ComboWindow);
        transform.Find("VillageNode").Find("Icon").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Menu_Select);
        transform.Find("VillageNode_OpenMap").Find("Icon").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.SelectButton);
        transform.Find("VillageNode_Map").Find("Icon").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.ComboWindow);
        transform.Find("VillageNode_MapSendSquad").Find("Icon").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Attack_X);
        transform.Find("VillageNode_CloseMap").Find("Icon").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.SelectButton);
        transform.Find("Controls").Find("Attack_X").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Attack_X);
        transform.Find("Controls").Find("Attack_Y").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Attack_Y);
        transform.Find("Controls").Find("Dash").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Dash);
        transform.Find("Controls").Find("Counter").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Counter);
        transform.Find("ComboBarReminder").Find("Icon").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.ComboWindow);
        transform.Find("DashReminder").Find("Icon").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Dash);
        transform.Find("MultiplayerControls_Chat").Find("Chat").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Menu_Prev);
    }

    private void Start() {
        // Subscribed in Start and removed in OnDestroy, whether or not Awake finished its setup.
        InputHandler.onChangeInput += OnChangeInput;
    }

    private void OnDestroy() {
        InputHandler.onChangeInput -= OnChangeInput;
        // The update delegate exists only if Awake got past its init check, so the unsubscribe is
        // guarded by the same condition.
        if (update != null) {
            Dont_Destroy_Creator.mainThreadCaller -= update;
            Localization.onChangeLanguage -= update;
        }
    }

    private void Update() {

    }

    // Code to locate the icon at the OpenMap Text position
    private void TestPosition() {
        Debug.Log(transform.Find("VillageNode_OpenMap").Find("Text").GetComponent<Text>().text);
        {
            Text testText = transform.Find("VillageNode_OpenMap").Find("Text").GetComponent<Text>();
            string text = testText.text;
            // Targets the third character of the five-character marker: if the marker starts at
            // index 10, i is 12. IndexOf returns -1 when the marker is missing, which makes i = 1.
            int i = text.IndexOf("#####") + 2;
            // Sets the icon to white at half alpha.
            transform.Find("VillageNode_OpenMap").Find("Icon").GetComponent<Image>().color = new Color(1, 1, 1, .5f);

            // A fresh TextGenerator, filled with the component's own generation settings and rect
            // size, rebuilds the character quads of that text.
            TextGenerator textGen = new TextGenerator(text.Length);
            Vector2 extents = testText.gameObject.GetComponent<RectTransform>().rect.size;
            textGen.Populate(text, testText.GetGenerationSettings(extents));

            // Each character takes four vertices, so character i starts at vertex i*4: i = 12
            // gives vertices 48 to 51, and their average is that character's centre.
            int start = i * 4;
            if (start < textGen.vertexCount) {
                Vector3 middlePosition = (textGen.verts[start].position + textGen.verts[start + 1].position + textGen.verts[start + 2].position + textGen.verts[start + 3].position) / 4f;
                // The text's position is taken into screen space, the character offset is added,
                // and the sum is converted back to world space; only x and y are applied, so the
                // icon keeps its own z.
                Vector3 charScreenPos = UICanvas.uiCamera.WorldToScreenPoint(testText.transform.position);
                Vector3 v = UICanvas.uiCamera.ScreenToWorldPoint(charScreenPos + middlePosition);
                transform.Find("VillageNode_OpenMap").Find("Icon").position = new Vector3(v.x, v.y, transform.Find("VillageNode_OpenMap").Find("Icon").position.z);
            } else {
                Debug.LogError("Out of text bound");
            }
        }
    }

    /// <summary>
    /// Refreshes the icons first, then activates the window and, unless state is None, the child
    /// named after the state. Panels shown earlier are not turned off, so several can be visible at
    /// once until Hide(State) clears them.
    /// </summary>
    private void Show_Instance(State state) {
        OnChangeInput();
        this.gameObject.SetActive(true);

        this.state = state;

        switch (state) {
        case State.None:
            break;
        default:
        // Transform.Find returns null for a missing name, and SetActive then throws.
        transform.Find("" + state).gameObject.SetActive(true);
        break;
        }
    }

    /// <summary>
    /// Deactivates only that panel; the window itself stays active even when no panel is left on.
    /// </summary>
    private void Hide_Instance(State state) {
        transform.Find("" + state).gameObject.SetActive(false);
    }

    public static void Hide(State state) {
        instance.Hide_Instance(state);
    }

    /// <summary>
    /// Turns off the whole window but leaves each panel's own active flag as it is, so those panels
    /// reappear on the next Show.
    /// </summary>
    public static void Hide() {
        instance.Hide_Instance();
    }

    private void Hide_Instance() {
        this.gameObject.SetActive(false);
    }

    public static void Show(State state) {
        instance.Show_Instance(state);
    }

    public static bool IsVisible_Static() {
        return instance.IsVisible();
    }

    /// <summary>
    /// activeSelf reports this object's own flag, so it stays true even when a parent is inactive.
    /// </summary>
    private bool IsVisible() {
        return gameObject.activeSelf;
    }
}
