using System.Collections.Generic;
using UnityEngine;

// A knight drawn from one full-knight sprite sheet (GameSettings full-knight entries) instead of parts.
// The full-knight texture is a whole sheet in the Sprite_Tiles layout, so it is used as it is.
public class SkeletonFullKnight : ISkeleton {

    // First field of a full knight's skeleton string (Skeleton.LoadSkeleton tells the kinds apart
    // by it).
    public const string SAVE_KIND = "FullKnight";

    // Name of the GameSettings full-knight sprite entry.
    public string fullKnightSpriteName;

    private Texture2D spriteSheet;
    private Texture2D spriteSheetOvermap;

    public SkeletonFullKnight(string fullKnightSpriteName) {
        this.fullKnightSpriteName = fullKnightSpriteName;
    }

    // content is a skeleton string split on its separator, its first field SAVE_KIND.
    public static SkeletonFullKnight Load(string[] content) {
        return new SkeletonFullKnight(content[1]);
    }

    public Texture2D GetSkeletonSpriteSheet() {
        if (spriteSheet == null) {
            spriteSheet = Sprite_Tiles.CreateSheetTexture(GetSheetPixels());
        }
        return spriteSheet;
    }

    public Texture2D GetSkeletonSpriteSheetOvermap() {
        if (spriteSheetOvermap == null) {
            spriteSheetOvermap = Sprite_Tiles.CreateOvermapSheetTexture(GetSheetPixels());
        }
        return spriteSheetOvermap;
    }

    // The knight's pixels from the current game's settings. A name the settings do not hold draws
    // their first full knight, as the other GameSettings lookups fall back to entry 0; with no full
    // knight at all (or no pixels) the sheet stays transparent.
    private Color[] GetSheetPixels() {
        Color[] pixels = null;
        if (GameSettings.HasFullKnights()) {
            if (GameSettings.GetFullKnightIndex(fullKnightSpriteName) >= 0) {
                pixels = GameSettings.GetColorArr(GameSettings.SpriteType.FullKnight, fullKnightSpriteName);
            } else {
                pixels = GameSettings.GetColorArr(GameSettings.SpriteType.FullKnight, 0);
            }
        }
        if (pixels == null || pixels.Length != Sprite_Tiles.SHEET_SIZE * Sprite_Tiles.SHEET_SIZE) {
            pixels = new Color[Sprite_Tiles.SHEET_SIZE * Sprite_Tiles.SHEET_SIZE];
        }
        return pixels;
    }

    public string SaveSkeleton() {
        return SaveSkeleton(Skeleton.SaveType.SpriteName, Skeleton.SeparatorType.Default);
    }

    public string SaveSkeleton(Skeleton.SaveType saveType) {
        return SaveSkeleton(saveType, Skeleton.SeparatorType.Default);
    }

    public string SaveSkeleton(Skeleton.SaveType saveType, Skeleton.SeparatorType separatorType) {
        return SAVE_KIND + Skeleton.GetSeparator(separatorType) + fullKnightSpriteName;
    }

    public ISkeleton Clone() {
        return new SkeletonFullKnight(fullKnightSpriteName);
    }
}
