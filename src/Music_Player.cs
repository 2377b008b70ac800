using UnityEngine;

/// <summary>
/// Plays one music track at a time, across scenes, at the music volume from Options.
/// </summary>
public static class Music_Player {

    public enum Music {
        Dominion,
        PirateAction,
    }

    public static void Play(Music music) {
        throw new System.NotImplementedException();
    }
}
