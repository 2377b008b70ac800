/*
 * Displays recent multiplayer chat lines in an overlay that appears on each new message and hides
 * itself after a countdown. AddChat appends a colored name and the text, drops the oldest line
 * once there are too many, and resets the timer that Update counts down.
 */
using UnityEngine;
using UnityEngine.UI;

public class Window_Multiplayer_Defense_Chat : MonoBehaviour {
  
    public static Window_Multiplayer_Defense_Chat instance;
    private Text chatText;
    private float showTimer;

    private void Awake() {
        instance = this;
        GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        GetComponent<RectTransform>().sizeDelta = Vector2.zero;

        chatText = transform.Find("ChatText").GetComponent<Text>();
        chatText.text = string.Empty;
    }

    private void Update() {
        // Before any message arrives showTimer is 0, so the panel hides on its first Update; each
        // message restarts the timer at ten seconds.
        showTimer -= Time.deltaTime;
        if (showTimer <= 0) {
            Hide_Instance();
        }

    }

    void AddChat_Instance(Multiplayer_Player player, string text) {
        Show_Instance();
        string name = player.name;
        showTimer = 10f;
        string playerColorStr;
        // The local player's name gets one rich-text color and every other player's name another.
        if (player.isMe) playerColorStr = "00A0FFFF";
        else playerColorStr = "FFA400FF";

        string bText = chatText.text + "\n" + "<color=#" + playerColorStr + ">" + name + ":</color> " + text; ;
        // If each "\n" is counted, the sixth message brings the count to six (a leading blank line
        // plus five separators), so that leading break is cut and six lines remain; after that,
        // each new message removes the oldest line.
        if (MyUtils.GetStringRepititionCount(bText, "\n") > 5) {
            bText = bText.Substring(bText.IndexOf("\n") + "\n".Length);
        }
        chatText.text = bText;
    }

    public static void AddChat(Multiplayer_Player player, string text) {
        instance.AddChat_Instance(player, text);
    }

    private void Show_Instance() {
        gameObject.SetActive(true);

    }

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
        return gameObject.activeSelf;
    }
}
