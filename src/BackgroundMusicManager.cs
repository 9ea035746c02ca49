using UnityEngine;

/// <summary>
/// Plays a playlist's clips in turn through one AudioSource on a GameObject kept across scenes
/// (made on first use).
/// </summary>
public class BackgroundMusicManager : MonoBehaviour
{
    /// <summary>
    /// Whether the music is muted, as the music preference says.
    /// </summary>
    public static bool muted
    {
        get
        {
            return !PlayerGameState.MusicEnabled;
        }
    }

    private static BackgroundMusicManager instance;

    private AudioSource audioSource;
    private AudioClip[] playlist;
    private int playlistIndex;

    /// <summary>
    /// Plays the playlist from its first clip. The playlist already playing keeps playing;
    /// a null or empty playlist stops the music.
    /// </summary>
    public static void Play(AudioClip[] playlist)
    {
        if (playlist == null || playlist.Length == 0)
        {
            Stop();
            return;
        }

        BackgroundMusicManager manager = GetInstance();
        if (manager.playlist == playlist && manager.audioSource.isPlaying)
        {
            return;
        }

        manager.playlist = playlist;
        manager.playlistIndex = 0;
        manager.PlayCurrentClip();
    }

    /// <summary>
    /// Stops the music and forgets the playlist.
    /// </summary>
    public static void Stop()
    {
        if (instance != null)
        {
            instance.playlist = null;
            instance.audioSource.Stop();
        }
    }

    /// <summary>
    /// Mutes or unmutes the music and keeps the choice in the music preference.
    /// </summary>
    public static void ToggleMute(bool mute)
    {
        PlayerGameState.MusicEnabled = !mute;
        if (instance != null)
        {
            instance.audioSource.mute = mute;
        }
    }

    private static BackgroundMusicManager GetInstance()
    {
        if (instance == null)
        {
            GameObject managerObject = new GameObject("Background Music Manager");
            DontDestroyOnLoad(managerObject);
            instance = managerObject.AddComponent<BackgroundMusicManager>();
            instance.audioSource = managerObject.AddComponent<AudioSource>();
            instance.audioSource.mute = muted;
        }
        return instance;
    }

    void Update()
    {
        // The current clip has ended: go on with the next one, back to the first after the last
        if (playlist != null && !audioSource.isPlaying)
        {
            playlistIndex = (playlistIndex + 1) % playlist.Length;
            PlayCurrentClip();
        }
    }

    private void PlayCurrentClip()
    {
        audioSource.clip = playlist[playlistIndex];
        audioSource.Play();
    }
}
