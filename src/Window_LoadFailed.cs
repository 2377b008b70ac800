using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The window that is shown when the load action fails
/// </summary>
public class Window_LoadFailed : MonoBehaviour {
    private void Awake() {
        transform.Find("Container").gameObject.SetActive(true);
        string str = "LOAD FAILED\n";
        // The path is the save folder joined directly to the loaded file name, shown so the player
        // can find the file.
        str += "PLEASE EMAIL ME THE SAVE LOCATED AT " + Save_Load_Handler.SAVE_LOC + SaveLoad.loadFile + " to support@studio.example";
        transform.Find("Container").Find("Text").GetComponent<Text>().text = str;
    }

    public void Hide() {
        gameObject.SetActive(false);
    }
}
