/*
 * Shows a details panel for one overmap node and, while the panel is active, turns menu button
 * presses into actions on that node. Awake registers the scene instance, and the static Show,
 * Hide, GetOvermapNode and IsVisible_Static calls all go through it. Show_Instance stores the node
 * and builds the labels, the upgrade section and the recruit button. Update then refreshes the
 * army and gold figures every frame and reads input to buy upgrades or mercenaries, move units, go
 * back or open hero recruiting. After a purchase it calls Show_Instance again so the costs and
 * labels match the node's new state.
 */
using UnityEngine;
using UnityEngine.UI;
using CodeMonkey.Utils;
using myNameSpace;

public class Window_NodeInfo : MonoBehaviour {

    /// <summary>
    /// Set by Awake. Every static method dereferences it, so they all need this panel's Awake to
    /// have run first.
    /// </summary>
    private static Window_NodeInfo instance;
    private OvermapNode overmapNode;
    private Text upgradeButtonText;
    private Text typeText;
    private Text armyText;
    private Text goldText;
    private Text defenseText;
    private Image upgradeImage;
    /// <summary>
    /// Kept as a field so the same delegate instance can be unsubscribed in OnDestroy; a new lambda
    /// written there would not match the one that was added.
    /// </summary>
    private MyUtils.DelVoid updateText;

    private void Awake() {
        instance = this;
        transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

        // Relabels the four fixed buttons with the current language's font and upper-cased
        // strings. It runs once now and again on each language change.
        updateText = () => {
            transform.Find("RecruitKnightsBtn").Find("RBText").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("ButtonBack").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("ButtonGiveUnits").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("ButtonTakeUnits").Find("Text").GetComponent<Text>().font = Localization.GetFont();

            transform.Find("RecruitKnightsBtn").Find("RBText").GetComponent<Text>().text = Localization.GetString(Localization.Key.RecruitKnights).ToUpper();
            transform.Find("ButtonBack").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Back).ToUpper();
            transform.Find("ButtonGiveUnits").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.GiveUnits).ToUpper();
            transform.Find("ButtonTakeUnits").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.TakeUnits).ToUpper();
        };

        updateText();

        // The handler is added here and removed in OnDestroy.
        Localization.onChangeLanguage += updateText;

        upgradeImage = transform.Find("UpgradeIcon").GetComponent<Image>();
        typeText = transform.Find("Type").GetComponent<Text>();
        armyText = transform.Find("Army").GetComponent<Text>();
        goldText = transform.Find("Gold").GetComponent<Text>();
        defenseText = transform.Find("Defense").GetComponent<Text>();
        upgradeButtonText = transform.Find("UpgradeWindow/ButtonUpgrade/Text").GetComponent<Text>();

        // The panel starts hidden, so Update cannot run before Show_Instance has stored a node for
        // it to read.
        Hide_Instance();
    }

    /// <summary>
    /// Swaps the button prompt icons for the current input scheme. Show_Instance calls it on each
    /// show, and once Start has run it also runs on every input change.
    /// </summary>
    private void OnChangeInput() {
        transform.Find("UpgradeWindow/ButtonUpgrade/Icon").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Menu_Select);
        transform.Find("ButtonBack/Icon").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Menu_Back);
        transform.Find("ButtonTakeUnits/Icon").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Menu_Action_1);
        transform.Find("ButtonGiveUnits/Icon").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Menu_Action_2);
        transform.Find("RecruitKnightsBtn/RBIcon").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Menu_Next);
    }

    void Start() {
        // Start runs on the first frame the panel is active, so input changes made before the
        // first show are covered only by the direct call in Show_Instance.
        InputHandler.onChangeInput += OnChangeInput;
    }

    private void OnDestroy() {
        InputHandler.onChangeInput -= OnChangeInput;
        Localization.onChangeLanguage -= updateText;
    }

    /// <summary>
    /// Runs only while the panel is active. Each button is checked on its own, so more than one
    /// action can fire in a single frame.
    /// </summary>
    private void Update() {
        RefreshStats();
        if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Select)) {
            if (overmapNode.type == OvermapNode.Type.Hideout) {
                // Hire Mercenaries
                int mercenaryCost = 20;
                if (GameState.CanAfford(mercenaryCost)) {
                    if (overmapNode.CanHireMercenaries()) {
                        Sound_Manager.PlaySound(Sound.Menu_Click);
                        overmapNode.HireMercenaries(10);
                        GameState.RemoveGold(mercenaryCost);
                        // Re-running the show refreshes the labels and the icon for the changed
                        // node before the broadcast tells other listeners.
                        Show_Instance(overmapNode);
                        Event_Speaker.Broadcast(Event_Trigger.Overmap_NodeUpgraded, overmapNode);
                    } else {
                        Debug.Log("Cannot add more Mercenaries!");
                        // Makes the ArmyFull image fully opaque, then fades it at 4 alpha per
                        // second. It is gone after about a quarter second, when the delegate
                        // returns true.
                        Color colorFlash = new Color(1, 1, 1, 1f);
                        Image imageArmyFull = transform.Find("ArmyFull").GetComponent<Image>();
                        imageArmyFull.color = colorFlash;
                        FunctionUpdater.NewFunc(delegate {
                            colorFlash.a -= Time.deltaTime * 4f;
                            imageArmyFull.color = colorFlash;
                            return colorFlash.a <= 0f;
                        }, "ArmyFull", true);
                    }
                } else {
                    Debug.Log("Cannot afford Mercenaries!");
                    OvermapWindow_Info.FlashGold();
                }
            } else {
                // Upgrade Node
                if (overmapNode.CanUpgrade()) {
                    // The cost is read before IncreaseUpgradeLevel, so the player pays the price
                    // of the level being bought, which is the one the button showed.
                    int upgradeCost = overmapNode.GetUpgradeCost();
                    if (GameState.CanAfford(upgradeCost)) {
                        Sound_Manager.PlaySound(Sound.Menu_Click);
                        overmapNode.IncreaseUpgradeLevel();
                        GameState.RemoveGold(upgradeCost);
                        Show_Instance(overmapNode);
                        Event_Speaker.Broadcast(Event_Trigger.Overmap_NodeUpgraded, overmapNode);
                    } else {
                        Debug.Log("Cannot afford!");
                        OvermapWindow_Info.FlashGold();
                    }
                }
            }
        }
        if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Action_1)) {
            Sound_Manager.PlaySound(Sound.Menu_Click);
            // The click sounds even on a dead node. The units-full flash appears only when a live
            // node refuses the transfer.
            if (!overmapNode.IsDead() && !overmapNode.TryTakeUnits_Player()) {
                // Units are full
                OvermapWindow_Info.FlashUnitsFull();
            }
        }
        if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Action_2)) {
            Sound_Manager.PlaySound(Sound.Menu_Click);
            if (!overmapNode.IsDead() && !overmapNode.TryGiveUnits_Player()) {
                // Units are full
                OvermapWindow_Info.FlashUnitsFull();
            }
        }
        if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Back)) {
            // Go Back
            OvermapControls.isEnabled = true;
            Hide_Instance();
        }

        // Only castles show the recruit button (see Show_Instance), so Menu_Next does nothing for
        // other node types.
        if (overmapNode.type == OvermapNode.Type.Castle && InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Next)) {
            // Recruit hero
            Window_RecruitHero.Show(overmapNode);
            Hide_Instance();
        }
    }

    /// <summary>
    /// The army line shows current/max soldiers, so 12 of 30 reads "12/30". A Hideout shows the
    /// player's total gold; other nodes show their own gold against its cap, for example "15/50".
    /// </summary>
    private void RefreshStats() {
        armyText.text = overmapNode.GetArmy().soldierAmount + "/" + overmapNode.armySoldierAmountMax;
        if (overmapNode.type == OvermapNode.Type.Hideout) {
            goldText.text = "" + GameState.GetGold();
        } else {
            goldText.text = overmapNode.goldAmount + "/" + overmapNode.goldAmountMax;
        }
    }

    private void Show_Instance(OvermapNode overmapNode) {
        OnChangeInput();

        // The panel is activated before the node is stored, which is harmless because Update, the
        // method that reads the node, first runs on a later frame.
        gameObject.SetActive(true);
        this.overmapNode = overmapNode;
        typeText.font = Localization.GetFont();
        typeText.text = "" + overmapNode.GetTypeString();
        // Difficulty is shown one higher, so a node with difficulty 0 reads as defense 1.
        defenseText.text = "" + (overmapNode.difficulty + 1);

        upgradeImage.sprite = SpriteHolder.GetOvermapNodeUpgradeLevelSprite(overmapNode.upgradeLevel);

        // A Hideout always shows the upgrade section, reused here to hire mercenaries, with the
        // defense preview hidden. Other nodes show it only while CanUpgrade holds.
        if (overmapNode.type == OvermapNode.Type.Hideout) {
            upgradeButtonText.font = Localization.GetFont();
            upgradeButtonText.text = Localization.GetString(Localization.Key.HireMercenaries).ToUpper() + " (20)";

            transform.Find("UpgradeWindow").gameObject.SetActive(true);
            transform.Find("UpgradeWindow/DefenseIcon").gameObject.SetActive(false);
            Text upgradeText = transform.Find("UpgradeWindow/Text").GetComponent<Text>();
            upgradeText.font = Localization.GetFont();
            upgradeText.text = Localization.GetString(Localization.Key.InstantlyHireMercenaries);
        } else {

            if (overmapNode.CanUpgrade()) {
                transform.Find("UpgradeWindow").gameObject.SetActive(true);
                upgradeButtonText.text = Localization.GetString(Localization.Key.Upgrade).ToUpper() + " (" + overmapNode.GetUpgradeCost() + ")";
                transform.Find("UpgradeWindow/DefenseIcon").gameObject.SetActive(true);
                // Previews the defense after the upgrade, using the same +1 offset as the current
                // value.
                transform.Find("UpgradeWindow/DefenseIcon/Defense").GetComponent<Text>().text = "" + (overmapNode.GetNextUpgradeLevelDifficulty() + 1);

                Text upgradeText = transform.Find("UpgradeWindow/Text").GetComponent<Text>();
                upgradeText.font = Localization.GetFont();
                switch (overmapNode.type) {
                    case OvermapNode.Type.Village:
                        upgradeText.text = Localization.GetString(Localization.Key.Upgrade_Village) + "\n"
                            + Localization.GetString(Localization.Key.Upgrade_Village_HoldsMoreUnits);
                        break;
                    case OvermapNode.Type.Castle: 
                        upgradeText.text = Localization.GetString(Localization.Key.Upgrade_Castle) + "\n"
                                                    + Localization.GetString(Localization.Key.Upgrade_Castle_MoreUnitsPerRoamer);  
                        break;

                    case OvermapNode.Type.Outpost:  
                        upgradeText.text = Localization.GetString(Localization.Key.Upgrade_Outpost);
                    break;
                }
            } else {
                transform.Find("UpgradeWindow").gameObject.SetActive(false);
            }
        }

        transform.Find("RecruitKnightsBtn").gameObject.SetActive(overmapNode.type == OvermapNode.Type.Castle);

        RefreshStats();

        // When this node has heroes to recruit and the player has room for one, the recruit
        // button's background pulses three times.
        if (GameState.PlayerHasSpaceToRecruitFriendlyKnight() && overmapNode.heroRecruitInfoList.Count > 0) {
            // Even states raise alpha to 0.8 and odd states lower it to 0, both at 4 per second,
            // about 0.2 s each way. Reaching state 6 after three pulses makes the delegate return
            // true.
            int state = 0;
            Color colorFlash = new Color(1, 1, 1, 0);
            Image upgradesFlashing = transform.Find("RecruitKnightsBtn/RBBackgroundFlash").GetComponent<Image>();
            upgradesFlashing.color = colorFlash;

            FunctionUpdater.NewFunc(delegate {
                switch (state) {
                    case 0:
                    case 2:
                    case 4:
                        colorFlash.a += 4 * Time.deltaTime;
                        upgradesFlashing.color = colorFlash;
                        if (colorFlash.a >= 0.8f) { state++; }
                        return false;

                    case 1:
                    case 3:
                    case 5:
                        colorFlash.a -= 4 * Time.deltaTime;
                        upgradesFlashing.color = colorFlash;
                        if (colorFlash.a <= 0f) { state++; }
                        return false;

                    case 6: return true;
                }
                return false;
            }, "");
        }
    }

    /// <summary>
    /// Returns the node stored by the last show. The value stays set after the panel is hidden.
    /// </summary>
    public static OvermapNode GetOvermapNode() {
        return instance.overmapNode;
    }

    public static void Hide() {
        instance.Hide_Instance();
    }

    private void Hide_Instance() {
        gameObject.SetActive(false);
    }

    public static void Show(OvermapNode overmapNode) {
        instance.Show_Instance(overmapNode);
    }

    public static bool IsVisible_Static() {
        return instance.IsVisible();
    }

    /// <summary>
    /// activeSelf reflects only this object's own flag, not whether its parents are active.
    /// </summary>
    private bool IsVisible() {
        return gameObject.activeSelf;
    }
}
