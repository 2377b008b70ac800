using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// Gateway from the overmap to a battle: takes the battle node and both sides' armies and starts
// the GameScene battle. It shows where the battle is and the soldiers on each side; Fight starts
// the battle, Back (not offered when an enemy knight attacked the player) returns to the map.
public class OvermapWindow_Battle : MonoBehaviour {

    private static OvermapWindow_Battle instance;

    private OvermapNode overmapNode;
    private List<Army> leftArmyList;
    private List<Army> rightArmyList;
    private Region region;
    private bool isAttackedByHero;
    private MyUtils.DelVoid localizeFunc;

    private void Awake() {
        if (!MainMenuHandler.alreadyInit) return;
        instance = this;
        transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

        localizeFunc = delegate () {
            transform.Find("ButtonFight").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("ButtonBack").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("ButtonFight").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Fight).ToUpper();
            transform.Find("ButtonBack").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Back).ToUpper();
        };
        localizeFunc();
        Localization.onChangeLanguage += localizeFunc;

        Hide_Instance();
    }

    private void OnDestroy() {
        Localization.onChangeLanguage -= localizeFunc;
    }

    private void Update() {
        if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Select)) {
            StartBattle();
        }
        if (!isAttackedByHero && InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Back)) {
            OvermapControls.isEnabled = true;
            Hide_Instance();
        }
    }

    // Sets the battle node and the fighting armies for GameHandler and loads GameScene.
    private void StartBattle() {
        GameHandler.overmapNode = overmapNode;
        GameHandler.mapArmiesFighting = new MapArmiesFighting(new ArmyCombined(leftArmyList), new ArmyCombined(rightArmyList));
        Hide_Instance();
        Loader.Load("GameScene");
    }

    private static int GetSoldierAmount(List<Army> armyList) {
        int soldierAmount = 0;
        foreach (Army army in armyList) {
            soldierAmount += army.soldierAmount;
        }
        return soldierAmount;
    }

    private void Show_Instance(OvermapNode overmapNode, List<Army> leftArmyList, List<Army> rightArmyList, Region region, bool isAttackedByHero) {
        this.overmapNode = overmapNode;
        this.leftArmyList = leftArmyList;
        this.rightArmyList = rightArmyList;
        this.region = region;
        this.isAttackedByHero = isAttackedByHero;
        gameObject.SetActive(true);

        transform.Find("ButtonFight").Find("Icon").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Menu_Select);
        transform.Find("ButtonBack").Find("Icon").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Menu_Back);
        transform.Find("ButtonBack").gameObject.SetActive(!isAttackedByHero);

        Text typeText = transform.Find("Type").GetComponent<Text>();
        typeText.font = Localization.GetFont();
        typeText.text = overmapNode.GetTypeString();
        // Difficulty counts from 0, so 0 shows as defence 1.
        transform.Find("Defense").GetComponent<Text>().text = "" + (overmapNode.difficulty + 1);
        transform.Find("FriendlyArmy").GetComponent<Text>().text = "" + GetSoldierAmount(leftArmyList);
        transform.Find("EnemyArmy").GetComponent<Text>().text = "" + GetSoldierAmount(rightArmyList);
    }

    private void Hide_Instance() {
        gameObject.SetActive(false);
    }

    // isAttackedByHero: an enemy hero attacked the player, rather than the player attacking.
    public static void Show(OvermapNode overmapNode, List<Army> leftArmyList, List<Army> rightArmyList, Region region, bool isAttackedByHero) {
        instance.Show_Instance(overmapNode, leftArmyList, rightArmyList, region, isAttackedByHero);
    }
}
