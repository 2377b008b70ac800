using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// Overmap info panel (gold, army size); flashes a value when the player lacks gold or room.
public class OvermapWindow_Info : MonoBehaviour {

    private static OvermapWindow_Info instance;

    private Text goldText;
    private Text armyText;

    private void Awake() {
        instance = this;
        goldText = transform.Find("Gold").GetComponent<Text>();
        armyText = transform.Find("Army").GetComponent<Text>();
    }

    private void Update() {
        Refresh();
    }

    // Gold, and the army against the size it may reach, for example "30/50".
    private void Refresh() {
        goldText.text = "" + GameState.GetGold();
        armyText.text = GameState.playerInfo.GetArmySoldierAmount() + "/" + GameState.playerInfo.GetSoldierAmountMax();
    }

    // The red overlay starts opaque and fades out in about a quarter of a second; a new flash
    // takes the place of one still running.
    private void Flash(string transformName) {
        Color flashColor = new Color(1, 0, 0, 1f);
        Image flashImage = transform.Find(transformName).GetComponent<Image>();
        flashImage.color = flashColor;
        FunctionUpdater.NewFunc(() => {
            flashColor.a -= Time.deltaTime * 4;
            flashImage.color = flashColor;
            return flashColor.a <= 0;
        }, "OvermapWindow_Info_" + transformName, true);
    }

    public static void FlashGold() {
        instance.Flash("GoldFlash");
    }

    public static void FlashUnitsFull() {
        instance.Flash("ArmyFlash");
    }
}
