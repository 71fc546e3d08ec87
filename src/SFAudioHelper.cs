using UnityEngine;

/// <summary>
/// The game's sounds and music, kept across scenes; a later copy destroys itself. Music plays
/// through the SFMusicPlayer.
/// </summary>
public class SFAudioHelper : MonoBehaviour
{
    private static SFAudioHelper _instance;

    public AudioSource SfxAudioSource;
    public SFMusicPlayer MusicPlayer;

    public AudioClip ShowWindowSound;
    public AudioClip MenuButtonSound;
    public AudioClip CrystalCountSound;

    public AudioClip MainMusic;
    public AudioClip WorldSelectionMusic;
    public AudioClip LevelSelectionMusic;
    public AudioClip CakeGameMusic;

    public static SFAudioHelper GetInstance()
    {
        return _instance;
    }

    void Awake()
    {
        if (_instance != null)
        {
            Destroy(gameObject);
            return;
        }
        _instance = this;
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Null fades the music out; the clip already playing goes on.
    /// </summary>
    public void ChangeMusic(AudioClip clip)
    {
        var audio = MusicPlayer.Audio;
        if (clip == null)
        {
            MusicPlayer.FadeOut = true;
            return;
        }
        if (audio.clip == clip && audio.isPlaying && !MusicPlayer.FadeOut)
        {
            return;
        }
        MusicPlayer.FadeOut = false;
        audio.clip = clip;
        audio.volume = 0;
        audio.Play();
    }

    public void PauseMusic()
    {
        MusicPlayer.Audio.Pause();
    }

    public void SetMusicVolume(float volume)
    {
        MusicPlayer.SetVolume(volume);
    }

    public void AudioFix()
    {
        MusicPlayer.SendMessage("AudioFix");
    }
}
