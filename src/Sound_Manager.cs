using UnityEngine;
using myNameSpace;

/// <summary>
/// Plays sound effects at the sound volume from Options.
/// </summary>
public static class Sound_Manager {

    // Not placed in the world (menus).
    public static void PlaySound(Sound sound) {
        throw new System.NotImplementedException();
    }

    public static void PlaySound(Sound sound, Vector3 position) {
        throw new System.NotImplementedException();
    }

    // follow: a transform the sound moves with.
    public static void PlaySound(Sound sound, Vector3 position, Transform follow) {
        throw new System.NotImplementedException();
    }
}
