/*
 * Plays sound effects, ambience and music by sound type. Each type maps to a clip path under a
 * Resources folder and a target volume, and gets one AudioSource on this GameObject, created on
 * first use and cached. Update advances fades kept in parallel lists: index i of a clip list and
 * its two time lists describe one fade, so every add or remove touches all three. PlayMusic keeps
 * one current track and moves the previous one onto the fade-out lists. Delayed plays run as
 * coroutines that are tracked so StopAll and OnDisable can cancel them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    /// <summary>
    /// Fade length in seconds for Play and AddNewAudio fade-ins, and PlayMusic's default fadeTime.
    /// </summary>
    public const float DEFAULT_FADE_MUSIC_TIME = 3f;

    /// <summary>
    /// Volume set directly by LowVolume, which also cancels any fade-in so Update does not raise it
    /// again.
    /// </summary>
    private const float _LOW_VOLUME = 0.15f;
    
    /// <summary>
    /// Paths are loaded with Resources.Load in AddNewAudio. Play and PlayMusic ignore types missing
    /// here. Two keys may share a path and still get separate AudioSources, since the cache is
    /// keyed by type.
    /// </summary>
    private readonly Dictionary<ESOUND_TYPE, string> _AUDIO_PATHS = new Dictionary<ESOUND_TYPE, string>
    {
        {ESOUND_TYPE.MUSIC_LIBERTY_LOW, "Music/Liberty/nyc - theme 1"},
        {ESOUND_TYPE.MUSIC_TAJMAHAL_LOW, "Music/Taj Mahal/india - theme 1"},
        {ESOUND_TYPE.MUSIC_BASIL_LOW, "Music/Saint Basil/Russia Test 1"},
        {ESOUND_TYPE.MUSIC_FORBIDDEN_CITY_LOW, "Music/Forbidden City/Forbid City music 1"},
        
        {ESOUND_TYPE.MUSIC_LIBERTY_MED, "Music/Liberty/nyc - theme 2"},
        {ESOUND_TYPE.MUSIC_TAJMAHAL_MED, "Music/Taj Mahal/india - theme 2"},
        {ESOUND_TYPE.MUSIC_BASIL_MED, "Music/Saint Basil/Russia Test 1"},
        {ESOUND_TYPE.MUSIC_FORBIDDEN_CITY_MED, "Music/Forbidden City/Forbid City music 2"},
        
        {ESOUND_TYPE.MUSIC_LIBERTY_HIGH, "Music/Liberty/nyc - theme 3"},
        {ESOUND_TYPE.MUSIC_TAJMAHAL_HIGH, "Music/Taj Mahal/india - theme 3"},
        {ESOUND_TYPE.MUSIC_BASIL_HIGH, "Music/Saint Basil/Russia Test 2"},
        {ESOUND_TYPE.MUSIC_FORBIDDEN_CITY_HIGH, "Music/Forbidden City/Forbid City music 3"},
        
        {ESOUND_TYPE.SFX_FIREWORKS, "SFX/Shared/general - fireworks"},
        {ESOUND_TYPE.SFX_APPLAUSE, "SFX/Shared/general - clapping"},
        {ESOUND_TYPE.SFX_SNAP, "SFX/Shared/general - piece snap"},
        {ESOUND_TYPE.SFX_WIN, "SFX/Shared/general - win 1"},
        {ESOUND_TYPE.SFX_MONUMENT_SEPARATION, "SFX/Shared/general - monument separation"},
        {ESOUND_TYPE.SFX_BIRDS, "SFX/Taj Mahal/india - birds"},
        {ESOUND_TYPE.SFX_BTN_SELECT, "SFX/Shared/general - button 1"},
        {ESOUND_TYPE.SFX_BTN_UNSELECT, "SFX/Shared/general - button 2 (negative)"},
        {ESOUND_TYPE.SFX_BTN_CONFIRM, "SFX/Shared/general - button 3"},
        {ESOUND_TYPE.SFX_DEPLOY, "SFX/Shared/general - level deploy"},
        {ESOUND_TYPE.SFX_MONUMENT_IN, "SFX/Shared/general - monument in"},
        {ESOUND_TYPE.SFX_MONUMENT_OUT, "SFX/Shared/general - monument out"},
        {ESOUND_TYPE.SFX_PIECE_PICK, "SFX/Shared/general - piece grab"},
        {ESOUND_TYPE.SFX_WARNING, "SFX/Shared/general - warning (just in case)"},
        {ESOUND_TYPE.SFX_TRAIN, "SFX/Liberty/nyc - train"},
        {ESOUND_TYPE.SFX_BELLS, "SFX/Saint Basil/russia - bells"},
        
        
        {ESOUND_TYPE.ENV_CITY, "Environment/Liberty/nyc - city noise (2)"},
        {ESOUND_TYPE.ENV_RUS_CITY, "Environment/Saint Basil/russia - empty city noise"},
        {ESOUND_TYPE.ENV_WIND, "Environment/Saint Basil/russia - wind"},
        {ESOUND_TYPE.ENV_PEOPLE, "Environment/Liberty/nyc - people in street"},
    };

    /// <summary>
    /// Fade-ins rise from 0 to this value and fade-outs fall from it to 0. Every key in
    /// _AUDIO_PATHS needs an entry here, because lookups use the indexer, which throws
    /// KeyNotFoundException on a missing key.
    /// </summary>
    private readonly Dictionary<ESOUND_TYPE, float> _AUDIO_VOLUMES = new Dictionary<ESOUND_TYPE, float>
    {
        {ESOUND_TYPE.MUSIC_LIBERTY_LOW, 0.35f},
        {ESOUND_TYPE.MUSIC_TAJMAHAL_LOW, 0.35f},
        {ESOUND_TYPE.MUSIC_BASIL_LOW, 0.35f},
        {ESOUND_TYPE.MUSIC_FORBIDDEN_CITY_LOW, 0.35f},

        {ESOUND_TYPE.MUSIC_LIBERTY_MED, 0.4f},
        {ESOUND_TYPE.MUSIC_TAJMAHAL_MED, 0.4f},
        {ESOUND_TYPE.MUSIC_BASIL_MED, 0.4f},
        {ESOUND_TYPE.MUSIC_FORBIDDEN_CITY_MED, 0.4f},

        {ESOUND_TYPE.MUSIC_LIBERTY_HIGH, 0.45f},
        {ESOUND_TYPE.MUSIC_TAJMAHAL_HIGH, 0.45f},
        {ESOUND_TYPE.MUSIC_BASIL_HIGH, 0.45f},
        {ESOUND_TYPE.MUSIC_FORBIDDEN_CITY_HIGH, 0.45f},

        {ESOUND_TYPE.SFX_FIREWORKS, 0.6f},
        {ESOUND_TYPE.SFX_APPLAUSE, 1f},
        {ESOUND_TYPE.SFX_SNAP, 1f},
        {ESOUND_TYPE.SFX_WIN, 1f},
        {ESOUND_TYPE.SFX_MONUMENT_SEPARATION, 1f},
        {ESOUND_TYPE.SFX_BIRDS, 1f},
        {ESOUND_TYPE.SFX_BTN_SELECT, 1f},
        {ESOUND_TYPE.SFX_BTN_UNSELECT, 1f},
        {ESOUND_TYPE.SFX_BTN_CONFIRM, 1f},
        {ESOUND_TYPE.SFX_DEPLOY, 1f},
        {ESOUND_TYPE.SFX_MONUMENT_IN, 1f},
        {ESOUND_TYPE.SFX_MONUMENT_OUT, 1f},
        {ESOUND_TYPE.SFX_PIECE_PICK, 1f},
        {ESOUND_TYPE.SFX_WARNING, 1f},
        {ESOUND_TYPE.SFX_TRAIN, 1f},
        {ESOUND_TYPE.SFX_BELLS, 1f},

        {ESOUND_TYPE.ENV_CITY, 0.25f},
        {ESOUND_TYPE.ENV_PEOPLE, 0.25f},
        {ESOUND_TYPE.ENV_RUS_CITY, 0.25f},
        {ESOUND_TYPE.ENV_WIND, 0.25f}
    };

    /// <summary>
    /// One AudioSource per sound type, reused by every later call for that type; only StopAll
    /// empties it.
    /// </summary>
    private Dictionary<ESOUND_TYPE, AudioSource> _bufferedAudio;
    /// <summary>
    /// Sources fading in. Entries share their index with _fadingInCurrentTime and
    /// _fadingInTotalTime.
    /// </summary>
    private List<AudioSource> _fadingInClips;
    /// <summary>
    /// Sources fading out. Entries share their index with _fadingOutCurrentTime and
    /// _fadingOutTotalTime.
    /// </summary>
    private List<AudioSource> _fadingOutClips;
    /// <summary>
    /// Elapsed seconds per fade, summed from Time.deltaTime; the lerp factor is elapsed divided by
    /// total.
    /// </summary>
    private List<float> _fadingInCurrentTime;
    private List<float> _fadingOutCurrentTime;
    private List<float> _fadingInTotalTime;
    private List<float> _fadingOutTotalTime;
    /// <summary>
    /// Set by PlayMusic to the track it started; PlayMusic(NONE) sets it to null.
    /// </summary>
    private AudioSource _currentMusic;
    /// <summary>
    /// Each enumerator stays here after it finishes, until StopDelayCoroutines clears the list.
    /// </summary>
    private List<IEnumerator> _delayCoroutines;

    private void Awake()
    {
        _bufferedAudio = new Dictionary<ESOUND_TYPE, AudioSource>();
        _delayCoroutines = new List<IEnumerator>();
        _fadingInClips = new List<AudioSource>();
        _fadingOutClips = new List<AudioSource>();
        _fadingInCurrentTime = new List<float>();
        _fadingOutCurrentTime = new List<float>();
        _fadingInTotalTime = new List<float>();
        _fadingOutTotalTime = new List<float>();
    }

    /// <summary>
    /// Each frame moves every fade toward its end. Mathf.Lerp clamps its factor to 0..1, so a fade
    /// settles on its end volume and its entry is then dropped.
    /// </summary>
    private void Update()
    {
        for (var i = 0; i < _fadingInClips.Count; i++)
        {
            // An entry continues while its source still exists, using Unity's destroyed-object
            // check, and is below its table volume. For example, a 3 s fade toward 0.4 reaches 0.2
            // after 1.5 s.
            if (_fadingInClips[i] && _fadingInClips[i].volume < _AUDIO_VOLUMES[GetSoundTypeBySource(_fadingInClips[i])])
            {
                _fadingInCurrentTime[i] += Time.deltaTime;
                _fadingInClips[i].volume = Mathf.Lerp(0f, _AUDIO_VOLUMES[GetSoundTypeBySource(_fadingInClips[i])], _fadingInCurrentTime[i] / _fadingInTotalTime[i]);
            }
            else
            {
                _fadingInClips.RemoveAt(i);
                _fadingInCurrentTime.RemoveAt(i);
                _fadingInTotalTime.RemoveAt(i);
                // Steps back so the entry that moved into this index is handled this frame.
                i--;
            }
        }
        for (var i = 0; i < _fadingOutClips.Count; i++)
        {
            // A source no longer in the cache yields NONE. The check below then drops it instead
            // of indexing the volume table.
            var clipType = GetSoundTypeBySource(_fadingOutClips[i]);
            if (_fadingOutClips[i] && _fadingOutClips[i].volume > 0 && clipType != ESOUND_TYPE.NONE)
            {
                _fadingOutCurrentTime[i] += Time.deltaTime;
                // For example, a 3 s fade of a 0.45 track gives 0.3 after 1 s and 0 after 3 s; the
                // next frame stops the source.
                _fadingOutClips[i].volume = Mathf.Lerp(_AUDIO_VOLUMES[clipType], 0f, _fadingOutCurrentTime[i] / _fadingOutTotalTime[i]);
            }
            else
            {
                // A destroyed source is removed from the lists without calling Stop on it.
                if (_fadingOutClips[i])
                {
                    _fadingOutClips[i].Stop();
                }
                _fadingOutClips.RemoveAt(i);
                _fadingOutCurrentTime.RemoveAt(i);
                _fadingOutTotalTime.RemoveAt(i);
                i--;
            }
        }
    }

    /// <summary>
    /// Pending delayed plays are cancelled and forgotten, so none of them fires after the component
    /// is enabled again.
    /// </summary>
    private void OnDisable()
    {
        StopDelayCoroutines();
    }

    /// <summary>
    /// A first call creates the source through AddNewAudio. Later calls restart the cached source
    /// from its beginning, with the new loop setting and an optional fade-in lasting
    /// DEFAULT_FADE_MUSIC_TIME.
    /// </summary>
    public void Play(ESOUND_TYPE sound, bool fadeIn = false, bool loop = false)
    {
        if (!_AUDIO_PATHS.ContainsKey(sound))
        {
            return;
        }

        if (!_bufferedAudio.ContainsKey(sound))
        {
            AddNewAudio(sound, loop, fadeIn);
        }
        else
        {
            _bufferedAudio[sound].Stop();
            _bufferedAudio[sound].loop = loop;

            if (fadeIn)
            {
                _bufferedAudio[sound].volume = 0f;
                AddFadingIn(_bufferedAudio[sound], DEFAULT_FADE_MUSIC_TIME);
            }
            else
            {
                _bufferedAudio[sound].volume = 1f;
            }
            _bufferedAudio[sound].Play();
        }
    }
    /// <summary>
    /// StopCoroutine needs the same IEnumerator instance that was started, so the instance is
    /// stored before it is started.
    /// </summary>
    public void Play(ESOUND_TYPE sound, bool fadeIn, bool loop, float delayTime)
    {
        var playDelay = PlayDelayCoroutine(sound, fadeIn, loop, delayTime);
        _delayCoroutines.Add(playDelay);
        StartCoroutine(playDelay);
        return;
    }

    private IEnumerator PlayDelayCoroutine(ESOUND_TYPE sound, bool fadeIn, bool loop, float delayTime)
    {
        // WaitForSeconds uses scaled time, so the delay stretches when Time.timeScale is below 1.
        yield return new WaitForSeconds(delayTime);
        Play(sound, fadeIn, loop);
    }

    /// <summary>
    /// Starts one music track and fades out the previous one over fadeTime. Passing NONE only fades
    /// out the current track and leaves no music.
    /// </summary>
    public void PlayMusic(ESOUND_TYPE sound, bool fadeIn = false, float fadeTime = DEFAULT_FADE_MUSIC_TIME,
        bool loop = false)
    {
        // NONE passes this check even though it has no path, so it can reach the fade-out step.
        if (!_AUDIO_PATHS.ContainsKey(sound) && sound != ESOUND_TYPE.NONE)
        {
            return;
        }

        // Any fade-in on the old track is cancelled first, so the fade-in and fade-out loops do
        // not both write its volume in the same frame.
        if (_currentMusic != null)
        {
            RemoveFadingIn(_currentMusic);
            _fadingOutClips.Add(_currentMusic);
            _fadingOutCurrentTime.Add(0f);
            _fadingOutTotalTime.Add(fadeTime);
        }

        if (sound == ESOUND_TYPE.NONE)
        {
            _currentMusic = null;
            return;
        }
        // AddNewAudio sets the table volume and starts playback; the Stop and Play below then
        // restart the track anyway.
        if (!_bufferedAudio.ContainsKey(sound))
        {
            // The fade-in below adds this source with fadeTime.
            AddNewAudio(sound, loop, false);
        }

        _currentMusic = _bufferedAudio[sound];
        // The current music leaves the fade-out lists, so a track coming back isn't faded to 0.
        var fadingOutIndex = _fadingOutClips.IndexOf(_currentMusic);
        if (fadingOutIndex >= 0)
        {
            _fadingOutClips.RemoveAt(fadingOutIndex);
            _fadingOutCurrentTime.RemoveAt(fadingOutIndex);
            _fadingOutTotalTime.RemoveAt(fadingOutIndex);
        }

        // Stop followed by Play restarts the track from the beginning, even when the requested
        // track is the one already playing.
        _bufferedAudio[sound].Stop();
        _bufferedAudio[sound].Play();
        _bufferedAudio[sound].loop = loop;
        
        if (fadeIn)
        {
            _bufferedAudio[sound].volume = 0f;
            AddFadingIn(_bufferedAudio[sound], fadeTime);
        }
        else
        {
            _bufferedAudio[sound].volume = 1f;
        }
    }

    /// <summary>
    /// The source is added to the cache before any fade-in is registered, because Update finds a
    /// fading source's volume through GetSoundTypeBySource, which only sees cached sources.
    /// </summary>
    private void AddNewAudio(ESOUND_TYPE sound, bool loop, bool fadeIn)
    {
        var audio = this.gameObject.AddComponent<AudioSource>();
        // When the path does not load as an AudioClip, the as cast yields null and the source
        // plays silence.
        audio.clip = Resources.Load(_AUDIO_PATHS[sound]) as AudioClip;
        audio.loop = loop;
        _bufferedAudio.Add(sound, audio);
        audio.Play();

        if (fadeIn)
        {
            audio.volume = 0f;
            AddFadingIn(audio, DEFAULT_FADE_MUSIC_TIME);
        }
        else
        {
            audio.volume = _AUDIO_VOLUMES[sound];
        }
    }

    /// <summary>
    /// Stops the sound at once and drops its fade-in. Types that have no source yet are ignored.
    /// </summary>
    public void Stop(ESOUND_TYPE sound)
    {
        if (_bufferedAudio.ContainsKey(sound))
        {
            _bufferedAudio[sound].Stop();
            RemoveFadingIn(_bufferedAudio[sound]);
        }
    }

    /// <summary>
    /// Destroys every AudioSource component and clears all fade state, so the next Play of any type
    /// loads its clip again.
    /// </summary>
    public void StopAll()
    {
        StopDelayCoroutines();
        foreach (var audio in _bufferedAudio)
        {
            Destroy(audio.Value);
        }
        _bufferedAudio.Clear();
        _fadingInClips.Clear();
        _fadingOutClips.Clear();
        _fadingInCurrentTime.Clear();
        _fadingOutCurrentTime.Clear();
        _fadingInTotalTime.Clear();
        _fadingOutTotalTime.Clear();
    }

    private void StopDelayCoroutines()
    {
        for (int i = 0; i < _delayCoroutines.Count; i++)
        {
            // Null entries are skipped before StopCoroutine is called.
            if (_delayCoroutines[i] != null)
            {
                StopCoroutine(_delayCoroutines[i]);
            }
        }
        _delayCoroutines.Clear();
    }

    public void LowVolume(ESOUND_TYPE sound)
    {
        if (!_bufferedAudio.ContainsKey(sound))
        {
            return;
        }
        _bufferedAudio[sound].volume = _LOW_VOLUME;
        RemoveFadingIn(_bufferedAudio[sound]);
    }

    /// <summary>
    /// Restores the table volume and cancels any fade-in that would otherwise keep changing it.
    /// </summary>
    public void NormalVolume(ESOUND_TYPE sound)
    {
        if (!_bufferedAudio.ContainsKey(sound))
        {
            return;
        }
        _bufferedAudio[sound].volume = _AUDIO_VOLUMES[sound];
        RemoveFadingIn(_bufferedAudio[sound]);
    }

    /// <summary>
    /// A source already fading in starts again from 0 with the new fade time.
    /// </summary>
    private void AddFadingIn(AudioSource source, float fadeTime)
    {
        // Removing the source first keeps it in the list at most once, so Update never advances it
        // twice in one frame.
        RemoveFadingIn(source);
        _fadingInClips.Add(source);
        _fadingInCurrentTime.Add(0f);
        _fadingInTotalTime.Add(fadeTime);
    }

    /// <summary>
    /// The index from IndexOf is removed from all three fade-in lists together. Does nothing when
    /// the source is absent.
    /// </summary>
    private void RemoveFadingIn(AudioSource source)
    {
        var index = _fadingInClips.IndexOf(source);
        if (index >= 0)
        {
            _fadingInClips.RemoveAt(index);
            _fadingInCurrentTime.RemoveAt(index);
            _fadingInTotalTime.RemoveAt(index);
        }
    }

    /// <summary>
    /// Reverse lookup from a source to its type by a linear scan; null or uncached sources give
    /// NONE. Update calls it for every fading source on every frame.
    /// </summary>
    private ESOUND_TYPE GetSoundTypeBySource(AudioSource clip)
    {
        if (!_bufferedAudio.ContainsValue(clip))
        {
            return ESOUND_TYPE.NONE;
        }
        foreach (var source in _bufferedAudio)
        {
            if (source.Value == clip)
            {
                return source.Key;
            }
        }
        return ESOUND_TYPE.NONE;
    }

    /// <summary>
    /// Returns the cached source's isPlaying when one exists for the type. Otherwise the check
    /// falls through to the current music.
    /// </summary>
    public bool IsPlaying(ESOUND_TYPE sound)
    {
        foreach (var clip in _bufferedAudio)
        {
            if (clip.Key == sound)
            {
                return clip.Value.isPlaying;
            }
        }

        return _currentMusic != null && sound == GetSoundTypeBySource(_currentMusic) && _currentMusic.isPlaying;
    }
}
