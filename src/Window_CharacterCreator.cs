using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// Character creator shown at the start of a new game.
// OvermapSceneHandler.Start opens it on a new campaign with the overmap controls off. The player
// names the hero (through the on-screen keyboard) and picks the look: a full knight from the
// game's settings, or helmet, armor, weapon and secondary from the friendly gear in use, head,
// eyes, skin colour and gloves. OK hands the name and the skeleton to GameState.playerInfo and
// gives the map back; a new campaign then begins with the tutorial battle.
public class Window_CharacterCreator : MonoBehaviour {

    // The rows of a character creator and the look they put together; Window_EditCharacterCreator
    // shows the same rows. The window adds its own rows around the look's (AddLookRows), then
    // SetupCursor; each change of the look calls the window's refresh.
    public class LookMenu {

        public delegate string DelValue();
        public delegate void DelChange(int dir);

        // One line of the window: its label, how its value reads, and what left/right or select do.
        private class Row {
            public string name;
            public DelValue label;
            public DelValue value;
            public DelChange change;
            public MyUtils.DelVoid click;
        }

        private Transform transform;
        private MyUtils.DelVoid refresh;
        private List<Row> rowList;
        private CursorMenu cursorMenu;
        private Row selectedRow;

        // The look put together from parts, kept while a full knight is picked.
        private Skeleton partsSkeleton;
        // The full knight picked, null for the parts.
        private string fullKnightSpriteName;

        public LookMenu(Transform transform, MyUtils.DelVoid refresh) {
            this.transform = transform;
            this.refresh = refresh;
            rowList = new List<Row>();
        }

        public void AddRow(string name, DelValue label, DelValue value, DelChange change, MyUtils.DelVoid click) {
            Row row = new Row();
            row.name = name;
            row.label = label;
            row.value = value;
            row.change = change;
            row.click = click;
            rowList.Add(row);
        }

        public void AddLookRows() {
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
        }

        // A gear row steps through the friendly sprites of the game's settings; it shows the sprite's
        // name and where it stands among them.
        private void AddGearRow(string name, Localization.Key key, GameSettings.SpriteType spriteType) {
            AddRow(name, () => Localization.GetString(key),
                () => partsSkeleton.GetSpriteReadableName(spriteType) + " (" + partsSkeleton.GetSpritePositionText(spriteType, false) + ")",
                dir => partsSkeleton.ChangeSprite(spriteType, dir, false), null);
        }

        // Up and down go through the rows, round.
        public void SetupCursor() {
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
        }

        // The look to start from. A skeleton put together from parts is changed in place (the
        // creator is given the player's own, so whatever shows it follows; the editor a clone).
        public void SetLook(ISkeleton skeleton) {
            if (skeleton is SkeletonFullKnight) {
                fullKnightSpriteName = (skeleton as SkeletonFullKnight).fullKnightSpriteName;
                partsSkeleton = new Skeleton();
            } else {
                fullKnightSpriteName = null;
                partsSkeleton = (Skeleton)skeleton;
            }
        }

        // False until the window is first shown.
        public bool HasLook() {
            return partsSkeleton != null;
        }

        public ISkeleton GetSkeleton() {
            if (fullKnightSpriteName != null) {
                return new SkeletonFullKnight(fullKnightSpriteName);
            }
            return partsSkeleton;
        }

        public void SelectFirstRow() {
            cursorMenu.active = true;
            cursorMenu.SelectFirstAction();
        }

        public void Update() {
            cursorMenu.Update();
            if (selectedRow != null && selectedRow.change != null) {
                if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Left)) ChangeSelected(-1);
                if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Right)) ChangeSelected(1);
            }
        }

        private void ChangeSelected(int dir) {
            selectedRow.change(dir);
            refresh();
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

        // The rows' texts, and the knight as it is now, standing in its idle animation.
        public void RefreshRows() {
            foreach (Row row in rowList) {
                Transform rowTransform = transform.Find(row.name);
                rowTransform.Find("Text").GetComponent<Text>().font = Localization.GetFont();
                rowTransform.Find("Text").GetComponent<Text>().text = row.label().ToUpper();
                rowTransform.Find("Value").GetComponent<Text>().font = Localization.GetFont();
                rowTransform.Find("Value").GetComponent<Text>().text = row.value();
            }

            Transform body = transform.Find("Body");
            body.GetComponent<MeshRenderer>().material.mainTexture = GetSkeleton().GetSkeletonSpriteSheet();
            UnitSkeleton.Init_Static();
            body.GetComponent<UnitSkeleton>().Init(new Sprite_Tiles(), 1f);
        }

        private void Click_Randomize() {
            fullKnightSpriteName = null;
            partsSkeleton.Randomize(false);
            refresh();
        }
    }

    private static Window_CharacterCreator instance;

    // The longest name the keyboard takes, as for the workshop's object names.
    private const int NAME_MAX_CHARS = 30;

    private LookMenu lookMenu;

    private string playerName;
    // Input is not read on this frame: the press that opened or re-opened the window.
    private int inputBlockedFrame = -1;

    private void Awake() {
        if (!MainMenuHandler.alreadyInit) {
            return;
        }

        instance = this;
        transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

        lookMenu = new LookMenu(transform, Refresh);
        lookMenu.AddRow("Name", () => Localization.GetString(Localization.Key.Name), () => playerName, null, Click_Name);
        lookMenu.AddLookRows();
        lookMenu.AddRow("Ok", () => Localization.GetString(Localization.Key.Ok), () => string.Empty, null, Click_Ok);
        lookMenu.SetupCursor();

        // The handler is added on every Awake and removed in OnDestroy.
        Localization.onChangeLanguage += Refresh;

        Hide_Instance();
    }

    private void OnDestroy() {
        Localization.onChangeLanguage -= Refresh;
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
        lookMenu.SetLook(GameState.playerInfo.skeleton);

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
    }

    private void Refresh() {
        transform.Find("Label_Title").GetComponent<Text>().font = Localization.GetFont();
        transform.Find("Label_Title").GetComponent<Text>().text = Localization.GetString(Localization.Key.CharacterCreator).ToUpper();
        if (!lookMenu.HasLook()) return;

        lookMenu.RefreshRows();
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

        ISkeleton skeleton = lookMenu.GetSkeleton();
        GameState.playerInfo.playerName = playerName.Trim();
        GameState.playerInfo.skeleton = skeleton;
        GameState.playerInfo.overmapHero.skeleton = skeleton;

        Hide_Instance();
        OvermapControls.isEnabled = true;
        // A new campaign begins with the tutorial battle
        if (GameState.ShouldForceAttackVillage()) GameState_Tutorial.Begin();
    }

    public static void Show() {
        instance.Show_Instance();
    }
}
