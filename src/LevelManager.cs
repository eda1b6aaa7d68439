/*
 * Runs one board level as a Unity singleton. LoadLevel picks the level number. Start builds the
 * work lists and enters PrepareGame, whose setter chains into WaitForPopup and InitLevel to
 * generate the board. The gameStatus property is the central state machine: each assignment runs
 * exit actions for the old state, then entry actions for the new one, such as time-scale changes,
 * UI panels, guide steps and coroutines. Bits in gameFlag, changed through SetFlag and RemoveFlag,
 * decide how rainbow energy and win coins grow. Worms, the move or time limit and target counters
 * are shared fields exposed through the static Instance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Table;
using Random = UnityEngine.Random;
using Setting;
using RS.GameAssets;

public partial class LevelManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Start and set back to null in OnDestroy; DragBlocked and EndStartUse read state
    /// through this static rather than through this.
    /// </summary>
    public static LevelManager Instance = null;
    #region variables
    public GameObject itemPrefab;
    public GameObject squarePrefab;
    public Sprite[] squareSprite;
    public Sprite[] squareSprite2;
    public Sprite[] squareBorder;
    public Sprite[] squareTrack;

    public Sprite gemSprite;
    public GameObject selectObject;
    public GameObject blockPrefab;
    public GameObject wireBlockPrefab;
    public GameObject wire2BlockPrefab;
    public GameObject solidBlockPrefab;
    public GameObject solid2BlockPrefab;
    public GameObject solid3BlockPrefab;
    public GameObject[] hiddenObjectPrefab;
    public GameObject trackPrefab;
    public GameObject trackPrefabUp;
    public GameObject trackPrefabLeft;
    public Transform GameField;

    // set to true, if player can use in-apps to continue lost or won game
    public bool enableInApps = false;
    // the location of the top-left square on screen. 
    public Vector2 firstSquarePosition;

    /// <summary>
    /// Board squares; InitLevel scans every entry for worm corners, and UpdateForFinish destroys
    /// each square together with its item.
    /// </summary>
    public Square[] squaresArray;

    /// <summary>
    /// Grid size used by GetSquare(col, row) loops; the finish coroutine waits for maxCols *
    /// maxRows completions, 11 * 9 = 99 with these defaults.
    /// </summary>
    public int maxRows = 9;
    public int maxCols = 11;
    public float squareWidth = 1.2f;
    public float squareHeight = 1.2f;

    public Item lastDraggedItem;
    public Item lastSwitchedItem;

    // Control variable for UI
    public enum LIMIT
    {
        MOVES,
        TIME
    }
    /// <summary>
    /// Selects whether Limit is read as the MOVES or the TIME kind of limit.
    /// </summary>
    public LIMIT limitType;

    /// <summary>
    /// Remaining limit; the getter also writes back, so a stored negative value is permanently
    /// turned into 0 on the first read.
    /// </summary>
    public int Limit
    {
        get
        {
            if (_limit < 0)
            {
                _limit = 0;
            }
            return _limit;
        }
        set
        {
            // Only a decrease to a non-negative value is counted as use: from 20 to 17 adds 3 to
            // levelmoveuse, while a rise or a drop to -1 adds nothing.
            if (_limit > value && value >= 0)
            {
                levelmoveuse += _limit - value;
            }
            _limit = value;
            // Sent on every assignment, even when the value does not change, so UI listeners
            // refresh each time.
            GameManager.GetSingleton().SendNotification("RoundChange");
        }
    }

    /// <summary>
    /// Running total of limit consumed through the Limit setter; InitLevel resets it to 0.
    /// </summary>
    public int levelmoveuse;
    public bool levelRestart;
    public bool firstMoveGet;
    public bool goToNext;
    //Worm相关
    public ITweenPosition wormPrefab;
    /// <summary>
    /// May hold a negative value until the Limit getter clamps it.
    /// </summary>
    private int _limit;

    public int InitLimit;
    public int NutsPercent;
    public int DropPercent;
    public int TreasurePercent;
    public int TreasureMinCoins;
    public int TreasureMaxCoins;
    public int ButterflyPercent;
    public int ButterflyDropMax;
    public int BatteryPercent;
    public int BatteryDropMax;
    public List<Worm> worm;
    private int curWorm;

    /// <summary>
    /// Index of the active worm in the worm list.
    /// </summary>
    public int CurWormIndex
    {
        get
        {
            return curWorm;
        }
        set
        {
            // The assigned value is ignored: any assignment advances the index by one and wraps to
            // 0 at worm.Count, so with 3 worms the index goes 0, 1, 2, 0.
            curWorm++;
            if (curWorm >= worm.Count)
            {
                curWorm = 0;
            }
        }
    }
    /// <summary>
    /// Returns null for an empty list; the extra range check keeps the lookup valid if the list has
    /// shrunk below the stored index.
    /// </summary>
    public Worm CurrentWorm
    {
        get
        {
            if (worm.Count <= 0)
            {
                return null;
            }
            int index = CurWormIndex;
            if (index >= worm.Count)
            {
                index = 0;
            }
            return worm[index];
        }
    }
    /// <summary>
    /// Returns null when there are fewer than two worms; otherwise the entry after the current one,
    /// wrapping, so with 3 worms and index 2 it returns worm[0].
    /// </summary>
    public Worm NextWorm
    {
        get
        {
            int curIndex = worm.Count;
            if (curIndex <= 1)
            {
                return null;
            }
            int index = CurWormIndex + 1;
            if (index >= worm.Count)
            {
                index = 0;
            }
            return worm[index];
        }
    }

    /// <summary>
    /// True as soon as any worm reports a battery that is not full; false for a null or empty list.
    /// </summary>
    public bool HasCarAvaliable()
    {
        if (worm == null || worm.Count <= 0)
        {
            return false;
        }
        for (int i = 0; i < worm.Count; i++)
        {
            if (!worm[i].HasFullBattery())
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// True when at least one worm still has moveCount above zero.
    /// </summary>
    public bool HasCarCanRun()
    {
        if (worm == null || worm.Count <= 0)
        {
            return false;
        }
        for (int i = 0; i < worm.Count; i++)
        {
            if (worm[i].moveCount > 0)
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// True while any worm is in a state other than Worm_State.Idle.
    /// </summary>
    public bool HasCarRunning()
    {
        if (worm == null || worm.Count <= 0)
        {
            return false;
        }
        for (int i = 0; i < worm.Count; i++)
        {
            if (!worm[i].IsState(Worm_State.Idle))
            {
                return true;
            }
        }
        return false;
    }
    List<List<Item>> newCombines;
    private List<List<Item>> combinedItems = new List<List<Item>>();
    #region properties

    private bool dragBlocked = false;
    /// <summary>
    /// Bit mask of level options; InitLevel resets it to 0, and only SetFlag and RemoveFlag run the
    /// side effects tied to mask 512.
    /// </summary>
    private int gameFlag = 0;

    public Transform bgCanvas;

    public int targetBlocks;
    public int targetIces;
    public int targetHiddenObjs;
    public int targetGems;
    public int targetCars;
    public GameObject stripesEffect;
    public int LastDropCol = -10;
    public int LastDropMove = 100;
    public int colorLimit;
    public int TargetScore = 1000;
    public int ScreenMaxDropItems;

    public int currentLevel = 1;
    public int ExtraFailedMoves = 5;
    public int ExtraFailedSecs = 30;

    public Sprite[] ingrediendSprites;
    /// <summary>
    /// Level layout read by InitLevel at index row * maxCols + col.
    /// </summary>
    public SquareBlocks[] levelSquaresFile = new SquareBlocks[81];
    public int[] ingrCountTarget = new int[2];
    public string[] targetDiscriptions;
    public Ingredients[] ingrTarget = new Ingredients[2];
    public CollectItems[] collectItems = new CollectItems[2];
    public int ingredientFly = 0;
    public GameObject Level;

    /////////////////////////////////////////////////////////////////////
    public Target target;
    public Target target2;

    [HideInInspector]
    public int target1val;
    [HideInInspector]
    public int target2val;
    [HideInInspector]
    public int targetBlocksval;
    [HideInInspector]
    public int targetIcesval;
    [HideInInspector]
    public int targetHiddenObjsval;
    [HideInInspector]
    public int targetGemsval;
    [HideInInspector]
    public int targetCarsval;

    private int continueCount;
    private int finishedSquareCount;
    private SubGameState SubGameStatus;
    private GameState GameStatus;
    private GameState GameStatusPrev;
    public bool onlyFalling;
    public Hashtable countedSquares;
    public Sprite doubleBlock;
    public bool FacebookEnable;
    public CombineManager combineManager;
    public List<HiddenObject> hiddenObjsList = new List<HiddenObject>();
    public bool[] CanDropCupCol = new bool[15];
    public List<GameObject> list_particleReminder = new List<GameObject>();
    public float bomb_interval = 0.5f;
    public float doublerainbow_interval = 0.08f;
    public readonly int water_up_start = 10;
    public readonly int water_bottom_start = 11;
    private int exceptColor = -1;
    #endregion
    //Rank相关
    public delegate void RoundEndHandler();
    /// <summary>
    /// InitLevel subscribes ProxyManager.versionProxy.UpdateDiffcultyDown here when it sets flag
    /// 512, and RemoveCottageTrigger unsubscribes it.
    /// </summary>
    public event RoundEndHandler roundOver;


    /// <summary>
    /// For mask 512 only, SetExceptColor runs once, on the transition from clear to set; setting it
    /// again does nothing extra.
    /// </summary>
    public void SetFlag(int mask)
    {
        if(!HasFlag(mask) && mask == 512)
        {
            SetExceptColor();
        }
        gameFlag |= mask;
    }

    /// <summary>
    /// For mask 512 only, RemoveExceptColor runs just when the bit was set before, mirroring
    /// SetFlag.
    /// </summary>
    public void RemoveFlag(int mask)
    {
        if (HasFlag(mask) && mask == 512)
        {
            RemoveExceptColor();
        }
        gameFlag &= ~mask;
    }

    /// <summary>
    /// True when any bit of the mask is set, so a multi-bit mask passes if only one of its bits is
    /// present.
    /// </summary>
    public bool HasFlag(int mask)
    {
        return (gameFlag & mask) > 0;
    }

    /// <summary>
    /// This and the other target setters clamp at 0, so decrementing past the goal leaves the
    /// counter at 0 instead of negative.
    /// </summary>
    public int TargetBlocks
    {
        get { return targetBlocks; }
        set
        {
            targetBlocks = value;
            if (targetBlocks < 0)
                targetBlocks = 0;
        }
    }
    public int TargetIces
    {
        get { return targetIces; }
        set
        {
            targetIces = value;
            if (targetIces < 0)
                targetIces = 0;
        }
    }

    public int TargetGems
    {
        get { return targetGems; }
        set
        {
            targetGems = value;
            if (targetGems < 0)
                targetGems = 0;
        }
    }

    public int TargetHiddenObjs
    {
        get { return targetHiddenObjs; }
        set
        {
            targetHiddenObjs = value;
            if (targetHiddenObjs < 0)
                targetHiddenObjs = 0;
        }
    }

    /// <summary>
    /// Always blocked once Instance.Limit reaches 0, whatever was assigned; reading it also clamps
    /// a negative limit through the Limit getter.
    /// </summary>
    public bool DragBlocked
    {
        get
        {
            if(Instance.Limit <= 0)
            {
                return true;
            }
            return dragBlocked;
        }
        set { dragBlocked = value; }
    }

    public int TargetCars
    {
        get { return targetCars; }
        set
        {
            targetCars = value;
            if (targetCars < 0)
                targetCars = 0;
        }
    }

    /// <summary>
    /// Only a hardlevel value of exactly 1 counts as hard; the same test is passed to CottageFinish
    /// on a win.
    /// </summary>
    public bool HardLevel
    {
        get { return hardlevel == 1; }
    }
    #region 彩虹糖能量值
    /// <summary>
    /// Increases can be scaled and raise a "RainbowChange" notification; decreases or equal values
    /// are stored directly and notify nothing.
    /// </summary>
    public int RainbowEnergy
    {
        get
        {
            return _rainBowEnergy;
        }
        set
        {
            if (_rainBowEnergy < value)
            {
                if (HasFlag(2))
                {
                    int increaseNum = value - _rainBowEnergy;
                    // With flag 2 the gain is scaled by the equipped pet's skillValue as a
                    // percentage, with integer truncation: energy 10 set to 20 with skillValue 150
                    // adds 10 * 150 / 100 = 15, giving 25.
                    increaseNum = increaseNum * ProxyManager.petProxy.FindEquipped().skillValue / 100;
                    _rainBowEnergy += increaseNum;
                }
                else
                {
                    _rainBowEnergy = value;
                }
                GameManager.GetSingleton().SendNotification("RainbowChange");
            }
            else
            {
                _rainBowEnergy = value;
            }
        }
    }
    private int _rainBowEnergy = 0;
    #endregion
    #region Screen Effect Parameters

    //For Screen Effect
    public UnityEngine.UI.Image image_mask;
    #endregion
    public Animation anim_maskCanvas;
    public Canvas maskCanvas;
    private int bgId;
    private int borderPalette;
    private int hardlevel;
    //积分Rank
    public int winGem;
    public int winRankScore;
    public GameObject doubleRainbow;


    /// <summary>
    /// With flag 4 the difference is scaled by coinIncrease percent instead of being stored
    /// directly.
    /// </summary>
    public int LevelWinCoins
    {
        get
        {
            return _levelWinCoins;
        }
        set
        {
            if (HasFlag(4))
            {
                int moreNum = value - _levelWinCoins;
                // Example: 100 coins set to 150 gives 50 * 300 / 100 = 150 more, so 250 is stored;
                // a lower value is scaled the same way, so a drop of 10 removes 30.
                moreNum = moreNum * coinIncrease / 100;
                _levelWinCoins += moreNum;
            }
            else
            {
                _levelWinCoins = value;
            }
        }
    }

    private int _levelWinCoins;
    public Sprite goldSpr;
    private bool bUIOpend = false;

    private bool completeReward = false;
    public int leftEffectCount;
    #endregion

    /// <summary>
    /// Percentage applied to coin changes by the LevelWinCoins setter while flag 4 is set.
    /// </summary>
    private int coinIncrease = 300;

    /// <summary>
    /// Launches a pooled coin sprite from a world position toward the coin counter of UIGameBar;
    /// when the tween completes, the "OnCoinMoveEnd" event carries val through the TweenEvent
    /// param.
    /// </summary>
    public void CoinFly(Vector3 _position, int val)
    {
        float UIScale = CameraAdapter.mUIScale;
        Vector3 _uiposition = Camera.main.WorldToScreenPoint(_position);
        UIGameBar bar = (UIGameBar)UIPanelManager.Instance.GetUI("UIGameBar");
        GameObject coin = PoolManager.Instance.GetGameObjFromPool(bar.itemFly);
        coin.GetComponent<SpriteRenderer>().sprite = goldSpr;
        coin.transform.parent = bar.transform;
        // Screen pixels are shifted so the screen centre is the origin, then scaled into UI units:
        // at width 1080, screen x 540 maps to local x 0.
        coin.transform.localPosition = new Vector3((_uiposition.x - Screen.width * 0.5f) * UIScale, (_uiposition.y - Screen.height * 0.5f) * UIScale, 0f);
        coin.transform.localScale = Vector3.one * 112f;
        ITweenScale itscale = coin.GetComponent<ITweenScale>();
        itscale.ProcessTweenWork();
        ITweenPosition itween = coin.GetComponent<ITweenPosition>();
        itween.completeEvent = "OnCoinMoveEnd";
        itween.targetPosition = bar.lb_coin.transform.parent.position;
        TweenEvent twevent = coin.GetComponent<TweenEvent>();
        twevent.param = val;

        twevent.effect = Utility.CreateParticleEffect(ParticleDefine.GOLD_FOLLOW, coin.transform, false);
        twevent.effect.GetComponent<UIParticles>().parentWiget = bar.lb_coin;
        // The particle effect is a child of a coin scaled by 112, so it is scaled by 1/112 to keep
        // its own size.
        twevent.effect.transform.localScale = Vector3.one / (112);
        coin.SetActive(true);
    }

    #region generate Level Parameters
    [HideInInspector]
    public GameObject SelectItem = null;

    List<ITweenPosition> rainbowTail;
    #endregion

    /*
	 * Variables for Rainbow Bonus
	 */

    public int rainbowEffectCount;
    public bool AnyMatch = false;

    #region Continue count down timer
    public int continueIndex = 0;
    public int comboExplosion = 0;
    #endregion

    /// <summary>
    /// State machine entry point: assigning the current value is a no-op; otherwise exit actions of
    /// the old state run, the previous state is recorded, and entry actions of the new state
    /// follow.
    /// </summary>
    public GameState gameStatus
    {
        get
        {
            return GameStatus;
        }
        set
        {
            if (GameStatus == value)
            {
                return;
            }
            // Leaving CheckHidden closes the mask canvas opened on entry.
            if (GameStatus == GameState.CheckHidden)
            {
                EndMaskCanvas();
            }
            else if (GameStatus == GameState.BlockedGame)
            {
                // Leaving BlockedGame restores camera depth 2 unless guide BattleMagic Step2 is
                // running, and ends the equipped pet's skill if the sub-state was DestroyColor.
                if (!(ProxyManager.guideDataProxy.GuideAvaliable && ProxyManager.guideDataProxy.IsExecuteGuideInfo(GuideType.BattleMagic, GuideStep.Step2)))
                {
                    UIPanelManager.Instance.SetCameraDepth(2);
                }
                if (SubGameStatus == SubGameState.DestroyColor)
                {
                    if (ProxyManager.petProxy.FindEquipped() != null)
                    {
                        ProxyManager.petProxy.FindEquipped().EndSkill();
                    }
                }
            }

            // Recorded before the entry actions, so the nested assignment below stores PrepareGame
            // as the previous state.
            GameStatusPrev = GameStatus;
            GameStatus = value;
            // prepare the game
            if (value == GameState.PrepareGame)
            {
                // Entering PrepareGame immediately assigns WaitForPopup from inside this setter,
                // so one assignment runs PrepareGame and then InitLevel.
                PrepareGame();
                gameStatus = GameState.WaitForPopup;
            }
            // wait for user response
            else if (value == GameState.WaitForPopup)
            {
                // Restores normal speed in case the previous state was Pause, then builds the
                // level.
                Time.timeScale = 1;
                InitLevel();
            }
            // End Game
            else if (value == GameState.PreFailed)
            {
                AudioManager.Instance.PlayWavByName(SoundDefine.GAMEOVER, true);
                UIPanelManager.Instance.OpenUI("UILevelFailed");
                GameManager.GetSingleton().SendNotification("UILevelFailed_RefreshUI", continueCount);
            }
            // Game pause
            else if (value == GameState.Pause)
            {
                // Zero time scale freezes Time.deltaTime-driven updates and WaitForSeconds waits
                // until another state sets it back to 1.
                Time.timeScale = 0;
            }
            // Game Playing
            else if (value == GameState.Playing)
            {
                Time.timeScale = 1;
                // Back to normal speed, and the bomb bookkeeping from the previous turn is
                // cleared.
                ClearBombGenerated();
            }
            // The level is lost
            else if (value == GameState.GameOver)
            {
                GameObject.Find("CanvasGlobal").transform.Find("MenuFailed").gameObject.SetActive(true);
            }
            else if (value == GameState.PreWinAnimations)
            {
                if (ProxyManager.guideDataProxy.GuideAvaliable)
                {
                    // While the guide is available, cottages 1, 2, 3, 7, 9 and 13 push missions -1
                    // through -6 in that order; any other cottage pushes nothing.
                    switch (ProxyManager.cottageProxy.Current)
                    {
                        case 1:
                            UIPopCenter.Instance.PushMission(-1);
                            break;
                        case 2:
                            UIPopCenter.Instance.PushMission(-2);
                            break;
                        case 3:
                            UIPopCenter.Instance.PushMission(-3);
                            break;
                        case 7:
                            UIPopCenter.Instance.PushMission(-4);
                            break;
                        case 9:
                            UIPopCenter.Instance.PushMission(-5);
                            break;
                        case 13:
                            UIPopCenter.Instance.PushMission(-6);
                            break;
                    }
                }
                // The win sequence continues inside PreWinAnimationsCor.
                StartCoroutine(PreWinAnimationsCor());
            }
            // Game Won, Add Gems
            else if (value == GameState.Win)
            {
                // Clears the continuous fail and quit counters before recording the finish with
                // the hard-level flag and opening the finish panel.
                ProxyManager.cottageProxy.CleanContinousFail();
                ProxyManager.cottageProxy.CleanContinousQuit();
                AudioManager.Instance.StopAllWav();
                AudioManager.Instance.PlayWavByName(SoundDefine.LEVELCOMPLETE, true);

                //任务开销统计-过关
                ProxyManager.dailyMissionProxy.AddPassLevel();

                ProxyManager.cottageProxy.CottageFinish(hardlevel == 1);
                UIPanelManager.Instance.OpenUI("UILevelFinish");
                GameManager.GetSingleton().SendNotification("UILevelFinish_RefreshUI");
            }
            else if (value == GameState.BlockedGame)
            {
                // Entering BlockedGame lowers camera depth to -2 and shows the battle mask, except
                // during guide BattleMagic Step1.
                if (ProxyManager.guideDataProxy.GuideAvaliable && ProxyManager.guideDataProxy.IsExecuteGuideInfo(GuideType.BattleMagic, GuideStep.Step1))
                {
                }
                else
                {
                    UIPanelManager.Instance.SetCameraDepth(-2);
                    GameManager.GetSingleton().SendNotification("UIGameBar_ShowBattleMask", true);
                }
            }
            else if (value == GameState.CheckHidden)
            {
                // Opens the mask canvas and asks every hidden object to show its reminder;
                // OnParticleFinish later returns the state to Playing.
                StartMaskCanvas();
                for (int i = 0; i < hiddenObjsList.Count; i++)
                {
                    hiddenObjsList[i].ShowReminder();
                }

            }
            else if (value == GameState.ItemGenerate)
            {
                // If StartItemUse returns true, play waits one second in UpdateItemGenerate before
                // EndStartUse; otherwise play starts at once.
                if(StartItemUse())
                {
                    StartCoroutine(UpdateItemGenerate());
                }else
                {
                    EndStartUse();
                }
            }else if(value == GameState.WaitForFinishCottage)
            {
                // Resets the completion counter before the finish coroutine starts counting
                // squares.
                finishedSquareCount = 0;
                ProxyManager.petProxy.EndPetSkill();
                StartCoroutine(UpdateForFinish());
            }
        }
    }

    /// <summary>
    /// Starts step 0 of the first guide type whose extra condition holds, checked in this fixed
    /// order, so at most one guide begins; then play starts and combine checking begins.
    /// </summary>
    void EndStartUse()
    {
        if (ProxyManager.guideDataProxy.GuideAvaliable)
        {
            if (ProxyManager.guideDataProxy.CheckExtraCondition(GuideType.BasicElimation))
            {
                GuideChecker.GuideStepChecker(GuideType.BasicElimation, GuideStep.Step0, true);
            }
            else if (ProxyManager.guideDataProxy.CheckExtraCondition(GuideType.BasicBomb))
            {
                GuideChecker.GuideStepChecker(GuideType.BasicBomb, GuideStep.Step0, true);
            }
            else if (ProxyManager.guideDataProxy.CheckExtraCondition(GuideType.BattleRainbow))
            {
                GuideChecker.GuideStepChecker(GuideType.BattleRainbow, GuideStep.Step0, true);
            }
            else if (ProxyManager.guideDataProxy.CheckExtraCondition(GuideType.BattleMagic))
            {
                GuideChecker.GuideStepChecker(GuideType.BattleMagic, GuideStep.Step0, true);
            }
            else if (ProxyManager.guideDataProxy.CheckExtraCondition(GuideType.BattleBox))
            {
                GuideChecker.GuideStepChecker(GuideType.BattleBox, GuideStep.Step0, true);
            }
            else if (ProxyManager.guideDataProxy.CheckExtraCondition(GuideType.BattleStatus))
            {
                GuideChecker.GuideStepChecker(GuideType.BattleStatus, GuideStep.Step0, true);
            }
            else if (ProxyManager.guideDataProxy.CheckExtraCondition(GuideType.BattleIngredient))
            {
                GuideChecker.GuideStepChecker(GuideType.BattleIngredient, GuideStep.Step0, true);
            }
            else if (ProxyManager.guideDataProxy.CheckExtraCondition(GuideType.BattleIce))
            {
                GuideChecker.GuideStepChecker(GuideType.BattleIce, GuideStep.Step0, true);
            }
            else if (ProxyManager.guideDataProxy.CheckExtraCondition(GuideType.BattleNut))
            {
                GuideChecker.GuideStepChecker(GuideType.BattleNut, GuideStep.Step0, true);
            }
            else if (ProxyManager.guideDataProxy.CheckExtraCondition(GuideType.BattleGrass))
            {
                GuideChecker.GuideStepChecker(GuideType.BattleGrass, GuideStep.Step0, true);
            }
            else if (ProxyManager.guideDataProxy.CheckExtraCondition(GuideType.Worm))
            {
                GuideChecker.GuideStepChecker(GuideType.Worm, GuideStep.Step0, true);
            }
            else if (ProxyManager.guideDataProxy.CheckExtraCondition(GuideType.BattleTimeLimit))
            {
                GuideChecker.GuideStepChecker(GuideType.BattleTimeLimit, GuideStep.Step0, true);
            }
            else if (ProxyManager.guideDataProxy.CheckExtraCondition(GuideType.BattleChain))
            {
                GuideChecker.GuideStepChecker(GuideType.BattleChain, GuideStep.Step0, true);
            }
            else if (ProxyManager.guideDataProxy.CheckExtraCondition(GuideType.Lighting))
            {
                GuideChecker.GuideStepChecker(GuideType.Lighting, GuideStep.Step0, true);
            }
            else if (ProxyManager.guideDataProxy.CheckExtraCondition(GuideType.BattleTransport))
            {
                GuideChecker.GuideStepChecker(GuideType.BattleTransport, GuideStep.Step0, true);
            }
            else if (ProxyManager.guideDataProxy.CheckExtraCondition(GuideType.BattleBar))
            {
                GuideChecker.GuideStepChecker(GuideType.BattleBar, GuideStep.Step0, true);
            }
            else if (ProxyManager.guideDataProxy.CheckExtraCondition(GuideType.BattleClay))
            {
                GuideChecker.GuideStepChecker(GuideType.BattleClay, GuideStep.Step0, true);
            }
            else if (ProxyManager.guideDataProxy.CheckExtraCondition(GuideType.BattleTransportGate))
            {
                GuideChecker.GuideStepChecker(GuideType.BattleTransportGate, GuideStep.Step0, true);
            }
            else if (ProxyManager.guideDataProxy.CheckExtraCondition(GuideType.DoubleRainbow))
            {
                GuideChecker.GuideStepChecker(GuideType.DoubleRainbow, GuideStep.Step0, true);
            }
        }
        // Runs whether or not a guide was started.
        gameStatus = GameState.Playing;
        Instance.StartWaitCheckCombines();
    }

    private int rainbowGatherCount = 0, rainbowRunCount = 0;
    private bool isfallingdown = false;
    public FlyMgr flyMgr;
    private int trackMoveCount = 0;
    public int startItemUse;

    private GameObject guideObj = null;

    private List<Item> bombSquares;
    private List<Item> rainbowSquares;
    private List<Item> waitSquare;
    private List<Item> activeitems;
    private Stack<Item> inactiveItems;

    /// <summary>
    /// Each call counts one square as done; UpdateForFinish waits until maxCols * maxRows calls
    /// have arrived.
    /// </summary>
    public void IncreaseFinishCount()
    {
        finishedSquareCount++;
    }

    /// <summary>
    /// Tears the level down: it hides the selection and hidden objects, starts every square's
    /// finish, waits for all of them, destroys items and squares, frees pooled items and resources,
    /// then switches to the loading state.
    /// </summary>
    IEnumerator UpdateForFinish()
    {
        if (SelectItem != null)
        {
            selectObject.SetActive(false);
            SelectItem = null;
        }
        for (int i = 0; i < hiddenObjsList.Count; i++)
        {
            hiddenObjsList[i].gameObject.SetActive(false);
        }
        for (int col = 0; col < maxCols; col++)
        {
            for (int row = 0; row < maxRows; row++)
            {
                Square sq = GetSquare(col, row);
                // col + row gives every square on the same anti-diagonal the same value, from 0 at
                // the top-left to 18 at the far corner of an 11 by 9 grid.
                sq.StartCottageFinish(col + row);
            }
        }
        // Polls every fixed step; if fewer than maxCols * maxRows completions are reported, this
        // loop never exits.
        while(finishedSquareCount < maxCols * maxRows)
        {
            yield return new WaitForFixedUpdate();
        }
        // Squares are destroyed only after all of them have reported completion.
        for (int i = 0; i < squaresArray.Length; i++)
        {
            Item item = squaresArray[i].item;
            if (item != null)
            {
                item.QuickDestroy();
            }
            Destroy(squaresArray[i].gameObject);
        }
        yield return StartCoroutine(UnityUtil.ReleaseResource());
        
        // Items parked in the inactive stack are not on squares, so they are destroyed separately.
        while (inactiveItems.Count > 0)
        {
            Item item = inactiveItems.Pop();
            Destroy(item.gameObject);
        }
        yield return new WaitForFixedUpdate();
        yield return StartCoroutine(UnityUtil.ReleaseResource());
        Instance.gameObject.SetActive(false);
        AI.THIS.gameObject.SetActive(false);
        // Both the level object and the AI object are deactivated before the game moves to the
        // loading state.
        StateManager.Instance.SetNextState(GAME_STATE.GAME_STATE_LOADING, GAME_STATE.GAME_STATE_MAX);
        yield break;
    }

    /// <summary>
    /// Waits one second, in scaled time, before starting play after a start item was used.
    /// </summary>
    IEnumerator UpdateItemGenerate()
    {
        yield return new WaitForSeconds(1f);
        EndStartUse();
    }

    public SubGameState subGameStatus
    {
        set
        {
            SubGameStatus = value;
        }
        get
        {
            return SubGameStatus;
        }
    }

    /// <summary>
    /// True when either target slot holds tar.
    /// </summary>
    public bool HasTarget(Target tar)
    {
        return (target == tar || target2 == tar);
    }

    /// <summary>
    /// Slot 0 for target, 1 for target2, -1 for neither; when both slots hold tar, 0 wins.
    /// </summary>
    public int GetTargetIndex(Target tar)
    {
        if (target == tar)
        {
            return 0;
        }
        else if (target2 == tar)
        {
            return 1;
        }
        return -1;
    }


    /// <summary>
    /// The level number comes from the cottage index in COTTAGE battles and from the dungeon's
    /// current challenge otherwise.
    /// </summary>
    public void LoadLevel()
    {
        if (ProxyManager.cottageProxy.curType == BATTLE_TYPE.COTTAGE)
        {
            currentLevel = ProxyManager.cottageProxy.Current;
        }
        else
        {
            currentLevel = ProxyManager.cottageProxy.dungeon.GetCurrentChallenge();
        }
        // A level number of 0 is treated as level 1 before loading.
        if (currentLevel == 0)
        {
            currentLevel = 1;
        }
        LoadDataFromLocal(currentLevel);
    }



    #region map related
    /// <summary>
    /// Switches between map view and level view: it sets the camera size for the view, toggles the
    /// Level object opposite to enable, and destroys all GameField children in both cases.
    /// </summary>
    public void EnableMap(bool enable)
    {
        // 5.3 * coe is exactly 5.5, the default orthographic size for both views.
        float coe = 5.5f / 5.3f;
        if (enable)
        {
            float screenSpec = (float)Screen.height / (float)Screen.width;
            GetComponent<Camera>().orthographicSize = 5.3f * coe;
            // The height-to-width ratio is rounded to two decimals before the exact comparisons:
            // 1920 by 1080 gives 1.7777, rounded to 1.78, so the size becomes 7 * coe.
            screenSpec = (float)Math.Round(screenSpec, 2);
            if (screenSpec == 1.6f) //16:10
            {
                GetComponent<Camera>().orthographicSize = 6.25f * coe;
            }
            else if (screenSpec == 1.78f) //16:9
            {
                GetComponent<Camera>().orthographicSize = 7f * coe;
            }
            else if (screenSpec == 1.5f) //15:10
            {
                GetComponent<Camera>().orthographicSize = 5.9f * coe;
            }
            else if (screenSpec == 1.33f) //4:3
            {
                GetComponent<Camera>().orthographicSize = 5.25f * coe;
            }
            else if (screenSpec == 1.67f) //5:3
            {
                GetComponent<Camera>().orthographicSize = 6.6f * coe;
            }
            else if (screenSpec == 1.25f) //5:4
            {
                GetComponent<Camera>().orthographicSize = 4.9f * coe;
            }
            else if (screenSpec >= 1.9f)   //19:9
            {
                // Ratios matching none of the listed values, such as 1.8 up to 1.89, keep the
                // default 5.3 * coe set above.
                GetComponent<Camera>().orthographicSize = 4.9f * coe;
            }
            // Keeps the map camera's current vertical position and moves it to x 0.
            GetComponent<Camera>().GetComponent<MapCamera>().SetPosition(new Vector2(0, GetComponent<Camera>().transform.position.y));
        }
        else
        {
            float screenSpec = (float)Screen.width / (float)Screen.height;
            // For level view the ratio is width over height; at 1.9 or above, or below 0.5, the
            // default size is kept.
            if (screenSpec >= 1.9f || screenSpec < 0.5f)
            {
                float normalScreen = 16 / 9f;
                GetComponent<Camera>().orthographicSize = coe * 5.3f;
            }
            else
            {
                float normalScreen = 16 / 9f;
                // Scales the size by (16/9) / ratio: a 1080 by 1920 screen has ratio 0.5625,
                // giving 5.5 * 1.7778 / 0.5625, about 17.4.
                GetComponent<Camera>().orthographicSize = coe * 5.3f * normalScreen / screenSpec;
            }

            //we need a little refresh
            Level.transform.Find("Canvas").GetComponent<UnityEngine.UI.GraphicRaycaster>().enabled = false;
            // Turning the raycaster off and on again forces the canvas to refresh input handling.
            Level.transform.Find("Canvas").GetComponent<UnityEngine.UI.GraphicRaycaster>().enabled = true;
        }
        // Level is visible only in level view; GameField is hidden for the map, but shown again
        // elsewhere, not in the level branch here.
        Level.SetActive(!enable);
        if (enable)
        {
            GameField.gameObject.SetActive(false);
        }
        if (!enable)
        {
            Camera.main.transform.position = new Vector3(0, 0, -10);
        }
        // Old board objects under GameField are destroyed when switching views.
        foreach (Transform tf in GameField.transform)
        {
            Destroy(tf.gameObject);
        }
    }
    #endregion

    #region Screen Effect Methods
    /// <summary>
    /// Sets up the singleton and the item work lists before entering PrepareGame, because that
    /// assignment builds the level synchronously inside this call.
    /// </summary>
    void Start()
    {
        combineManager = new CombineManager();
        Instance = this;

        Instance = this;
        levelRestart = false;
        goToNext = false;
        MessageDispatcher.AddObserver(OnParticleFinish, RSMessageType.PARTICLE_DESTROY);
        bombSquares = new List<Item>();
        bombSquares.Clear();
        rainbowSquares = new List<Item>();
        rainbowSquares.Clear();
        waitSquare = new List<Item>();
        waitSquare.Clear();
        activeitems = new List<Item>();
        activeitems.Clear();
        inactiveItems = new Stack<Item>();
        inactiveItems.Clear();
        flyMgr.Clear();
        // Runs PrepareGame and then InitLevel through the chained WaitForPopup state.
        gameStatus = GameState.PrepareGame;
        // Registered after the level is built, so UI opened during preparation is not tracked.
        MessageDispatcher.AddObserver(OnAnyUIOpened, RSMessageType.ANY_UI_OPENED);
        MessageDispatcher.AddObserver(OnAnyUICloseed, RSMessageType.ANY_UI_CLOSED);
    }

    /// <summary>
    /// Tracks whether some UI panel is open; ignored while the state is PrepareGame.
    /// </summary>
    void OnAnyUIOpened()
    {
        if(gameStatus == GameState.PrepareGame)
        {
            return;
        }
        bUIOpend = true;
    }

    void OnAnyUICloseed()
    {
        if (gameStatus == GameState.PrepareGame)
        {
            return;
        }
        bUIOpend = false;
    }

    /// <summary>
    /// Ends the hidden-object reminder: moving to Playing runs the CheckHidden exit action that
    /// closes the mask canvas.
    /// </summary>
    void OnParticleFinish()
    {
        if (gameStatus == GameState.CheckHidden)
        {
            gameStatus = GameState.Playing;
        }
    }

    /// <summary>
    /// Drops the singleton reference and releases the work lists created in Start.
    /// </summary>
    private void OnDestroy()
    {
        Instance = null;
        bombSquares.Clear();
        bombSquares = null;
        rainbowSquares.Clear();
        rainbowSquares = null;
        waitSquare.Clear();
        waitSquare = null;
        activeitems.Clear();
        activeitems = null;
        inactiveItems.Clear();
        inactiveItems = null;
    }
    #endregion
    /// <summary>
    /// Resets per-attempt counters and flags, builds the board, clears track movement, shows
    /// GameField, zeroes rainbow energy and starts closing the loading screen.
    /// </summary>
    void InitLevel()
    {
        ingredientFly = 0;
        continueCount = 0;
        levelmoveuse = 0;
        firstMoveGet = false;
        // Clears every option bit, including 512 and 32768, so they are decided again below for
        // this attempt.
        gameFlag = 0;
        ProxyManager.bagProxy.highAdvanceLotteryRate = false;
        // GenerateLevel runs before ReGenLevel, and track movement is reset only after both.
        GenerateLevel();
        ReGenLevel();
        ResetTrackMove();
        // The string form stops only a TimeTick coroutine that was started by name.
        StopCoroutine("TimeTick");
        GameField.gameObject.SetActive(true);
        // A value of 0 is not an increase, so no rainbow notification is sent.
        RainbowEnergy = 0;
        StartCoroutine(StartLoadingFinish());
        ScoreRank srank = ProxyManager.activityProxy.GetActivityT<ScoreRank>(Activity_Type.ScoreRank);
        if (srank.HasState(UNetPkg.RankState.Running))
        {
            SetFlag(32768);
        }
        // gameFlag was zeroed above, so this depends on CottageFailTrigger; when it holds, the
        // roundOver handler is added and flag 512 is set, which runs SetExceptColor.
        if (!HasFlag(512) && ProxyManager.versionProxy.CottageFailTrigger())
        {
            roundOver += ProxyManager.versionProxy.UpdateDiffcultyDown;
            SetFlag(512);
        }

        // For worm levels, each worm refreshes its target distance, then the corner squares are
        // marked.
        if (target == Target.WORM)
        {
            for (int i = 0; i < worm.Count; i++)
            {
                worm[i].UpdateTargetDis();
            }
            for (int i = 0; i < squaresArray.Length; i++)
            {
                // A square with corner > 0 is checked against the end of its vertical track run.
                if (squaresArray[i].corner > 0)
                {
                    int cor = squaresArray[i].corner;
                    int col = squaresArray[i].col;
                    int row = squaresArray[i].row;
                    // Walks up while the layout says TRACK_UP, stopping at row 0: from row 5 with
                    // rows 4 and 3 also TRACK_UP, the walk stops at row 2, and that square is
                    // compared.
                    if (levelSquaresFile[row * maxCols + col].block == SquareTypes.TRACK_UP)
                    {
                        while (levelSquaresFile[row * maxCols + col].block == SquareTypes.TRACK_UP)
                        {
                            row--;
                            if (row < 0)
                            {
                                row = 0;
                                break;
                            }
                        }
                        // The square is marked IsCorner only when the square at the end of the run
                        // has the same corner value.
                        if (GetSquare(col, row).corner == cor)
                        {
                            squaresArray[i].SetFlag(SquareMask.IsCorner);
                        }
                    }
                    else if (levelSquaresFile[row * maxCols + col].block == SquareTypes.TRACK_DOWN)
                    {
                        // Same walk downward through TRACK_DOWN squares, clamped at the last row.
                        while (levelSquaresFile[row * maxCols + col].block == SquareTypes.TRACK_DOWN)
                        {
                            row++;
                            if (row >= maxRows)
                            {
                                row = maxRows - 1;
                                break;
                            }
                        }
                        if (GetSquare(col, row).corner == cor)
                        {
                            squaresArray[i].SetFlag(SquareMask.IsCorner);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Undoes what InitLevel added for flag 512: the flag, with its RemoveExceptColor side effect,
    /// and the roundOver subscription.
    /// </summary>
    public void RemoveCottageTrigger()
    {
        RemoveFlag(512);
        roundOver -= ProxyManager.versionProxy.UpdateDiffcultyDown;
    }
    /// <summary>
    /// Waits one frame after InitLevel before closing the loading screen, and only if it was
    /// initialized.
    /// </summary>
    IEnumerator StartLoadingFinish()
    {
        yield return 1;
        if (UILoading.IsInitialized())
        {
            UILoading.GetSingleton().Close();
        }
    }
}
