using System.Collections.Generic;
using UnityEngine;

// The tile layout of a skeleton sprite sheet, handed to UnitSkeleton.Init.
// A battle sheet is SHEET_SIZE square (the size of a workshop full knight), the overmap sheet the
// same layout at half the size. Pixel rects have their origin bottom left, as Texture2D.GetPixels.
public class Sprite_Tiles {

    public enum Tile {
        Body_Down,
        Body_Up,
        Body_Right,
        Head_Down,
        Head_Up,
        Head_Right,
        Weapon,
        Secondary,
        Hand,
        Foot,
    }

    public const int SHEET_SIZE = 1024;
    public const int OVERMAP_SHEET_SIZE = SHEET_SIZE / 2;
    // Body, helmet, weapon and secondary tiles are 256 square; head, hand and foot tiles 128.
    public const int TILE_SIZE = 256;
    public const int SMALL_TILE_SIZE = 128;

    private Dictionary<Tile, Rect> tileRectDic;

    public Sprite_Tiles() {
        tileRectDic = new Dictionary<Tile, Rect>();
        // Bodies across the top row, the weapon at its end.
        tileRectDic[Tile.Body_Down] = new Rect(0, 768, TILE_SIZE, TILE_SIZE);
        tileRectDic[Tile.Body_Up] = new Rect(256, 768, TILE_SIZE, TILE_SIZE);
        tileRectDic[Tile.Body_Right] = new Rect(512, 768, TILE_SIZE, TILE_SIZE);
        tileRectDic[Tile.Weapon] = new Rect(768, 768, TILE_SIZE, TILE_SIZE);
        // Heads (with the helmet drawn over them) in the second row. Head_Down sits at (128, 512),
        // the block the workshop takes as a full knight's thumbnail.
        tileRectDic[Tile.Head_Down] = new Rect(128, 512, TILE_SIZE, TILE_SIZE);
        tileRectDic[Tile.Head_Up] = new Rect(384, 512, TILE_SIZE, TILE_SIZE);
        tileRectDic[Tile.Head_Right] = new Rect(640, 512, TILE_SIZE, TILE_SIZE);
        tileRectDic[Tile.Secondary] = new Rect(0, 256, TILE_SIZE, TILE_SIZE);
        tileRectDic[Tile.Hand] = new Rect(0, 0, SMALL_TILE_SIZE, SMALL_TILE_SIZE);
        tileRectDic[Tile.Foot] = new Rect(128, 0, SMALL_TILE_SIZE, SMALL_TILE_SIZE);
    }

    // The tile's rect in texture coordinates (0 to 1), the same on the battle and overmap sheets.
    public Rect GetUV(Tile tile) {
        Rect rect = tileRectDic[tile];
        return new Rect(rect.x / SHEET_SIZE, rect.y / SHEET_SIZE, rect.width / SHEET_SIZE, rect.height / SHEET_SIZE);
    }

    // Writes a part's pixels into its tile. A part smaller than the tile is centred in it; the
    // pixels are laid over what the tile already holds, so a helmet drawn after the head covers it.
    public void DrawPart(Color[] sheetPixels, Tile tile, Color[] partPixels, int partSize) {
        if (partPixels == null) return;
        Rect rect = tileRectDic[tile];
        int offsetX = (int)rect.x + ((int)rect.width - partSize) / 2;
        int offsetY = (int)rect.y + ((int)rect.height - partSize) / 2;
        for (int y = 0; y < partSize; y++) {
            for (int x = 0; x < partSize; x++) {
                int partIndex = y * partSize + x;
                if (partIndex >= partPixels.Length) return;
                Color top = partPixels[partIndex];
                if (top.a <= 0f) continue;
                int sheetIndex = (offsetY + y) * SHEET_SIZE + offsetX + x;
                if (top.a >= 1f) {
                    sheetPixels[sheetIndex] = top;
                } else {
                    // Same blend as MyUtils.MergeColorArrays, for one pixel.
                    Color bottom = sheetPixels[sheetIndex];
                    float a = top.a + bottom.a * (1f - top.a);
                    sheetPixels[sheetIndex] = new Color(
                        (top.r * top.a + bottom.r * bottom.a * (1f - top.a)) / a,
                        (top.g * top.a + bottom.g * bottom.a * (1f - top.a)) / a,
                        (top.b * top.a + bottom.b * bottom.a * (1f - top.a)) / a,
                        a);
                }
            }
        }
    }

    // A battle sheet as a texture, point filtered as pixel art.
    public static Texture2D CreateSheetTexture(Color[] sheetPixels) {
        Texture2D texture = new Texture2D(SHEET_SIZE, SHEET_SIZE, TextureFormat.RGBA32, false);
        texture.filterMode = FilterMode.Point;
        texture.SetPixels(sheetPixels);
        texture.Apply();
        return texture;
    }

    // The overmap sheet's pixels: the battle sheet at half size, each pixel the average of a 2x2
    // block (weighted by alpha, so transparent pixels do not darken the edges).
    public static Color[] GetOvermapPixels(Color[] sheetPixels) {
        Color[] overmapPixels = new Color[OVERMAP_SHEET_SIZE * OVERMAP_SHEET_SIZE];
        for (int y = 0; y < OVERMAP_SHEET_SIZE; y++) {
            for (int x = 0; x < OVERMAP_SHEET_SIZE; x++) {
                float r = 0f, g = 0f, b = 0f, a = 0f;
                for (int j = 0; j < 2; j++) {
                    for (int i = 0; i < 2; i++) {
                        Color c = sheetPixels[(y * 2 + j) * SHEET_SIZE + x * 2 + i];
                        r += c.r * c.a;
                        g += c.g * c.a;
                        b += c.b * c.a;
                        a += c.a;
                    }
                }
                if (a > 0f) {
                    overmapPixels[y * OVERMAP_SHEET_SIZE + x] = new Color(r / a, g / a, b / a, a / 4f);
                }
            }
        }
        return overmapPixels;
    }

    public static Texture2D CreateOvermapSheetTexture(Color[] sheetPixels) {
        Texture2D texture = new Texture2D(OVERMAP_SHEET_SIZE, OVERMAP_SHEET_SIZE, TextureFormat.RGBA32, false);
        texture.filterMode = FilterMode.Point;
        texture.SetPixels(GetOvermapPixels(sheetPixels));
        texture.Apply();
        return texture;
    }
}
