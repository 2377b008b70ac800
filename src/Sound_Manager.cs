using UnityEngine;
using myNameSpace;

/// <summary>
/// Plays sound effects at the sound volume from Options.
/// </summary>
public static class Sound_Manager {

    // Not placed in the world (menus).
    public static void PlaySound(Sound sound) {
        AudioSource audioSource = CreateSoundSource(sound, Vector3.zero);
        audioSource.spatialBlend = 0f;
        audioSource.Play();
    }

    public static void PlaySound(Sound sound, Vector3 position) {
        PlaySound(sound, position, null);
    }

    // follow: a transform the sound moves with.
    public static void PlaySound(Sound sound, Vector3 position, Transform follow) {
        AudioSource audioSource = CreateSoundSource(sound, position);
        if (follow != null) {
            audioSource.transform.SetParent(follow, true);
        }
        audioSource.spatialBlend = .5f;
        audioSource.Play();
    }

    // Each sound plays on its own object, named after it, at the sound volume (the master volume
    // is AudioListener.volume). The clips are art that is not here, so the source has none: it
    // plays nothing and its object goes at the end of the frame, as a finished sound's would.
    private static AudioSource CreateSoundSource(Sound sound, Vector3 position) {
        GameObject soundGameObject = new GameObject("Sound_" + sound, typeof(AudioSource));
        soundGameObject.transform.position = position;
        AudioSource audioSource = soundGameObject.GetComponent<AudioSource>();
        audioSource.volume = Options.GetAudio(Options.AudioType.Sound);
        Object.Destroy(soundGameObject, 0f);
        return audioSource;
    }
}
