using UnityEngine;
using UnityEngine.UI;
using Rewired;

/*
 * Window that tells player to press a button in order to bind an action to it
 * */
public class Window_RebindKey : MonoBehaviour, IMainMenuWindow {

    private MyUtils.DelVoid func;

    /*
     * Function called at setup
     * */
    private void Awake() {
        transform.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;
        // Zero offsets stretch the rect to fill its parent's anchors exactly.
        transform.GetComponent<RectTransform>().offsetMin = Vector2.zero;
        transform.GetComponent<RectTransform>().offsetMax = Vector2.zero;

        func = delegate () {
            transform.Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.PressKeyToBind).ToUpper();
        };
        func();
        // Subscribed before Hide, so the text still tracks language changes while the window is
        // inactive.
        Localization.onChangeLanguage += func;

        Hide();

    }

    /*
     * Update is called once per frame
     * */
    void Update() {
    }

    private void OnDestroy() {
        Localization.onChangeLanguage -= func;
    }

    public void Show() {
        transform.gameObject.SetActive(true);

    }

    public void Hide() {
        transform.gameObject.SetActive(false);
    }

}
