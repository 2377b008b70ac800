/*
 * Activates the window and its Container child on Awake; Hide deactivates the whole window.
 */
using UnityEngine;
using UnityEngine.UI;

public class Window_SteamFailed : MonoBehaviour {

    private void Awake () {
        gameObject.SetActive(true);
        transform.Find("Container").gameObject.SetActive(true);
    }

    public void Hide () {
        gameObject.SetActive(false);
    }
}
