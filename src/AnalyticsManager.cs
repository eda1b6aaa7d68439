/*
 * Holds string constants used as GameAnalytics categories and event names, plus a singleton that
 * forwards calls to the GameAnalytics SDK. Names with placeholders such as "WatchAdStart:{0}" are
 * filled in by callers with string.Format, so one constant yields a separate event per ad mark,
 * level or item. The singleton is usable from its Start until OnDestroy; before and after that,
 * Instance is null.
 */
using UnityEngine;
using GameAnalyticsSDK;

public class AnalyticDefine
{

}

public class GA_Cart
{
    public const string Scense = "Scense";
    public const string Game = "Game";
}

public class GA_ItemType
{
    public const string CoinPack = "coinPack";
    public const string Continuity = "Continuity";
    public const string Boost = "boost";
    public const string Reward = "reward";
    public const string Purchase = "purchase";
    public const string AddStep = "AddStep";
    public const string UseBoost = "UseBoost";
    public const string PowerRecover = "PowerRecover";
}

public class GA_ItemId
{
    public const string Magic = "Magic";
    public const string VedioAd = "VedioAd";
    public const string GoldPack = "goldPack";
    public const string PowerRecover = "PowerRecover";
}

public class GA_ProgressionId
{
    public const string Level = "level";
    public const string DailyMission = "dailymission";
    public const string Guide = "guide";
    public const string Scense = "Scense";
}

/// <summary>
/// Colon-separated parts form the event hierarchy. For example, WatchAdStart formatted with
/// "Continue" gives "WatchAdStart:Continue".
/// </summary>
public class GA_DesignEvent
{
    public const string GetDailyMissionReward = "GetDailyMissionReward";
    public const string GetPetSkillUse = "GetPetSkillUse:{0}:{1}";
    public const string Item3dPut = "Item3dPut:{0}";
    public const string BoostUse = "BoostUse:{0}";
    public const string PayContinue = "PayContinue:{0}";
    public const string ItemUse = "ItemUse:{0}:{1}";
    public const string DailyMissionChange = "MissionChange:{0}";
    public const string PayOnCottage = "PayOnCottage:{0}";
    public const string GotoRate = "GotoRate";
    public const string QuickRestart = "QuickRestart:{0}";
    public const string QuickRestartClose = "QuickRestartClose:{0}";

    public const string WatchAdStart = "WatchAdStart:{0}";
    public const string WatchAdReady = "WatchAdReady";
    public const string WatchAdComplete = "WatchAdComplete:{0}";
    public const string WatchRewarded = "WatchRewarded:{0}";
    public const string ShareStart = "ShareStart";
    public const string ShareSuccess = "ShareSuccess";
    public const string EnterGame = "EnterGame";
    public const string StoryFinish = "StoryFinish";
    public const string StorySkip = "StorySkip";
    public const string SplashClick = "SplashClick";
    public const string FirstLoadingFinish = "FirstLoadingFinish";
}

public class GAResourceCurrency
{
    public const string Gold = "gold";
    public const string Power = "power";
    public const string Boost = "Boost";
}

public class AnalyticsManager : MonoBehaviour
{
    public bool bOpenGA;
    static AnalyticsManager _instance = null;
    string appsFlyerKey = "YOUR_APPSFLYER_DEV_KEY";

    public static AnalyticsManager Instance
    {
        get
        {
            return _instance;
        }
    }

    void Start()
    {
        _instance = this;
        DontDestroyOnLoad(gameObject);
    }

    void OnDestroy()
    {
        _instance = null;
    }

    public void NewBusnessEvnet(string currency, int amount, string itemType, string itemId, string cartType)
    {
        GameAnalytics.NewBusinessEvent(currency, amount, itemType, itemId, cartType);
    }

    public void NewBusnessEvnetGoogle(string currency, int amount, string itemType, string itemId, string cartType,string receipt,string signature)
    {
        GameAnalytics.NewBusinessEventGooglePlay(currency, amount, itemType, itemId, cartType,receipt,signature);
    }

    public void NewResourceEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
    {
        GameAnalytics.NewResourceEvent(flowType, currency, amount, itemType, itemId);
    }

    /// <summary>
    /// These overloads turn their int arguments into strings, so level 12 is sent as "12".
    /// </summary>
    public void NewProgressionEvent(GAProgressionStatus status, int param)
    {
        GameAnalytics.NewProgressionEvent(status, param.ToString());
    }

    public void NewProgressionEvent(GAProgressionStatus status, string progress, int param)
    {
        GameAnalytics.NewProgressionEvent(status, progress, param.ToString());
    }

    public void NewProgressionEvent(GAProgressionStatus status, string progress, int param1, int param2)
    {
        GameAnalytics.NewProgressionEvent(status, progress, param1.ToString(), param2.ToString());
    }

    public void NewDesignEvent(string eventName)
    {
        GameAnalytics.NewDesignEvent(eventName);
    }

    /// <summary>
    /// Uses the event name itself as a PlayerPrefs key. Once it is set, the event is never sent
    /// again for as long as that stored key exists. Save is called right away so the mark survives
    /// an abrupt exit.
    /// </summary>
    public void NewOnlyOnceDesignEvent(string eventName)
    {
        if (PlayerPrefs.HasKey(eventName))
            return;
        GameAnalytics.NewDesignEvent(eventName);
        PlayerPrefs.SetInt(eventName, 1);
        PlayerPrefs.Save();
    }

    public void NewDesignEvent(string eventName, float param)
    {
        GameAnalytics.NewDesignEvent(eventName, param);
    }
}
