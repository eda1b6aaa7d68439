/*
 * Start-up state driven by a static login step that Update checks every frame. Until the story has
 * been seen ("Cinematic"), StartState opens the language choice, GoOn then the story, and the story's
 * end or skip moves the step to E_GameStart; after that StartState moves the step to E_GameStart at
 * once through GoOn. The first Update then clears panels, raises the
 * background camera, pushes the start panel, sends CheckOver and waits in E_WaitLoading until
 * SetLoginState moves it on.
 */
using UnityEngine;

public enum ELoginState
{
    E_Logo,
    E_GameStart,
    E_WaitLoading,
    E_GameDataLoading,
    E_ScenceLoading,
    E_ReadyToTown,
}

public class StateLogo : BasicState
{
    /// <summary>
    /// Static, so the step can be changed through SetLoginState without a reference to this state.
    /// </summary>
    private static ELoginState mLoginState = 0;

    public static void SetLoginState(ELoginState _state)
    {
        mLoginState = _state;
    }


    public override void Create()
    {
    }
    public override void Destroy()
    {
    }
    public override void Update()
    {
        UpdateGameResources();
    }

	public override void StartState()
    {
		mLoginState = ELoginState.E_Logo;
		if (PlayerPrefs.HasKey("Cinematic"))
			GoOn ();
		else
			UIPanelManager.Instance.OpenUI(UILanguage.UIName);
    }

	public static void GoOn()
	{
		if (PlayerPrefs.HasKey("Cinematic"))
			SetLoginState(ELoginState.E_GameStart);
		else
			UIPanelManager.Instance.OpenUI(UILogo.UIName);
	}

    public override void EndState()
    {
    }


    private void AnimationBack()
    {
    }


    private void UpdateGameResources()
    {
        switch (mLoginState)
        {
            case ELoginState.E_GameStart:
                {
                    UIPanelManager.Instance.RemoveAllUI();

                    if (BgCamera.instance != null)
                    {
                        BgCamera.instance.mCamera.depth = 1;
                        
                    }
                    UIPanelManager.Instance.PushStart();

                    GameManager.GetSingleton().SendNotification("CheckOver");



                    mLoginState = ELoginState.E_WaitLoading;

               
                }
                break;
            case ELoginState.E_GameDataLoading:
                // Returns early so the step stays here until base data has finished loading.
                if (!BaseDataManager.Instance.LoadFinish)
                {
                    return;
                }
                mLoginState = ELoginState.E_ScenceLoading;
                break;
            case ELoginState.E_ReadyToTown:
                // Runs on every Update while the step is E_ReadyToTown, asking the state manager
                // for the loading state each time.
                StateManager.Instance.SetNextState(GAME_STATE.GAME_STATE_LOADING, GAME_STATE.GAME_STATE_MAX);
                break;
            default:
                break;
        }
    }

    private void onLogoAnimOver()
    {
    }

    public override GAME_STATE State
    {
        get { return GAME_STATE.GAME_STATE_LOGO; }
    }

    public void PopWarnningDialog()
    {
    }


    public bool CouldAutoLogin()
    {
        return false;
    }
}
