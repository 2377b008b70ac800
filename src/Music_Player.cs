using UnityEngine;

/// <summary>
/// Plays one music track at a time, across scenes, at the music volume from Options.
/// </summary>
public static class Music_Player {

    public enum Music {
        Dominion,
        PirateAction,
    }

    // The looping source lives across scenes; the track it plays is kept in music.
    private static AudioSource audioSource;
    private static Music music;

    // The track already playing goes on without a restart; another one replaces it. The tracks
    // are art that is not here, so the source has no clip and plays nothing.
    public static void Play(Music music) {
        // Unity's null check: the source is made again after a fresh start destroyed it.
        if (audioSource == null) {
            GameObject musicGameObject = new GameObject("Music_Player", typeof(AudioSource));
            Object.DontDestroyOnLoad(musicGameObject);
            audioSource = musicGameObject.GetComponent<AudioSource>();
            audioSource.loop = true;
            audioSource.spatialBlend = 0f;
        } else if (Music_Player.music == music) {
            audioSource.volume = Options.GetAudio(Options.AudioType.Music);
            return;
        }
        Music_Player.music = music;
        audioSource.volume = Options.GetAudio(Options.AudioType.Music);
        audioSource.Play();
    }
}
