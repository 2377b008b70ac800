using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A Workshop weapon or secondary (256x256), helmet or armor (256x768: facing up at y=0, right at
/// y=256, down at y=512).
/// </summary>
public class Workshop_IndividualSprite : Workshop_Base {

    public enum Type {
        Weapon,
        Secondary,
        Helmet,
        Armor,
    }

    public string spriteName;
    public Type type;

    private Texture2D textureThumbnail;

    // Reads the .ini and the image; throws on a missing file, an unknown Type or an image of the
    // wrong size for its type.
    public Workshop_IndividualSprite(string parent, string name) : base(parent, name) {
        Dictionary<string, string> keyValues = LoadIni();
        type = (Type)System.Enum.Parse(typeof(Type), keyValues["Type"]);
        // Without a Name line the file name stands in, as in the pack description.
        spriteName = keyValues.ContainsKey("Name") ? keyValues["Name"] : name;
        switch (type) {
            default:
            case Type.Weapon:
            case Type.Secondary:
                LoadTexture(256, 256);
                break;
            case Type.Helmet:
            case Type.Armor:
                LoadTexture(256, 768);
                break;
        }
    }

    /// <summary>
    /// The 256x256 block the list shows: the whole image, or the facing-down frame of a helmet or
    /// armor. Made once and kept.
    /// </summary>
    public Texture2D GetTextureThumbnail() {
        if (textureThumbnail != null) { return textureThumbnail; }
        textureThumbnail = new Texture2D(256, 256);
        switch (type) {
            default:
            case Type.Weapon:
            case Type.Secondary:
                textureThumbnail.SetPixels(texture.GetPixels(0, 0, 256, 256));
                break;
            case Type.Helmet:
            case Type.Armor:
                textureThumbnail.SetPixels(texture.GetPixels(0, 512, 256, 256));
                break;
        }
        textureThumbnail.Apply();
        return textureThumbnail;
    }

    public static List<Workshop_IndividualSprite> GetAllIndividualSprites_Type(Type type) {
        List<Workshop_IndividualSprite> list = new List<Workshop_IndividualSprite>();
        foreach (Workshop_IndividualSprite workshopIndividualSprite in Workshop.workshopIndividualSprites) {
            if (workshopIndividualSprite.type == type) {
                list.Add(workshopIndividualSprite);
            }
        }
        return list;
    }
}
