/*
 * Runs the loading cover between game states and starts the scene change behind it. Start
 * registers the static instance and shifts the loading text left by its measured width.
 * PlayLoading plays the entry animation, and AnimFinished starts the dot cycle and picks an unload
 * or next state based on the previous state. Close reverse-plays the animation, after which
 * AnimDone announces LoadingClosed and unloads the loading scene. GetSingleton returns null before
 * Start and after OnDestroy.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UILoading : MonoBehaviour
{
    public Animation anim;
    //唯一实例
    private static UILoading instance;
    //所有提示用语
    //进入游戏 加载中
    public GameObject obj_loading;
    public Text text_loadingt;
    public Text text_loadingb;

    public static UILoading GetSingleton()
    {
        return instance;
    }

    void Start()
    {
        instance = this;
        // Chooses string 0 or string 397 depending on whether the previous state was the logo;
        // LoadingTip repeats the same choice.
        int textindex = StateManager.GetSingleton().GetPrevGAMESTATE() == GAME_STATE.GAME_STATE_LOGO ? 0 : 397;
        text_loadingt.text = Utility.GetString(textindex)+"...  ";
        // Measures the text with its three dots and padding, then moves obj_loading left by that
        // width before clearing the text. For example, a width of 120 moves it 120 units left.
        obj_loading.transform.localPosition += Vector3.left * text_loadingt.preferredWidth;
        text_loadingt.text = string.Empty;
        text_loadingb.text = string.Empty;
    }
    //
    IEnumerator LoadingTip()
    {
        // Cycles index 0, 1, 2, 3, then back to 0 every half second, appending zero to three dots
        // to both labels until the coroutine stops.
        int index = 0;
        while (true)
        {
            int textindex = StateManager.GetSingleton().GetPrevGAMESTATE() == GAME_STATE.GAME_STATE_LOGO ? 0 : 397;
            
            if (index == 0)
            {
                text_loadingt.text = Utility.GetString(textindex);//计算第一个文本
                text_loadingb.text = Utility.GetString(textindex);//计算底框文本
            }
            else if (index == 1)
            {
                text_loadingt.text = Utility.GetString(textindex) + ".";
                text_loadingb.text = Utility.GetString(textindex) + ".";
            }
            else if (index == 2)
            {
                text_loadingt.text = Utility.GetString(textindex) + "..";
                text_loadingb.text = Utility.GetString(textindex) + "..";
            }
            else if (index == 3)
            {
                text_loadingt.text = Utility.GetString(textindex) + "...";
                text_loadingb.text = Utility.GetString(textindex) + "...";
            }
            index++;
            if (index == 4)
            {
                index = 0;
            }
            yield return new WaitForSeconds(0.5f);
        }
    }

    public static bool IsInitialized()
    {
        return instance != null;
    }

    void OnDestroy()
    {
        instance = null;
    }
    //动画结束
    void AnimFinished()
    {
        //显示加载文本
        obj_loading.SetActive(true);
        StartCoroutine(LoadingTip());
        //切到主页中时 先clean当前scene
        //clean完成后将提示框关闭
        //切换到目标页面
        if (StateManager.GetSingleton().GetPrevGAMESTATE() == GAME_STATE.GAME_STATE_TOWN)
        {
            // Leaving town unloads "as" toward mTargetState and clears the lightmaps.
            StartCoroutine(ScenseManager.Instance.UnloadLevel("as", StateManager.Instance.mTargetState));
            LightmapSettings.lightmaps = null;
        }
        else if (StateManager.GetSingleton().GetPrevGAMESTATE() == GAME_STATE.GAME_STATE_GAME)
        {
            bool restart = LevelManager.Instance.levelRestart;
            bool goToNext = LevelManager.Instance.goToNext;

            // A restart or next level reloads the game scene. Otherwise CleanContinousFail runs,
            // and the destination is town for cottage battles and the dungeon for anything else.
            if(restart || goToNext)
            {
                    StartCoroutine(ScenseManager.Instance.UnloadLevel("game", GAME_STATE.GAME_STATE_GAME));
            }
            else
            { 
                ProxyManager.cottageProxy.CleanContinousFail();

			    StartCoroutine(ScenseManager.Instance.UnloadLevel("game", ProxyManager.cottageProxy.curType == BATTLE_TYPE.COTTAGE ? GAME_STATE.GAME_STATE_TOWN : GAME_STATE.GAME_STATE_DUNGEON));
           }     

        }
        else if (StateManager.GetSingleton().GetPrevGAMESTATE() == GAME_STATE.GAME_STATE_LOGO)
        {
            // Logo and reset only set the next state to town, without an unload.
            StateManager.Instance.SetNextState(GAME_STATE.GAME_STATE_TOWN, GAME_STATE.GAME_STATE_MAX);
        }
        else if(StateManager.GetSingleton().GetPrevGAMESTATE() == GAME_STATE.GAME_STATE_RESET)
        {            
            StateManager.Instance.SetNextState(GAME_STATE.GAME_STATE_TOWN, GAME_STATE.GAME_STATE_MAX);
        }
        else if (StateManager.GetSingleton().GetPrevGAMESTATE() == GAME_STATE.GAME_STATE_DUNGEON)
        {
            // Leaving the dungeon unloads "dlc01" toward mTargetState and clears the lightmaps.
            StartCoroutine(ScenseManager.Instance.UnloadLevel("dlc01", StateManager.Instance.mTargetState));
            LightmapSettings.lightmaps = null;
        }
    }

    public void Close()
    {
        obj_loading.SetActive(false);
        ActiveAnimation act = ActiveAnimation.Play(anim, AnimationOrTween.Direction.Reverse);
        // When the reverse play ends, NGUI calls AnimDone on this object by name.
        act.callWhenFinished = "AnimDone";
        act.eventReceiver = this.gameObject;
        AudioManager.Instance.PlayWavByName(SoundDefine.CloudOut);
    }

    void AnimDone()
    {
        GameManager.GetSingleton().SendNotification("LoadingClosed");
        ScenseManager.Instance.UnloadLoading();
    }
    //播放进入动画
    public void PlayLoading()
    {
        anim.Play();
        AudioManager.Instance.PlayWavByName(SoundDefine.CloudIn);
    }
}
