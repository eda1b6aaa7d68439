/*
 * Plays all of the game's audio from one object that persists across scenes. Background music goes
 * through the single mBgAudio source. Sound effects go to pooled GameAudioSingle (one-shot) and
 * GameAudioLoop (looping) components, which are cloned from prefabs and parented under this
 * object. Each pool is searched from its end for an idle entry before a new clone is made; when a
 * pool is over its limit, sorting by mLastPlayTime picks the idle entry to destroy. The
 * bBgmEnabled and bWavEnabled flags gate playback. Application pause and resume messages switch
 * both flags off and then back to the player's saved settings.
 */
using UnityEngine;
using System.Collections.Generic;
using Spine.Unity;

public enum BGMusicType
{
    BGMusicType_None,
    BGMusicType_Home,
    BGMusicType_Battle,
    BGMusicType_Story,
}

public class AudioManager : MonoBehaviour
{

        /// <summary>
        /// Set in Awake and cleared in OnDestroy; Instance and IsInitialized read it, so it stays
        /// null until this component has awoken.
        /// </summary>
        private static AudioManager instance;
  [SerializeField]
  public int mAudioSingleMaxCount = 10;
  [SerializeField]
  public int mAudioLoopMaxCount = 10;
  [SerializeField]
  public float mAutoDestroyTime = 300.0f;
  [SerializeField]
  public AudioSource mBgAudio;

  /// <summary>
  /// The clone must carry a GameAudioSingle component, because the GetComponent result is used
  /// without a null check.
  /// </summary>
  public GameObject mAudioPrefab;
  private List<GameAudioSingle> mAudioSingleList = null;

  public GameObject mAudioLoop;
  private List<GameAudioLoop> mAuidoLoopList = null;

  public AudioClip[] mAudioClips;
  public string test;
  //游戏进入到后台，声音控制标记
  private bool bBgmEnabled = true;
  /// <summary>
  /// When false, the play methods start no new sound effect and return 0.
  /// </summary>
  private bool bWavEnabled = true;

    [HideInInspector]
    public string curBgName = string.Empty;
    private Dictionary<string, AudioClip> mBgClipDic = null;

    //***************
    //class function
    //***************
    void Awake()
    {
        // A later AudioManager's Awake would replace this reference, and DontDestroyOnLoad keeps
        // both pools alive across scene loads.
        instance = this;
        mAudioSingleList = new List<GameAudioSingle>();
        mAuidoLoopList = new List<GameAudioLoop>();
        DontDestroyOnLoad(this.gameObject);
        // Ties pausing and resuming the application to muting and restoring audio through
        // PauseAudio.
        MessageDispatcher.AddObserver(ProcessApplicationPause, RSMessageType.APPLICATION_PAUSE);
        MessageDispatcher.AddObserver(ProcessApplicationResume, RSMessageType.APPLICATION_RESUME);
    }

    // Use this for initialization
    void Start () 
    {
        
    }

    void ProcessApplicationPause()
    {
        PauseAudio(true);
    }

    void ProcessApplicationResume()
    {
        // While an ad is playing, resume leaves audio muted; ShowBg makes the same check.
        if (AdvertiseManager.Instance != null && AdvertiseManager.Instance.IsPlaying())
            return;

        PauseAudio(false);
    }
    
    void OnDestroy()
    {
      instance = null;
    }

    static public bool IsInitialized()
    {
        return instance != null;
    }

  
    static public AudioManager Instance
    {
        get { return instance; }
        set { instance = value; }
    }

    //load music
    public void LoadBgMusic(string _bgname)
    {
        curBgName = string.Empty;
    }

    public void EnableBGM(bool bEnable)
    {
        bBgmEnabled = bEnable;
        // Muting by volume keeps the track running, and it also overwrites any ducked volume that
        // HideBg set.
        mBgAudio.volume = bBgmEnabled ? 1 : 0;
    }

    public bool IsBGMEnabled()
    {
      return bBgmEnabled;
    }

    /// <summary>
    /// Starts at BGMusicType_None, the enum's default value.
    /// </summary>
    private BGMusicType curBgMusic;
  
    public void ChangeBgMusic(BGMusicType _type)
    {
        // Asking for the current type again does nothing, so the track is not restarted. Because
        // the field starts at None, ChangeBgMusic(None) made before any other call also does
        // nothing.
        if (curBgMusic == _type)
        { 
          return;
        }
        // The old track stops before the switch, so None or an unlisted type leaves silence but is
        // still recorded as current.
        mBgAudio.Stop();
        switch (_type)
        {
            case BGMusicType.BGMusicType_Home:
                PlayBgm(SoundDefine.BG_HOME);
                break;
            case BGMusicType.BGMusicType_Battle:
                PlayBgm(SoundDefine.BG_BATTLE);
                break;
            case BGMusicType.BGMusicType_Story:
                PlayBgm(SoundDefine.BG_STORY);
                break;
            default:
                
                break;
        }
        curBgMusic = _type;
    }

    public void PlayBgm(string name)
    {
        // Loads from a Resources folder under Sound/. The as cast yields a null clip when the
        // asset is missing or is not audio.
        AudioClip clip = Resources.Load("Sound/" + name) as AudioClip;
        mBgAudio.clip = clip;
        mBgAudio.Play();
    }

    //execute wav function
    public void EnableWav(bool bEnable)
    {
        bWavEnabled = bEnable;

        // Mirrors the flag into NGUI's global sound volume, while the flag itself stops this class
        // from starting new effects.
        if (bEnable)
            NGUITools.soundVolume = 1f;
        else
            NGUITools.soundVolume = 0f;
    }

    public bool IsWavEnabled()
    {
      return bWavEnabled;
    }

    public SoundDevice CreateSoundDevice(Transform emitter, int count)
    {
        return CreateSoundDevice(emitter, 1, 1, count);
    }

    /// <summary>
    /// Builds a child of the emitter at its local origin that holds one SoundDevice and count
    /// AudioSources. Each source has no clip and the given volume and pitch, and is listed in
    /// device.mAuidoSource; a count of 0 gives a device with no sources.
    /// </summary>
    public SoundDevice CreateSoundDevice(Transform emitter, float volume, float pitch, int count)
    {
        GameObject soundDevice = new GameObject("SoundDevice_Dynamic");
        soundDevice.transform.parent = emitter;
        soundDevice.transform.localPosition = Vector3.zero;
        soundDevice.transform.localScale = Vector3.one;
        SoundDevice device = soundDevice.AddComponent(typeof(SoundDevice)) as SoundDevice;
        for (int i = 0; i < count; i++)
        {
            AudioSource source = soundDevice.AddComponent(typeof(AudioSource)) as AudioSource;
            source.clip = null;
            source.volume = volume;
            source.pitch = pitch;
            device.mAuidoSource.Add(source);
        }

        return device;
    }

    public SoundDevice CreateSoundDevice(Vector3 point)
    {
        return CreateSoundDevice(point, 1.0f, 1.0f);
    }
    /// <summary>
    /// Unlike the Transform overload, this object has no parent and stays at the world point, with
    /// one AudioSource added before the SoundDevice.
    /// </summary>
    public SoundDevice CreateSoundDevice(Vector3 point, float volume, float pitch)
    {
        GameObject soundDevice = new GameObject("SoundDevice_Static");
        soundDevice.transform.position = point;
        soundDevice.transform.localScale = Vector3.one;
        AudioSource source = soundDevice.AddComponent(typeof(AudioSource)) as AudioSource;
        source.clip = null;
        source.volume = volume;
        source.pitch = pitch;
        SoundDevice device = soundDevice.AddComponent(typeof(SoundDevice)) as SoundDevice;
        return device;
    }
    
    //play wav
    public float PlayWavByName(string name, bool bgLow = false)
    {
        // Throttles repeats. If an entry with the same name is still busy and started less than
        // 0.1 s of real time ago, the request is dropped. For example, calls at 5.00 s and 5.05 s
        // play only once.
        for (int i = mAudioSingleList.Count - 1; i >= 0; i--)
        {
            if (string.Compare(mAudioSingleList[i].mAudioName, name) == 0)
            {
                if (mAudioSingleList[i].IsEdle() == false)
                {
                    if (Time.realtimeSinceStartup - mAudioSingleList[i].mLastPlayTime < 0.1f)
                    {
                        return 0;
                    }
                }
            }
        }
        // Returns the clip length reported by the pooled entry, or 0 when nothing was started.
        return PlayWavOneShot(name, 0, bgLow);
    }
    public float PlayWav(AudioClip clip)
    {
        return PlayWavOneShot(clip);
    }
    public void PlayWavByName(string name, float delayTime, bool loop)
    {
        // Looping requests go to the loop pool, where delayTime is passed on as the loop's hide
        // time; one-shots use it as a start delay.
        if (loop)
        {
            PlayWavLoop(name, delayTime);
        }
        else
        {
            PlayWavOneShot(name, delayTime);
        }

    }

    public void StopWavByName(string name, bool bLast)
    {
        if (bLast)
        {
            // Sorting by mLastPlayTime in ascending order puts the most recently played loop last,
            // so the backward scan hides only that one.
            mAuidoLoopList.Sort(GameAudioLoopCompare);
        }
        for (int i = mAuidoLoopList.Count - 1; i >= 0; i--)
        {
            if (name.Equals(mAuidoLoopList[i].GetClipName()))
            {
                mAuidoLoopList[i].HideGameObject();

                // Without bLast, every loop playing this clip name is hidden.
                if (bLast)
                {
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Hides loops only; one-shot effects keep playing.
    /// </summary>
    public void StopAllWav()
    {
        for (int i = 0; i < mAuidoLoopList.Count; i++)
        {
            mAuidoLoopList[i].HideGameObject();
        }
    }

    /// <summary>
    /// Destroys every pooled clone, playing or not, and empties both lists, so later plays rebuild
    /// the pools from nothing.
    /// </summary>
    public void ClearUnusedAudioSource()
    {
        if (mAudioSingleList.Count > 0)
        {
            for (int i = mAudioSingleList.Count - 1; i >= 0; i--)
            {
                if (mAudioSingleList[i] != null)
                {
                    UnityEngine.Object.Destroy(mAudioSingleList[i].gameObject);
                }
            }
            mAudioSingleList.Clear();
        }

        if (mAuidoLoopList.Count > 0)
        {
            for (int i = mAuidoLoopList.Count - 1; i >= 0; i--)
            {
                UnityEngine.Object.Destroy(mAuidoLoopList[i].gameObject);
            }
            mAuidoLoopList.Clear();
        }
    }

    private float PlayWavOneShot(AudioClip clip)
    {
        if (this.IsWavEnabled() == false)
        {
            return 0;
        }

        if (string.IsNullOrEmpty(this.name))
        {
            return 0;
        }
        // Reuse comes first: the newest idle entry in the list takes the clip.
        for (int i = mAudioSingleList.Count - 1; i >= 0; i--)
        {
            if (mAudioSingleList[i].IsEdle())
            {
                mAudioSingleList[i].PlayWav(clip);
                return mAudioSingleList[i].GetClipLength();
            }
        }

        // Here bGrow true means the pool is over its limit. The call then returns 0 without
        // playing, unless the scan below frees an idle slot.
        bool bGrow = (mAudioSingleList.Count > mAudioSingleMaxCount);
        if (mAudioSingleList.Count > mAudioSingleMaxCount)
        {
            // After the ascending sort, scanning from the end removes the idle entry played most
            // recently.
            mAudioSingleList.Sort(GameAudioSingleCompare);
            for (int i = mAudioSingleList.Count - 1; i >= 0; i--)
            {
                if (mAudioSingleList[i].IsEdle())
                {
                    GameObject.Destroy(mAudioSingleList[i].gameObject);
                    mAudioSingleList.RemoveAt(i);
                    bGrow = false;
                    break;
                }
            }
        }

        if (bGrow)
        {
            return 0;
        }

        // Reached only when no idle entry was free and the pool is at or under its limit; the new
        // clone joins the pool for later reuse.
        GameObject go = GameObject.Instantiate(mAudioPrefab) as GameObject;
        go.SetActive(true);
        go.transform.SetParent(transform);
        GameAudioSingle audioSingle = go.GetComponent<GameAudioSingle>();
        audioSingle.PlayWav(clip);
        mAudioSingleList.Add(audioSingle);
        return audioSingle.GetClipLength();
    }

    private float PlayWavOneShot(string name, float delayTime, bool bgLow = false)
    {
        if (this.IsWavEnabled() == false)
        {
            return 0;
        }

        if (string.IsNullOrEmpty(name))
        {
            return 0;
        }
        // Same pooling as the clip overload, but the entry loads the clip by name and receives the
        // delay and the bgLow flag.
        for (int i = mAudioSingleList.Count - 1; i >= 0; i--)
        {
            if (mAudioSingleList[i].IsEdle())
            {
                mAudioSingleList[i].PlayWav(name, delayTime, bgLow);
                return mAudioSingleList[i].GetClipLength();
            }
        }

        bool bGrow = (mAudioSingleList.Count > mAudioSingleMaxCount);
        if (mAudioSingleList.Count > mAudioSingleMaxCount)
        {
            mAudioSingleList.Sort(GameAudioSingleCompare);
            for (int i = mAudioSingleList.Count - 1; i >= 0; i--)
            {
                if (mAudioSingleList[i].IsEdle())
                {
                    GameObject.Destroy(mAudioSingleList[i].gameObject);
                    mAudioSingleList.RemoveAt(i);
                    bGrow = false;
                    break;
                }
            }
        }

        if (bGrow)
        {
            return 0;
        }

        GameObject go = GameObject.Instantiate(mAudioPrefab) as GameObject;
        go.SetActive(true);
        go.transform.SetParent(transform);
        GameAudioSingle audioSingle = go.GetComponent<GameAudioSingle>();
        audioSingle.PlayWav(name, delayTime, bgLow);
        mAudioSingleList.Add(audioSingle);
        return audioSingle.GetClipLength();
    }

    private void PlayWavLoop(string name, float hideTime)
    {
        if (this.IsWavEnabled() == false)
        {
            return;
        }

        if (string.IsNullOrEmpty(name))
        {
            return;
        }

        // Reuses the newest idle loop before cloning a new one.
        for (int i = mAuidoLoopList.Count - 1; i >= 0; i--)
        {
            if (mAuidoLoopList[i].IsEdle())
            {
                mAuidoLoopList[i].PlayWav(name, hideTime);                
                return ;
            }
        }

        GameObject go = GameObject.Instantiate(mAudioLoop) as GameObject;
        go.SetActive(true);
        go.transform.SetParent(transform);
        GameAudioLoop audioSingle = go.GetComponent<GameAudioLoop>();
        audioSingle.PlayWav(name, hideTime);
        mAuidoLoopList.Add(audioSingle);
        // The trim runs after the add, so the list stays above mAudioLoopMaxCount when no loop is
        // idle.
        if (mAuidoLoopList.Count > mAudioLoopMaxCount)
        {
            mAuidoLoopList.Sort(GameAudioLoopCompare);
            for (int i = mAuidoLoopList.Count - 1; i >= 0; i--)
            {
                if (mAuidoLoopList[i].IsEdle())
                {
                    GameObject.Destroy(mAuidoLoopList[i].gameObject);
                    mAuidoLoopList.RemoveAt(i);
                    break;
                }
            }
        }
        return ;

    }

    /// <summary>
    /// Orders entries by mLastPlayTime in ascending order, with null entries first; equal times
    /// compare as 0, so their order after List.Sort is not fixed.
    /// </summary>
    private static int GameAudioSingleCompare(GameAudioSingle obj1, GameAudioSingle obj2)
    {
        int nReturnVal = 0;
        if (obj1 == null && obj2 == null)
        {
            return 0;
        }
        if (obj1 != null && obj2 == null)
        {
            return 1;
        }
        if (obj1 == null && obj2 != null)
        {
            return -1;
        }

        if (obj1.mLastPlayTime > obj2.mLastPlayTime)
        {
            nReturnVal = 1;
        }
        else if (obj1.mLastPlayTime < obj2.mLastPlayTime)
        {
            nReturnVal = -1;
        }
        return nReturnVal;
    }

    private static int GameAudioLoopCompare(GameAudioLoop obj1, GameAudioLoop obj2)
    {
        int nReturnVal = 0;
        if (obj1 == null && obj2 == null)
        {
            return 0;
        }
        if (obj1 != null && obj2 == null)
        {
            return 1;
        }
        if (obj1 == null && obj2 != null)
        {
            return -1;
        }

        if (obj1.mLastPlayTime > obj2.mLastPlayTime)
        {
            nReturnVal = 1;
        }
        else if (obj1.mLastPlayTime < obj2.mLastPlayTime)
        {
            nReturnVal = -1;
        }
        return nReturnVal;
    }


    //external interface
    public void SwitchBGM(bool bgmEnable)
    {
        EnableBGM(bgmEnable);
    }

    public void SwitchSFX(bool wavEnable)
    {
        EnableWav(wavEnable);
    }

    public void PauseBGMusic(bool _pause)
    {
    }

    public void PlayConfirm()
    {
        PlayWavByName(SoundDefine.BUTTON_CONFIRM);
    }

    public void PlayBack()
    {
        PlayWavByName(SoundDefine.BUTTON_BACK);
    }

    public void SetBgVolume(float vol)
    {
        mBgAudio.volume = vol;
    }

    public void HideBg()
    {
        // Ducks the music to 0.2, or keeps it at 0 when music is disabled.
        SetBgVolume(bBgmEnabled ? 0.2f : 0f);
        hideBgCount++;
    }

    public void ShowBg()
    {
        hideBgCount--;
        // Volume comes back only when the counter returns to zero. For example, two HideBg calls
        // followed by one ShowBg leave the music at 0.2.
        if(hideBgCount == 0)
        {
            if (AdvertiseManager.Instance != null && AdvertiseManager.Instance.IsPlaying())
                return;

            SetBgVolume(bBgmEnabled ? 1f : 0f);
        }
    }

    public void PauseAudio(bool pause)
    {
        Debug.Log("---------process bgpause -----" + pause);
        if (pause)
        {
            EnableBGM(false);
            EnableWav(false);
        }
        else
        {
            // Resume takes the saved music and effects choices from the player data, so
            // ProxyManager.playerProxy.player must be loaded by then.
            EnableBGM(ProxyManager.playerProxy.player.musicOn);

            EnableWav(ProxyManager.playerProxy.player.sfxOn);
        }
    }

    /// <summary>
    /// Raised by HideBg and lowered by ShowBg, so the two calls must be paired.
    /// </summary>
    public int hideBgCount;

}
