using UnityEngine;

/// <summary>
/// Plays the game's music and sound effects, loading each clip from Resources by its path. Music
/// plays on one AudioSource of the manager's object, one-shot effects on a second one, and looping
/// effects on an AudioSource added to the object they belong to. Muting all sound is done through
/// the AudioListener (Utility.MuteAudio); the music on/off setting is a volume factor kept here.
/// </summary>
public class SoundManager : NormalSingleton<SoundManager>
{
    private AudioSource bgmSource;
    private AudioSource sfxSource;

    /// <summary>
    /// The volume the current music was asked to play at, before the music factor.
    /// </summary>
    private float bgmVolume = 1f;

    /// <summary>
    /// 1 when music is on and 0 when it is off; it multiplies the music volume, now and for every
    /// later PlayBGM.
    /// </summary>
    private float bgmVolumeFactor = 1f;

    void Awake()
    {
        bgmSource = gameObject.AddComponent<AudioSource>();
        sfxSource = gameObject.AddComponent<AudioSource>();
    }

    private AudioClip LoadClip(string path)
    {
        AudioClip clip = Resources.Load<AudioClip>(path);
        if (clip == null)
        {
            Debug.Log("SoundManager::LoadClip: Not Found " + path);
        }
        return clip;
    }

    /// <summary>
    /// Asking for the clip that is already playing leaves it playing from where it is, taking only
    /// the new volume and loop.
    /// </summary>
    public void PlayBGM(string path, float volume, bool loop)
    {
        AudioClip clip = LoadClip(path);
        if (clip == null)
        {
            return;
        }

        bgmVolume = volume;
        bgmSource.loop = loop;
        bgmSource.volume = bgmVolume * bgmVolumeFactor;

        if (bgmSource.clip == clip && bgmSource.isPlaying)
        {
            return;
        }

        bgmSource.Stop();
        bgmSource.clip = clip;
        bgmSource.Play();
    }

    public void StopBGM()
    {
        bgmSource.Stop();
    }

    /// <summary>
    /// Sets the music factor: the settings pass 1 for music on and 0 for off.
    /// </summary>
    public void VolumeBGM(float volume)
    {
        bgmVolumeFactor = volume;
        bgmSource.volume = bgmVolume * bgmVolumeFactor;
    }

    /// <summary>
    /// Plays the clip once over whatever else is sounding.
    /// </summary>
    public void PlaySFX(string path, float volume = 1f)
    {
        AudioClip clip = LoadClip(path);
        if (clip == null)
        {
            return;
        }

        sfxSource.PlayOneShot(clip, volume);
    }

    /// <summary>
    /// Plays the clip on a new AudioSource on parent, so the sound stops when parent is destroyed.
    /// </summary>
    public void PlayLoopSFX(string path, GameObject parent, bool loop, float volume)
    {
        AudioClip clip = LoadClip(path);
        if (clip == null)
        {
            return;
        }

        AudioSource source = parent.AddComponent<AudioSource>();
        source.clip = clip;
        source.loop = loop;
        source.volume = volume;
        source.Play();
    }
}
