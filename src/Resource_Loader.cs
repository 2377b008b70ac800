using UnityEngine;

/// <summary>
/// Loads prefabs and sprites from Resources by path.
/// </summary>
public static class Resource_Loader {

    // The prefab's root; null when there is nothing at path.
    public static Transform Load(string path) {
        return Resources.Load<Transform>(path);
    }

    public static Sprite LoadSprite(string path) {
        return Resources.Load<Sprite>(path);
    }
}
