/*
 * Enters the dungeon screen: clears the interface, marks the cottage proxy as a dungeon battle and
 * loads the dlc01 scene additively. Once the scene is loaded, it opens the main and dungeon panels
 * with home music.
 */
using UnityEngine;
using System;

public class StateDungeon : BasicState
{
    public static void SetStateCreated(bool flag)
    {
        mStateCreated = flag;
    }

    static bool mStateCreated = false;

    public override void Update()
    {
    }
    public override void StartState()
    {
        // Clearing comes before the load so that the panels opened in the callback are the only
        // ones left.
        UIPanelManager.Instance.RemoveAllUI();

        ProxyManager.bagProxy.ClearUseState();
        UIPanelManager.Instance.MoveBack();

        // Undoes any pause left by an earlier screen so the dungeon runs at normal speed.
        Time.timeScale = 1;


        ProxyManager.cottageProxy.curType = BATTLE_TYPE.Dungeon;

        ScenseManager.Instance.LoadLevel("dlc01", UnityEngine.SceneManagement.LoadSceneMode.Additive, () =>
        {
            UIPanelManager.Instance.OpenUI("UIMain");
            UIPanelManager.Instance.OpenUI("UIDungeon");
            AudioManager.Instance.ChangeBgMusic(BGMusicType.BGMusicType_Home);


        });

        // Reuses the background camera if one exists, otherwise builds one from the Background
        // prefab at the origin.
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
    public override void EndState()
    {
    }
    public override GAME_STATE State
    {
        get { return GAME_STATE.GAME_STATE_DUNGEON; }
    }
}
