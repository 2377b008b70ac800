using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// Character creator shown at the start of a new game.
// OvermapSceneHandler.Start opens it on a new campaign with the overmap controls off. The player
// names the hero (through the on-screen keyboard) and picks the look: a full knight from the
// game's settings, or helmet, armor, weapon and secondary from the friendly gear in use, head,
// eyes, skin colour and gloves. OK hands the name and the skeleton to GameState.playerInfo and
// gives the map back.
public class Window_CharacterCreator : MonoBehaviour {

    private static Window_CharacterCreator instance;

    // The longest name the keyboard takes, as for the workshop's object names.
    private const int NAME_MAX_CHARS = 30;

    private delegate string DelValue();
    private delegate void DelChange(int dir);

    // One line of the window: its label, how its value reads, and what left/right or select do.
    private class Row {
        public string name;
        public DelValue label;
        public DelValue value;
        public DelChange change;
        public MyUtils.DelVoid click;
    }

    private List<Row> rowList;
    private CursorMenu cursorMenu;
    private Row selectedRow;

    private string playerName;
    // The look put together from parts, kept while a full knight is picked.
    private Skeleton partsSkeleton;
    // The full knight picked, null for the parts.
    private string fullKnightSpriteName;
    // Input is not read on this frame: the press that opened or re-opened the window.
    private int inputBlockedFrame = -1;

    private void Awake() {
        if (!MainMenuHandler.alreadyInit) {
            return;
        }

        instance = this;
        transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

        rowList = new List<Row>();
        AddRow("Name", () => Localization.GetString(Localization.Key.Name), () => playerName, null, Click_Name);
        AddRow("Knight", () => Localization.GetString(Localization.Key.Knights), GetFullKnightText, ChangeFullKnight, null);
        AddGearRow("Helmet", Localization.Key.Helmet, GameSettings.SpriteType.Helmet_Down);
        AddGearRow("Armor", Localization.Key.Armor, GameSettings.SpriteType.Body_Down);
        AddGearRow("Weapon", Localization.Key.Weapon, GameSettings.SpriteType.Weapon);
        AddGearRow("Secondary", Localization.Key.Secondary, GameSettings.SpriteType.Secondary);
        AddRow("Head", () => "Head", () => (partsSkeleton.GetHeadIndex() + 1) + "/" + Skeleton.GetHeadCount(), dir => partsSkeleton.ChangeHead(dir), null);
        AddRow("Eyes", () => "Eyes", () => (partsSkeleton.GetEyesIndex() + 1) + "/" + Skeleton.GetEyesCount(), dir => partsSkeleton.ChangeEyes(dir), null);
        AddRow("SkinColor", () => "Skin", () => (partsSkeleton.GetSkinColorIndex() + 1) + "/" + GameState.GetMaxSkinColorCount(), dir => partsSkeleton.ChangeSkinColor(dir), null);
        AddRow("Gloves", () => "Gloves", () => Localization.GetString(partsSkeleton.IsUsingGloves() ? Localization.Key.Yes : Localization.Key.No), dir => partsSkeleton.ToggleGloves(), null);
        AddRow("Randomize", () => "Random", () => string.Empty, null, Click_Randomize);
        AddRow("Ok", () => Localization.GetString(Localization.Key.Ok), () => string.Empty, null, Click_Ok);

        cursorMenu = new CursorMenu();
        foreach (Row row in rowList) {
            Row rowClosure = row;
            cursorMenu.AddCursorAction(
                () => transform.Find(rowClosure.name).Find("Background").gameObject.SetActive(false),
                () => {
                    selectedRow = rowClosure;
                    transform.Find(rowClosure.name).Find("Background").gameObject.SetActive(true);
                },
                () => { if (rowClosure.click != null) rowClosure.click(); });
        }
        cursorMenu.SetupCursorMatrix_UpDown(true);

        // The handler is added on every Awake and never removed, as the other windows do.
        Localization.onChangeLanguage += Refresh;

        Hide_Instance();
    }

    private void AddRow(string name, DelValue label, DelValue value, DelChange change, MyUtils.DelVoid click) {
        Row row = new Row();
        row.name = name;
        row.label = label;
        row.value = value;
        row.change = change;
        row.click = click;
        rowList.Add(row);
    }

    // A gear row steps through the friendly sprites of the game's settings; it shows the sprite's
    // name and where it stands among them.
    private void AddGearRow(string name, Localization.Key key, GameSettings.SpriteType spriteType) {
        AddRow(name, () => Localization.GetString(key),
            () => partsSkeleton.GetSpriteReadableName(spriteType) + " (" + partsSkeleton.GetSpritePositionText(spriteType, false) + ")",
            dir => partsSkeleton.ChangeSprite(spriteType, dir, false), null);
    }

    private void Show_Instance() {
        playerName = GameState.playerInfo.playerName;
        // No name yet: the Steam name, or a random hero name, as for multiplayer.
        if (playerName == null || playerName.Trim() == string.Empty) {
            playerName = SteamManager.GetPersonaName();
            if (playerName == null || playerName.Trim() == string.Empty) {
                playerName = Hero_Info.GetRandomHeroName();
            }
        }

        ISkeleton skeleton = GameState.playerInfo.skeleton;
        if (skeleton is SkeletonFullKnight) {
            fullKnightSpriteName = (skeleton as SkeletonFullKnight).fullKnightSpriteName;
            partsSkeleton = new Skeleton();
        } else {
            fullKnightSpriteName = null;
            // The player's own skeleton is changed in place, so whatever shows it follows.
            partsSkeleton = skeleton as Skeleton;
            if (partsSkeleton == null) partsSkeleton = new Skeleton();
        }

        gameObject.SetActive(true);
        inputBlockedFrame = Time.frameCount;
        cursorMenu.active = true;
        cursorMenu.SelectFirstAction();
        Refresh();
    }

    private void Hide_Instance() {
        gameObject.SetActive(false);
    }

    private void Update() {
        if (Time.frameCount == inputBlockedFrame) return;

        cursorMenu.Update();
        if (selectedRow != null && selectedRow.change != null) {
            if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Left)) ChangeSelected(-1);
            if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Right)) ChangeSelected(1);
        }
    }

    private void ChangeSelected(int dir) {
        selectedRow.change(dir);
        Refresh();
    }

    private ISkeleton GetSkeleton() {
        if (fullKnightSpriteName != null) {
            return new SkeletonFullKnight(fullKnightSpriteName);
        }
        return partsSkeleton;
    }

    // The full knights the player can be: those the game's settings let the friendly side use.
    private List<string> GetFullKnightNameList() {
        List<string> fullKnightNameList = new List<string>();
        foreach (int index in GameSettings.GetPossibleIndexes(GameSettings.SpriteType.FullKnight, false)) {
            fullKnightNameList.Add(GameSettings.GetNameFromIndex(index, GameSettings.SpriteType.FullKnight));
        }
        return fullKnightNameList;
    }

    private string GetFullKnightText() {
        if (fullKnightSpriteName == null) {
            return Localization.GetString(Localization.Key.None);
        }
        GameSettings.SpriteStruct spriteStruct = GameSettings.GetFullKnightSpriteStruct(fullKnightSpriteName);
        return spriteStruct != null ? spriteStruct.nameReadable : fullKnightSpriteName;
    }

    // Steps through none (the parts) and each full knight, round.
    private void ChangeFullKnight(int dir) {
        List<string> optionList = GetFullKnightNameList();
        optionList.Insert(0, null);
        int current = optionList.IndexOf(fullKnightSpriteName);
        if (current < 0) current = 0;
        fullKnightSpriteName = optionList[((current + dir) % optionList.Count + optionList.Count) % optionList.Count];
    }

    private void Refresh() {
        transform.Find("Label_Title").GetComponent<Text>().font = Localization.GetFont();
        transform.Find("Label_Title").GetComponent<Text>().text = Localization.GetString(Localization.Key.CharacterCreator).ToUpper();
        if (partsSkeleton == null) return;

        foreach (Row row in rowList) {
            Transform rowTransform = transform.Find(row.name);
            rowTransform.Find("Text").GetComponent<Text>().font = Localization.GetFont();
            rowTransform.Find("Text").GetComponent<Text>().text = row.label().ToUpper();
            rowTransform.Find("Value").GetComponent<Text>().font = Localization.GetFont();
            rowTransform.Find("Value").GetComponent<Text>().text = row.value();
        }

        // The knight as the player has it now, standing in its idle animation.
        Transform body = transform.Find("Body");
        body.GetComponent<MeshRenderer>().material.mainTexture = GetSkeleton().GetSkeletonSpriteSheet();
        UnitSkeleton.Init_Static();
        body.GetComponent<UnitSkeleton>().Init(new Sprite_Tiles(), 1f);
    }

    // The window steps aside while the keyboard is open; the keyboard has no cancel, OK gives the
    // name back.
    private void Click_Name() {
        gameObject.SetActive(false);
        Window_GamepadKeyboard.Show(Localization.GetString(Localization.Key.Name).ToUpper(), playerName, delegate (string str) {
            gameObject.SetActive(true);
            inputBlockedFrame = Time.frameCount;
            playerName = str;
            Refresh();
        }, NAME_MAX_CHARS, false, false, true, true);
    }

    private void Click_Randomize() {
        fullKnightSpriteName = null;
        partsSkeleton.Randomize(false);
        Refresh();
    }

    // A blank name is refused with the game's message. Otherwise the name and the look go to the
    // player (and the player's hero on the map), and the map takes input again.
    private void Click_Ok() {
        if (playerName.Trim() == string.Empty) {
            gameObject.SetActive(false);
            Window_InfoDialog.Show(Localization.GetString(Localization.Key.NameCannotBeEmpty), delegate () {
                gameObject.SetActive(true);
                inputBlockedFrame = Time.frameCount;
            });
            return;
        }

        ISkeleton skeleton = GetSkeleton();
        GameState.playerInfo.playerName = playerName.Trim();
        GameState.playerInfo.skeleton = skeleton;
        if (GameState.playerInfo.overmapHero != null) {
            GameState.playerInfo.overmapHero.skeleton = skeleton;
        }

        Hide_Instance();
        OvermapControls.isEnabled = true;
    }

    public static void Show() {
        instance.Show_Instance();
    }
}
