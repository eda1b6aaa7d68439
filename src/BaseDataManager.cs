/*
 * Loads the game's data tables one after another in a coroutine. Each finished table raises
 * mCurrentLoadingStep, so progress can be shown against mCurrentLoadingMax. LoadFinish turns true
 * once the tables and saved game data are in. The load ends by switching to home music and
 * starting purchasing, so AudioManager and IAPManager instances must exist by then.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public enum LOAD_STEP
{
    LOAD_STEP_BASEDATA,
    LOAD_STEP_MAX,
}

public enum BASEDATA_STATE
{
}

public class BaseDataManager : MonoBehaviour 
{
    public int mCurrentLoadingStep;
    public int mCurrentLoadingMax;
    public string error;
    public UIFont mfont;

    LOAD_STEP mLoadStep;

    static BaseDataManager _BaseDataMgr;

    public BASEDATA_STATE mState;

    void Awake()
    {
        _BaseDataMgr = this;
        // A fixed total; InitAdvanceData makes twelve LoadBaseData calls, and each adds one to the
        // step.
        mCurrentLoadingMax = 14;
    }

	// Use this for initialization
	void Start () 
    {
        mCurrentLoadingStep = 0;
	}
	
    public void InitGame()
    {
        InitBaseData();
    }

    public void InitAdvance()
    {
        StartCoroutine(this.InitAdvanceData());
    }

    void OnDestroy()
    {
        _BaseDataMgr = null;
    }

    public static  BaseDataManager Instance
    {
        get { return _BaseDataMgr; }
    }

    /// <summary>
    /// Runs the proxy's synchronous Init, then waits one frame before counting the step, so
    /// progress moves by at most one table per frame.
    /// </summary>
    IEnumerator LoadBaseData<T>(FrontTemplateProxy<T> proxy, string classname, string filename)
    {
        proxy.Init(filename);
        yield return 1;

        mCurrentLoadingStep++;
    }
    
    void InitBaseData()
    {
        ProxyManager.Init();
    }

    IEnumerator InitAdvanceData()
    {
        mLoadStep = LOAD_STEP.LOAD_STEP_BASEDATA;
        // Resetting here lets a repeated InitAdvance count from zero again.
        mCurrentLoadingStep = 0;

        // Text set 0 is loaded first, and a frame passes before the word filter is set up.
        ExternalTextManager.GetSingleton().LoadBaseTextSet(0);
        yield return 1;
        BadWordFilter.Instance.Init();

        yield return StartCoroutine(LoadBaseData(ProxyManager.petTemplateProxy, "PetTemplate", "pet.xml"));
        // The base-value proxy is local; its result reaches ProxyManager.baseValue only after its
        // load has finished.
        BaseValueProxy bp = new BaseValueProxy();
        yield return StartCoroutine(LoadBaseData(bp, "BaseValue", "base_value.xml"));
        ProxyManager.baseValue = bp.GetBaseValue();

        yield return StartCoroutine(LoadBaseData(ProxyManager.itemTemplateProxy, "ItemTemplate", "item.xml"));
        yield return StartCoroutine(LoadBaseData(ProxyManager.item3DTemplateProxy, "Item3DTemplate", "item3D.xml"));
        yield return StartCoroutine(LoadBaseData(ProxyManager.missionTmeplateProxy, "MissionTemplate", "daily_mission.xml"));
        yield return StartCoroutine(LoadBaseData(ProxyManager.scenesTemplateProxy, "ScenesTemplate", "scene.xml"));
        yield return StartCoroutine(LoadBaseData(ProxyManager.shopTemplateProxy, "ShopTemplate", "shop.xml"));
        yield return StartCoroutine(LoadBaseData(ProxyManager.activityTemplateProxy, "ActivityTemplate", "activity.xml"));
        yield return StartCoroutine(LoadBaseData(ProxyManager.newbieTaskTemplateProxy, "NewbieTaskTemplate", "newbieTask.xml"));
        yield return StartCoroutine(LoadBaseData(ProxyManager.collectTemplateProxy, "CollectTemplate", "collection.xml"));
        yield return StartCoroutine(LoadBaseData(ProxyManager.mailTemplateProxy, "MailTemplate", "mail.xml"));
        yield return StartCoroutine(LoadBaseData(ProxyManager.dungeonTemplateProxy, "DungeonTemplate", "dungeon.xml"));
        ProxyManager.activityProxy.InitOnlineData();

        PlayerPrefManager.Instance.LoadGameData();
        // Set only after the saved game data is loaded, so LoadFinish cannot report true earlier.
        mLoadStep = LOAD_STEP.LOAD_STEP_MAX;

        AudioManager.Instance.ChangeBgMusic(BGMusicType.BGMusicType_Home);
        IAPManager.Instance.InitialPurchasing();
    }

    public bool LoadFinish
    {
        get { return mLoadStep == LOAD_STEP.LOAD_STEP_MAX; }
    }
}
