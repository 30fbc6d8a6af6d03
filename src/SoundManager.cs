/*
 * Plays, stops and toggles named or typed sounds through a pool of AudioSources on one scene
 * object, which the static members find lazily. Music and effect switches and a mute flag are
 * stored on that object, and changing any of them rewrites every source's volume. Playback runs in
 * a coroutine that restarts a source already holding the clip or takes an idle one, growing the
 * pool as needed. Awake restores the switches from PlayerPrefs.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using DG.Tweening;

/// <summary>
/// Handles sound playing, pausing, switching on/off.
/// </summary>
public class SoundManager : MonoBehaviour
{

    protected static SoundManager _instance;
    public Sound[] sounds;
    public List<AudioSource> sources = new List<AudioSource>();
    protected bool _playMusic;
    protected bool _playEffects;
    protected bool _muteAll;

    /// <summary>
    /// Found on first use and cached; null when no manager exists in the scene.
    /// </summary>
    protected static SoundManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = GameObject.FindObjectOfType<SoundManager>();
            }
            return _instance;
        }
    }

    public static bool playMusic
    {
        get
        {
            return instance._playMusic;
        }
        set
        {
            instance._playMusic = value;
            instance.CheckSoundsEnabled();
        }
    }

    public static bool playEffects
    {
        get
        {
            return instance._playEffects;
        }
        set
        {
            instance._playEffects = value;
            instance.CheckSoundsEnabled();
        }
    }

    public static bool muteAll
    {
        get
        {
            return instance._muteAll;
        }
        set
        {
            instance._muteAll = value;
            instance.CheckSoundsEnabled();
        }
    }

    public static void PlaySound(SoundClip type, bool loop = false, bool fade = true)
    {
        // Sounds whose category is switched off are not found, so the call does nothing.
        Sound s = instance.GetSound(type);
        if (s != null)
        {
            PlaySound(s, loop, fade);
        }
    }

    public static void PlaySound(string name, bool loop = false, bool fade = true, float delay = 0)
    {
        Sound s = instance.GetSound(name);
        if (s != null)
        {
            PlaySound(s, loop, fade, delay);
        }
    }

    protected static void PlaySound(Sound sound, bool loop = false, bool fade = true, float delay = 0)
    {
        instance.StartCoroutine(instance.PlaySoundCoroutine(sound, loop, fade, delay));
    }

    protected IEnumerator PlaySoundCoroutine(Sound sound, bool loop, bool fade, float delay)
    {
        yield return new WaitForSeconds(delay);
        // A source already holding this clip is restarted rather than the clip being started on a
        // second source; otherwise an idle source is taken or a new one is added.
        AudioSource source = instance.GetSourcePlaying(sound.clip);

        if (source == null)
        {
            source = instance.GetFreeSource();
        }
        else
        {
            source.Stop();
        }

        if (source != null)
        {
            AudioClip clip = sound.clip;
            if (clip != null)
            {
                // A fade-out still running on this source would stop the new playback.
                source.DOKill();
                source.clip = clip;
                source.loop = loop;
                // With everything muted the sound plays silent.
                float volume = muteAll ? 0f : sound.volume;
                if (fade)
                {
                    source.volume = 0f;
                    source.DOFade(volume, sound.fadeInTime);
                }
                else
                {
                    source.volume = volume;
                }
                source.time = sound.startTime;
                source.Play();
            }
        }
    }

    public static void StopSound(string name, bool fade = true)
    {
        // Stopping looks up sounds whether or not their category is on.
        Sound s = instance.GetSound(name, false);
        if (s != null)
        {
            StopSound(s, fade);
        }
    }

    public static void StopSound(SoundClip type, bool fade = true)
    {
        Sound s = instance.GetSound(type, false);
        if (s != null)
        {
            StopSound(s, fade);
        }
    }

    /// <summary>
    /// Finds the source by clip whether or not it is playing. With fade, the volume tweens to zero
    /// over fadeOutTime, then is reset to the sound's volume and the source is stopped.
    /// </summary>
    public static void StopSound(Sound sound, bool fade = true)
    {
        AudioClip clip = sound.clip;
        if (clip != null)
        {
            AudioSource source = instance.GetSourcePlaying(clip);
            if (source != null)
            {
                if (fade)
                {
                    source.DOFade(0f, sound.fadeOutTime).OnComplete(() => 
                    {
                        source.volume = sound.volume;
                        source.Stop();
                    });
                }
                else
                {
                    source.Stop();
                }
            }
        }
    }

    /// <summary>
    /// Looks up only playable sounds, so a switched-off sound is neither started nor stopped here.
    /// A source that holds the clip but is idle counts as stopped.
    /// </summary>
    public static void ToggleSound(string name, bool loop = false, bool fade = true)
    {
        Sound s = instance.GetSound(name);
        if (s == null)
        {
            return;
        }
        AudioSource source = instance.GetSourcePlaying(s.clip);
        if (source != null && source.isPlaying)
        {
            StopSound(s, fade);
        }
        else
        {
            PlaySound(s, loop, fade);
        }
    }

    public static bool CanPlaySound(Sound s)
    {
       // Sounds marked isEffect follow playEffects; all others follow playMusic.
       return (playMusic && !s.isEffect) || (playEffects && s.isEffect);
    }

    /// <summary>
    /// Matches by assigned clip only, so it also returns an idle source that last played the clip.
    /// </summary>
    protected AudioSource GetSourcePlaying(AudioClip clip)
    {
        foreach (AudioSource s in sources)
        {
            if (s.clip == clip)
            {
                return s;
            }
        }

        return null;
    }

    /// <summary>
    /// Takes the first idle source. When all are busy, a new AudioSource is added to this object
    /// and kept in the pool, so the pool only grows.
    /// </summary>
    protected AudioSource GetFreeSource()
    {
        AudioSource freeSource = null;
        foreach (AudioSource s in sources)
        {
            if (!s.isPlaying)
            {
                freeSource = s;
                break;
            }
        }

        if (freeSource == null)
        {
            freeSource = gameObject.AddComponent<AudioSource>();
            freeSource.playOnAwake = false;
            freeSource.Stop();
            sources.Add(freeSource);
        }

        return freeSource;
    }

    /// <summary>
    /// With playableOnly false a sound whose category is switched off is found too, so it can be
    /// stopped.
    /// </summary>
    protected Sound GetSound(SoundClip type, bool playableOnly = true)
    {
        foreach (Sound s in sounds)
        {
            if (s.type == type && (!playableOnly || CanPlaySound(s)))
            {
                return s;
            }
        }

        return null;
    }

    protected Sound GetSound(string name, bool playableOnly = true)
    {
        foreach (Sound s in sounds)
        {
            if (s.name == name && (!playableOnly || CanPlaySound(s)))
            {
                return s;
            }
        }

        return null;
    }

    /// <summary>
    /// Stops every sound at once without fading, and does nothing when no manager is in the scene.
    /// </summary>
    public static void StopAll()
    {
        if (instance == null || instance.sounds == null)
        {
            return;
        }

        foreach (Sound s in instance.sounds)
        {
            SoundManager.StopSound(s, false);
        }
    }

    void Awake()
    {
        // Both switches default to on; stored settings override them, and any positive value means
        // on.
        playMusic = true;
        playEffects = true;
        if (PlayerPrefs.HasKey("musicSettings"))
        {
            playMusic = PlayerPrefs.GetInt("musicSettings") > 0;
        }

        if (PlayerPrefs.HasKey("effectSettings"))
        {
            playEffects = PlayerPrefs.GetInt("effectSettings") > 0;
        }
    }

    /// <summary>
    /// Each source gets volume 1 or 0, not its sound's own volume: 0 when muted or when the clip's
    /// category is off.
    /// </summary>
    protected void CheckSoundsEnabled()
    {
        foreach (AudioSource s in sources)
        {
            bool isEffect = IsClipEffect(s.clip);
            int volume = !muteAll && ((isEffect && playEffects) || (!isEffect && playMusic)) ? 1 : 0;
            s.volume = volume;
        }
    }

    /// <summary>
    /// Clips that match no sound count as effects.
    /// </summary>
    protected bool IsClipEffect(AudioClip clip)
    {
        foreach (Sound s in sounds)
        {
            if (s.clip == clip)
            {
                return s.isEffect;
            }
        }

        return true;
    }
}

/// <summary>
/// Sound definition edited in the inspector; times are in seconds, and startTime is the playback
/// offset.
/// </summary>
[System.Serializable]
public class Sound
{
    public string name;
    public AudioClip clip;
    public SoundClip type;
    public bool isEffect;
    public float startTime;
    public float volume = 1;
    public float fadeInTime = 0.5f;
    public float fadeOutTime = 0.5f;
}
