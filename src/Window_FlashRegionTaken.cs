using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// "Region Taken!" / "Region Lost!" banner over a world position for a given time, then calls back.
public class Window_FlashRegionTaken : MonoBehaviour {

    private static Window_FlashRegionTaken instance;

    private Text text;
    private float timer;
    private MyUtils.DelVoid onComplete;

    private void Awake() {
        instance = this;
        text = transform.Find("Text").GetComponent<Text>();
        gameObject.SetActive(false);
    }

    // The banner counts real time: the map is paused under it.
    private void Update() {
        timer -= Time.unscaledDeltaTime;
        if (timer <= 0f) {
            gameObject.SetActive(false);
            MyUtils.DelVoid callback = onComplete;
            onComplete = null;
            if (callback != null) callback();
        }
    }

    private void Show_Instance(string flashText, Color color, Vector3 worldPosition, Camera worldCamera, Camera uiCamera, float time, MyUtils.DelVoid onComplete) {
        gameObject.SetActive(true);
        text.font = Localization.GetFont();
        text.text = flashText;
        text.color = color;

        // The banner sits on the canvas where the world position is on screen; without a UI camera
        // the canvas is an overlay and screen points are canvas points.
        Vector2 screenPosition = worldCamera.WorldToScreenPoint(worldPosition);
        Vector2 localPosition;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(UICanvas.uiCanvas.transform as RectTransform, screenPosition, uiCamera, out localPosition);
        transform.GetComponent<RectTransform>().anchoredPosition = localPosition;
        MyUtils.LeanTweenBubble(text.gameObject);

        timer = time;
        this.onComplete = onComplete;
    }

    public static void Show(string text, Color color, Vector3 worldPosition, Camera worldCamera, Camera uiCamera, float time, MyUtils.DelVoid onComplete) {
        instance.Show_Instance(text, color, worldPosition, worldCamera, uiCamera, time, onComplete);
    }
}
