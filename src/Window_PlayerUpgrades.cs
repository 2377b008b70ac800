/*
 * Runs an upgrade window where a cursor moves over fifteen slots, each buying one player, overmap
 * or combo upgrade. Awake registers every slot with a CursorMenu, giving it neighbour links, a
 * pair of background toggles and a purchase action, and then hides the window. A static instance
 * lets other code call Show and Hide. Each purchase checks CanUpgrade, then TryUpgrade, flashes a
 * red warning image if TryUpgrade fails, and reruns Show_Instance so costs, levels and point
 * totals redraw. Update polls input to close the window or hand over to the hero orders window.
 */
using UnityEngine.UI;
using UnityEngine;

public class Window_PlayerUpgrades : MonoBehaviour {

    /// <summary>
    /// Set in Awake and read by the static Show, Hide and IsVisible_Static, so those calls need an
    /// Awake to have run first; if several windows wake, the last one wins.
    /// </summary>
    private static Window_PlayerUpgrades instance;

    private CursorMenu cursorMenu;

    private void Awake() {
        instance = this;

        transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

        cursorMenu = new CursorMenu();
        // The four numbers after the slot index link it to other slots, with -1 where there is
        // none. The second and third follow the chains 0-1-2-3-7-8-9-10 and 4-5-6-11-12-13-14. The
        // fourth and fifth cross between chains: 0/4, 1/5, 2/6, 7/11, 8/12, 9/13 and 10/14. Slot 3
        // crosses to 6, but 6 crosses back to 2. The two delegates hide and then show the slot's
        // Background child.
        cursorMenu.AddCursorAction(0, -1, 1, -1, 4, SetBackgroundVisibility("Speed", false), SetBackgroundVisibility("Speed", true), Upgrade_Speed);
        cursorMenu.AddCursorAction(1, 0, 2, -1, 5, SetBackgroundVisibility("Health", false), SetBackgroundVisibility("Health", true), Upgrade_Health);
        cursorMenu.AddCursorAction(2, 1, 3, -1, 6, SetBackgroundVisibility("DashRecharge", false), SetBackgroundVisibility("DashRecharge", true), Upgrade_DashRecharge);
        cursorMenu.AddCursorAction(3, 2, 7, -1, 6, SetBackgroundVisibility("SpecialsCharge", false), SetBackgroundVisibility("SpecialsCharge", true), Upgrade_SpecialsCharge);
        cursorMenu.AddCursorAction(4, -1, 5, 0, -1, SetBackgroundVisibility("ArmySize", false), SetBackgroundVisibility("ArmySize", true), Upgrade_ArmySize);
        cursorMenu.AddCursorAction(5, 4, 6, 1, -1, SetBackgroundVisibility("Scavenging", false), SetBackgroundVisibility("Scavenging", true), Upgrade_Scavenging);
        cursorMenu.AddCursorAction(6, 5, 11, 2, -1, SetBackgroundVisibility("OvermapSpeed", false), SetBackgroundVisibility("OvermapSpeed", true), Upgrade_OvermapSpeed);
        cursorMenu.AddCursorAction(7, 3, 8, -1, 11, SetBackgroundVisibility("Spike", false), SetBackgroundVisibility("Spike", true), () => ComboUpgrade(Player.Combo.Spike));
        cursorMenu.AddCursorAction(8, 7, 9, -1, 12, SetBackgroundVisibility("Healing", false), SetBackgroundVisibility("Healing", true), () => ComboUpgrade(Player.Combo.Healing));
        cursorMenu.AddCursorAction(9, 8, 10, -1, 13, SetBackgroundVisibility("Whirlwind", false), SetBackgroundVisibility("Whirlwind", true), () => ComboUpgrade(Player.Combo.Whirlwind));
        cursorMenu.AddCursorAction(10, 9, -1, -1, 14, SetBackgroundVisibility("Shield", false), SetBackgroundVisibility("Shield", true), () => ComboUpgrade(Player.Combo.Shield));
        cursorMenu.AddCursorAction(11, 6, 12, 7, -1, SetBackgroundVisibility("Flurry", false), SetBackgroundVisibility("Flurry", true), () => ComboUpgrade(Player.Combo.Flurry));
        cursorMenu.AddCursorAction(12, 11, 13, 8, -1, SetBackgroundVisibility("Inspire", false), SetBackgroundVisibility("Inspire", true), () => ComboUpgrade(Player.Combo.Inspire));
        cursorMenu.AddCursorAction(13, 12, 14, 9, -1, SetBackgroundVisibility("Earthshatter", false), SetBackgroundVisibility("Earthshatter", true), () => ComboUpgrade(Player.Combo.Earthshatter));
        cursorMenu.AddCursorAction(14, 13, -1, 10, -1, SetBackgroundVisibility("SuperSlash", false), SetBackgroundVisibility("SuperSlash", true), () => ComboUpgrade(Player.Combo.SuperSlash));
        // Runs only after every slot is added, so the links above can resolve. Hiding comes last,
        // so the window starts closed with the first slot already selected.
        cursorMenu.SetupDirections();
        cursorMenu.SelectFirstAction();
        Hide_Instance();
    }

    private void OnChangeInput() {
        // Swaps the RBIcon sprite to match the current Menu_Next binding. The input-change event
        // calls this, and so does every Show.
        transform.Find("RBIcon").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Menu_Next);
    }

    private void Start() {
        // The handler is removed in OnDestroy, so the static event never calls into a destroyed
        // window.
        InputHandler.onChangeInput += OnChangeInput;
    }

    private void OnDestroy() {
        InputHandler.onChangeInput -= OnChangeInput;
    }

    private MyUtils.DelVoid SetBackgroundVisibility(string transformName, bool visibility) {
        // Find runs each time the delegate is invoked, not when it is built. The name must match a
        // child that itself has a Background child.
        return () => transform.Find(transformName).Find("Background").gameObject.SetActive(visibility);
    }

    private void FlashCantAffordComboPoints() {
        // Alpha starts at 1 and falls by 4 per second, so the red image fades out in about a
        // quarter second. The lambda returns true once alpha reaches 0 or below.
        var color = new Color(1, 0, 0, 1f);
        var image = transform.Find("CantAffordComboPoints").GetComponent<Image>();
        image.color = color;
        FunctionUpdater.NewFunc(() => {
            color.a -= Time.deltaTime * 4f;
            image.color = color;
            return color.a <= 0;
        }, "CantAffordComboPoints", true);
    }

    private void ComboUpgrade(Player.Combo combo) {
        // If CanUpgrade is false, nothing is spent and no flash shows. Only a failed TryUpgrade
        // flashes. The window is redrawn either way.
        if (GameState.comboInfo.CanUpgrade(combo)) {
            if (!GameState.comboInfo.TryUpgrade(combo)) {
                FlashCantAffordComboPoints();
            }
        }
        Show_Instance();
    }

    private void FlashCantAffordUpgradePoints() {
        var color = new Color(1, 0, 0, 1f);
        var image = transform.Find("CantAffordUpgradePoints").GetComponent<Image>();
        image.color = color;
        FunctionUpdater.NewFunc(() => {
            color.a -= Time.deltaTime * 4f;
            image.color = color;
            return color.a <= 0;
        }, "CantAffordUpgradePoints", true);
    }

    private void Upgrade_Speed() {
        // Same pattern as ComboUpgrade, but against playerInfo and the upgrade-points warning. The
        // three overmap upgrades below use overmapUpgrades in the same way.
        if (GameState.playerInfo.CanUpgradeMovementSpeed()) {
            if (!GameState.playerInfo.TryUpgradeMovementSpeed()) {
                FlashCantAffordUpgradePoints();
            }
        }
        Show_Instance();
    }

    private void Upgrade_Health() {
        if (GameState.playerInfo.CanUpgradeHealth()) {
            if (!GameState.playerInfo.TryUpgradeHealth()) {
                FlashCantAffordUpgradePoints();
            }
        }
        Show_Instance();
    }

    private void Upgrade_DashRecharge() {
        if (GameState.playerInfo.CanUpgradeDashRecharge()) {
            if (!GameState.playerInfo.TryUpgradeDashRecharge()) {
                FlashCantAffordUpgradePoints();
            }
        }
        Show_Instance();
    }

    private void Upgrade_SpecialsCharge() {
        if (GameState.playerInfo.CanUpgradeSpecialsCounterMax()) {
            if (!GameState.playerInfo.TryUpgradeSpecialsCounterMax()) {
                FlashCantAffordUpgradePoints();
            }
        }
        Show_Instance();
    }

    private void Upgrade_OvermapSpeed() {
        if (GameState.overmapUpgrades.CanUpgradeSpeed()) {
            if (!GameState.overmapUpgrades.TryUpgradeSpeed()) {
                FlashCantAffordUpgradePoints();
            }
        }
        Show_Instance();
    }

    private void Upgrade_Scavenging() {
        if (GameState.overmapUpgrades.CanUpgradeScavenging()) {
            if (!GameState.overmapUpgrades.TryUpgradeScavenging()) {
                FlashCantAffordUpgradePoints();
            }
        }
        Show_Instance();
    }

    private void Upgrade_ArmySize() {
        if (GameState.overmapUpgrades.CanUpgradeMaxArmy()) {
            if (!GameState.overmapUpgrades.TryUpgradeMaxArmy()) {
                FlashCantAffordUpgradePoints();
            }
        }
        Show_Instance();
    }

    private void Update() {
        cursorMenu.Update();

        // Closing re-enables OvermapControls. Switching to hero orders does not. Both checks run
        // in the same frame, so both branches can fire at once.
        if (InputHandler.GetButtonDown(InputHandler.ButtonAction.SelectButton) || InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Back)) {
            OvermapControls.isEnabled = true;
            Hide_Instance();
        }
        if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Next)) {
            Window_HeroOrders.Show();
            Hide_Instance();
        }
    }

    private void Show_Instance() {
        // Calling gameObject.SetActive(true) on a window that is already open is harmless, which
        // lets each purchase reuse this method as a full refresh.
        OnChangeInput();
        gameObject.SetActive(true);

        transform.Find("UpgradePoints").GetComponent<Text>().text = "" + GameState.playerInfo.upgradePoints;

        // The can-upgrade and cost members are passed as delegates and evaluated inside
        // SetupUpgradeButton. The level is read once, here.
        SetupUpgradeButton("Speed", GameState.playerInfo.CanUpgradeMovementSpeed, GameState.playerInfo.GetUpgradeCostMovementSpeed, GameState.playerInfo.upgradeLevelMovementSpeed);
        SetupUpgradeButton("Health", GameState.playerInfo.CanUpgradeHealth, GameState.playerInfo.GetUpgradeCostHealth, GameState.playerInfo.upgradeLevelHealth);
        SetupUpgradeButton("DashRecharge", GameState.playerInfo.CanUpgradeDashRecharge, GameState.playerInfo.GetUpgradeCostDashRecharge, GameState.playerInfo.upgradeLevelDashRecharge);
        SetupUpgradeButton("SpecialsCharge", GameState.playerInfo.CanUpgradeSpecialsCounterMax, GameState.playerInfo.GetUpgradeCostSpecialsCounterMax, GameState.playerInfo.upgradeLevelSpecialsCounterMax);
        SetupUpgradeButton("OvermapSpeed", GameState.overmapUpgrades.CanUpgradeSpeed, GameState.overmapUpgrades.GetUpgradeCostSpeed, GameState.overmapUpgrades.speedLevel);
        SetupUpgradeButton("Scavenging", GameState.overmapUpgrades.CanUpgradeScavenging, GameState.overmapUpgrades.GetUpgradeCostScavenging, GameState.overmapUpgrades.scavengingLevel);
        SetupUpgradeButton("ArmySize", GameState.overmapUpgrades.CanUpgradeMaxArmy, GameState.overmapUpgrades.GetUpgradeCostMaxArmy, GameState.overmapUpgrades.maxArmyLevel);

        var comboInfo = GameState.comboInfo;
        transform.Find("ComboPoints").GetComponent<Text>().text = "" + comboInfo.comboPoints;

        // The order here differs from the slot order but has no effect, because each button is
        // found by name. "" + combo gives the enum name, for example Spike, which must equal the
        // child's name.
        Player.Combo[] combos = {
			Player.Combo.Spike, Player.Combo.Whirlwind, Player.Combo.Healing, Player.Combo.Shield,
			Player.Combo.SuperSlash, Player.Combo.Earthshatter, Player.Combo.Inspire, Player.Combo.Flurry
		};
        foreach (var combo in combos) {
            SetupUpgradeButton("" + combo, comboInfo.CanUpgrade(combo), comboInfo.GetUpgradeCost(combo), comboInfo.GetLevel(combo));
        }

        // Keeps the cursor on the slot that was last picked instead of jumping back to the first
        // one.
        cursorMenu.SelectPreviouslySelectedIndex();
    }

    /// <summary>
    /// The icon always reflects the current level. The cost text is blank whenever canUpgrade
    /// returns false, so no price is shown for an upgrade that cannot be bought.
    /// </summary>
    private void SetupUpgradeButton(string button, MyUtils.DelBool canUpgrade, MyUtils.DelInt getUpgradeCost, int upgradeLevel) {
        transform.Find(button).Find("Icon").GetComponent<Image>().sprite = SpriteHolder.GetPlayerUpgradeLevelSprite(upgradeLevel);
        if (canUpgrade()) {
            transform.Find(button).Find("Cost").GetComponent<Text>().text = "" + getUpgradeCost();
        } else {
            transform.Find(button).Find("Cost").GetComponent<Text>().text = "";
        }
    }
    /// <summary>
    /// Takes already-evaluated values, because the combo checks need the combo as an argument and
    /// cannot be passed as no-argument delegates.
    /// </summary>
    private void SetupUpgradeButton(string button, bool canUpgrade, int upgradeCost, int upgradeLevel) {
        transform.Find(button).Find("Icon").GetComponent<Image>().sprite = SpriteHolder.GetPlayerUpgradeLevelSprite(upgradeLevel);
        if (canUpgrade) {
            transform.Find(button).Find("Cost").GetComponent<Text>().text = "" + upgradeCost;
        } else {
            transform.Find(button).Find("Cost").GetComponent<Text>().text = "";
        }
    }

    /// <summary>
    /// Unlike closing through input in Update, this leaves OvermapControls.isEnabled unchanged.
    /// </summary>
    public static void Hide() {
        instance.Hide_Instance();
    }
    private void Hide_Instance() {
        gameObject.SetActive(false);
    }

    public static void Show() {
        instance.Show_Instance();
    }

    public static bool IsVisible_Static() {
        return instance.IsVisible();
    }

    private bool IsVisible() {
        // Uses activeSelf, the object's own flag, so this returns true even when an inactive
        // parent keeps the window off screen.
        return gameObject.activeSelf;
    }
}
