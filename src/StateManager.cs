using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using System.Runtime.InteropServices;

public class StateManager : MonoBehaviour
{
    private static StateManager _instance = null;
    private GameObject mGO;

    private Dictionary<GAME_STATE, BasicState> mStateList;

    private BasicState mCurrentState;
    private BasicState mPreviousState;

    private BasicState mNextState;

    public int FpsLimit = 45;
    private string fpstext = string.Empty;

    [HideInInspector]
    private bool ApplicationPause = false;
    
    public GAME_STATE mTargetState = GAME_STATE.GAME_STATE_MAX;

    [DllImport("__Internal")]
    extern private static string GetIphoneUUID();

	public int qualityLevel = 3;
	public bool openGuide = false;

	public bool fakeTime = false;

	public static string RemoteAddress = "game.example:8080/game_service/spirit";
    public GuideType startGuide = GuideType.GUIDE_TYPE_BASIC;
    
	public static StateManager Instance
	{
		get
		{
			return _instance;
		}
	}

    public static StateManager GetSingleton() {
        return _instance;
    }

    private int fps = 0;
    private float time = 0;
    private string _uuid;
    public string UUID() {
        return _uuid;
    }

    void Awake()
    {
		qualityLevel = 5;
		Screen.sleepTimeout = SleepTimeout.NeverSleep;

        if (_instance == null)
        {
            _instance = this;

            mGO = this.gameObject;

            mStateList = new Dictionary<GAME_STATE, BasicState>();

            mStateList.Add(GAME_STATE.GAME_STATE_LOGO, new StateLogo());
            mStateList.Add(GAME_STATE.GAME_STATE_TOWN, new StateTown());
            mStateList.Add(GAME_STATE.GAME_STATE_GAME, new StateGame());
            mStateList.Add(GAME_STATE.GAME_STATE_LOADING, new StateLoading());
            mStateList.Add(GAME_STATE.GAME_STATE_RESET, new StateReset());
            mStateList.Add(GAME_STATE.GAME_STATE_DUNGEON, new StateDungeon());
            
            GameManager manager = new GameManager();
             
            ((Behaviour)((BaseDataManager)mGO.AddComponent(typeof(BaseDataManager)))).enabled = true;
            ((Behaviour)((ScenseManager)mGO.AddComponent(typeof(ScenseManager)))).enabled = true;
			((Behaviour)((PlayerPrefManager)mGO.AddComponent(typeof(PlayerPrefManager)))).enabled = true;
			((Behaviour)((TimeManager)mGO.AddComponent(typeof(TimeManager)))).enabled = true;
			((Behaviour)((PoolManager)mGO.AddComponent(typeof(PoolManager)))).enabled = true;

			SetNextState(GAME_STATE.GAME_STATE_LOGO);
        }

		SetGameQuality ();

		GuideDefine.OpenGuide = openGuide;
    }

	public void SetGameQuality()
	{
		
		int processcount = 0;
		
		if (SystemInfo.processorCount < 2)
		{
			processcount = 0;
		}
		else
		if (SystemInfo.processorCount < 4)
		{
			processcount = 1;
				}
		else
		if (SystemInfo.processorCount < 8)
				{
			processcount = 2;
				}
				else
				{
			processcount = 2;
				}
		
		int memory = 0;
		
		if (SystemInfo.systemMemorySize <= 1024)
		{
			memory = 0;
		}
		else
		if (SystemInfo.systemMemorySize <= 1536)
		{
			memory = 1;
				}
				else
				{
			memory = 2;
				}
				
				
		int gpumemory = 0;
		if (SystemInfo.graphicsMemorySize <= 512)
					{
			gpumemory = 1;
						} else
		if (SystemInfo.graphicsMemorySize <= 1536)
		{
			gpumemory = 2;
						}
						else
						{
			gpumemory = 2;
						}
		
		qualityLevel = Mathf.Min(processcount, memory);
		qualityLevel = Mathf.Min(gpumemory, qualityLevel);
	}
    // Use this for initialization
    void Start()
    {
		JPush.JPushBinding.clearLocalNotifications();
		_uuid = SystemInfo.deviceUniqueIdentifier;
        NetManager.Instance.CreateChannel(0);
		NetManager.Instance.SetRemote (0,RemoteAddress);
    }

    // Update is called once per frame
    void Update()
    {
		time += Time.deltaTime;
		fps++;
		if (time>1.0f)
		{
			time = 0;
			fpstext = "FPS: " + fps.ToString();
			fps = 0;
        }
        if (mCurrentState != null)
        {
            mCurrentState.Update();
        }
        if(mNextState != null)
        {
            if(mCurrentState != null)
                 mCurrentState.EndState();
            mPreviousState = mCurrentState;
            mCurrentState = mNextState;
            mNextState = null;
            mCurrentState.StartState();
        }
        else {
            if (CurrentState.State !=  GAME_STATE.GAME_STATE_LOGO &&Time.frameCount % 3000 == 0) 
			{
	             GC.Collect();
			}
        }

		if(Input.GetKeyUp(KeyCode.Escape))
		{
			if(mCurrentState != null && mCurrentState.State != GAME_STATE.GAME_STATE_LOGO)
			{
				if( UICamera.locktouchObj != null )
				{
					UICamera.PauseSetTouch( true );
				}
				Utility.PopConfirm(Utility.GetString(168), string.Empty, true, OnQuitConfirm, OnQuitCancel);
			}
		}
		NetManager.Instance.ProcessRecvData();

    }

	void OnQuitCancel()
	{
		UICamera.PauseSetTouch( false );
	}
	void OnQuitConfirm()
	{
		UICamera.PauseSetTouch( false );
		Application.Quit();
	}

    public void SetNextState(GAME_STATE state, GAME_STATE targetState = GAME_STATE.GAME_STATE_MAX)
    {
        if (mCurrentState != null && mCurrentState.State == state)
        {
            return;
        }
        mNextState = mStateList[state];
        mTargetState = targetState;
    }

    public void EndCurrentState()
    {
        if (mCurrentState != null)
        {
            mCurrentState.EndState();
        }
    }

    public BasicState CurrentState
    {
        get
        {
            return mCurrentState;
        }
    }

    public GAME_STATE GetPrevGAMESTATE()
    {
        if (mPreviousState == null)
        {
            return GAME_STATE.GAME_STATE_MAX;
        }
        return mPreviousState.State;
    }

    public GAME_STATE GetCurrentGAMESTATE()
    {
        if (mCurrentState == null)
        {
            return GAME_STATE.GAME_STATE_MAX;
        }
        return mCurrentState.State;
    }

    void OnApplicationQuit()
    {
        NetManager.Instance.Free();
    }

    void OnApplicationFocus(bool isFocus)
    {
        if (mCurrentState == null)
        {
            return;
        }

        if (GetCurrentGAMESTATE() == GAME_STATE.GAME_STATE_LOGO)
        {
            return;
        }

        if (isFocus)
        {
#if UNITY_ANDROID
            ResetLayout();
#endif
            JPush.JPushBinding.clearLocalNotifications();
            ApplicationPause = false;
            UnityUtil.DelayTimeCall(1, this, delegate {
                MessageDispatcher.PostMessage(RSMessageType.APPLICATION_RESUME);
			});
		}
		else
		{

			JPush.JPushBinding.addLocalNotification(0, Utility.GetString(464), Utility.GetString(463), (int)Utility.GetCurrentServerTime(), 60 * 60 * 3, null);

			JPush.JPushBinding.addLocalNotification(0, Utility.GetString(462), Utility.GetString(461), (int)Utility.GetCurrentServerTime(), 60 * 60 * 24, null);
			JPush.JPushBinding.addLocalNotification(0, Utility.GetString(462), Utility.GetString(461), (int)Utility.GetCurrentServerTime(), 60 * 60 * 48, null);
			JPush.JPushBinding.addLocalNotification(0, Utility.GetString(462), Utility.GetString(461), (int)Utility.GetCurrentServerTime(), 60 * 60 * 72, null);
			JPush.JPushBinding.addLocalNotification(0, Utility.GetString(462), Utility.GetString(461), (int)Utility.GetCurrentServerTime(), 60 * 60 * 96, null);
			MessageDispatcher.PostMessage(RSMessageType.APPLICATION_PAUSE);
			ApplicationPause = true;
		}
    }
    private void ResetLayout()
    {
        using (AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.example.reddragon.UnityPluginActivity"))
        {
            using (AndroidJavaObject currentActivity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                currentActivity.Call("setLayoutParams");
            }
        }
    }

    public void ResetFPS(bool useDefault, int val)
    {
        Application.targetFrameRate = FpsLimit;
    }
    void OnDestroy()
    {
        _instance = null;
    }

    public void RecoverUser()
	{
		Instance.SetNextState (GAME_STATE.GAME_STATE_LOADING, GAME_STATE.GAME_STATE_RESET);
	}
}
