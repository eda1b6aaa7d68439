/*
 * Enters the match: starts the cottage run, clears panels, destroys the background camera, saves
 * player data, moves the panel root aside and loads the game scene additively. EndState checks the
 * guide and empties the object pool.
 */
using UnityEngine;

public class StateGame : BasicState
{
    public override void Create()
    {
    }
    public override void Destroy()
    {
    }
    public override void Update()
    {
    }

    public override void StartState()
    {
        ProxyManager.cottageProxy.CottageStart();

        UIPanelManager.Instance.RemoveAllUI();
        if (BgCamera.instance != null)
        {
            BgCamera.instance.Destroy();

        }
        // Saving before the scene load stores progress as the match begins.
        PlayerPrefManager.Instance.SaveGameData();

        UIPanelManager.Instance.MoveRootAway();

        ScenseManager.Instance.LoadLevel("game", UnityEngine.SceneManagement.LoadSceneMode.Additive, null);

		AdvertiseManager.Instance.LoadFacebookAd("Continue");

    }
    public override void EndState()
    {
        ProxyManager.cottageProxy.checkGuideFinish(false);
        PoolManager.Instance.Clear();
    }

    public override GAME_STATE State
    {
        get { return GAME_STATE.GAME_STATE_GAME; }
    }
}
