/*
 * Loading state that loads the loading scene additively and exposes itself through a static
 * Instance.
 */
using UnityEngine;


public class StateLoading : BasicState
{
    /// <summary>
    /// Set in Create and cleared in Destroy, so Instance is null whenever this state has not been
    /// created.
    /// </summary>
    private static StateLoading _instance = null;

    public static StateLoading Instance
    {
        get
        {
            return _instance;
        }
    }

    public override void Create()
    {
        _instance = this;
    }

    public override void Destroy()
    {
        _instance = null;
    }

    public override void Update()
    {
    }

    public override void StartState()
    {
        ScenseManager.Instance.LoadLevel("loading", UnityEngine.SceneManagement.LoadSceneMode.Additive, null);
    }

    public override void EndState()
    {
    }

    public override GAME_STATE State
    {
        get { return GAME_STATE.GAME_STATE_LOADING; }
    }
}
