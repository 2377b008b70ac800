using System.Collections.Generic;
using UnityEngine;

// A knight put together from separate sprite parts; saved as a string and rebuilt with LoadSkeleton.
// Gear is held by GameSettings sprite name ("-1": none), so a skeleton keeps its look while the
// GameSettings arrays (and so the indexes) change between games; head, eyes and skin colour are
// columns of the hero textures and of GameState's skin colours.
public class Skeleton : ISkeleton {

    // How the parts are written in the save string.
    public enum SaveType {
        SpriteName,
    }

    // How the saved fields are joined: Default by "#SKELETON#"; SingleCharacter by one character
    // for the short strings Options keeps for multiplayer and sends to the other players, so it is
    // neither ':' (the name:skeleton message) nor a character a workshop folder name can hold.
    public enum SeparatorType {
        Default,
        SingleCharacter,
    }

    public const string SEPARATOR_DEFAULT = "#SKELETON#";
    public const string SEPARATOR_SINGLECHARACTER = "|";

    // First field of every skeleton string, telling which ISkeleton it holds.
    public const string SAVE_KIND = "Skeleton";

    public const string NO_SPRITE = "-1";

    private string weaponName;
    private string secondaryName;
    private string bodyName;
    private string helmetName;
    private int headIndex;
    private int eyesIndex;
    private int skinColorIndex;
    private bool usingGloves;

    // Built on first use and refilled in place when the look changes, so a renderer showing them
    // follows the change.
    private Texture2D spriteSheet;
    private Texture2D spriteSheetOvermap;

    // The default look: the first built-in friendly gear, first head and eyes, lightest skin,
    // gloves on. Built-in names always exist, so this needs no GameSettings selection yet.
    public Skeleton() {
        weaponName = GetDefaultSpriteName(GameSettings.SpriteType.Weapon);
        secondaryName = GetDefaultSpriteName(GameSettings.SpriteType.Secondary);
        bodyName = GetDefaultSpriteName(GameSettings.SpriteType.Body_Down);
        helmetName = GetDefaultSpriteName(GameSettings.SpriteType.Helmet_Down);
        headIndex = 0;
        eyesIndex = 0;
        skinColorIndex = 0;
        usingGloves = true;
    }

    // The name GameSettings.Global_Init gives the first friendly built-in sprite of a type.
    private static string GetDefaultSpriteName(GameSettings.SpriteType spriteType) {
        return "d_" + spriteType + "_0_F";
    }

    // A new knight's look from the current game's settings. With canBeFullKnight, each full knight
    // that can still spawn on this side is one choice next to a knight put together from parts.
    // Every sprite picked counts one use against its max uses.
    public static ISkeleton GetNewSkeleton(bool isEnemy, bool canBeFullKnight) {
        if (canBeFullKnight && GameSettings.HasFullKnightsToSpawn(isEnemy)) {
            int fullKnightCount = GameSettings.GetFullKnightsAvailableToSpawn(isEnemy).Count;
            if (Random.Range(0, fullKnightCount + 1) < fullKnightCount) {
                string fullKnightSpriteName = GameSettings.GetRandomFullKnightAvailableToSpawn(isEnemy);
                GameSettings.IncreaseUseCount(GameSettings.SpriteType.FullKnight, fullKnightSpriteName);
                return new SkeletonFullKnight(fullKnightSpriteName);
            }
        }

        Skeleton skeleton = new Skeleton();
        skeleton.weaponName = GameSettings.GetNameFromIndex(GameSettings.GetRandomIndex_IncreaseUseCount(GameSettings.SpriteType.Weapon, isEnemy), GameSettings.SpriteType.Weapon);
        skeleton.secondaryName = GameSettings.GetNameFromIndex(GameSettings.GetRandomIndex_IncreaseUseCount(GameSettings.SpriteType.Secondary, isEnemy), GameSettings.SpriteType.Secondary);
        skeleton.bodyName = GameSettings.GetNameFromIndex(GameSettings.GetRandomIndex_IncreaseUseCount(GameSettings.SpriteType.Body_Down, isEnemy), GameSettings.SpriteType.Body_Down);
        skeleton.helmetName = GameSettings.GetNameFromIndex(GameSettings.GetRandomIndex_IncreaseUseCount(GameSettings.SpriteType.Helmet_Down, isEnemy), GameSettings.SpriteType.Helmet_Down);
        skeleton.RandomizeBody();
        return skeleton;
    }

    public static ISkeleton LoadSkeleton(string save) {
        return LoadSkeleton(save, SaveType.SpriteName, SeparatorType.Default);
    }

    // An empty string is no skeleton (null): Hero_Info saves one for a hero whose look was never
    // built.
    public static ISkeleton LoadSkeleton(string save, SaveType saveType, SeparatorType separatorType) {
        if (save == null || save == string.Empty) return null;

        string[] content = MyUtils.SplitString(save, GetSeparator(separatorType));
        if (content[0] == SkeletonFullKnight.SAVE_KIND) {
            return SkeletonFullKnight.Load(content);
        }

        Skeleton skeleton = new Skeleton();
        switch (saveType) {
        default:
        case SaveType.SpriteName:
            skeleton.weaponName = content[1];
            skeleton.secondaryName = content[2];
            skeleton.bodyName = content[3];
            skeleton.helmetName = content[4];
            break;
        }
        skeleton.headIndex = int.Parse(content[5]);
        skeleton.eyesIndex = int.Parse(content[6]);
        skeleton.skinColorIndex = int.Parse(content[7]);
        skeleton.usingGloves = content[8] == "1";
        return skeleton;
    }

    // Converts a skeleton string saved by version 1.04c or older to the current format.
    // Those versions had no full knights, so their strings start with the parts and have no kind
    // field; the kind is put in front. An empty string (no skeleton) stays empty.
    public static string FixOldSkeletonSaves_V014c(string save) {
        if (save == null || save == string.Empty) return save;
        string[] content = MyUtils.SplitString(save, SEPARATOR_DEFAULT);
        if (content[0] == SAVE_KIND || content[0] == SkeletonFullKnight.SAVE_KIND) return save;
        return SAVE_KIND + SEPARATOR_DEFAULT + save;
    }

    public static string GetSeparator(SeparatorType separatorType) {
        switch (separatorType) {
        default:
        case SeparatorType.Default:
            return SEPARATOR_DEFAULT;
        case SeparatorType.SingleCharacter:
            return SEPARATOR_SINGLECHARACTER;
        }
    }

    public Texture2D GetSkeletonSpriteSheet() {
        if (spriteSheet == null) {
            spriteSheet = Sprite_Tiles.CreateSheetTexture(BuildSheetPixels());
        }
        return spriteSheet;
    }

    public Texture2D GetSkeletonSpriteSheetOvermap() {
        if (spriteSheetOvermap == null) {
            spriteSheetOvermap = Sprite_Tiles.CreateOvermapSheetTexture(BuildSheetPixels());
        }
        return spriteSheetOvermap;
    }

    // The parts drawn into the sheet's tiles: the three body facings, the head under its helmet
    // in three facings, weapon, secondary, one hand and one foot.
    private Color[] BuildSheetPixels() {
        Sprite_Tiles spriteTiles = new Sprite_Tiles();
        Color[] pixels = new Color[Sprite_Tiles.SHEET_SIZE * Sprite_Tiles.SHEET_SIZE];

        int bodyIndex = GetSpriteIndex(bodyName, GameSettings.SpriteType.Body_Down);
        if (bodyIndex >= 0) {
            spriteTiles.DrawPart(pixels, Sprite_Tiles.Tile.Body_Down, GameSettings.GetColorArr(GameSettings.SpriteType.Body_Down, bodyIndex), Sprite_Tiles.TILE_SIZE);
            spriteTiles.DrawPart(pixels, Sprite_Tiles.Tile.Body_Up, GameSettings.GetColorArr(GameSettings.SpriteType.Body_Up, bodyIndex), Sprite_Tiles.TILE_SIZE);
            spriteTiles.DrawPart(pixels, Sprite_Tiles.Tile.Body_Right, GameSettings.GetColorArr(GameSettings.SpriteType.Body_Right, bodyIndex), Sprite_Tiles.TILE_SIZE);
        }

        spriteTiles.DrawPart(pixels, Sprite_Tiles.Tile.Head_Down, GameSettings.GetColorArr(GameSettings.SpriteType.Head_Down, headIndex, skinColorIndex, eyesIndex), Sprite_Tiles.SMALL_TILE_SIZE);
        spriteTiles.DrawPart(pixels, Sprite_Tiles.Tile.Head_Up, GameSettings.GetColorArr(GameSettings.SpriteType.Head_Up, headIndex, skinColorIndex, eyesIndex), Sprite_Tiles.SMALL_TILE_SIZE);
        spriteTiles.DrawPart(pixels, Sprite_Tiles.Tile.Head_Right, GameSettings.GetColorArr(GameSettings.SpriteType.Head_Right, headIndex, skinColorIndex, eyesIndex), Sprite_Tiles.SMALL_TILE_SIZE);

        int helmetIndex = GetSpriteIndex(helmetName, GameSettings.SpriteType.Helmet_Down);
        if (helmetIndex >= 0) {
            spriteTiles.DrawPart(pixels, Sprite_Tiles.Tile.Head_Down, GameSettings.GetColorArr(GameSettings.SpriteType.Helmet_Down, helmetIndex), Sprite_Tiles.TILE_SIZE);
            spriteTiles.DrawPart(pixels, Sprite_Tiles.Tile.Head_Up, GameSettings.GetColorArr(GameSettings.SpriteType.Helmet_Up, helmetIndex), Sprite_Tiles.TILE_SIZE);
            spriteTiles.DrawPart(pixels, Sprite_Tiles.Tile.Head_Right, GameSettings.GetColorArr(GameSettings.SpriteType.Helmet_Right, helmetIndex), Sprite_Tiles.TILE_SIZE);
        }

        int weaponIndex = GetSpriteIndex(weaponName, GameSettings.SpriteType.Weapon);
        if (weaponIndex >= 0) {
            spriteTiles.DrawPart(pixels, Sprite_Tiles.Tile.Weapon, GameSettings.GetColorArr(GameSettings.SpriteType.Weapon, weaponIndex), Sprite_Tiles.TILE_SIZE);
        }
        int secondaryIndex = GetSpriteIndex(secondaryName, GameSettings.SpriteType.Secondary);
        if (secondaryIndex >= 0) {
            spriteTiles.DrawPart(pixels, Sprite_Tiles.Tile.Secondary, GameSettings.GetColorArr(GameSettings.SpriteType.Secondary, secondaryIndex), Sprite_Tiles.TILE_SIZE);
        }

        spriteTiles.DrawPart(pixels, Sprite_Tiles.Tile.Hand, GameSettings.GetColorArr(GameSettings.SpriteType.Hand, 0, skinColorIndex, usingGloves), Sprite_Tiles.SMALL_TILE_SIZE);
        spriteTiles.DrawPart(pixels, Sprite_Tiles.Tile.Foot, GameSettings.GetColorArr(GameSettings.SpriteType.Foot, 0), Sprite_Tiles.SMALL_TILE_SIZE);

        return pixels;
    }

    // The sprite's index in the current game's settings, -1 for none (or when that kind has no
    // entries to draw). A name the settings do not hold gives entry 0, as GetIndexFromName does.
    private static int GetSpriteIndex(string spriteName, GameSettings.SpriteType spriteType) {
        if (spriteName == NO_SPRITE) return -1;
        GameSettings.SpriteStruct[] spriteStructArr = GameSettings.GetSpriteArr(spriteType);
        if (spriteStructArr == null || spriteStructArr.Length == 0) return -1;
        return GameSettings.GetIndexFromName(spriteName, spriteType);
    }

    // After a change of look: sheets already handed out are refilled in place.
    private void RefreshSpriteSheets() {
        if (spriteSheet == null && spriteSheetOvermap == null) return;
        Color[] pixels = BuildSheetPixels();
        if (spriteSheet != null) {
            spriteSheet.SetPixels(pixels);
            spriteSheet.Apply();
        }
        if (spriteSheetOvermap != null) {
            spriteSheetOvermap.SetPixels(Sprite_Tiles.GetOvermapPixels(pixels));
            spriteSheetOvermap.Apply();
        }
    }

    public string SaveSkeleton() {
        return SaveSkeleton(SaveType.SpriteName, SeparatorType.Default);
    }

    public string SaveSkeleton(SaveType saveType) {
        return SaveSkeleton(saveType, SeparatorType.Default);
    }

    public string SaveSkeleton(SaveType saveType, SeparatorType separatorType) {
        return string.Join(GetSeparator(separatorType), GetSaveArr());
    }

    // The field order here must match the indexes LoadSkeleton reads.
    private string[] GetSaveArr() {
        return new string[] {
            SAVE_KIND,
            weaponName,
            secondaryName,
            bodyName,
            helmetName,
            "" + headIndex,
            "" + eyesIndex,
            "" + skinColorIndex,
            usingGloves ? "1" : "0",
        };
    }

    public ISkeleton Clone() {
        Skeleton clone = (Skeleton)MemberwiseClone();
        clone.spriteSheet = null;
        clone.spriteSheetOvermap = null;
        return clone;
    }

    // ------ Look, as the character creators change it ------

    public static int GetHeadCount() {
        return Mathf.Max(1, SpriteHolder.instance.heroTexture_Head.width / Sprite_Tiles.SMALL_TILE_SIZE);
    }

    public static int GetEyesCount() {
        return Mathf.Max(1, SpriteHolder.instance.heroTexture_Eyes.width / Sprite_Tiles.SMALL_TILE_SIZE);
    }

    public string GetSpriteName(GameSettings.SpriteType spriteType) {
        switch (spriteType) {
        default:
        case GameSettings.SpriteType.Weapon: return weaponName;
        case GameSettings.SpriteType.Secondary: return secondaryName;
        case GameSettings.SpriteType.Body_Down: return bodyName;
        case GameSettings.SpriteType.Helmet_Down: return helmetName;
        }
    }

    private void SetSpriteName(GameSettings.SpriteType spriteType, string spriteName) {
        switch (spriteType) {
        case GameSettings.SpriteType.Weapon: weaponName = spriteName; break;
        case GameSettings.SpriteType.Secondary: secondaryName = spriteName; break;
        case GameSettings.SpriteType.Body_Down: bodyName = spriteName; break;
        case GameSettings.SpriteType.Helmet_Down: helmetName = spriteName; break;
        }
    }

    public int GetHeadIndex() { return headIndex; }
    public int GetEyesIndex() { return eyesIndex; }
    public int GetSkinColorIndex() { return skinColorIndex; }
    public bool IsUsingGloves() { return usingGloves; }

    // Steps a gear part (dir 1 or -1) through the sprites this side can use; a part that is not
    // one of them goes to the first. Nothing changes when the side can use none.
    public void ChangeSprite(GameSettings.SpriteType spriteType, int dir, bool isEnemy) {
        List<int> possibleIndexList = GameSettings.GetPossibleIndexes(spriteType, isEnemy);
        if (possibleIndexList.Count == 0) return;
        int index = GetSpriteIndex(GetSpriteName(spriteType), spriteType);
        int newIndex;
        if (!possibleIndexList.Contains(index)) {
            newIndex = possibleIndexList[0];
        } else if (dir >= 0) {
            newIndex = GameSettings.GetNextIndex(spriteType, index, isEnemy);
        } else {
            newIndex = GameSettings.GetPrevIndex(spriteType, index, isEnemy);
        }
        SetSpriteName(spriteType, GameSettings.GetNameFromIndex(newIndex, spriteType));
        RefreshSpriteSheets();
    }

    // Where the part stands among the sprites this side can use: "3/8", or "-/8" when it is none
    // of them.
    public string GetSpritePositionText(GameSettings.SpriteType spriteType, bool isEnemy) {
        int index = GetSpriteIndex(GetSpriteName(spriteType), spriteType);
        int position = index < 0 ? -1 : GameSettings.GetCurrentIndexInPossibleIndexes(spriteType, index, isEnemy);
        return (position < 0 ? "-" : "" + (position + 1)) + "/" + GameSettings.GetPossibleIndexes(spriteType, isEnemy).Count;
    }

    // The readable name of the part's sprite, empty for none.
    public string GetSpriteReadableName(GameSettings.SpriteType spriteType) {
        int index = GetSpriteIndex(GetSpriteName(spriteType), spriteType);
        if (index < 0) return string.Empty;
        return GameSettings.GetSpriteStructFromIndex(index, spriteType).nameReadable;
    }

    public void ChangeHead(int dir) {
        headIndex = Cycle(headIndex, dir, GetHeadCount());
        RefreshSpriteSheets();
    }

    public void ChangeEyes(int dir) {
        eyesIndex = Cycle(eyesIndex, dir, GetEyesCount());
        RefreshSpriteSheets();
    }

    public void ChangeSkinColor(int dir) {
        skinColorIndex = dir >= 0 ? GameSettings.GetNextIndex_SkinColor(skinColorIndex) : GameSettings.GetPrevIndex_SkinColor(skinColorIndex);
        RefreshSpriteSheets();
    }

    public void ToggleGloves() {
        usingGloves = !usingGloves;
        RefreshSpriteSheets();
    }

    // A random look from the sprites this side can use; use counts are left alone (a look the
    // player picks is not a spawn). A kind this side can use none of keeps its part.
    public void Randomize(bool isEnemy) {
        GameSettings.SpriteType[] spriteTypeArr = new GameSettings.SpriteType[] { GameSettings.SpriteType.Weapon, GameSettings.SpriteType.Secondary, GameSettings.SpriteType.Body_Down, GameSettings.SpriteType.Helmet_Down };
        foreach (GameSettings.SpriteType spriteType in spriteTypeArr) {
            if (GameSettings.GetPossibleIndexes(spriteType, isEnemy).Count > 0) {
                SetSpriteName(spriteType, GameSettings.GetNameFromIndex(GameSettings.GetRandomIndex(spriteType, isEnemy), spriteType));
            }
        }
        RandomizeBody();
        RefreshSpriteSheets();
    }

    private void RandomizeBody() {
        headIndex = Random.Range(0, GetHeadCount());
        eyesIndex = Random.Range(0, GetEyesCount());
        skinColorIndex = GameSettings.GetRandomIndex_SkinColor();
        usingGloves = Random.Range(0, 2) == 0;
    }

    private static int Cycle(int value, int dir, int count) {
        return ((value + dir) % count + count) % count;
    }
}
