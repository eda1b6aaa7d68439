/*
 * Reset state: StartState rewinds time, restores the saved user, shows only the entry panel,
 * notifies it of the reset and closes the loading screen. Update then waits on a static step.
 */
using UnityEngine;

public enum EResettate
{
    E_Start,
    E_End,
}

public class StateReset : BasicState
{
    private static  EResettate    mEResetState = 0;

    public static void SetResetState(EResettate _state)
    {
        mEResetState = _state;
    }


    public override void Create()
    {
        // Marks the town as not created, so the next town entry runs its full data loading again.
        StateTown.SetStateCreated(false);
    }
    public override void Destroy()
    {
    }
    public override void Update()
    {
        UpdateReset();
    }

    public override void StartState()
    {
        Create();

        TimeManager.Instance.Reset();

        PlayerPrefManager.Instance.RecoverUser();
        
        UIPanelManager.Instance.RemoveAllUI();
        UIPanelManager.Instance.OpenUI("UIEntry");

        GameManager.GetSingleton().SendNotification("UIEntry_Notify_Reset");

        SetResetState(EResettate.E_Start);

        UILoading.GetSingleton().Close();
    }

    public override void EndState()
    {
    }


    private void UpdateReset()
    {
        switch (mEResetState)
        {
        case EResettate.E_Start:

            break;
        // Reached only after SetResetState is called with E_End; the loading state is then
        // requested on every Update while the step stays there.
        case EResettate.E_End:
            {
                StateManager.Instance.SetNextState(GAME_STATE.GAME_STATE_LOADING, GAME_STATE.GAME_STATE_MAX);
            }
            break;
        }
    }
    public override GAME_STATE State
    {
        get { return GAME_STATE.GAME_STATE_RESET; }
    }
}
