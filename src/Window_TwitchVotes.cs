/*
 * Displays a two-option vote. The static Show writes the prompt, both option labels and their
 * counts, scales a timer bar and two result bars, and highlights the leading option. The component
 * registers itself as the static instance in Awake and starts hidden, and every static call goes
 * through that instance. SpawnPopup adds an animated text item from the pfUIPopup prefab under the
 * NameContainer child, separate from the vote display.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Window_TwitchVotes : MonoBehaviour {

    public static Window_TwitchVotes instance;
    public Transform pfUIPopup;
    
    private void Awake() {
        instance = this;
        transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

        Hide_Instance();
    }

    public static void Hide() {
        instance.Hide_Instance();
    }

    private void Hide_Instance() {
        this.gameObject.SetActive(false);
    }
    
    public static void Show(string text, string optionA, string optionB, float timerBarSize, int optionACount, int optionBCount) {
        instance.Show_Instance(text, optionA, optionB, timerBarSize, optionACount, optionBCount);
    }

    private void Show_Instance(string text, string optionA, string optionB, float timerBarSize, int optionACount, int optionBCount) {
        this.gameObject.SetActive(true);

        transform.Find("Text").GetComponent<Text>().text = text;
        transform.Find("OptionA").GetComponent<Text>().text = optionA;
        transform.Find("OptionB").GetComponent<Text>().text = optionB;
        transform.Find("OptionA_Count").GetComponent<Text>().text = "" + optionACount;
        transform.Find("OptionB_Count").GetComponent<Text>().text = "" + optionBCount;

        // timerBarSize is applied directly as the inner bar's x scale, so 1 keeps its authored
        // width and 0.5 halves it.
        transform.Find("TimerBar").Find("BarIn").localScale = new Vector3(timerBarSize, 1, 1);
        int totalVotes = optionACount + optionBCount;
        // With no votes the divisor becomes 1, so both bars scale to 0 instead of dividing by
        // zero; with counts 3 and 1 the bars get 0.75 and 0.25.
        if (totalVotes == 0) totalVotes = 1;
        transform.Find("OptionABar").Find("BarIn").localScale = new Vector3((float)optionACount / totalVotes, 1, 1);
        transform.Find("OptionBBar").Find("BarIn").localScale = new Vector3((float)optionBCount / totalVotes, 1, 1);

        // The leader's inner bar gets alpha 0.5 and the other gets 0.1; on a tie, including 0 to
        // 0, option A is highlighted.
        if (optionACount >= optionBCount) {
            transform.Find("OptionABar").Find("BarIn").Find("BarIn").GetComponent<Image>().color = new Color(1, 1, 1, .5f);
            transform.Find("OptionBBar").Find("BarIn").Find("BarIn").GetComponent<Image>().color = new Color(1, 1, 1, .1f);
        } else {
            transform.Find("OptionABar").Find("BarIn").Find("BarIn").GetComponent<Image>().color = new Color(1, 1, 1, .1f);
            transform.Find("OptionBBar").Find("BarIn").Find("BarIn").GetComponent<Image>().color = new Color(1, 1, 1, .5f);
        }
    }

    public static void SpawnPopup(string text, Color color, int fontSize) {
        instance.SpawnPopup_Instance(text, color, fontSize);
    }

    private void SpawnPopup_Instance(string text, Color color, int fontSize) {
        Transform PopupTransform = Instantiate(pfUIPopup);
        // Passing false keeps the prefab's local layout values instead of preserving its world
        // position when it is parented.
        PopupTransform.SetParent(transform.Find("NameContainer"), false);
        // Only x is randomised, anywhere from -140 to 110; y starts at 0, and the animation helper
        // is given a (0, 90) vector.
        Vector2 randomPosition = new Vector2(UnityEngine.Random.Range(-140f, 110f), 0);
        RectTransform popupRectTransform = PopupTransform.GetComponent<RectTransform>();
        Text popupText = PopupTransform.GetComponent<Text>();
        popupText.text = text;
        popupText.fontSize = fontSize;

        MyUtils.SetupUIPopupAnimation(PopupTransform, randomPosition, new Vector2(0, 90), color, 3.5f, 4f);
    }
}
