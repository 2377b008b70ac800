using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A Workshop weapon or secondary (256x256), helmet or armor (256x768).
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

    public Workshop_IndividualSprite(string parent, string name) : base(parent, name) {
        throw new System.NotImplementedException();
    }

    public Texture2D GetTextureThumbnail() {
        throw new System.NotImplementedException();
    }

    public static List<Workshop_IndividualSprite> GetAllIndividualSprites_Type(Type type) {
        throw new System.NotImplementedException();
    }
}
