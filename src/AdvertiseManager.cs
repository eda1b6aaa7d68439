/*
 * Manages rewarded video ads through the admob plugin and turns its callbacks into a single reward
 * flow. FBRewardVideo wraps the shared admob.Admob instance: it loads a video, tracks load status
 * and expires a loaded video after a countdown, and forwards open, close and reward callbacks as
 * events tagged with its index. AdvertiseManager builds these wrappers from placementIds, checks
 * game conditions and readiness before showing, and pays out through ProxyManager.adProxy. Payment
 * happens only once both the close callback and the reward callback have arrived, in either order,
 * tracked by the shared state field.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

public enum AD_PLATFORM
{
    FACEBOOK,
    IRONSOURCE,
}

public enum FbLoadStatu
{
    Unload,
    Loading,
    Loaded,
}

/// <summary>
/// Wraps one rewarded-video slot. Its mark list names the ad marks it may serve. Its status moves
/// from Unload to Loading in LoadAd, from Loading to Loaded on onAdLoaded, and back to Unload on
/// open, on load failure or when the dispose countdown ends.
/// </summary>
internal class FBRewardVideo
{
    public admob.Admob rewardVideoAd;

    private string placementId;
    private GameObject registObj;
    private Action<int> OpenEvent;
    private Action<int> FailEvent;
    private Action<int> CloseEvent;
    private Action CompletEvent;
    private int index;

    public FbLoadStatu mFbLoadStatu;
    private long timeLeft;
    public string placementName;
    private List<string> marks;

    /// <summary>
    /// Countdown until a loaded video is treated as expired. It stays 0 until onAdLoaded sets it,
    /// and ShowAd clears it again.
    /// </summary>
    private long disposeTimeLeft = 0 * (1000 * 60);

    public FBRewardVideo(string _placementId, GameObject _registObj, Action<int> openEvent, Action<int> failEvent, Action<int> closeEvent,Action completEvent
        , int _index)
    {
        placementId = _placementId;
        registObj = _registObj;
        OpenEvent = openEvent;
        FailEvent = failEvent;
        CloseEvent = closeEvent;
        CompletEvent = completEvent;
        index = _index;
        marks = new List<string>();

        mFbLoadStatu = FbLoadStatu.Unload;

        Init();
    }

    /// <summary>
    /// Registered with TimeManager only while a loaded video waits to be shown. Once the countdown
    /// reaches zero, the slot returns to Unload, the callback unregisters itself and "AdDispose" is
    /// sent with placementName, so the video must be loaded again before IsValid can pass.
    /// </summary>
    void UpdateCD(long timeDelta)
    {
        disposeTimeLeft -= timeDelta;
        if (disposeTimeLeft <= 0)
        {
            disposeTimeLeft = 0;
            mFbLoadStatu = FbLoadStatu.Unload;
            TimeManager.Instance.RemoveTimeEvent(UpdateCD);

            GameManager.GetSingleton().SendNotification("AdDispose", placementName);
        }
    }

    public void AddMark(string mark)
    {
        marks.Add(mark);
    }

    public bool HasMark(string mark)
    {
        for (int i = 0; i < marks.Count; i++)
        {
            if (marks[i] == mark)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// A slot can serve a mark only if the ad object exists, timeLeft is zero, the status is Loaded
    /// and the mark is in its list. Any one failing check makes it unusable.
    /// </summary>
    public bool IsValid(string mark)
    {
        if (rewardVideoAd == null)
            return false;
        if (timeLeft != 0)
            return false;

        if (mFbLoadStatu != FbLoadStatu.Loaded)
        {
            return false;
        }

        if (HasMark(mark) == false)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Called from the constructor. It attaches a handler to the shared admob.Admob instance and
    /// starts the first load, so every FBRewardVideo created adds one more handler to that same
    /// instance.
    /// </summary>
    public void Init()
    {
        rewardVideoAd = admob.Admob.Instance();

        rewardVideoAd.rewardedVideoEventHandler += delegate (string eventName, string msg)
        {
            switch (eventName)
            {
                case "adViewWillDismissScreen":
                    break;
                // CloseEvent runs before the reload. This works because onAdOpened has already set
                // the status to Unload, so the LoadAd guard lets the new load through.
                case "onAdClosed":
                    {
                          CloseEvent(index);
                          LoadAd();    // load one more rewardVidoe           
                    }
                    break;
                case "onAdFailedToLoad":
                    mFbLoadStatu = FbLoadStatu.Unload;
                    break;
                case "onAdLeftApplication":
                    break;
                case "onAdLoaded":
                    mFbLoadStatu = FbLoadStatu.Loaded;
                    // 30*60*1000 = 1,800,000, which is 30 minutes when TimeManager passes
                    // timeDelta in milliseconds.
                    disposeTimeLeft = 30*60*1000;
                    TimeManager.Instance.PushTimeEvent(UpdateCD);
                    break;
                case "onAdOpened":
                    {
                        OpenEvent(index);
                        // Resetting to Unload here lets the reload on onAdClosed pass LoadAd's
                        // guard.
                        mFbLoadStatu = FbLoadStatu.Unload;
                    }
                    break;
                case "onRewarded":
                  CompletEvent();
                  break;
                case "onRewardedVideoCompleted":
                  break;
                case "onRewardedVideoStarted":
                    break;

            }
        };

        mFbLoadStatu = FbLoadStatu.Unload;
        LoadVideo();
        // Loading is set after the call because LoadVideo does not check or change the status
        // itself.
        mFbLoadStatu = FbLoadStatu.Loading;
    }


    /// <summary>
    /// After 10 seconds, ReLoad forces the status to Unload and loads again, so a slot stuck in
    /// Loading can recover. The delay is hosted on AdvertiseManager.Instance.
    /// </summary>
    public void DelayLoad()
    {
        UnityUtil.DelayTimeCall(10f, AdvertiseManager.Instance, ReLoad);
    }
    void ReLoad()
    {
        mFbLoadStatu = FbLoadStatu.Unload;
        LoadAd();
    }

    void LoadVideo()
    {
        // Random.Range with int bounds excludes the maximum, so with four ids the index is 0 to 3.
        rewardVideoAd.loadRewardedVideo(AdvertiseManager.Instance.admobIds[UnityEngine.Random.Range(0, AdvertiseManager.Instance.admobIds.Length)]);
    }

    /// <summary>
    /// Only an Unload slot starts a load, so repeated calls while Loading or Loaded do nothing.
    /// </summary>
    public void LoadAd()
    {
        if (mFbLoadStatu != FbLoadStatu.Unload)
        {
            return;
        }
        mFbLoadStatu = FbLoadStatu.Loading;
        LoadVideo();
    }

    /// <summary>
    /// Stops the expiry countdown before showing, so the video cannot be disposed while it is on
    /// screen.
    /// </summary>
    public void ShowAd()
    {
        disposeTimeLeft = 0;
        TimeManager.Instance.RemoveTimeEvent(UpdateCD);
        rewardVideoAd.showRewardedVideo();
    }
}

public class AdvertiseManager : MonoBehaviour
{
    public string[] admobIds = {
        "YOUR_ADMOB_REWARDED_UNIT_ID_1",
        "YOUR_ADMOB_REWARDED_UNIT_ID_2",
        "YOUR_ADMOB_REWARDED_UNIT_ID_3",
        "YOUR_ADMOB_REWARDED_UNIT_ID_4",
    };

    /// <summary>
    /// Each entry is a comma-separated list. The first field is passed as the slot's placement id,
    /// the second becomes placementName, and every field from the second onward becomes a mark. The
    /// single entry here yields one slot with index 0 and seven marks.
    /// </summary>
    private string[] placementIds =
    {
        string.Format("{0},{1},{2},{3},{4},{5},{6},{7}","YOUR_ADMOB_REWARDED_UNIT_ID_1", "MainReward","PowerRecover","DoubleDailyMissionCoin",
        "Continue","DoublePassCoin","FirstBoost","RetryBoost"),
    };

    static AdvertiseManager _instance = null;
    string appID = "YOUR_ADMOB_APP_ID";
    int state = 0;   // 0: watting for open, 1: rv closed, 2: reward completed, 3: open failed onAdFailedToOpenFullScreenContent,
    int mediaState = 0;
    AD_PLATFORM curPlatform;
    public StringBuilder meventname;
    /// <summary>
    /// Index of the slot currently on screen, or -1 when none is. OpenEvent sets it, and a matching
    /// CloseEvent clears it.
    /// </summary>
    int curMediaPlayer = -1;
    string curPlacement = null;
    /// <summary>
    /// ShowRewardAd records the requested mark here. OpenEvent moves it into curPlacement, which
    /// GetReward reports to analytics.
    /// </summary>
    string startPlacement = null;
    /// <summary>
    /// Set for one second after each show request by WaitPlay, so repeated taps in that window are
    /// ignored.
    /// </summary>
    bool isPlaying = false;
    List<FBRewardVideo> fbRewardVideos;
    const int MaxFBCount = 1;

    [DllImport("__Internal", EntryPoint = "AddPortralLock")]
    private static extern bool AddPortralLock(bool b);

    public static AdvertiseManager Instance
    {
        get
        {
            return _instance;
        }
    }


    /// <summary>
    /// _instance must be set before InitFacebookAd, because each FBRewardVideo's first LoadVideo
    /// reads AdvertiseManager.Instance.admobIds.
    /// </summary>
    void Start()
    {
        _instance = this;
        meventname = new StringBuilder();
        DontDestroyOnLoad(gameObject);
        admob.Admob.Instance().initSDK(appID);

        InitFacebookAd();
    }

    FBRewardVideo GetFBRewardVideo(string mark)
    {
        for (int i = 0; i < fbRewardVideos.Count; i++)
        {
            if (fbRewardVideos[i].HasMark(mark))
            {
                return fbRewardVideos[i];
            }
        }

        return null;
    }

    public void LoadFacebookAd(string mark)
    {
        FBRewardVideo video = GetFBRewardVideo(mark);
        if (video != null)
        {
            video.LoadAd();
        }
    }

    void OnApplicationPause(bool isPaused)
    {
    }

    #region rewardEvent
    void RewardedVideoAdOpenedEvent()
    {
        OpenEvent(2);
    }

    void RewardedVideoAdClosedEvent()
    {
        CloseEvent(2);
    }


    /// <summary>
    /// With no network, the reward is dropped after a popup and state returns to -1. Otherwise the
    /// completion is logged and payment is delayed by 0.3 seconds.
    /// </summary>
    void GetReward()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Utility.PopConfirm("Reward get failed, Please check your network", string.Empty, false);
            state = -1;
            return;
        }

        AnalyticsManager.Instance.NewDesignEvent(string.Format(GA_DesignEvent.WatchAdComplete, curPlacement));
        StartCoroutine(DelayGetReward());     
    }

    /// <summary>
    /// Pays through adProxy, then resets curPlacement and state to -1 so the next ad starts from a
    /// clean state.
    /// </summary>
    IEnumerator DelayGetReward()
    {
        yield return new WaitForSeconds(0.3f);

        ProxyManager.adProxy.ProcessRewardADFinish();

        curPlacement = null;
        state = -1;
    }

    void RewardedVideoAvailabilityChangedEvent(bool available)
    {

    }

    void RewardedVideoAdStartedEvent()
    {

    }
    void RewardedVideoAdEndedEvent()
    {

    }

    public void InitSdk(string sdk)
    {
        admob.Admob.Instance().initSDK(sdk);
    }

    /// <summary>
    /// Logs the start, then shows only if IsAdAvailable passes. That call also sets curPlatform.
    /// Only the FACEBOOK branch plays anything; IRONSOURCE does nothing. If the check fails, a
    /// popup is shown and "AdShowError" is sent.
    /// </summary>
    public void ShowRewardAd(string admark)
    {
        if (isPlaying)
            return;

        AnalyticsManager.Instance.NewDesignEvent(string.Format(GA_DesignEvent.WatchAdStart, admark));

        if (IsAdAvailable(admark, true))
        {
            AnalyticsManager.Instance.NewDesignEvent(GA_DesignEvent.WatchAdReady);
            startPlacement = admark;
            switch (curPlatform)
            {
                case AD_PLATFORM.FACEBOOK:
                    {
                        FBRewardVideoPlay(admark);
                    }
                    break;
                case AD_PLATFORM.IRONSOURCE:
                    {
                    }
                    break;

            }
            isPlaying = true;
            StartCoroutine(WaitPlay());
            ProxyManager.adProxy.GetAd(admark).ProcessPlay();
        }
        else
        {
            Utility.PopConfirm(Utility.GetString(497), string.Empty, false);
            GameManager.GetSingleton().SendNotification("AdShowError");
        }
    }

    IEnumerator WaitPlay()
    {
        yield return new WaitForSeconds(1.0f);
        isPlaying = false;
    }

    /// <summary>
    /// Readiness needs both adProxy's own availability for the placement and a Loaded slot that
    /// carries the mark. When a slot is found, curPlatform is set to FACEBOOK.
    /// </summary>
    public bool IsRewardReady(string placementName, bool pop = false)
    {
        if (ProxyManager.adProxy.GetAd(placementName).IsAvaliable() == false)
        {
            return false;
        }

        if (FBRewardVidoeReady(placementName))
        {
            curPlatform = AD_PLATFORM.FACEBOOK;
            return true;
        }

        return false;
    }

    public void AskAdvertise()
    {
        NetManager.Instance.SendData(0, PROTO_CODE.GET_AD_ID, new MsgGetAdUp().ToByte());
    }

    /// <summary>
    /// Offline always returns false. Some marks add a requirement on cottageProxy.Current, and
    /// RetryBoost also needs power and no continue ad. Marks not listed add no condition.
    /// </summary>
    public bool IsAdAvailable(string ad_mark, bool pop = false)
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            return false;
        }
        bool flag = true;

        switch (ad_mark)
        {
            case "MainReward":
                break;
            case "Continue":
                flag = ProxyManager.cottageProxy.Current >= 8;
                break;
            case "DoubleDailyMissionCoin":
                break;
            case "DoublePassCoin":
                flag = ProxyManager.cottageProxy.Current >= 1;
                break;
            case "PowerRecover":
                break;
            case "RetryBoost":
                flag = ProxyManager.cottageProxy.Current >= 11 && ProxyManager.playerProxy.HasEnoughPower(1, false) && !ProxyManager.adProxy.bContinueAd;
                break;
            case "FirstBoost":
                flag = ProxyManager.cottageProxy.Current >= 11;
                break;
        }

        // IsRewardReady runs first, so curPlatform may be updated even when the game condition
        // fails.
        return IsRewardReady(ad_mark, pop) && flag;
    }
    #endregion

    #region facebook
      void InitFacebookAd()
      {
          fbRewardVideos = new List<FBRewardVideo>();

          for (int i = 0; i < placementIds.Length; i++)
          {
              string[] placements = placementIds[i].Split(',');
              FBRewardVideo fbVideo = new FBRewardVideo(placements[0], gameObject, OpenEvent, FailEvent, CloseEvent, CompletEvent, i);
              fbVideo.placementName = placements[1];

              // Starting at 1 means placementName itself is also one of the slot's marks.
              for (int j = 1; j < placements.Length; j++)
              {
                  fbVideo.AddMark(placements[j]);
              }
              fbRewardVideos.Add(fbVideo);
          }
      }

      bool FBRewardVidoeReady(string mark)
      {
          for (int i = 0; i < fbRewardVideos.Count; i++)
          {
              if (fbRewardVideos[i].IsValid(mark))
              {
                  return true;
              }
          }

          return false;
      }

      // 全局只有一个fb rewardVideo在播放
      void FBRewardVideoPlay(string mark)
      {
          for (int i = 0; i < fbRewardVideos.Count; i++)
          {
              if (fbRewardVideos[i].IsValid(mark))
              {
                  fbRewardVideos[i].ShowAd();
                  break;
              }
          }
      }

      /// <summary>
      /// Starts a viewing: it takes over the pending placement, resets state to -1 and records
      /// which slot is playing.
      /// </summary>
      void OpenEvent(int media)
      {
          if (!string.IsNullOrEmpty(startPlacement))
          {
              curPlacement = startPlacement;
              startPlacement = null;
          }

          state = -1;
          curMediaPlayer = media;
      }

      /// <summary>
      /// Ignored unless the failure comes from the slot that is playing. Otherwise both placements
      /// are cleared, "AdShowError" is sent and state becomes 3.
      /// </summary>
      void FailEvent(int media)
      {
          if (curMediaPlayer != media)
          {
              return;
          }

          Utility.PopConfirm(string.Format("ADVERTISE CANNOT PLAY RIGHT NOW, PLEASE TRY LATER")
              , string.Empty, false);
          curPlacement = null;
          startPlacement = null;
          GameManager.GetSingleton().SendNotification("AdShowError");
          state = 3;
      }

      /// <summary>
      /// If the reward callback came first (state 2), this pays now. Otherwise it marks state 1 so
      /// CompletEvent pays later. Closes from other slots are ignored.
      /// </summary>
      void CloseEvent(int media)
      {
          if (curMediaPlayer != media)
          {
              return;
          }

          curMediaPlayer = -1;
          if (state == 2)
          {
              GetReward();
          }
          else
          {
              state = 1;
          }
      }

      /// <summary>
      /// The counterpart of CloseEvent. With state 1 the ad has already closed, so it pays now;
      /// otherwise it records 2 and waits for the close. It does not check which slot sent it.
      /// </summary>
      void CompletEvent()
      {
          if (state == 1)
          {
              GetReward();
          }
          else
          {
              state = 2;
          }
      }
      #endregion

    /// <summary>
    /// True from OpenEvent until the matching CloseEvent. This differs from the one-second
    /// isPlaying guard.
    /// </summary>
    public bool IsPlaying()
    {
        return curMediaPlayer > -1;
    }
}
