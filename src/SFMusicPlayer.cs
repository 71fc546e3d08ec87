using UnityEngine;

/// <summary>
/// This is the music used in the game
/// </summary>
public class SFMusicPlayer : MonoBehaviour
{
    /// <summary>
    /// This is the audio source used to play the music ( first )
    /// </summary>
    public AudioSource Audio;

    /// <summary>
    /// This is the audio source used to play the music ( second )
    /// </summary>
    public AudioSource Audio2;

    /// <summary>
    /// This stores the position in the audio tack where the last instance stopped
    /// </summary>
    static int music_time = 0;

    /// <summary>
    /// Set to true to fade out at 1 volume per second. It clears itself once playback stops.
    /// </summary>
    [HideInInspector]
    public bool FadeOut;

    /// <summary>
    /// The volume the music fades in to
    /// </summary>
    private float _maxVolume = 1f;

    /// <summary>
    /// A unity callback when the object is loaded for the first time
    /// </summary>
    void Start()
    {
        // Set the sample position
        Audio.timeSamples = music_time;

        AudioFix();
    }

    void Update()
    {
        // Rises by half the unscaled delta each frame, so 0 to 1 takes 2 s and still works when
        // timeScale is 0.
        if (Audio.volume < _maxVolume && !FadeOut)
        {
            Audio.volume += Time.unscaledDeltaTime / 2;
            if (Audio.volume > _maxVolume)
            {
                Audio.volume = _maxVolume;
            }
        }

        if (FadeOut)
        {
            Audio.volume -= Time.unscaledDeltaTime;
            if (Audio.volume <= 0)
            {
                Audio.volume = 0;
                FadeOut = false;
                Audio.Stop();
            }
        }
    }

    /// <summary>
    /// This function stores the current music time
    /// </summary>
    public void SetMusicTime()
    {
        // Static, so the next instance's Start resumes from this sample, even in another scene.
        music_time = Audio.timeSamples;
    }

    private void AudioFix()
    {
        // The position is saved before AudioSettings.Reset, which restarts audio output. It is
        // then restored and Play restarts from it.
        music_time = Audio.timeSamples;
        AudioConfiguration config = AudioSettings.GetConfiguration();
        AudioSettings.Reset(config);
        Audio.timeSamples = music_time;
        Audio.Play();
    }

    public void SetVolume(float volume)
    {
        // Raises the fade-in cap and jumps to it straight away.
        _maxVolume = volume;
        Audio.volume = volume;
    }
}
