using UnityEngine;

/// <summary>
/// Plays sound effects by name. The clips come from the SFXManager placed in the scene; the
/// sound preference decides whether they are heard.
/// </summary>
public class SFXManager : MonoBehaviour
{
    public SFXClip[] sfxClips = new SFXClip[0];

    private static SFXManager instance;

    private AudioSource audioSource;

    void Awake()
    {
        audioSource = GetComponent<AudioSource>();
        if (audioSource == null)
        {
            audioSource = gameObject.AddComponent<AudioSource>();
        }
    }

    /// <summary>
    /// Plays the clip of this name at its volume, unless sound is muted.
    /// </summary>
    public static void PlaySound(string name)
    {
        if (!PlayerGameState.SoundEnabled)
        {
            return;
        }

        if (instance == null)
        {
            instance = FindObjectOfType<SFXManager>();
            if (instance == null)
            {
                Debug.LogWarning("SFXManager: No SFXManager in the scene to play " + name);
                return;
            }
        }

        foreach (SFXClip sfxClip in instance.sfxClips)
        {
            if (sfxClip.name == name)
            {
                instance.audioSource.PlayOneShot(sfxClip.clip, sfxClip.volume);
                return;
            }
        }
        Debug.LogWarning("SFXManager: Unknown sound " + name);
    }

    /// <summary>
    /// Mutes or unmutes sound effects and keeps the choice in the sound preference.
    /// </summary>
    public static void ToggleMute(bool mute)
    {
        PlayerGameState.SoundEnabled = !mute;
    }
}
