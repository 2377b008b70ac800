/*
 * Runs the upgrade screen where the player spends upgrade points on stat and army upgrades, and
 * combo points on unlocking or levelling combos. A single instance registers itself in Awake and
 * is driven through the static Show and Hide. Each Show_Instance destroys and rebuilds every row,
 * relinks a wrapping up/down cursor chain, and keeps the previously selected index. Selecting a
 * row fills the info panel with current values and a next-level preview. Pressing a row goes
 * through TryUpgrade, which checks the lock and the cap, spends points through GameState in a
 * per-upgrade method, and then rebuilds the screen.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The static instance field means only the most recently awakened copy of this window answers the
/// static Show, Hide and IsVisible_Static calls.
/// </summary>
public class Window_PlayerUpgrades_2 : MonoBehaviour {

    /// <summary>
    /// Set in Awake and never cleared. The static methods dereference it, so calling them before
    /// any instance has awoken throws a NullReferenceException.
    /// </summary>
    private static Window_PlayerUpgrades_2 instance;

    /// <summary>
    /// Twenty-five members: fourteen plain upgrades and eleven combo entries. Show_Instance fixes
    /// the on-screen order explicitly, and the switches below match by name. Unity serializes the
    /// upgrade field of upgradeGifList entries by numeric value, though, so inserting or reordering
    /// members shifts which upgrade each Inspector entry points at.
    /// </summary>
    public enum Upgrade {
        Speed,
        Health,
        DashRecharge,
        SpecialsCharge,
        ArmySize,
        Scavenging,
        OvermapSpeed,
        PassiveCombo,
        StartingCombo,
        MinionUpgrades,
        ShielderUpgrades,
        ArrowUpgrades,

        Combo_Spike,
        Combo_Healing,
        Combo_Whirlwind,
        Combo_Refresh,
        Combo_Bolt,
        Combo_Shield,
        Combo_Flurry,
        Combo_Inspire,
        Combo_Earthshatter,
        Combo_SuperSlash,
        Combo_SuperSelf,

        BuildingSpeed,
        MaxFriendlyKnights,
    }

    /// <summary>
    /// Serializable so Unity can edit it as an element of upgradeGifList in the Inspector; Awake
    /// copies each pair into upgradeGifDic.
    /// </summary>
    [Serializable]
    public struct UpgradeGif {
        public Upgrade upgrade;
        public MovieTexture movieTexture;
    }

    /// <summary>
    /// Replaced by a fresh CursorMenu on every Show_Instance. The one created in Awake has no
    /// entries; it only supplies the starting index that the first Show_Instance reads back.
    /// </summary>
    private CursorMenu cursorMenu;
    /// <summary>
    /// Holds one delegate per combo button icon currently drawn in the info panel. ShowUpgradeInfo
    /// resets it to null before adding new ones, and OnChangeInput invokes it so those icons are
    /// re-fetched from InputHandler.GetSprite after an input change.
    /// </summary>
    private MyUtils.DelVoid onChangeInput_ComboButtons;
    /// <summary>
    /// Kept in a field so the exact delegate subscribed in Awake can be removed from
    /// Localization.onChangeLanguage in OnDestroy.
    /// </summary>
    private MyUtils.DelVoid OnChangeLanguage;

    /// <summary>
    /// Row prefab cloned once per upgrade by SetupUpgradeButton. It must contain children named
    /// Icon, Text, Cost, UpgradeIcons, Locked with UnlockLevel, and Background, because they are
    /// looked up by name.
    /// </summary>
    public Transform pfWindow_PlayerUpgrades_2_Single;
    /// <summary>
    /// Attribute line prefab with Text and Value children. ShowUpgradeInfo clones it for both the
    /// current and the next-level attribute lists.
    /// </summary>
    public Transform pfWindow_PlayerUpgrades_2_AttributeSingle;
    /// <summary>
    /// Level pips: upgradeSingle_1 is used for pip indexes below the current level, and
    /// upgradeSingle_0 for the rest.
    /// </summary>
    public Sprite upgradeSingle_0;
    public Sprite upgradeSingle_1;
    /// <summary>
    /// Cost icon on the info panel's upgrade button. upgradesIcon is used for the fourteen plain
    /// upgrades, and combosIcon for the eleven combos.
    /// </summary>
    public Sprite upgradesIcon;
    public Sprite combosIcon;
    /// <summary>
    /// Rebuilt from upgradeGifList in Awake. A later list entry for the same upgrade overwrites an
    /// earlier one, and an upgrade with no entry shows no clip.
    /// </summary>
    public Dictionary<Upgrade, MovieTexture> upgradeGifDic;
    public List<UpgradeGif> upgradeGifList;

    /// <summary>
    /// The order of steps matters. The language delegate runs once before subscribing, so the
    /// labels are correct immediately. The clip lookup and the first CursorMenu are then created,
    /// and only after that is the object deactivated. Because the object ends inactive, Unity
    /// defers Start, and with it the input-change subscription, until Show_Instance first activates
    /// it.
    /// </summary>
    private void Awake() {
        instance = this;
        // Resets the window onto its anchor point, whatever offset it had in the scene.
        transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        // Each label is looked up by child name on every call, so renaming RBText,
        // Label_UpgradePoints or Label_ComboPoints in the prefab breaks this delegate.
        OnChangeLanguage = delegate {
            transform.Find("RBText").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Label_UpgradePoints").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Label_ComboPoints").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("RBText").GetComponent<Text>().text = Localization.GetString(Localization.Key.KnightsList).ToUpper();
            transform.Find("Label_UpgradePoints").GetComponent<Text>().text = Localization.GetString(Localization.Key.Upgrades).ToUpper();
            transform.Find("Label_ComboPoints").GetComponent<Text>().text = Localization.GetString(Localization.Key.Combos).ToUpper();
        };
        OnChangeLanguage();
        Localization.onChangeLanguage += OnChangeLanguage;
        upgradeGifDic = new Dictionary<Upgrade, MovieTexture>();
        foreach (UpgradeGif upgradeGif in upgradeGifList) {
            upgradeGifDic[upgradeGif.upgrade] = upgradeGif.movieTexture;
        }
        // This menu has no entries yet; it exists only so Show_Instance can call
        // GetCursorActionIndex on it.
        cursorMenu = new CursorMenu();
        cursorMenu.SetupDirections();
        cursorMenu.SelectFirstAction();
        Hide_Instance();
    }

    /// <summary>
    /// Refreshes every input-dependent sprite: the next-page hint, the select button inside the
    /// info panel, and, through onChangeInput_ComboButtons, the button icons of the combo currently
    /// shown. Show_Instance calls it directly as well, because the event subscription only begins
    /// in Start.
    /// </summary>
    private void OnChangeInput() {
        transform.Find("RBIcon").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Menu_Next);
        transform.Find("InfoWindow").Find("UpgradeBtn").Find("UpgradeBtn").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Menu_Select);
        // Null before any combo is shown, and after ShowUpgradeInfo clears it for a plain upgrade.
        if (onChangeInput_ComboButtons != null) onChangeInput_ComboButtons();
    }

    /// <summary>
    /// Paired with the removal in OnDestroy. Without that pairing, the static event would keep
    /// calling into a destroyed component.
    /// </summary>
    private void Start() {
        InputHandler.onChangeInput += OnChangeInput;
    }

    private void OnDestroy() {
        InputHandler.onChangeInput -= OnChangeInput;
        Localization.onChangeLanguage -= OnChangeLanguage;
    }

    /// <summary>
    /// Builds one row under the given container and registers it with the current cursorMenu. It
    /// returns the entry so Show_Instance can set its up and down neighbours. Rows stack 23 units
    /// apart, so index 3 sits at y = -69. It must run after Show_Instance has replaced cursorMenu,
    /// or the entry would be added to the discarded menu.
    /// </summary>
    private CursorMenu.Single SetupUpgradeButton(Upgrade upgrade, Transform container, int index) {
        Transform pfUpgradeShopSingle = Instantiate(pfWindow_PlayerUpgrades_2_Single);
        pfUpgradeShopSingle.SetParent(container, false);
        pfUpgradeShopSingle.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -23 * index);
        // The prefab's Icon child is removed; the row uses only its text, cost and pips.
        Destroy(pfUpgradeShopSingle.Find("Icon").gameObject);
        pfUpgradeShopSingle.Find("Text").GetComponent<Text>().font = Localization.GetFont();
        pfUpgradeShopSingle.Find("Text").GetComponent<Text>().text = GetText(upgrade);
        int upgradeLevel = GetCurrentUpgradeLevel(upgrade);
        int maxUpgradeLevel = GetMaxUpgradeLevel(upgrade);
        // A capped upgrade shows no cost. Otherwise the row shows whatever GetUpgradeCost returns
        // from GameState at build time.
        if (upgradeLevel >= maxUpgradeLevel) {
            pfUpgradeShopSingle.Find("Cost").GetComponent<Text>().text = "";
        } else {
            pfUpgradeShopSingle.Find("Cost").GetComponent<Text>().text = "" + GetUpgradeCost(upgrade);
        }
        // Draws one pip per possible level, 11 units apart starting at x = 270. Example: at level
        // 2 with a cap of 4, pips are drawn at 270, 281, 292 and 303, and the first two use the
        // filled sprite.
        for (int i = 0; i < maxUpgradeLevel; i++) {
            GameObject upgradeIconGameObject = new GameObject("UpgradeIcon", typeof(RectTransform), typeof(Image));
            upgradeIconGameObject.transform.SetParent(pfUpgradeShopSingle.Find("UpgradeIcons"), false);
            upgradeIconGameObject.transform.localScale = Vector3.one;
            upgradeIconGameObject.transform.localPosition = Vector3.zero;
            RectTransform upgradeIconRectTransform = upgradeIconGameObject.GetComponent<RectTransform>();
            upgradeIconRectTransform.anchoredPosition = new Vector2(270 + i * 11, 0);
            upgradeIconRectTransform.sizeDelta = new Vector2(11, 15);
            upgradeIconGameObject.GetComponent<Image>().sprite = upgradeLevel > i ? upgradeSingle_1 : upgradeSingle_0;
        }
        // The label shows GetUnlockLevel + 1. DashRecharge returns 2, so it stays locked while the
        // player level is 0 or 1, and its label reads LEVEL 3.
        if (IsUpgradeLocked(upgrade)) {
            pfUpgradeShopSingle.Find("Locked").gameObject.SetActive(true);
            pfUpgradeShopSingle.Find("Locked").Find("UnlockLevel").GetComponent<Text>().font = Localization.GetFont();
            pfUpgradeShopSingle.Find("Locked").Find("UnlockLevel").GetComponent<Text>().text = Localization.GetString(Localization.Key.Level).ToUpper() + " " + (GetUnlockLevel(upgrade) + 1);
        } else {
            pfUpgradeShopSingle.Find("Locked").gameObject.SetActive(false);
        }
        // The highlight starts hidden. The three lambdas, in order, hide the highlight; show it
        // and fill the info panel for this upgrade; and attempt the purchase. Each lambda captures
        // this row's own upgrade value and background object.
        GameObject backgroundButtonObject = pfUpgradeShopSingle.Find("Background").gameObject;
        backgroundButtonObject.SetActive(false);
        return cursorMenu.AddCursorAction(() => {
            backgroundButtonObject.SetActive(false);
        }, () => {
            backgroundButtonObject.SetActive(true);
            ShowUpgradeInfo(upgrade);
        }, () => {
            TryUpgrade(upgrade);
        });
    }

    /// <summary>
    /// The returned delegate looks up the named child and its Background when it is invoked, not
    /// when it is created, so the child must exist at that moment.
    /// </summary>
    private MyUtils.DelVoid SetBackgroundVisibility(string transformName, bool visibility) {
        return delegate {
            transform.Find(transformName).Find("Background").gameObject.SetActive(visibility);
        };
    }

    /// <summary>
    /// Sets the warning image to opaque red, then fades it out. flashColor is a captured local, so
    /// every call of the lambda keeps lowering the same value. Alpha drops by 4 per second and
    /// reaches zero after about 0.25 seconds, at which point the lambda returns true.
    /// </summary>
    private void FlashCantAffordComboPoints() {
        Color flashColor = new Color(1, 0, 0, 1f);
        Image flashImage = transform.Find("CantAffordComboPoints").GetComponent<Image>();
        flashImage.color = flashColor;
        FunctionUpdater.NewFunc(() => {
            flashColor.a -= Time.deltaTime * 4;
            flashImage.color = flashColor;
            return flashColor.a <= 0;
        }, "CantAffordComboPoints", true);
    }

    /// <summary>
    /// If CanUpgrade is false, nothing is attempted and no warning appears. The warning flashes
    /// only when the combo is upgradeable but TryUpgrade fails. The window is rebuilt in every
    /// case, so the point counter and rows show the result.
    /// </summary>
    private void ComboUpgrade(Player.Combo combo) {
        if (GameState.comboInfo.CanUpgrade(combo) && !GameState.comboInfo.TryUpgrade(combo)) {
            FlashCantAffordComboPoints();
        }
        Show_Instance();
    }

    /// <summary>
    /// Same fade as FlashCantAffordComboPoints, but on the upgrade-points warning image.
    /// </summary>
    private void FlashCantAffordUpgradePoints() {
        Color flashColor = new Color(1, 0, 0, 1f);
        Image flashImage = transform.Find("CantAffordUpgradePoints").GetComponent<Image>();
        flashImage.color = flashColor;
        FunctionUpdater.NewFunc(() => {
            flashColor.a -= Time.deltaTime * 4;
            flashImage.color = flashColor;
            return flashColor.a <= 0;
        }, "CantAffordUpgradePoints", true);
    }

    /// <summary>
    /// Each Upgrade_ method follows one pattern: check the GameState Can method, attempt the Try
    /// purchase, flash the upgrade-points warning only if that attempt failed, then rebuild with
    /// Show_Instance. PassiveCombo and StartingCombo are stored on playerInfo together with the
    /// combat stats, not on comboInfo.
    /// </summary>
    private void Upgrade_PassiveCombo() {
        if (GameState.playerInfo.CanUpgradePassiveCombo() && !GameState.playerInfo.TryUpgradePassiveCombo()) {
            FlashCantAffordUpgradePoints();
        }
        Show_Instance();
    }

    private void Upgrade_StartingCombo() {
        if (GameState.playerInfo.CanUpgradeStartingCombo() && !GameState.playerInfo.TryUpgradeStartingCombo()) {
            FlashCantAffordUpgradePoints();
        }
        Show_Instance();
    }

    private void Upgrade_Speed() {
        if (GameState.playerInfo.CanUpgradeMovementSpeed() && !GameState.playerInfo.TryUpgradeMovementSpeed()) {
            FlashCantAffordUpgradePoints();
        }
        Show_Instance();
    }

    private void Upgrade_Health() {
        if (GameState.playerInfo.CanUpgradeHealth() && !GameState.playerInfo.TryUpgradeHealth()) {
            FlashCantAffordUpgradePoints();
        }
        Show_Instance();
    }

    private void Upgrade_DashRecharge() {
        if (GameState.playerInfo.CanUpgradeDashRecharge() && !GameState.playerInfo.TryUpgradeDashRecharge()) {
            FlashCantAffordUpgradePoints();
        }
        Show_Instance();
    }

    /// <summary>
    /// The SpecialsCharge row is backed by the specials counter maximum on playerInfo.
    /// </summary>
    private void Upgrade_SpecialsCharge() {
        if (GameState.playerInfo.CanUpgradeSpecialsCounterMax() && !GameState.playerInfo.TryUpgradeSpecialsCounterMax()) {
            FlashCantAffordUpgradePoints();
        }
        Show_Instance();
    }

    /// <summary>
    /// Overmap speed is stored on overmapUpgrades, separately from the Speed row's movement speed
    /// on playerInfo.
    /// </summary>
    private void Upgrade_OvermapSpeed() {
        if (GameState.overmapUpgrades.CanUpgradeSpeed() && !GameState.overmapUpgrades.TryUpgradeSpeed()) {
            FlashCantAffordUpgradePoints();
        }
        Show_Instance();
    }

    private void Upgrade_Scavenging() {
        if (GameState.overmapUpgrades.CanUpgradeScavenging() && !GameState.overmapUpgrades.TryUpgradeScavenging()) {
            FlashCantAffordUpgradePoints();
        }
        Show_Instance();
    }

    /// <summary>
    /// The ArmySize row is backed by the max army value on overmapUpgrades.
    /// </summary>
    private void Upgrade_ArmySize() {
        if (GameState.overmapUpgrades.CanUpgradeMaxArmy() && !GameState.overmapUpgrades.TryUpgradeMaxArmy()) {
            FlashCantAffordUpgradePoints();
        }
        Show_Instance();
    }

    /// <summary>
    /// After the attempt, the level is read again, and if it has just reached the cap of 4, the
    /// unit-upgrade achievement is requested. TryUpgrade returns before calling this when the cap
    /// is already reached. A failed or skipped attempt therefore leaves the level below the cap and
    /// requests nothing.
    /// </summary>
    private void Upgrade_MinionLevel() {
        if (GameState.overmapUpgrades.CanUpgradeMinionLevel() && !GameState.overmapUpgrades.TryUpgradeMinionLevel()) {
            FlashCantAffordUpgradePoints();
        }
        int upgradeLevel = GetCurrentUpgradeLevel(Upgrade.MinionUpgrades);
        int maxUpgradeLevel = GetMaxUpgradeLevel(Upgrade.MinionUpgrades);
        if (upgradeLevel >= maxUpgradeLevel) {
            Steamworks_Stats.TryAchievement("maxOutUnitUpgrade");
        }
        Show_Instance();
    }

    /// <summary>
    /// Same purchase and achievement check as Upgrade_MinionLevel, applied to the shielder level.
    /// </summary>
    private void Upgrade_ShielderLevel() {
        if (GameState.overmapUpgrades.CanUpgradeShielderLevel() && !GameState.overmapUpgrades.TryUpgradeShielderLevel()) {
            FlashCantAffordUpgradePoints();
        }
        int upgradeLevel = GetCurrentUpgradeLevel(Upgrade.ShielderUpgrades);
        int maxUpgradeLevel = GetMaxUpgradeLevel(Upgrade.ShielderUpgrades);
        if (upgradeLevel >= maxUpgradeLevel) {
            Steamworks_Stats.TryAchievement("maxOutUnitUpgrade");
        }
        Show_Instance();
    }

    /// <summary>
    /// Same purchase and achievement check as Upgrade_MinionLevel, applied to the ArrowUpgrades
    /// level.
    /// </summary>
    private void Upgrade_ArrowLevel() {
        if (GameState.overmapUpgrades.CanUpgradeArrowLevel() && !GameState.overmapUpgrades.TryUpgradeArrowLevel()) {
            FlashCantAffordUpgradePoints();
        }
        int upgradeLevel = GetCurrentUpgradeLevel(Upgrade.ArrowUpgrades);
        int maxUpgradeLevel = GetMaxUpgradeLevel(Upgrade.ArrowUpgrades);
        if (upgradeLevel >= maxUpgradeLevel) {
            Steamworks_Stats.TryAchievement("maxOutUnitUpgrade");
        }
        Show_Instance();
    }

    private void Upgrade_BuildingSpeed() {
        if (GameState.overmapUpgrades.CanUpgradeBuildingSpeed() && !GameState.overmapUpgrades.TryUpgradeBuildingSpeed()) {
            FlashCantAffordUpgradePoints();
        }
        Show_Instance();
    }

    private void Upgrade_MaxFriendlyKnights() {
        if (GameState.overmapUpgrades.CanUpgradeMaxFriendlyKnights() && !GameState.overmapUpgrades.TryUpgradeMaxFriendlyKnights()) {
            FlashCantAffordUpgradePoints();
        }
        Show_Instance();
    }

    /// <summary>
    /// Runs only while the window is active, because Unity skips Update on inactive objects.
    /// cursorMenu.Update runs first each frame. SelectButton or Menu_Back closes the window and
    /// re-enables OvermapControls. Menu_Next switches to Window_HeroOrders without touching
    /// OvermapControls.
    /// </summary>
    private void Update() {
        cursorMenu.Update();
        if (InputHandler.GetButtonDown(InputHandler.ButtonAction.SelectButton) || InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Back)) {
            OvermapControls.isEnabled = true;
            Hide_Instance();
        }
        // Both checks run in the same frame. If a close button and Menu_Next are pressed together,
        // OvermapControls is re-enabled and Window_HeroOrders still opens.
        if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Next)) {
            Window_HeroOrders.Show();
            Hide_Instance();
        }
    }

    /// <summary>
    /// Rebuilds the whole window from GameState when it opens and after every purchase attempt. The
    /// selected index is read from the old menu before that menu is replaced, then restored on the
    /// new one, so the cursor stays on the same row after buying. Rows must be created after the
    /// new CursorMenu exists and before the direction links are written.
    /// </summary>
    private void Show_Instance() {
        OnChangeInput();
        gameObject.SetActive(true);
        // Upgrade points are read from playerInfo here; combo points are read from comboInfo
        // further down.
        transform.Find("UpgradePoints").GetComponent<Text>().text = "" + GameState.playerInfo.upgradePoints;
        int currentCursorActionIndex = cursorMenu.GetCursorActionIndex();
        cursorMenu = new CursorMenu();
        Transform upgradesContainer = transform.Find("UpgradesContainer");
        MyUtils.DestroyChildren(upgradesContainer);
        List<CursorMenu.Single> cursorMenuList = new List<CursorMenu.Single>();
        // The third argument is the row's slot inside its container, while the list position is
        // the cursor order. Speed is 0 and ArrowUpgrades is 13 in both, but Combo_Spike is slot 0
        // in ComboContainer and list position 14.
        cursorMenuList.Add(SetupUpgradeButton(Upgrade.Speed, upgradesContainer, 0));
        cursorMenuList.Add(SetupUpgradeButton(Upgrade.Health, upgradesContainer, 1));
        cursorMenuList.Add(SetupUpgradeButton(Upgrade.DashRecharge, upgradesContainer, 2));
        cursorMenuList.Add(SetupUpgradeButton(Upgrade.SpecialsCharge, upgradesContainer, 3));
        cursorMenuList.Add(SetupUpgradeButton(Upgrade.ArmySize, upgradesContainer, 4));
        cursorMenuList.Add(SetupUpgradeButton(Upgrade.Scavenging, upgradesContainer, 5));
        cursorMenuList.Add(SetupUpgradeButton(Upgrade.MaxFriendlyKnights, upgradesContainer, 6));
        cursorMenuList.Add(SetupUpgradeButton(Upgrade.OvermapSpeed, upgradesContainer, 7));
        cursorMenuList.Add(SetupUpgradeButton(Upgrade.PassiveCombo, upgradesContainer, 8));
        cursorMenuList.Add(SetupUpgradeButton(Upgrade.StartingCombo, upgradesContainer, 9));
        cursorMenuList.Add(SetupUpgradeButton(Upgrade.BuildingSpeed, upgradesContainer, 10));
        cursorMenuList.Add(SetupUpgradeButton(Upgrade.MinionUpgrades, upgradesContainer, 11));
        cursorMenuList.Add(SetupUpgradeButton(Upgrade.ShielderUpgrades, upgradesContainer, 12));
        cursorMenuList.Add(SetupUpgradeButton(Upgrade.ArrowUpgrades, upgradesContainer, 13));

        ComboInfo comboInfo = GameState.comboInfo;
        transform.Find("ComboPoints").GetComponent<Text>().text = "" + comboInfo.comboPoints;
        Transform comboContainer = transform.Find("ComboContainer");
        MyUtils.DestroyChildren(comboContainer);
        cursorMenuList.Add(SetupUpgradeButton(Upgrade.Combo_Spike, comboContainer, 0));
        cursorMenuList.Add(SetupUpgradeButton(Upgrade.Combo_Healing, comboContainer, 1));
        cursorMenuList.Add(SetupUpgradeButton(Upgrade.Combo_Whirlwind, comboContainer, 2));
        cursorMenuList.Add(SetupUpgradeButton(Upgrade.Combo_Refresh, comboContainer, 3));
        // On screen, Flurry comes before Bolt and Inspire before Shield, which differs from the
        // enum declaration order.
        cursorMenuList.Add(SetupUpgradeButton(Upgrade.Combo_Flurry, comboContainer, 4));
        cursorMenuList.Add(SetupUpgradeButton(Upgrade.Combo_Bolt, comboContainer, 5));
        cursorMenuList.Add(SetupUpgradeButton(Upgrade.Combo_Inspire, comboContainer, 6));
        cursorMenuList.Add(SetupUpgradeButton(Upgrade.Combo_Shield, comboContainer, 7));
        cursorMenuList.Add(SetupUpgradeButton(Upgrade.Combo_Earthshatter, comboContainer, 8));
        cursorMenuList.Add(SetupUpgradeButton(Upgrade.Combo_SuperSelf, comboContainer, 9));
        cursorMenuList.Add(SetupUpgradeButton(Upgrade.Combo_SuperSlash, comboContainer, 10));

        // Links the 25 entries into one vertical chain that wraps around. Each interior entry
        // points to its neighbours, entry 0 goes up to 24, and entry 24 goes down to 0. Moving
        // down from ArrowUpgrades at 13 therefore lands on Combo_Spike at 14.
        for (int i = 1; i < cursorMenuList.Count - 1; i++) {
            cursorMenuList[i].downIndex = i + 1;
            cursorMenuList[i].upIndex = i - 1;
        }
        cursorMenuList[0].downIndex = 1;
        cursorMenuList[0].upIndex = cursorMenuList.Count - 1;
        cursorMenuList[cursorMenuList.Count - 1].downIndex = 0;
        cursorMenuList[cursorMenuList.Count - 1].upIndex = cursorMenuList.Count - 2;
        // All links are written before SetupDirections is called; the saved index is applied
        // afterwards.
        cursorMenu.SetupDirections();
        cursorMenu.SetCursorActionIndex(currentCursorActionIndex);
        cursorMenu.SelectPreviouslySelectedIndex();
    }

    /// <summary>
    /// Fills an existing named child of the window instead of a cloned row. The Icon sprite comes
    /// from SpriteHolder for the given level, and the cost text appears only when canUpgrade
    /// returns true. Both delegates are evaluated once, at call time.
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
    /// Same as the delegate overload, but takes values that were already computed.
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
    /// Fills the info panel for the selected row: name and description, an optional looping clip,
    /// and the current attributes in blue. It then shows one of three things: a locked notice;
    /// nothing, at the cap; or the upgrade button with its cost and the next-level attributes in
    /// yellow. Panel heights are derived from the attribute counts. For combos it also draws the
    /// bar cost and the button sequence.
    /// </summary>
    private void ShowUpgradeInfo(Upgrade upgrade) {

        Transform infoWindow = transform.Find("InfoWindow");
        infoWindow.Find("Name").GetComponent<Text>().font = Localization.GetFont();
        infoWindow.Find("Text").GetComponent<Text>().font = Localization.GetFont();
        infoWindow.Find("Name").GetComponent<Text>().text = GetText(upgrade);
        infoWindow.Find("Text").GetComponent<Text>().text = GetDescription(upgrade);

        RawImage gif = infoWindow.Find("Gif").GetComponent<RawImage>();
        // Stop followed by Play restarts the clip from the beginning each time a row is selected.
        // An upgrade without a clip clears the texture.
        if (upgradeGifDic.ContainsKey(upgrade)) {
            gif.texture = upgradeGifDic[upgrade];
            upgradeGifDic[upgrade].loop = true;
            (gif.texture as MovieTexture).Stop();
            (gif.texture as MovieTexture).Play();
        } else {
            gif.texture = null;
        }

        int upgradeLevel = GetCurrentUpgradeLevel(upgrade);
        int maxUpgradeLevel = GetMaxUpgradeLevel(upgrade);
        Transform attributesContainer = infoWindow.Find("Attributes");
        MyUtils.DestroyChildren(attributesContainer);
        // GetAttributes never returns an empty list, so at least one 20-unit line is always
        // reserved.
        List<string[]> attributes = GetAttributes(upgrade, upgradeLevel);
        for (int i = 0; i < attributes.Count; i++) {
            Transform pfWindow_PlayerUpgrades_2_AttributeSingle = Instantiate(this.pfWindow_PlayerUpgrades_2_AttributeSingle);
            pfWindow_PlayerUpgrades_2_AttributeSingle.SetParent(attributesContainer, false);
            pfWindow_PlayerUpgrades_2_AttributeSingle.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -20 * i);

            pfWindow_PlayerUpgrades_2_AttributeSingle.Find("Text").GetComponent<Text>().font = Localization.GetFont();
            pfWindow_PlayerUpgrades_2_AttributeSingle.Find("Text").GetComponent<Text>().text = attributes[i][0];
            pfWindow_PlayerUpgrades_2_AttributeSingle.Find("Text").GetComponent<Text>().color = MyUtils.GetColor255(56, 148, 255, 255);

            pfWindow_PlayerUpgrades_2_AttributeSingle.Find("Value").GetComponent<Text>().font = Localization.GetFont();
            pfWindow_PlayerUpgrades_2_AttributeSingle.Find("Value").GetComponent<Text>().text = attributes[i][1];
            pfWindow_PlayerUpgrades_2_AttributeSingle.Find("Value").GetComponent<Text>().color = MyUtils.GetColor255(56, 148, 255, 255);
        }

        // The button moves 20 units lower per attribute line. With 3 lines it sits at y = -375,
        // and UpgradeAttributes is placed 30 below that, at -405.
        infoWindow.Find("UpgradeBtn").GetComponent<RectTransform>().anchoredPosition = new Vector2(12, -315 - 20 * attributes.Count);
        infoWindow.Find("UpgradeAttributes").GetComponent<RectTransform>().anchoredPosition = new Vector2(-2, infoWindow.Find("UpgradeBtn").GetComponent<RectTransform>().anchoredPosition.y - 30);
        switch (upgrade) {
            default:
                infoWindow.Find("UpgradeBtn").Find("UpgradePointsIcon").GetComponent<Image>().sprite = upgradesIcon;
                break;
            case Upgrade.Combo_Spike:
            case Upgrade.Combo_Healing:
            case Upgrade.Combo_Whirlwind:
            case Upgrade.Combo_Refresh:
            case Upgrade.Combo_Bolt:
            case Upgrade.Combo_Shield:
            case Upgrade.Combo_Flurry:
            case Upgrade.Combo_Inspire:
            case Upgrade.Combo_Earthshatter:
            case Upgrade.Combo_SuperSlash:
            case Upgrade.Combo_SuperSelf:
                infoWindow.Find("UpgradeBtn").Find("UpgradePointsIcon").GetComponent<Image>().sprite = combosIcon;
                break;
        }

        // With n current lines, the panel height is 315 + 20n + 50 when locked (the notice takes
        // the button's place) and 315 + 20n when capped, with no button. Otherwise the height is
        // measured from the offset of UpgradeAttributes. Example with n = 3: 425 when locked, 375
        // when capped.
        if (IsUpgradeLocked(upgrade)) {
            infoWindow.Find("Locked").gameObject.SetActive(true);
            infoWindow.Find("Locked").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            infoWindow.Find("Locked").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.UnlocksAtLevel, (GetUnlockLevel(upgrade) + 1) + "").ToUpper();
            infoWindow.Find("Locked").GetComponent<RectTransform>().anchoredPosition = new Vector2(12, -315 - 20 * attributes.Count);
            infoWindow.Find("UpgradeBtn").gameObject.SetActive(false);
            infoWindow.Find("UpgradeAttributes").gameObject.SetActive(false);
            infoWindow.Find("Background").GetComponent<RectTransform>().sizeDelta = new Vector2(364, 315 + 20 * attributes.Count + 50);
        } else {
            infoWindow.Find("Locked").gameObject.SetActive(false);
            if (upgradeLevel >= maxUpgradeLevel) {
                infoWindow.Find("UpgradeBtn").gameObject.SetActive(false);
                infoWindow.Find("UpgradeAttributes").gameObject.SetActive(false);
                infoWindow.Find("Background").GetComponent<RectTransform>().sizeDelta = new Vector2(364, 315 + 20 * attributes.Count);
            } else {
                infoWindow.Find("UpgradeBtn").gameObject.SetActive(true);
                infoWindow.Find("UpgradeAttributes").gameObject.SetActive(true);
                infoWindow.Find("UpgradeBtn").Find("UpgradeCost").GetComponent<Text>().text = "" + GetUpgradeCost(upgrade);

                Transform upgradeAttributesContainer = infoWindow.Find("UpgradeAttributes");
                MyUtils.DestroyChildren(upgradeAttributesContainer);
                // The preview uses level + 1, the level a purchase would reach.
                List<string[]> upgradeAttributes = GetAttributes(upgrade, upgradeLevel + 1);
                for (int i = 0; i < upgradeAttributes.Count; i++) {
                    Transform pfWindow_PlayerUpgrades_2_AttributeSingle = Instantiate(this.pfWindow_PlayerUpgrades_2_AttributeSingle);
                    pfWindow_PlayerUpgrades_2_AttributeSingle.SetParent(upgradeAttributesContainer, false);
                    pfWindow_PlayerUpgrades_2_AttributeSingle.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -20 * i);
                    pfWindow_PlayerUpgrades_2_AttributeSingle.Find("Text").GetComponent<Text>().text = upgradeAttributes[i][0];
                    pfWindow_PlayerUpgrades_2_AttributeSingle.Find("Text").GetComponent<Text>().color = MyUtils.GetColor255(255, 208, 56, 255);
                    pfWindow_PlayerUpgrades_2_AttributeSingle.Find("Value").GetComponent<Text>().text = upgradeAttributes[i][1];
                    pfWindow_PlayerUpgrades_2_AttributeSingle.Find("Value").GetComponent<Text>().color = MyUtils.GetColor255(255, 208, 56, 255);
                }
                // With n = 3 current lines and m = 3 preview lines: the panel height is |-405| +
                // 50 + 60 = 515, and the button backing is 65 + 60 = 125.
                infoWindow.Find("Background").GetComponent<RectTransform>().sizeDelta = new Vector2(364, Mathf.Abs(infoWindow.Find("UpgradeAttributes").GetComponent<RectTransform>().anchoredPosition.y) + 50 + 20 * upgradeAttributes.Count);
                infoWindow.Find("UpgradeBtn").Find("Background").GetComponent<RectTransform>().sizeDelta = new Vector2(300, 65 + 20 * upgradeAttributes.Count);
            }
        }

        Transform comboInfo = infoWindow.Find("ComboInfo");
        MyUtils.DestroyChildren(comboInfo);
        // Cleared before the switch, so icons from a previously shown combo stop being refreshed.
        // Plain upgrades leave it null.
        onChangeInput_ComboButtons = null;
        switch (upgrade) {
            default:
                infoWindow.Find("UpgradeBtn").Find("Text").GetComponent<Text>().font = Localization.GetFont();
                infoWindow.Find("UpgradeBtn").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Upgrade).ToUpper();
                break;
            case Upgrade.Combo_Spike:
            case Upgrade.Combo_Healing:
            case Upgrade.Combo_Whirlwind:
            case Upgrade.Combo_Refresh:
            case Upgrade.Combo_Bolt:
            case Upgrade.Combo_Shield:
            case Upgrade.Combo_Flurry:
            case Upgrade.Combo_Inspire:
            case Upgrade.Combo_Earthshatter:
            case Upgrade.Combo_SuperSlash:
            case Upgrade.Combo_SuperSelf:
                Player.Combo combo = GetCombo(upgrade);
                // The bar count comes from ComboInfo.GetComboBarCost. Segments grow leftward, 10
                // units apart, from x = -100, so a cost of 3 draws at -100, -110 and -120.
                int comboBarCost = ComboInfo.GetComboBarCost(combo);
                Player.GamepadButton[] comboButtons = ComboInfo.GetComboButtons(combo);

                Vector2 barSize = new Vector2(4f, 17f);
                Color comboBarColor = MyUtils.GetColor255(0, 118, 255, 255);
                for (int i = 0; i < comboBarCost; i++) {
                    MyUtils.DrawSprite(null, comboInfo, new Vector2(-100 - 10 * i, 0), barSize, null).GetComponent<Image>().color = comboBarColor;
                }

                Vector2 buttonSize = new Vector2(20f, 20f);
                // Buttons run rightward from x = -80, 22 units apart. button is declared inside
                // the loop body, so each delegate captures its own copy and refreshes only its own
                // icon.
                for (int i = 0; i < comboButtons.Length; i++) {
                    InputHandler.ButtonAction button;
                    switch (comboButtons[i]) {
                        // Any gamepad button not listed falls back to Attack_X.
                        default: case Player.GamepadButton.X: button = InputHandler.ButtonAction.Attack_X; break;
                        case Player.GamepadButton.Y: button = InputHandler.ButtonAction.Attack_Y; break;
                        case Player.GamepadButton.A: button = InputHandler.ButtonAction.Dash; break;
                        case Player.GamepadButton.B: button = InputHandler.ButtonAction.Counter; break;
                    }
                    RectTransform buttonRectTransform = MyUtils.DrawSprite(InputHandler.GetSprite(button), comboInfo, new Vector2(-80 + 22 * i, 0), buttonSize, null);
                    onChangeInput_ComboButtons += delegate {
                        buttonRectTransform.GetComponent<Image>().sprite = InputHandler.GetSprite(button);
                    };
                }

                infoWindow.Find("UpgradeBtn").Find("Text").GetComponent<Text>().font = Localization.GetFont();
                // The label reads UNLOCK while the combo level is 0, and UPGRADE after that.
                infoWindow.Find("UpgradeBtn").Find("Text").GetComponent<Text>().text = upgradeLevel == 0 ? Localization.GetString(Localization.Key.Unlock).ToUpper() : Localization.GetString(Localization.Key.Upgrade).ToUpper();
                break;
        }
    }

    /// <summary>
    /// Entry point for the press callback of every row. Locked and capped upgrades return here with
    /// no feedback, skipping both the per-upgrade method and the achievement check. Everything else
    /// dispatches to the matching method, which rebuilds the window, and then runs the all-maxed
    /// test even if the purchase failed.
    /// </summary>
    private void TryUpgrade(Upgrade upgrade) {
        if (IsUpgradeLocked(upgrade)) {
            return;
        }
        int upgradeLevel = GetCurrentUpgradeLevel(upgrade);
        int maxUpgradeLevel = GetMaxUpgradeLevel(upgrade);
        if (upgradeLevel >= maxUpgradeLevel) {
            return;
        }
        switch (upgrade) {
            case Upgrade.Speed: Upgrade_Speed(); break;
            case Upgrade.Health: Upgrade_Health(); break;
            case Upgrade.DashRecharge: Upgrade_DashRecharge(); break;
            case Upgrade.SpecialsCharge: Upgrade_SpecialsCharge(); break;
            case Upgrade.ArmySize: Upgrade_ArmySize(); break;
            case Upgrade.Scavenging: Upgrade_Scavenging(); break;
            case Upgrade.OvermapSpeed: Upgrade_OvermapSpeed(); break;
            case Upgrade.PassiveCombo: Upgrade_PassiveCombo(); break;
            case Upgrade.StartingCombo: Upgrade_StartingCombo(); break;
            case Upgrade.MinionUpgrades: Upgrade_MinionLevel(); break;
            case Upgrade.ShielderUpgrades: Upgrade_ShielderLevel(); break;
            case Upgrade.ArrowUpgrades: Upgrade_ArrowLevel(); break;
            case Upgrade.BuildingSpeed: Upgrade_BuildingSpeed(); break;
            case Upgrade.MaxFriendlyKnights: Upgrade_MaxFriendlyKnights(); break;

            case Upgrade.Combo_Spike:
            case Upgrade.Combo_Healing:
            case Upgrade.Combo_Whirlwind:
            case Upgrade.Combo_Refresh:
            case Upgrade.Combo_Bolt:
            case Upgrade.Combo_Shield:
            case Upgrade.Combo_Flurry:
            case Upgrade.Combo_Inspire:
            case Upgrade.Combo_Earthshatter:
            case Upgrade.Combo_SuperSlash:
            case Upgrade.Combo_SuperSelf:
                ComboUpgrade(GetCombo(upgrade));
                break;

        }
        TestIfAllUpgradesMaxedOut();
    }

    /// <summary>
    /// Checks only the fourteen plain upgrades; combos are not counted. The loop stops at the first
    /// upgrade below its cap, so the achievement is requested only when every listed upgrade has
    /// reached GetMaxUpgradeLevel.
    /// </summary>
    private void TestIfAllUpgradesMaxedOut() {
        Upgrade[] upgradeArray = new Upgrade[] {
            Upgrade.Speed,
            Upgrade.Health,
            Upgrade.DashRecharge,
            Upgrade.SpecialsCharge,
            Upgrade.ArmySize,
            Upgrade.Scavenging,
            Upgrade.OvermapSpeed,
            Upgrade.PassiveCombo,
            Upgrade.StartingCombo,
            Upgrade.MinionUpgrades,
            Upgrade.ShielderUpgrades,
            Upgrade.ArrowUpgrades,
            Upgrade.BuildingSpeed,
            Upgrade.MaxFriendlyKnights,
        };
        bool isMaxedOut = true;
        foreach (Upgrade upgrade in upgradeArray) {
            int upgradeLevel = GetCurrentUpgradeLevel(upgrade);
            int maxUpgradeLevel = GetMaxUpgradeLevel(upgrade);
            if (upgradeLevel >= maxUpgradeLevel) {
                // Maxed out already
            } else {
                isMaxedOut = false;
                break;
            }
        }
        if (isMaxedOut) {
            Steamworks_Stats.TryAchievement("maxOutEveryUpgrade");
        }
    }

    /// <summary>
    /// Converts one row of OvermapNode's difficulty table into a spawn-chance percentage. Element 0
    /// of the row is skipped. The remaining elements are counted by value (0 for level 1, 1 for
    /// level 2, 2 for level 3) and divided by Length - 1. Example: a row of 11 whose last ten hold
    /// six 0s, three 1s and one 2 gives 60, 30 and 10. Any level other than 2 or 3 is treated as 1.
    /// </summary>
    private int GetDifficultyDicPercentage(int difficultyLevel, int level) {
        int[] difficultyDic = OvermapNode.GetDifficultyDic()[difficultyLevel];
        int unitChance_1 = 0;
        int unitChance_2 = 0;
        int unitChance_3 = 0;
        for (int i = 1; i < difficultyDic.Length; i++) {
            if (difficultyDic[i] == 0) unitChance_1++;
            if (difficultyDic[i] == 1) unitChance_2++;
            if (difficultyDic[i] == 2) unitChance_3++;
        }
        switch (level) {
            default:
            // The float cast comes before the division, so the ratio is not truncated by integer
            // division; the result is then rounded to the nearest whole percent.
            case 1: return Mathf.RoundToInt((float)unitChance_1 / (difficultyDic.Length - 1) * 100);
            case 2: return Mathf.RoundToInt((float)unitChance_2 / (difficultyDic.Length - 1) * 100);
            case 3: return Mathf.RoundToInt((float)unitChance_3 / (difficultyDic.Length - 1) * 100);
        }
    }

    /// <summary>
    /// Returns label/value pairs for the given level, which need not be the current one:
    /// ShowUpgradeInfo calls it with the current level and with level + 1. Unit upgrades map the
    /// level through GameState to a difficulty row and list three spawn percentages. Combos at
    /// level 0 add nothing.
    /// </summary>
    private List<string[]> GetAttributes(Upgrade upgrade, int level) {
        List<string[]> attributes = new List<string[]>();
        switch (upgrade) {
            case Upgrade.Speed: attributes.Add(new string[] { Localization.GetString(Localization.Key.Speed), "" + GameState.playerInfo.GetMovementSpeed(level) }); break;
            case Upgrade.Health: attributes.Add(new string[] { Localization.GetString(Localization.Key.Health), "" + GameState.playerInfo.GetHealth(level) }); break;
            case Upgrade.DashRecharge: attributes.Add(new string[] { Localization.GetString(Localization.Key.Time), "" + GameState.playerInfo.GetDashRecharge(level) }); break;
            case Upgrade.SpecialsCharge: attributes.Add(new string[] { Localization.GetString(Localization.Key.Hits), "" + GameState.playerInfo.GetSpecialsCounterMax(level) }); break;
            case Upgrade.ArmySize: attributes.Add(new string[] { Localization.GetString(Localization.Key.Units), "" + GameState.overmapUpgrades.GetMaxArmy(level) }); break;
            case Upgrade.Scavenging: attributes.Add(new string[] { Localization.GetString(Localization.Key.GoldPerKill), "" + GameState.overmapUpgrades.GetScavenging(level) }); break;
            case Upgrade.OvermapSpeed: attributes.Add(new string[] { Localization.GetString(Localization.Key.Speed), "" + GameState.overmapUpgrades.GetSpeed(level) }); break;
            case Upgrade.PassiveCombo: attributes.Add(new string[] { Localization.GetString(Localization.Key.Time), "" + GameState.playerInfo.GetPassiveCombo(level) }); break;
            case Upgrade.StartingCombo: attributes.Add(new string[] { Localization.GetString(Localization.Key.ComboBar), "" + GameState.playerInfo.GetStartingCombo(level) }); break;
            // Shown as a percentage of the returned factor, so a factor of 1.25 reads 125%.
            case Upgrade.BuildingSpeed: attributes.Add(new string[] { Localization.GetString(Localization.Key.Speed), (GameState.overmapUpgrades.GetBuildingSpeed(level) * 100f) + "%" }); break;
            case Upgrade.MaxFriendlyKnights: attributes.Add(new string[] { Localization.GetString(Localization.Key.KnightAmount), "" + GameState.overmapUpgrades.GetMaxFriendlyKnights(level) }); break;

            case Upgrade.MinionUpgrades: {
                attributes.Add(new string[] { Localization.GetString(Localization.Key.Level) + " 1", GetDifficultyDicPercentage(GameState.overmapUpgrades.GetMinionLevel(level), 1) + "%" });
                attributes.Add(new string[] { Localization.GetString(Localization.Key.Level) + " 2", GetDifficultyDicPercentage(GameState.overmapUpgrades.GetMinionLevel(level), 2) + "%" });
                attributes.Add(new string[] { Localization.GetString(Localization.Key.Level) + " 3", GetDifficultyDicPercentage(GameState.overmapUpgrades.GetMinionLevel(level), 3) + "%" });
                break;
            }
            case Upgrade.ShielderUpgrades: {
                attributes.Add(new string[] { Localization.GetString(Localization.Key.Level) + " 1", GetDifficultyDicPercentage(GameState.overmapUpgrades.GetShielderLevel(level), 1) + "%" });
                attributes.Add(new string[] { Localization.GetString(Localization.Key.Level) + " 2", GetDifficultyDicPercentage(GameState.overmapUpgrades.GetShielderLevel(level), 2) + "%" });
                attributes.Add(new string[] { Localization.GetString(Localization.Key.Level) + " 3", GetDifficultyDicPercentage(GameState.overmapUpgrades.GetShielderLevel(level), 3) + "%" });
                break;
            }
            case Upgrade.ArrowUpgrades: {
                attributes.Add(new string[] { Localization.GetString(Localization.Key.Level) + " 1", GetDifficultyDicPercentage(GameState.overmapUpgrades.GetArrowLevel(level), 1) + "%" });
                attributes.Add(new string[] { Localization.GetString(Localization.Key.Level) + " 2", GetDifficultyDicPercentage(GameState.overmapUpgrades.GetArrowLevel(level), 2) + "%" });
                attributes.Add(new string[] { Localization.GetString(Localization.Key.Level) + " 3", GetDifficultyDicPercentage(GameState.overmapUpgrades.GetArrowLevel(level), 3) + "%" });
                break;
            }

            case Upgrade.Combo_Spike:
                if (level == 0) break;
                // The casts on GetEffect assume a shape per combo: a float array for most, a
                // single float for Whirlwind and SuperSlash, and an int for Healing and Flurry.
                // Unboxing must match the boxed type exactly, so a mismatch with ComboInfo throws
                // InvalidCastException.
                float[] spikeEffect = (float[])GameState.comboInfo.GetEffect(GetCombo(upgrade), level);
                attributes.Add(new string[] { Localization.GetString(Localization.Key.Range), "" + spikeEffect[0] });
                break;
            case Upgrade.Combo_Refresh:
                if (level == 0) break;
                float[] refreshEffect = (float[])GameState.comboInfo.GetEffect(GetCombo(upgrade), level);
                attributes.Add(new string[] { Localization.GetString(Localization.Key.DashRechargeBonus), "" + refreshEffect[0] });
                attributes.Add(new string[] { Localization.GetString(Localization.Key.Time), "" + refreshEffect[1] });
                break;
            case Upgrade.Combo_Bolt:
                if (level == 0) break;
                // Bolt displays elements 0, 2 and 3 of its effect array; element 1 is not shown.
                float[] boltEffect = (float[])GameState.comboInfo.GetEffect(GetCombo(upgrade), level);
                attributes.Add(new string[] { Localization.GetString(Localization.Key.BoltDistance), "" + boltEffect[0] });
                attributes.Add(new string[] { Localization.GetString(Localization.Key.MaximumTargets), "" + boltEffect[2] });
                attributes.Add(new string[] { Localization.GetString(Localization.Key.BuildingDamage), "" + boltEffect[3] });
                break;
            case Upgrade.Combo_Inspire:
                if (level == 0) break;
                float[] inspireEffect = (float[])GameState.comboInfo.GetEffect(GetCombo(upgrade), level);
                attributes.Add(new string[] { Localization.GetString(Localization.Key.Range), "" + inspireEffect[0] });
                attributes.Add(new string[] { Localization.GetString(Localization.Key.Time), "" + inspireEffect[1] });
                break;
            case Upgrade.Combo_Earthshatter:
                if (level == 0) break;
                float[] earthshatterEffect = (float[])GameState.comboInfo.GetEffect(GetCombo(upgrade), level);
                attributes.Add(new string[] { Localization.GetString(Localization.Key.Range), "" + earthshatterEffect[0] });
                attributes.Add(new string[] { Localization.GetString(Localization.Key.BuildingDamage), "" + earthshatterEffect[1] });
                break;
            case Upgrade.Combo_SuperSelf:
                if (level == 0) break;
                float[] superSelfEffect = (float[])GameState.comboInfo.GetEffect(GetCombo(upgrade), level);
                attributes.Add(new string[] { Localization.GetString(Localization.Key.Time), "" + superSelfEffect[0] });
                break;
            case Upgrade.Combo_Whirlwind:
                if (level == 0) break;
                attributes.Add(new string[] { Localization.GetString(Localization.Key.Range), "" + (float)GameState.comboInfo.GetEffect(GetCombo(upgrade), level) });
                break;
            case Upgrade.Combo_Shield:
                if (level == 0) break;
                float[] shieldEffect = (float[])GameState.comboInfo.GetEffect(GetCombo(upgrade), level);
                // Shield displays only element 1 of its effect array.
                attributes.Add(new string[] { Localization.GetString(Localization.Key.ShieldSize), "" + shieldEffect[1] });
                break;
            case Upgrade.Combo_Healing:
                if (level == 0) break;
                attributes.Add(new string[] { Localization.GetString(Localization.Key.HealAmount), "" + (int)GameState.comboInfo.GetEffect(GetCombo(upgrade), level) });
                break;
            case Upgrade.Combo_Flurry:
                if (level == 0) break;
                // The cast applies before the multiplication, and * binds tighter than the string
                // +, so an effect of 3 displays as 30.
                attributes.Add(new string[] { Localization.GetString(Localization.Key.KnightDamage), "" + (int)GameState.comboInfo.GetEffect(GetCombo(upgrade), level) * 10 });
                break;
            case Upgrade.Combo_SuperSlash:
                if (level == 0) break;
                attributes.Add(new string[] { Localization.GetString(Localization.Key.Range), "" + (float)GameState.comboInfo.GetEffect(GetCombo(upgrade), level) });
                break;
        }
        // A blank placeholder pair, so callers always get at least one line and the layout
        // arithmetic in ShowUpgradeInfo counts at least one row.
        if (attributes.Count == 0) {
            attributes.Add(new string[] { "", "" });
        }
        return attributes;
    }

    /// <summary>
    /// The player level needed before an upgrade can be bought; IsUpgradeLocked compares it with
    /// GameState.playerInfo.level. A value of 0 means available at any non-negative level, and
    /// displayed values add 1. The cases are not in ascending order, and several share a threshold:
    /// Combo_Bolt, Scavenging and MaxFriendlyKnights all return 9.
    /// </summary>
    private int GetUnlockLevel(Upgrade upgrade) {
        switch (upgrade) {
            default: return 0;
            case Upgrade.Speed: return 0;
            case Upgrade.Health: return 0;

            case Upgrade.Combo_Spike: return 0;
            case Upgrade.Combo_Healing: return 0;

            case Upgrade.DashRecharge: return 2;
            case Upgrade.Combo_Whirlwind: return 4;
            case Upgrade.Combo_Refresh: return 5;
            case Upgrade.SpecialsCharge: return 3;
            case Upgrade.Combo_Flurry: return 7;
            case Upgrade.Combo_Bolt: return 9;
            case Upgrade.Scavenging: return 9;
            case Upgrade.OvermapSpeed: return 10;
            case Upgrade.PassiveCombo: return 14;
            case Upgrade.Combo_Inspire: return 11;
            case Upgrade.Combo_Shield: return 13;
            case Upgrade.ArmySize: return 6;
            case Upgrade.StartingCombo: return 17;
            case Upgrade.MinionUpgrades: return 19;
            case Upgrade.Combo_Earthshatter: return 16;
            case Upgrade.ShielderUpgrades: return 24;
            case Upgrade.ArrowUpgrades: return 29;
            case Upgrade.Combo_SuperSlash: return 29;
            case Upgrade.BuildingSpeed: return 19;
            case Upgrade.Combo_SuperSelf: return 19;
            case Upgrade.MaxFriendlyKnights: return 9;
        }
    }

    /// <summary>
    /// Locked only while the player level is strictly below the threshold, so reaching exactly the
    /// unlock level unlocks the upgrade.
    /// </summary>
    private bool IsUpgradeLocked(Upgrade upgrade) {
        int unlockLevel = GetUnlockLevel(upgrade);
        return GameState.playerInfo.level < unlockLevel;
    }

    /// <summary>
    /// Localized display names; the default case falls through to the Speed name. Only the two
    /// Super combos are uppercased here.
    /// </summary>
    private string GetText(Upgrade upgrade) {
        switch (upgrade) {
            default:
            case Upgrade.Speed:
                return Localization.GetString(Localization.Key.Upgrade_Speed);
            case Upgrade.Health:
                return Localization.GetString(Localization.Key.Upgrade_Health);
            case Upgrade.Scavenging:
                return Localization.GetString(Localization.Key.Upgrade_Scavenging);
            case Upgrade.DashRecharge:
                return Localization.GetString(Localization.Key.Upgrade_DashRecharge);
            case Upgrade.SpecialsCharge:
                return Localization.GetString(Localization.Key.Upgrade_SpecialsCharge);
            case Upgrade.ArmySize:
                return Localization.GetString(Localization.Key.Upgrade_ArmySize);
            case Upgrade.OvermapSpeed:
                return Localization.GetString(Localization.Key.Upgrade_OvermapSpeed);
            case Upgrade.PassiveCombo:
                return Localization.GetString(Localization.Key.Upgrade_PassiveCombo);
            case Upgrade.StartingCombo:
                return Localization.GetString(Localization.Key.Upgrade_StartingCombo);
            case Upgrade.MinionUpgrades:
                return Localization.GetString(Localization.Key.Upgrade_MinionUpgrades);
            case Upgrade.ShielderUpgrades:
                return Localization.GetString(Localization.Key.Upgrade_ShielderUpgrades);
            case Upgrade.ArrowUpgrades:
                return Localization.GetString(Localization.Key.Upgrade_ArcherUpgrades);
            case Upgrade.BuildingSpeed:
                return Localization.GetString(Localization.Key.Upgrade_BuildingSpeed);
            case Upgrade.MaxFriendlyKnights:
                return Localization.GetString(Localization.Key.Upgrade_MaxFriendlyKnights);

            case Upgrade.Combo_Spike:
                return Localization.GetString(Localization.Key.Combo_Spike);
            case Upgrade.Combo_Healing:
                return Localization.GetString(Localization.Key.Combo_Healing);
            case Upgrade.Combo_Whirlwind:
                return Localization.GetString(Localization.Key.Combo_Whirlwind);
            case Upgrade.Combo_Refresh:
                return Localization.GetString(Localization.Key.Combo_Refresh);
            case Upgrade.Combo_Bolt:
                return Localization.GetString(Localization.Key.Combo_Bolt);
            case Upgrade.Combo_Shield:
                return Localization.GetString(Localization.Key.Combo_Shield);
            case Upgrade.Combo_Flurry:
                return Localization.GetString(Localization.Key.Combo_Flurry);
            case Upgrade.Combo_Inspire:
                return Localization.GetString(Localization.Key.Combo_Inspire);
            case Upgrade.Combo_Earthshatter:
                return Localization.GetString(Localization.Key.Combo_Earthshatter);
            case Upgrade.Combo_SuperSlash:
                return Localization.GetString(Localization.Key.Combo_SuperSlash).ToUpper();
            case Upgrade.Combo_SuperSelf:
                return Localization.GetString(Localization.Key.Combo_SuperSelf).ToUpper();
        }
    }

    /// <summary>
    /// Description text for the info panel. The three unit upgrades append the SpawnChance line,
    /// which heads their Level 1 to 3 percentages. Bolt, Flurry and Inspire append a second text
    /// line.
    /// </summary>
    private string GetDescription(Upgrade upgrade) {
        switch (upgrade) {
            default:
            case Upgrade.Speed:
                return Localization.GetString(Localization.Key.UpgradeText_Speed);
            case Upgrade.Health:
                return Localization.GetString(Localization.Key.UpgradeText_Health);
            case Upgrade.Scavenging:
                return Localization.GetString(Localization.Key.UpgradeText_Scavenging);
            case Upgrade.DashRecharge:
                return Localization.GetString(Localization.Key.UpgradeText_DashRecharge);
            case Upgrade.SpecialsCharge:
                return Localization.GetString(Localization.Key.UpgradeText_SpecialsCharge);
            case Upgrade.ArmySize:
                return Localization.GetString(Localization.Key.UpgradeText_ArmySize);
            case Upgrade.OvermapSpeed:
                return Localization.GetString(Localization.Key.UpgradeText_OvermapSpeed);
            case Upgrade.PassiveCombo:
                return Localization.GetString(Localization.Key.UpgradeText_PassiveCombo);
            case Upgrade.StartingCombo:
                return Localization.GetString(Localization.Key.UpgradeText_StartingCombo);
            case Upgrade.MinionUpgrades:
                return Localization.GetString(Localization.Key.UpgradeText_MinionUpgrades) + "\n" + Localization.GetString(Localization.Key.SpawnChance);
            case Upgrade.ShielderUpgrades:
                return Localization.GetString(Localization.Key.UpgradeText_ShielderUpgrades) + "\n" + Localization.GetString(Localization.Key.SpawnChance);
            case Upgrade.ArrowUpgrades:
                return Localization.GetString(Localization.Key.UpgradeText_ArcherUpgrades) + "\n" + Localization.GetString(Localization.Key.SpawnChance);
            case Upgrade.BuildingSpeed:
                return Localization.GetString(Localization.Key.UpgradeText_BuildingSpeed);
            case Upgrade.MaxFriendlyKnights:
                return Localization.GetString(Localization.Key.UpgradeText_MaxFriendlyKnights);

            case Upgrade.Combo_Spike:
                return Localization.GetString(Localization.Key.ComboText_Spike);
            case Upgrade.Combo_Healing:
                return Localization.GetString(Localization.Key.ComboText_Healing);
            case Upgrade.Combo_Whirlwind:
                return Localization.GetString(Localization.Key.ComboText_Whirlwind);
            case Upgrade.Combo_Refresh:
                return Localization.GetString(Localization.Key.ComboText_Refresh);
            case Upgrade.Combo_Bolt:
                return Localization.GetString(Localization.Key.ComboText_Bolt) + "\n" + Localization.GetString(Localization.Key.ComboText_Bolt_2);
            case Upgrade.Combo_Shield:
                return Localization.GetString(Localization.Key.ComboText_Shield);
            case Upgrade.Combo_Flurry:
                return Localization.GetString(Localization.Key.ComboText_Flurry) + "\n" + Localization.GetString(Localization.Key.ComboText_Flurry_2);
            case Upgrade.Combo_Inspire:
                return Localization.GetString(Localization.Key.ComboText_Inspire) + "\n" + Localization.GetString(Localization.Key.ComboText_Inspire_2);
            case Upgrade.Combo_Earthshatter:
                return Localization.GetString(Localization.Key.ComboText_Earthshatter);
            case Upgrade.Combo_SuperSlash:
                return Localization.GetString(Localization.Key.ComboText_SuperSlash);
            case Upgrade.Combo_SuperSelf:
                return Localization.GetString(Localization.Key.ComboText_SuperSelf);
        }
    }

    /// <summary>
    /// Reads the current level from whichever GameState object stores the upgrade. All combos go
    /// through comboInfo.GetLevel after GetCombo maps the enum; any other value falls to the Speed
    /// level.
    /// </summary>
    private int GetCurrentUpgradeLevel(Upgrade upgrade) {
        switch (upgrade) {
            default:
            case Upgrade.Speed: return GameState.playerInfo.GetUpgradeLevelMovementSpeed();
            case Upgrade.Health: return GameState.playerInfo.GetUpgradeLevelHealth();
            case Upgrade.DashRecharge: return GameState.playerInfo.GetUpgradeLevelDashRecharge();
            case Upgrade.SpecialsCharge: return GameState.playerInfo.GetUpgradeLevelSpecialsCounterMax();
            case Upgrade.ArmySize: return GameState.overmapUpgrades.GetUpgradeLevelMaxArmy();
            case Upgrade.Scavenging: return GameState.overmapUpgrades.GetUpgradeLevelScavenging();
            case Upgrade.OvermapSpeed: return GameState.overmapUpgrades.GetUpgradeLevelSpeed();
            case Upgrade.PassiveCombo: return GameState.playerInfo.GetUpgradeLevelPassiveCombo();
            case Upgrade.StartingCombo: return GameState.playerInfo.GetUpgradeLevelStartingCombo();
            case Upgrade.MinionUpgrades: return GameState.overmapUpgrades.GetUpgradeLevelMinionLevel();
            case Upgrade.ShielderUpgrades: return GameState.overmapUpgrades.GetUpgradeLevelShielderLevel();
            case Upgrade.ArrowUpgrades: return GameState.overmapUpgrades.GetUpgradeLevelArrowLevel();
            case Upgrade.BuildingSpeed: return GameState.overmapUpgrades.GetUpgradeLevelBuildingSpeed();
            case Upgrade.MaxFriendlyKnights: return GameState.overmapUpgrades.GetUpgradeLevelMaxFriendlyKnights();

            case Upgrade.Combo_Spike:
            case Upgrade.Combo_Healing:
            case Upgrade.Combo_Whirlwind:
            case Upgrade.Combo_Refresh:
            case Upgrade.Combo_Bolt:
            case Upgrade.Combo_Shield:
            case Upgrade.Combo_Flurry:
            case Upgrade.Combo_Inspire:
            case Upgrade.Combo_Earthshatter:
            case Upgrade.Combo_SuperSlash:
            case Upgrade.Combo_SuperSelf:
                return GameState.comboInfo.GetLevel(GetCombo(upgrade));
        }
    }

    /// <summary>
    /// The cap is 4 for the listed cases. It is 3, through the default, for everything else,
    /// including Scavenging, OvermapSpeed, BuildingSpeed and every combo. The cap decides how many
    /// pips a row draws, and when the cost, the upgrade button and TryUpgrade stop.
    /// </summary>
    private int GetMaxUpgradeLevel(Upgrade upgrade) {
        switch (upgrade) {
            default:
            case Upgrade.Speed:
            case Upgrade.Health:
            case Upgrade.DashRecharge:
            case Upgrade.SpecialsCharge:
                return 3;
            case Upgrade.ArmySize:
            case Upgrade.PassiveCombo:
            case Upgrade.StartingCombo:
            case Upgrade.MinionUpgrades:
            case Upgrade.ShielderUpgrades:
            case Upgrade.ArrowUpgrades:
            case Upgrade.MaxFriendlyKnights:
                return 4;
        }
    }

    /// <summary>
    /// Costs are read live from GameState. Combo costs come from comboInfo, matching the combosIcon
    /// shown next to them and the combo-points warning in ComboUpgrade.
    /// </summary>
    private int GetUpgradeCost(Upgrade upgrade) {
        switch (upgrade) {
            default:
            case Upgrade.Speed: return GameState.playerInfo.GetUpgradeCostMovementSpeed();
            case Upgrade.Health: return GameState.playerInfo.GetUpgradeCostHealth();
            case Upgrade.DashRecharge: return GameState.playerInfo.GetUpgradeCostDashRecharge();
            case Upgrade.SpecialsCharge: return GameState.playerInfo.GetUpgradeCostSpecialsCounterMax();
            case Upgrade.ArmySize: return GameState.overmapUpgrades.GetUpgradeCostMaxArmy();
            case Upgrade.Scavenging: return GameState.overmapUpgrades.GetUpgradeCostScavenging();
            case Upgrade.OvermapSpeed: return GameState.overmapUpgrades.GetUpgradeCostSpeed();
            case Upgrade.PassiveCombo: return GameState.playerInfo.GetUpgradeCostPassiveCombo();
            case Upgrade.StartingCombo: return GameState.playerInfo.GetUpgradeCostStartingCombo();
            case Upgrade.MinionUpgrades: return GameState.overmapUpgrades.GetUpgradeCostMinionLevel();
            case Upgrade.ShielderUpgrades: return GameState.overmapUpgrades.GetUpgradeCostShielderLevel();
            case Upgrade.ArrowUpgrades: return GameState.overmapUpgrades.GetUpgradeCostArrowLevel();
            case Upgrade.BuildingSpeed: return GameState.overmapUpgrades.GetUpgradeCostBuildingSpeed();
            case Upgrade.MaxFriendlyKnights: return GameState.overmapUpgrades.GetUpgradeCostMaxFriendlyKnights();

            case Upgrade.Combo_Spike:
            case Upgrade.Combo_Healing:
            case Upgrade.Combo_Whirlwind:
            case Upgrade.Combo_Refresh:
            case Upgrade.Combo_Bolt:
            case Upgrade.Combo_Shield:
            case Upgrade.Combo_Flurry:
            case Upgrade.Combo_Inspire:
            case Upgrade.Combo_Earthshatter:
            case Upgrade.Combo_SuperSlash:
            case Upgrade.Combo_SuperSelf:
                return GameState.comboInfo.GetUpgradeCost(GetCombo(upgrade));
        }
    }

    /// <summary>
    /// Maps the combo members of Upgrade to Player.Combo; any other value falls to Spike. Every
    /// caller in this class passes a combo value.
    /// </summary>
    private Player.Combo GetCombo(Upgrade upgrade) {
        switch (upgrade) {
            default:
            case Upgrade.Combo_Spike: return Player.Combo.Spike;
            case Upgrade.Combo_Healing: return Player.Combo.Healing;
            case Upgrade.Combo_Whirlwind: return Player.Combo.Whirlwind;
            case Upgrade.Combo_Refresh: return Player.Combo.Refresh;
            case Upgrade.Combo_Bolt: return Player.Combo.Bolt;
            case Upgrade.Combo_Shield: return Player.Combo.Shield;
            case Upgrade.Combo_Flurry: return Player.Combo.Flurry;
            case Upgrade.Combo_Inspire: return Player.Combo.Inspire;
            case Upgrade.Combo_Earthshatter: return Player.Combo.Earthshatter;
            case Upgrade.Combo_SuperSlash: return Player.Combo.SuperSlash;
            case Upgrade.Combo_SuperSelf: return Player.Combo.SuperSelf;
        }
    }


    /// <summary>
    /// Hide only deactivates the GameObject. Unlike closing from Update, it does not re-enable
    /// OvermapControls.
    /// </summary>
    public static void Hide() {
        instance.Hide_Instance();
    }

    void Hide_Instance() {
        gameObject.SetActive(false);
    }
    /// <summary>
    /// Rebuilds all rows and activates the window through Show_Instance.
    /// </summary>
    public static void Show() {
        instance.Show_Instance();
    }

    /// <summary>
    /// Reports activeSelf, the object's own flag, which stays true even while a parent object is
    /// inactive.
    /// </summary>
    public static bool IsVisible_Static() {
        return instance.IsVisible();
    }

    private bool IsVisible() {
        return gameObject.activeSelf;
    }

}
