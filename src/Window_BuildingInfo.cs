/*
 * Panel that shows one Overmap_Building: its name, description and upgrade level, plus either a
 * build progress bar or an upgrade offer, and it reads select and back input while visible. Awake
 * registers the singleton, applies localized texts, follows language changes, hides the panel and
 * listens for Overmap_BuildingBuilt so it can refresh. Show_Instance stores the building and turns
 * off OvermapControls. Update then advances the build bar, enters or leaves placement mode through
 * OvermapSceneHandler.SetActiveBuilding, and on Back either stops placing or closes the panel and
 * turns the controls back on. The static wrappers work only after Awake has set instance.
 */
using UnityEngine;
using UnityEngine.UI;
using myNameSpace;
using System;


public class Window_BuildingInfo : MonoBehaviour {

    private static Window_BuildingInfo instance;

    /// <summary>
    /// The building shown; only Show_Instance assigns it, and Update reads it every frame while the
    /// panel is active.
    /// </summary>
    private Overmap_Building overmapBuilding;
    /// <summary>
    /// True while the shown building is being placed; it decides whether Back leaves placement mode
    /// or closes the panel.
    /// </summary>
    private bool isBuilding;
    /// <summary>
    /// Stores the exact delegate that was subscribed so OnDestroy can remove that same instance; a
    /// newly built lambda would not match it.
    /// </summary>
    private MyUtils.DelVoid changeLanguageHandler;

    private void Awake() {
        // Before main-menu initialisation, Awake stops here: no instance is registered, no text is
        // set and the panel is not hidden.
        if (!MainMenuHandler.alreadyInit) return;
        instance = this;
        GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

        MyUtils.DelVoid changeLanguage = () => {
            transform.Find("ButtonBuild").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("BuildBar").Find("Text").GetComponent<Text>().font = Localization.GetFont();

            transform.Find("ButtonBuild").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Build).ToUpper();
            transform.Find("BuildBar").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Building).ToUpper();
        };
        changeLanguage();
        // The handler is subscribed here and removed in OnDestroy, so it does not keep this panel
        // referenced.
        changeLanguageHandler = changeLanguage;
        Localization.onChangeLanguage += changeLanguage;

        // Because Awake deactivates the object, Unity delays Start, and with it the input-change
        // subscription, until the panel is first shown.
        Hide_Instance();

        // Any callback for Overmap_BuildingBuilt goes to Event_Callback, which refreshes this
        // panel when the building it shows finishes.
        Event_Speaker.Add_Listener(Event_Callback, "Window_BuildingInfo");
    }
    
    private void OnChangeInput() {
        transform.Find("UpgradeWindow").Find("ButtonUpgrade").Find("Icon").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Menu_Select);
        transform.Find("ButtonBuild").Find("Icon").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Menu_Select);
        transform.Find("ButtonBack").Find("Icon").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Menu_Back);
    }

    private void Start() {
        // Until this runs, icons follow input changes only because Show_Instance calls
        // OnChangeInput each time it opens the panel.
        InputHandler.onChangeInput += OnChangeInput;
    }

    private void OnDestroy() {
        Localization.onChangeLanguage -= changeLanguageHandler;
        InputHandler.onChangeInput -= OnChangeInput;
    }

    private void Event_Callback(Event_Trigger trigger, object obj) {
        switch (trigger) {
            case Event_Trigger.Overmap_BuildingBuilt:
                Overmap_Building _overmapBuilding = obj as Overmap_Building;
                // The panel refreshes only when it is open on the same building; Show_Instance
                // then hides the build controls and clears isBuilding.
                if (IsVisible() && this.overmapBuilding == _overmapBuilding) {
                    Show_Instance(this.overmapBuilding);
                }
                break;
        }
    }
    
    private void Update() {
        // Building Progress Bar
        if (!overmapBuilding.IsBuilt()) {
            // Show build bar
            transform.Find("BuildBar").Find("BarIn").localScale = new Vector3(overmapBuilding.GetProgress(), 1);
        }

        // Upgrade UI
        if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Select)) {
            // Pressed Build/Upgrade
            if (!overmapBuilding.IsBuilt()) {
                // Not built yet, enter builidng mode
                OvermapSceneHandler.SetActiveBuilding(overmapBuilding);
                // From here on, Back cancels placement instead of closing the panel.
                isBuilding = true;

                transform.Find("ButtonBuild").gameObject.SetActive(false);

                transform.Find("ButtonBack").Find("Text").GetComponent<Text>().font = Localization.GetFont();
                transform.Find("ButtonBack").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.StopBuilding).ToUpper();
            } else {
                // Built Already, try upgrade
                if(overmapBuilding.TryUpgrade()) {
                    // The panel is rebuilt after a successful upgrade so the level icon, cost and
                    // description match the new level.
                    Show_Instance(overmapBuilding);
                }
            }
        }

        // Select and Back are checked one after the other, so both can act in the same frame, with
        // select handled first.
        if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Back)) {
            // Pressed back
            if (isBuilding) {
                // Is placing a building, stop placing
                isBuilding = false;

                transform.Find("ButtonBuild").gameObject.SetActive(true);

                // Passing null clears the building being placed in the overmap scene.
                OvermapSceneHandler.SetActiveBuilding(null);

                transform.Find("ButtonBack").Find("Text").GetComponent<Text>().font = Localization.GetFont();
                transform.Find("ButtonBack").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Back).ToUpper();
            } else {
                // Close this Window
                OvermapControls.isEnabled = true;
                Hide_Instance();
            }
        }
    }

    private void Show_Instance(Overmap_Building overmapBuilding) {
        OnChangeInput();
        gameObject.SetActive(true);
        // Overmap controls stay off for as long as the panel is open, until Back closes it.
        OvermapControls.isEnabled = false;

        this.overmapBuilding = overmapBuilding;
        // Opening or refreshing always leaves placement mode, even if it was active.
        this.isBuilding = false;

        transform.Find("Type").GetComponent<Text>().font = Localization.GetFont();
        transform.Find("Type").GetComponent<Text>().text = overmapBuilding.GetName();

        transform.Find("Text").GetComponent<Text>().font = Localization.GetFont();
        transform.Find("Text").GetComponent<Text>().text = overmapBuilding.GetDescription();

        transform.Find("ButtonBack").Find("Text").GetComponent<Text>().font = Localization.GetFont();
        transform.Find("ButtonBack").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Back).ToUpper();

        transform.Find("UpgradeIcon").GetComponent<Image>().sprite = SpriteHolder.GetOvermapNodeUpgradeLevelSprite(overmapBuilding.upgradeLevel);
        
        if (overmapBuilding.IsBuilt()) {
            // Already built
            if (overmapBuilding.CanUpgrade()) {
                // With a cost of 50, the button reads the localized Upgrade word followed by "
                // (50)".
                ShowUpgradeWindow(Localization.GetString(Localization.Key.Upgrade) + " (" + overmapBuilding.GetUpgradeCost() + ")", overmapBuilding.GetUpgradeDescription());
            } else {
                HideUpgradeWindow();
            }
            transform.Find("BuildBar").gameObject.SetActive(false);
            transform.Find("ButtonBuild").gameObject.SetActive(false);
        } else {
            // Not yet built
            HideUpgradeWindow();

            transform.Find("ButtonBuild").gameObject.SetActive(true);
            transform.Find("BuildBar").gameObject.SetActive(true);
            // BarIn is scaled on x by the progress value, so 0.25 draws a quarter-length bar;
            // Update keeps this value current while the building is unbuilt.
            transform.Find("BuildBar").Find("BarIn").localScale = new Vector3(overmapBuilding.GetProgress(), 1);
        }
    }

    private void HideUpgradeWindow() {
        transform.Find("UpgradeWindow").gameObject.SetActive(false);
    }

    private void ShowUpgradeWindow(string buttonText, string description) {
        transform.Find("UpgradeWindow").gameObject.SetActive(true);

        Transform upgradeWindow = transform.Find("UpgradeWindow");
        upgradeWindow.Find("Text").GetComponent<Text>().text = description;
        upgradeWindow.Find("ButtonUpgrade").Find("Text").GetComponent<Text>().font = Localization.GetFont();
        upgradeWindow.Find("ButtonUpgrade").Find("Text").GetComponent<Text>().text = buttonText;
    }
    
    public static void CancelBuilding() {
        if (instance.gameObject.activeSelf) {
        }
    }

    public static void Hide() {
        // Like Show and IsVisible_Static, this needs the instance registered in Awake.
        instance.Hide_Instance();
    }

    private void Hide_Instance() {
        gameObject.SetActive(false);
    }

    public static void Show(Overmap_Building overmapBuilding) {
        instance.Show_Instance(overmapBuilding);
    }
    public static bool IsVisible_Static() {
        return instance.IsVisible();
    }

    private bool IsVisible() {
        return gameObject.activeSelf;
    }


}
