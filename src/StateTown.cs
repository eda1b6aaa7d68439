/*
 * Home-town state. On the first entry, Create locks the screen to landscape, and Update then steps
 * through start-up, base and advanced data loading, and the as scene with its main panel. Later
 * entries skip the data steps and load the scene, main panel, home music and background directly.
 * Every entry clears panels, resets time scale and preloads two Facebook ads.
 */
using UnityEngine;
using System;

public enum ETownState
{
    E_EnterTwon,
    E_GameBaseDataLoading,
    E_GameAdvanceDataLoading,
    E_ReadyToTown,
}

public class StateTown : BasicState
{
    public static void SetStateCreated(bool flag)
    {
        mStateCreated = flag;
    }

    /// <summary>
    /// Static so it outlives this instance; StateReset clears it so the next entry loads data
    /// again.
    /// </summary>
    static bool mStateCreated = false;

    Vector3 mCurCameraPos = new Vector3(10.0f, 10.0f, -2.0f);


    // 进入小镇的状态
    ETownState mTownState = ETownState.E_EnterTwon;

    public override void Create()
    {
        mStateCreated = true;

        // Starts the Update step machine at the base-data step.
        mTownState = ETownState.E_GameBaseDataLoading;


        UIPanelManager.Instance.CloseUI("UIEntry",false);


        if (BgCamera.instance != null)
        {
            // Puts the background camera behind others; the logo state raised it to depth 1.
            BgCamera.instance.mCamera.depth = -1;

        }

        // AutoRotation with both portrait flags off lets the screen turn only between the two
        // landscape sides.
        Screen.orientation = ScreenOrientation.AutoRotation;

        Screen.autorotateToLandscapeLeft = true;
        Screen.autorotateToLandscapeRight = true;
        Screen.autorotateToPortrait = false;
        Screen.autorotateToPortraitUpsideDown = false;
    }

    public override void Update()
    {
        switch (mTownState)
        {
            // 游戏的基础数据加载
            case ETownState.E_GameBaseDataLoading:
                {
                    GameManager.GetSingleton().StartGame();
                    BaseDataManager.Instance.InitGame();

                    // The step moves on before InitAdvance, so the next frame goes straight to
                    // waiting on LoadFinish.
                    mTownState = ETownState.E_GameAdvanceDataLoading;

                    BaseDataManager.Instance.InitAdvance();

                }
                break;
            // 游戏的高级数据加载
            case ETownState.E_GameAdvanceDataLoading:
                {
                    if (!BaseDataManager.Instance.LoadFinish)
                    {
                        return;
                    }


                    ProxyManager.cottageProxy.curType = BATTLE_TYPE.COTTAGE;
                    ProxyManager.bagProxy.ClearUseState();

                    // 加载主城 
                    ScenseManager.Instance.LoadLevel("as", UnityEngine.SceneManagement.LoadSceneMode.Additive, () =>
                       {
                           UIPanelManager.Instance.OpenUI("UIMain");
                           AnalyticsManager.Instance.NewOnlyOnceDesignEvent("FirstLoadingFinish");
                       });


                    // E_ReadyToTown has no case, so Update does nothing more after this.
                    mTownState = ETownState.E_ReadyToTown;

                    // Requests a supply only when the mail proxy holds no Supply mail.
                    if( ProxyManager.mailProxy.GetMail( Mail_Type.Supply ) == null )
                        NetManager.Instance.SendData(0, PROTO_CODE.SUPPLY, new MsgSupplyUp().ToByte());

                }
                break;
        }
    }

    public override void StartState()
    {
        UIPanelManager.Instance.RemoveAllUI();

        UIPanelManager.Instance.MoveBack();

        Time.timeScale = 1;


        // Create runs on the first entry or after a reset; otherwise the data steps are skipped
        // and the scene loads at once.
        if (!mStateCreated)
        {
            Create();
        }
        else
        {
            ProxyManager.cottageProxy.curType = BATTLE_TYPE.COTTAGE;
            ProxyManager.bagProxy.ClearUseState();

            ScenseManager.Instance.LoadLevel("as", UnityEngine.SceneManagement.LoadSceneMode.Additive, () =>
            {
                UIPanelManager.Instance.OpenUI("UIMain");
                AudioManager.Instance.ChangeBgMusic(BGMusicType.BGMusicType_Home);

            });

            if (BgCamera.instance != null)
            {
                BgCamera.instance.Hide(false);

            }
            else
            {
                GameObject bg = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Background")) as GameObject;
                bg.transform.localPosition = Vector3.zero;
            }
        }

		AdvertiseManager.Instance.LoadFacebookAd ("MainReward");

        AdvertiseManager.Instance.LoadFacebookAd("FirstBoost");
    }
    public override void EndState()
    {
    }


    public override GAME_STATE State
    {
        get { return GAME_STATE.GAME_STATE_TOWN; }
    }
}
