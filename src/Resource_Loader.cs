using UnityEngine;

/// <summary>
/// Loads prefabs and sprites from Resources by path.
/// </summary>
public static class Resource_Loader {

    public static Transform Load(string path) {
        throw new System.NotImplementedException();
    }

    public static Sprite LoadSprite(string path) {
        throw new System.NotImplementedException();
    }
}
