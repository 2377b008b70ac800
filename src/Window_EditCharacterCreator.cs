using UnityEngine;
using UnityEngine.UI;

// Character creator opened from the overmap menu to edit the player's look; hands the edited
// skeleton to the callback.
// The name is shown, not edited. The rows are the creator's (Window_CharacterCreator.LookMenu:
// full knight, gear from the friendly sprites in use, head, eyes, skin colour, gloves, random);
// the skeleton given is changed in place (the overmap menu gives a clone). Save hands it to
// onSave, Back (or the back button) drops the changes; either way the window closes and the map
// takes input again.
public class Window_EditCharacterCreator : MonoBehaviour {

    private static Window_EditCharacterCreator instance;

    private Window_CharacterCreator.LookMenu lookMenu;

    private string playerName;
    private System.Action<ISkeleton> onSave;
    // Input is not read on this frame: the press that opened the window.
    private int inputBlockedFrame = -1;

    private void Awake() {
        if (!MainMenuHandler.alreadyInit) {
            return;
        }

        instance = this;
        transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

        lookMenu = new Window_CharacterCreator.LookMenu(transform, Refresh);
        lookMenu.AddLookRows();
        lookMenu.AddRow("Save", () => Localization.GetString(Localization.Key.Save), () => string.Empty, null, Click_Save);
        lookMenu.AddRow("Back", () => Localization.GetString(Localization.Key.Back), () => string.Empty, null, Click_Back);
        lookMenu.SetupCursor();

        // The handler is added on every Awake and removed in OnDestroy.
        Localization.onChangeLanguage += Refresh;

        Hide_Instance();
    }

    private void OnDestroy() {
        Localization.onChangeLanguage -= Refresh;
    }

    private void Show_Instance(string playerName, ISkeleton skeleton, System.Action<ISkeleton> onSave) {
        this.playerName = playerName;
        this.onSave = onSave;
        lookMenu.SetLook(skeleton);

        gameObject.SetActive(true);
        inputBlockedFrame = Time.frameCount;
        lookMenu.SelectFirstRow();
        Refresh();
    }

    private void Hide_Instance() {
        gameObject.SetActive(false);
    }

    private void Update() {
        if (Time.frameCount == inputBlockedFrame) return;

        lookMenu.Update();
        if (gameObject.activeSelf && InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Back)) {
            Click_Back();
        }
    }

    private void Refresh() {
        transform.Find("Label_Title").GetComponent<Text>().font = Localization.GetFont();
        transform.Find("Label_Title").GetComponent<Text>().text = Localization.GetString(Localization.Key.CharacterCreator).ToUpper();
        if (!lookMenu.HasLook()) return;

        transform.Find("Label_Name").GetComponent<Text>().font = Localization.GetFont();
        transform.Find("Label_Name").GetComponent<Text>().text = playerName;

        lookMenu.RefreshRows();
    }

    private void Click_Save() {
        ISkeleton skeleton = lookMenu.GetSkeleton();
        Close();
        onSave(skeleton);
    }

    private void Click_Back() {
        Close();
    }

    private void Close() {
        Hide_Instance();
        OvermapControls.isEnabled = true;
    }

    public static void Show(string playerName, ISkeleton skeleton, System.Action<ISkeleton> onSave) {
        instance.Show_Instance(playerName, skeleton, onSave);
    }
}
