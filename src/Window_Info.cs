/*
 * Runs the battle info HUD: reinforcement totals and live unit counts per side, a timed coloured
 * message line, a respawn bar, and casualty tallies that are only written to the log. Awake
 * registers the instance that the static methods use, caches the text fields, hides the respawn
 * bar and live counters, and applies localized fonts and labels, reapplying them on language
 * change. Start fills in the first counts and then calls the static onStart hook, so other code
 * can act once the window is ready.
 */
using UnityEngine;
using UnityEngine.UI;

public class Window_Info : MonoBehaviour {

    public static Window_Info instance;

    /// <summary>
    /// Static, so a value assigned before the window loads is invoked from Start. It is not cleared
    /// after use.
    /// </summary>
    public static MyUtils.DelVoid onStart;
    
    private Transform unitsContainer;

    private Text reinforcementsFriendlyText;
    private Text reinforcementsEnemyText;

    private int deadEnemyCounter;
    private int deadFriendlyCounter;

    private float messageTextTimer;
    private Text messageText;

    private Text liveFriendlyCounterText;
    private Text liveEnemyCounterText;

    private MyUtils.DelVoid localizationFunction;

    private void Awake() {
        instance = this;

        // Sets the fonts first and then the label text, for the message line, the live-units label
        // and the respawn label.
        localizationFunction = () => {
            transform.Find("MessageText").GetComponent<Text>().font = Localization.GetFont(Localization.Key.KnightJoinedEnemies);
            transform.Find("Units").Find("LiveCounters").Find("Label_LiveUnits").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Label_Respawn").GetComponent<Text>().font = Localization.GetFont();

            transform.Find("Units").Find("LiveCounters").Find("Label_LiveUnits").GetComponent<Text>().text = Localization.GetString(Localization.Key.UnitsOnMap);
            transform.Find("Label_Respawn").GetComponent<Text>().text = Localization.GetString(Localization.Key.Respawn).ToUpper();
        };
        localizationFunction();
        // Re-applies fonts and label text whenever the language changes. The handler is
        // removed in OnDestroy.
        Localization.onChangeLanguage += localizationFunction;

        unitsContainer = transform.Find("Units");
        reinforcementsFriendlyText = unitsContainer.Find("ReinforcementsFriendlyText").GetComponent<Text>();
        reinforcementsEnemyText = unitsContainer.Find("ReinforcementsEnemyText").GetComponent<Text>();
        reinforcementsFriendlyText.text = "0";
        reinforcementsEnemyText.text = "0";

        messageText = transform.Find("MessageText").GetComponent<Text>();
        messageText.text = string.Empty;

        liveFriendlyCounterText = unitsContainer.Find("LiveCounters").Find("LiveFriendlyCounterText").GetComponent<Text>();
        liveEnemyCounterText = unitsContainer.Find("LiveCounters").Find("LiveEnemyCounterText").GetComponent<Text>();

        // The respawn bar and live counters start hidden until ShowRespawnBar or ShowLiveCounters
        // is called.
        HideRespawnBar();
        HideLiveCounters();

        Event_Speaker.Add_Listener(Event_Callback, "Window_Info");
    }

    private void OnDestroy() {
        Localization.onChangeLanguage -= localizationFunction;
    }

    void Start() {
        // Runs in Start rather than Awake, after the text fields that Awake cached are ready.
        RefreshReinforcementAmount();

        if (onStart != null) {
            onStart();
        }
    }

    private void Event_Callback(myNameSpace.Event_Trigger trigger, object obj) {
        switch (trigger) {
            case myNameSpace.Event_Trigger.Time_Tick:

                break;
            default:
                break;
        }
    }

    void Update() {
        // The message clears once the timer drops below zero. If the timer is set to 0 or less,
        // the check never fires, and the text stays until it is replaced.
        if (messageTextTimer > 0) {
            messageTextTimer -= Time.deltaTime;
            if (messageTextTimer < 0) {
                messageText.text = string.Empty;
            }
        }
    }

    public static void SetMessageText(string text, float timer, Color color) {
        instance.messageText.text = text;
        // A timer of zero or less keeps this message on screen indefinitely.
        instance.messageTextTimer = timer;
        instance.messageText.color = color;
    }

    public static void SetMessageText(string text, bool isHero, bool isEnemy) {
        instance.messageText.text = text;
        instance.messageTextTimer = 4f;
        if (isEnemy) {
            // Messages last 4 s. Enemy messages use strong red for a hero and pale red otherwise;
            // friendly ones use strong blue for a hero and pale blue otherwise.
            instance.messageText.color = isHero ? MyUtils.GetColor255(255, 0, 0, 255) : MyUtils.GetColor255(255, 135, 135, 255);
        }
        else {
            instance.messageText.color = isHero ? MyUtils.GetColor255(0, 160, 255, 255) : MyUtils.GetColor255(173, 210, 232, 255);
        }
    }

    public static void AddDeadFriendly() {
        instance.deadFriendlyCounter++;
    }

    public static void AddDeadEnemy() {
        instance.deadEnemyCounter++;
    }

    public static void RefreshReinforcementAmount() {
        // The reinforcement total adds soldiers still in the army to units already alive: 20 in
        // the army plus 5 alive shows 25, while the live counter shows 5.
        instance.reinforcementsFriendlyText.text = "" + (GameHandler.mapArmiesFighting.GetSoldierAmount(false) + GameHandler.GetAliveUnitCount(false));
        instance.reinforcementsEnemyText.text = "" + (GameHandler.mapArmiesFighting.GetSoldierAmount(true) + GameHandler.GetAliveUnitCount(true));
        instance.liveFriendlyCounterText.text = "" + GameHandler.GetAliveUnitCount(false);
        instance.liveEnemyCounterText.text = "" + GameHandler.GetAliveUnitCount(true);
    }

    public static void RefreshTimeLeft() {
        int tick = Clock.instance.GetTick();
    }

    public static void PrintCasualties() {
        Debug.Log("Friendly Casualties: " + instance.deadFriendlyCounter + " \t Enemy Casualties: " + instance.deadEnemyCounter);
    }

    private void HideReinforcements_Instance() {
        // This moves the whole window, not only the reinforcement texts.
        transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 65);
    }

    public static void HideReinforcements() {
        instance.HideReinforcements_Instance();
    }

    public static void ShowRespawnBar() {
        instance.transform.Find("RespawnBar").gameObject.SetActive(true);
        instance.transform.Find("Label_Respawn").gameObject.SetActive(true);
    }

    public static void HideRespawnBar() {
        instance.transform.Find("RespawnBar").gameObject.SetActive(false);
        instance.transform.Find("Label_Respawn").gameObject.SetActive(false);
    }

    public static void UpdateRespawnBar(float timeToRespawn) {
        // The bar is 20 units wide per second remaining: 3 s gives a width of 60 at a fixed height
        // of 30.
        instance.transform.Find("RespawnBar").GetComponent<RectTransform>().sizeDelta = new Vector2(timeToRespawn * 20f, 30f);
    }

    public static void ShowLiveCounters() {
        instance.unitsContainer.Find("LiveCounters").gameObject.SetActive(true);
    }
    public static void HideLiveCounters() {
        // This is the only static method here that tolerates a missing instance.
        if (instance != null) {
            instance.unitsContainer.Find("LiveCounters").gameObject.SetActive(false);
        }
    }

    public static void HideTop() {
        instance.HideTop_Instance();
    }

    private void HideTop_Instance() {
        // This moves only the units container; the message line and respawn bar stay where they
        // are.
        unitsContainer.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 200f);
    }

}
