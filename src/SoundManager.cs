/*
 * Plays background music and pooled sound effects for the game through a single persistent
 * instance reached via Instance. Music is streamed from StreamingAssets: PlayBGMWithFade picks a
 * track, UpdateBGMusic fades the current one out, and StreamPlay loads the next and starts a
 * fade-in. The name fields _loadingMusicName and _currentMusicName are shared by these steps, so a
 * request made during a load or fade is honoured once that step ends. Sound effects are looked up
 * by trimmed name in a dictionary built in Start, then played on a fixed pool of AudioSources that
 * reuses or replaces channels. Start must run before any play or stop call, because the channels
 * and the dictionary are created there.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class SoundManager : MonoBehaviour
{
    public SoundClipList _backgroundMusicList;
    public SoundClipList _battleMusicList;
    public SoundClipList _peaceMusicList;
    public float _sfxVolume = 1.0f;
    public float _bgmVolume = 1.0f;
    public SoundClipList _soundClipList;
    Dictionary<string, SoundClip> _dictionarySoundClip;

    AudioSource _bgmSource;
    AudioSource[] _sfxChannel;
    /// <summary>
    /// Default pool size; Start lowers it on low-LOD devices before the channels are created.
    /// </summary>
    int _sfxChannelsNumber = 20;
    /// <summary>
    /// The object assigned as the singleton in Awake, reset to null when that object is destroyed.
    /// </summary>
    static SoundManager _instance = null;
    public static SoundManager Instance
    {
        get
        {
            return _instance;
        }
    }

    /// <summary>
    /// Static, so the music and effect switches are shared by every instance and keep their values
    /// across scene loads.
    /// </summary>
    public static bool _enableBGM = true;
    public bool EnableSFX
    {
        get
        {
            return _enableSFX;
        }
        set
        {
            _enableSFX = value;
        }
    }

    public static bool _enableSFX = true;
    /// <summary>
    /// Setting this to false stops the music at once. Setting it back to true replays the last
    /// requested track with a 0.1 second fade. Setting it to the value it already has only rewrites
    /// the flag.
    /// </summary>
    public bool EnableBGM
    {
        get
        {
            return _enableBGM;
        }
        set
        {
            //关闭bgm
            if (_enableBGM && (!value))
            {
                if ((_bgmSource) && (_bgmSource.isPlaying))
                {
                    _bgmSource.Stop();
                }
            }
            else if ((!_enableBGM) && (value))
            {
                if (_bgmSource && (_lastMusicName != null))
                {
                    PlayBGMWithFade(_lastMusicName, 0.1f);
                }
            }
            _enableBGM = value;
        }
    }

    /// <summary>
    /// Drops the AudioClip references held by the dictionary entries and the channels. The names
    /// stay in the dictionary.
    /// </summary>
    public void ClearSoundClipResource()
    {
        foreach (string key in _dictionarySoundClip.Keys)
        {
            SoundClip clip = _dictionarySoundClip[key];
            clip._clip = null;
        }

        for (int i = 0; i < _sfxChannelsNumber; i++)
        {
            _sfxChannel[i].clip = null;
        }
    }

    void Awake()
    {
        // The !_instance test also catches a Unity object that has been destroyed but is not yet
        // null.
        if (_instance == null || !_instance)
        {
            _instance = this;
        }

        DontDestroyOnLoad(this.transform.gameObject);
    }

    void Start()
    {
        // On devices at or below the low LOD threshold, the pool shrinks to the configured maximum
        // clip count.
        if (GameManager.Instance.LodLevel <= GameManager.Instance.LateGameConst.LowerDeviceLodLevel)
        {
            _sfxChannelsNumber = GameManager.Instance.LateGameConst.LowerDeviceMaxSoundClip;
        }
        _sfxChannel = new AudioSource[_sfxChannelsNumber];

        for (int i = 0; i < _sfxChannelsNumber; i++)
        {
            _sfxChannel[i] = gameObject.AddComponent(typeof(AudioSource)) as AudioSource;
            _sfxChannel[i].volume = _sfxVolume;
            // In Unity a lower priority value is more important, so music at 100 outranks effects
            // at their default of 128.
            _sfxChannel[i].priority = 128;
        }

        _bgmSource = gameObject.AddComponent(typeof(AudioSource)) as AudioSource;
        _bgmSource.loop = false;
        _bgmSource.volume = _bgmVolume;
        _bgmSource.playOnAwake = false;
        _bgmSource.priority = 100;

        BuildDictionary();
    }

    void OnDestroy()
    {
        _instance = null;
    }

    /// <summary>
    /// Keys are trimmed names, matching the trim in PlaySoundEffect. Entries with a null name are
    /// skipped. For a duplicate name, Add throws and the first entry is kept.
    /// </summary>
    void BuildDictionary()
    {
        _dictionarySoundClip = new Dictionary<string, SoundClip>();
        foreach (SoundClip clip in _soundClipList._soundList)
        {
            if (clip._name == null)
            {
                Debug.LogError("sound clip list");
                continue;
            }

            try
            {
                _dictionarySoundClip.Add(clip._name.Trim(), clip);
            }
            catch
            {
                Debug.LogError("Duplicated sound name: " + clip._name);
            }
        }
    }

    public void PlayBGM(string clipName, float fadeTime)
    {
        if (AppManager._isStageBuild)
        {
            Debug.Log("PlayBGM: [" + clipName + "]");
        }
        // Recorded even when music is off, so that turning EnableBGM back on resumes this request.
        _lastMusicName = clipName;
        if (clipName == null)
        {
            Debug.LogError("PlayBGM name is null");
            return;
        }

        if (_enableBGM)
        {
            PlayBGMWithFade(clipName, fadeTime);
        }
        else
        {
            // With music off, pending load state is cleared so the periodic recovery in
            // UpdateBGMusic does not restart anything.
            _bgmSource.clip = null;
            _loadingMusicName = null;
            _currentMusicName = null;
            _isLoadingBGMusic = false;
        }
    }

    public void StopBGM(float fadeTime)
    {
        if (_enableBGM)
        {
            StartCoroutine(StopBGMWithFade(fadeTime));
        }
    }

    IEnumerator StopBGMWithFade(float fadeTime)
    {
        // The name is captured so that, after the fade, the names are cleared only if no newer
        // request arrived in the meantime. If fadeTime is 0 or less, the loop is skipped and
        // playback stops immediately.
        string stoppingName = _loadingMusicName;
        if (_bgmSource.isPlaying)
        {
            float time = fadeTime;
            while (time > 0)
            {
                _bgmSource.volume = (time / fadeTime) * _bgmVolume;
                time -= Time.deltaTime;
                yield return null;
            }
            _bgmSource.Stop();
        }
        if (_loadingMusicName == stoppingName)
        {
            _loadingMusicName = null;
            _currentMusicName = null;
        }
    }

    /// <summary>
    /// The last name passed to PlayBGM, whether or not music was enabled.
    /// </summary>
    string _lastMusicName;
    /// <summary>
    /// The track most recently wanted; StreamPlay plays its result only if it still matches this.
    /// </summary>
    string _loadingMusicName;
    /// <summary>
    /// The track actually playing, used to ignore repeated requests for the same track.
    /// </summary>
    string _currentMusicName;
    bool _isLoadingBGMusic = false;
    enum FadeMode { None, FadeIn, FadeOut };
    FadeMode _fadeMode;
    float _fadeTime = 0;
    float _fadeTimer = 0;
    float _bgMusicFadeTime = 0;

    /// <summary>
    /// Set only when Update turned music off because the Tapjoy plugin opened, so music is restored
    /// only in that case.
    /// </summary>
    bool _closeMusicForTapjoy;

    void PlayBGMWithFade(string clipName, float fadeTime)
    {
        string name = null;
        SoundClipList musicList = null;
        // The names "battle" and "peace" pick a random entry from their lists. An empty list
        // leaves name null, so nothing happens.
        if (clipName.Equals("battle"))
        {
            musicList = _battleMusicList;
        }
        else if (clipName.Equals("peace"))
        {
            musicList = _peaceMusicList;
        }
        else
        {
            name = clipName;
        }

        if (musicList != null)
        {
            int num = musicList._soundList.Length;
            if (num > 0)
            {
                int index = Random.Range(0, num);
                name = musicList._soundList[index]._name;
            }
        }

        if (name == null)
            return;

        if (name == _currentMusicName)
        {
            return;
        }

        // Overwritten even while a load is running. That load will then skip Play because the
        // names differ, and the periodic check in UpdateBGMusic can stream this newest name.
        _loadingMusicName = name;
        //PET-2100 防止连续的切换bgm，某次播放的请求加载完成时，已经爆改为新的bgm请求
        if (_isLoadingBGMusic)
            return;

        // A playing track is faded out first; UpdateBGMusic starts the stream when the fade ends.
        if (_bgmSource.isPlaying)
        {
            _fadeMode = FadeMode.FadeOut;
            _fadeTime = fadeTime;
            _fadeTimer = 0;
        }
        else
        {
            StartCoroutine(StreamPlay(_loadingMusicName));
        }
    }

    IEnumerator StreamPlay(string musicName)
    {
        string filePath = Path.Combine(Application.streamingAssetsPath, musicName);
        if (!filePath.Contains("://"))
        {
            filePath = "file://" + filePath;
        }
        Debug.Log("[BG Music] " + Application.streamingAssetsPath + musicName);

        _currentMusicName = null;
        _isLoadingBGMusic = true;

        using (WWW www = new WWW(filePath))
        {
            // Streamed MPEG clip; the loop below polls readiness every 0.5 seconds.
            _bgmSource.clip = www.GetAudioClip(false,true, AudioType.MPEG);
            while (!_bgmSource.clip.isReadyToPlay)
            {
                if (!string.IsNullOrEmpty(www.error))
                {
                    // On a load error the flag is cleared so later requests and the recovery check
                    // can start a new load.
                    _isLoadingBGMusic = false;
                    yield break;
                }

                yield return new WaitForSeconds(0.5f);
            }
            _isLoadingBGMusic = false;
            if ((_loadingMusicName == musicName) && _enableBGM)
            {
                _bgmSource.Play();
                _currentMusicName = musicName;
                // The fade-in reuses _fadeTime, the value set by the most recent fade-out.
                _fadeMode = FadeMode.FadeIn;
                _fadeTimer = 0;
            }
        }
    }

    public void StopSoundEffect(string name)
    {
        SoundClip clip = _dictionarySoundClip[name];
        if (clip == null)
        {
            Debug.LogError("StopSoundEffect clip is null");
        }
        else
        {
            StopSoundEffect(clip);
        }
    }

    void StopSoundEffect(SoundClip audioToStop)
    {
        for (int i = 0; i < _sfxChannelsNumber; i++)
        {
            if (_sfxChannel[i].clip == audioToStop.Clip)
            {
                _sfxChannel[i].Stop();
            }
        }
    }
    
    public AudioSource PlaySoundEffect(string name, Vector3 pos)
    {
        float rate = 1.0f;
        if (CombatController.Instance != null)
        {
            Vector3 camPos = Camera.main.gameObject.transform.position;
            camPos.y = 0;
            pos.y = 0;
            var dis = Vector3.Distance(camPos, pos);
            // Volume falls off with ground-plane distance from the camera. At 15 units or less it
            // is 1; at 20 it is 0.5; from 22 onward it is clamped to 0.3.
            rate = 1.0f - (dis - 15.0f) * 0.1f;
            if (rate < 0.3f)
            {
                rate = 0.3f;
            }
            else if (rate > 1.0f)
            {
                rate = 1.0f;
            }

            if (CombatController.Instance.IsDragonLevel())
            {
                rate = 1.0f;
            }
         }
        return PlaySoundEffect(name, false, rate, false);
    }

    public AudioSource PlaySoundEffect(string name)
    {
        return PlaySoundEffect(name, false, 1.0f, false);
    }

    public AudioSource PlaySoundEffect(string name, bool loop)
    {
        return PlaySoundEffect(name, loop, 1.0f, false);
    }

    public AudioSource PlaySoundEffectForceReplay(string name)
    {
        return PlaySoundEffect(name, false, 1.0f, true);
    }

    public AudioSource PlaySoundEffect(string name, bool loop, float volume, bool isForceReplay)
    {
        if (!_enableSFX)
            return null;

        if (name == null)
        {
            Debug.LogError("PlaySoundEffect name is null");
            return null;
        }

        name = name.Trim();
        if (!_dictionarySoundClip.ContainsKey(name))
        {
            Debug.LogError("PlaySoundEffect can not found name: " + name);
            return null;
        }

        SoundClip clip = _dictionarySoundClip[name];
        // Plays with about a _rate percent chance. For example, with a rate of 30, rand 0–30
        // plays, which is 31 out of 100.
        if (clip._rate != 100)
        {
            int rand = UnityEngine.Random.Range(0, 100);
            if (rand > clip._rate)
                return null;
        }

        return PlaySoundEffect(clip, loop, volume, isForceReplay);
    }

    private AudioSource PlaySoundEffect(SoundClip soundClip, bool loop, float volume, bool isForceReplay)
    {
        if ((_enableSFX) && (soundClip.Clip))
        {
            int i = 0, level = 0;
            // First pass reuses a channel that already holds a clip with the same name. A reused
            // channel keeps its earlier loop setting.
            for (i = 0; i < _sfxChannelsNumber; i++)
            {
                if (_sfxChannel[i].clip == null)
                    continue;

                if (_sfxChannel[i].clip.name == soundClip.Clip.name)
                {
                    // When _repeate is 0, only one copy plays. A channel that is still playing is
                    // returned without a restart, unless a replay is forced.
                    if (soundClip._repeate == 0)
                    {
                        if (!_sfxChannel[i].isPlaying || isForceReplay)
                        {
                            _sfxChannel[i].volume = volume;
                            _sfxChannel[i].Play();
                        }
                        return _sfxChannel[i];
                    }
                    else
                    {
                        // For repeatable clips, only an idle channel is reused. If every matching
                        // channel is busy, the second pass gives the sound another channel, so
                        // copies overlap.
                        if (!_sfxChannel[i].isPlaying)
                        {
                            _sfxChannel[i].volume = volume;
                            _sfxChannel[i].Play();
                            return _sfxChannel[i];
                        }
                    }
                }
            }

            i = 0;
            for (; i < _sfxChannelsNumber; ++i)
            {
                //优先找第一个可用的通道，如果没有，就直接选择一个优先级最低的替换
                if (!_sfxChannel[i].isPlaying || isForceReplay)
                {
                    _sfxChannel[i].clip = soundClip.Clip;
                    _sfxChannel[i].loop = loop;
                    _sfxChannel[i].priority = soundClip._priority;
                    _sfxChannel[i].volume = volume;
                    _sfxChannel[i].Play();
                    return _sfxChannel[i];
                }
                else
                {
                    // Tracks the busy channel with the largest priority value, which is the least
                    // important in Unity; ties keep the earlier index.
                    if (_sfxChannel[level].priority < _sfxChannel[i].priority)
                    {
                        level = i;
                    }
                }
            }
            if (i == _sfxChannelsNumber)
            {
                // Every channel is busy, so the least important one is cut off and reassigned.
                _sfxChannel[level].Stop();

                _sfxChannel[level].clip = soundClip.Clip;
                _sfxChannel[level].loop = loop;
                _sfxChannel[level].priority = soundClip._priority;
                _sfxChannel[level].volume = volume;
                _sfxChannel[level].Play();
                return _sfxChannel[level];
            }
        }

        return null;
    }

    void Update()
    {
        if (PluginManager.Instance != null)
        {
            // When the Tapjoy plugin opens, music is muted and the reason is remembered; it is
            // restored once the plugin closes.
            if (PluginManager.Instance.IsTapJoyOpen() && EnableBGM)
            {
                EnableBGM = false;
                _closeMusicForTapjoy = true;
            }

            if (_closeMusicForTapjoy && !PluginManager.Instance.IsTapJoyOpen() && !EnableBGM)
            {
                EnableBGM = true;
                _closeMusicForTapjoy = false;
            }
        }

        UpdateBGMusic();
    }

    void UpdateBGMusic()
    {
        if (_fadeMode == FadeMode.FadeOut)
        {
            _fadeTimer += Time.deltaTime;
            // Linear fade. With _fadeTime 2, volume is 0.75 × _bgmVolume after 0.5 seconds.
            _bgmSource.volume = (1 - (_fadeTimer / _fadeTime)) * _bgmVolume;
            if (_fadeTimer >= _fadeTime)
            {
                _fadeMode = FadeMode.None;
                _fadeTimer = 0;
                _bgmSource.Stop();
                // The finished clip is destroyed to release its memory before the pending track is
                // streamed.
                Destroy(_bgmSource.clip);
                _bgmSource.clip = null;
                if (_loadingMusicName != null)
                {
                    StartCoroutine(StreamPlay(_loadingMusicName));
                }
            }
        }
        else if (_fadeMode == FadeMode.FadeIn)
        {
            _fadeTimer += Time.deltaTime;
            _bgmSource.volume = (_fadeTimer / _fadeTime) * _bgmVolume;
            if (_fadeTimer >= _fadeTime)
            {
                _fadeMode = FadeMode.None;
                _fadeTimer = 0;
            }
        }
        else
        {
            // The floor of the real time is a multiple of 5 for one whole second in every five, so
            // the check runs every frame of that second. Once StreamPlay starts, _isLoadingBGMusic
            // blocks further repeats.
            if ((Mathf.FloorToInt(Time.realtimeSinceStartup) % 5 == 0) && (_enableBGM) && (_loadingMusicName != null) && (!_isLoadingBGMusic))
            {
                //音乐应该在播放，但是没有播放 一般情况下是因为bug导致的。强制恢复正常
                if (!_bgmSource.isPlaying)
                {
                    _bgmSource.Stop();
                    _bgmSource.volume = 0;
                    Destroy(_bgmSource.clip);
                    _bgmSource.clip = null;

                    StartCoroutine(StreamPlay(_loadingMusicName));
                }
            }
        }
    }
}
