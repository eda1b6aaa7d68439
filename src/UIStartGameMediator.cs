/*
 * Drives the level start panel: it wires the panel's buttons, listens for notifications, and fills
 * the panel from proxies and from the level's byte file when a refresh notification arrives.
 * RefreshUI is the main path. It picks the level number for the current battle type, lets
 * LoadLevelOject parse that level's file into target kinds and counts, and then lets SetTarget
 * show them. After that it sets up the bag slots, pet, collection strip and ad button. Fields such
 * as isRestart, isContinusQuit, adBack and adItemid carry state from the refresh and the ad result
 * into the later button callbacks. A finished reward ad marks one random unlocked bag item as
 * free, and starting the level hands that item to the ad proxy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;

/// <summary>
///     主界面中介类
/// </summary>
public class UIStartGameMediator : BaseCommMediator<UIStartGame>
{
    /// <summary>
    ///     中介类名
    /// </summary>
    public const string NAME = "UIStartGameMediator";

    /// <summary>
    /// Names of this panel's own notifications; AddNotifies registers them and HandleNotification
    /// matches them as cases.
    /// </summary>
    public class Notify
    {
        public const string Notify_RefreshUI    = "UIStartGame_RefreshUI";
        public const string Notify_AnimOpen     = "UIStartGame_AnimOpen";
        public const string Notify_AnimEnd      = "UIStartGame_AnimEnd";
        public const string Notify_ParticleDestroy = "UIStartGame_ParticleDestroy";
        public const string Notify_GuideItemGet = "UIStartGame_GuideItemGet";
    }

    /// <summary>
    /// Particle objects spawned on bag slots. An entry is dropped when a Notify_ParticleDestroy
    /// notification carries the same object, and the rest are destroyed and cleared when the panel
    /// closes.
    /// </summary>
    private List<GameObject> effect = null;
    /// <summary>
    /// Later code indexes slots 0, 1 and 2 directly, so the panel must supply at least three bag
    /// items.
    /// </summary>
    private List<UIItem> bagitems;
    /// <summary>
    /// Set from the refresh notification body; it picks the start label text and which close path
    /// OnClickClose takes.
    /// </summary>
    private bool isRestart;
    private bool isHardlevel;
    /// <summary>
    /// Level number loaded last time; a refresh for the same number skips reparsing the level file.
    /// </summary>
    private int curlevel;
    /// <summary>
    /// Set on close when a continuous quit is detected; while it is true, the AnimEnd notification
    /// leaves the game status unchanged.
    /// </summary>
    private bool isContinusQuit;
    /// <summary>
    /// The two objective kinds, read from the first two bytes of the level file.
    /// </summary>
    private Target target;
    private Target target2;
    /// <summary>
    /// Goal values for collect or ingredient objectives, copied from ingrCountTarget when the file
    /// is parsed.
    /// </summary>
    private int target1val;
    private int target2val;
    /// <summary>
    /// Board counts made in LoadLevelOject, shown as goals for block, ice, hidden, gem and worm
    /// objectives.
    /// </summary>
    private int TargetBlocks;
    private int TargetIces;
    private int TargetHiddenObjs;
    private int TargetGems;
    private int TargetWorms;
    /// <summary>
    /// Records that a reward ad finished and which bag item it granted; RefreshUI resets these to
    /// false and -1, and OnClickStart passes the item on.
    /// </summary>
    private bool adBack;
    private int adItemid;
    /// <summary>
    /// Index 0 belongs to the first objective and index 1 to the second.
    /// </summary>
    public int[] ingrCountTarget = new int[2];
    public Ingredients[] ingrTarget = new Ingredients[2];
    public CollectItems[] collectItems = new CollectItems[2];

    /// <summary>
    ///     构造函数
    /// </summary>
    /// <param name="ui">关卡面板</param>
    public UIStartGameMediator(UIStartGame ui):base(NAME, ui)
    {
        EventDelegate.Add(ui.btn_start.onClick, OnClickStart);
        EventDelegate.Add(ui.btn_close.onClick, OnClickClose);
        EventDelegate.Add(ui.btn_replacePet.onClick, OnClickReplace);
        EventDelegate.Add(ui.btn_petWindow.onClick, OnPetWindow);
        EventDelegate.Add(ui.btn_ad.onClick, OnAdShow);

        // The list constructor copies the slots, so OnRemove can clear this list without emptying
        // the panel's own collection.
        bagitems = new List<UIItem>(ui.list_bagitem);
        effect = new List<GameObject>();
    }

    /// <summary>
    ///     添加消息通知
    /// </summary>
    protected override void AddNotifies()
    {
        // Registers every name declared in Notify, then the names of outside pet, item,
        // progression, collection, guide and ad events.
        AddNotifies<Notify>();

        AddNotify("PetUnEquipped");
        AddNotify("PetEquipped");
        AddNotify("PetUnlocked");
        AddNotify("ItemGet");
        AddNotify("PetSkillGet");
        AddNotify("ProgressionTimeChange");
        AddNotify("ProgressionTimeEnd");
        AddNotify("CollectShowPreview");
        AddNotify("CollectHidePreview");
        AddNotify("GuideEnd");

        // Ad results arrive as notifications; AdShowFinish carries the ad mark string as its body.
        AddNotify("AdShowFinish");
        AddNotify("AdShowError");
        AddNotify("AdDispose");
    }

    /// <summary>
    ///     获取消息处理
    /// </summary>
    /// <param name="notification">消息</param>
    public override void HandleNotification(INotification notification)
    {
        switch (notification.Name)
        {
            // The body is a bool telling whether the panel opens to replay the level.
            case Notify.Notify_RefreshUI:

                isRestart = (bool)notification.Body;
                RefreshUI(isRestart);
                break;

            case "PetUnEquipped":
                // Passing -1 clears the pet view, since no pet is equipped any more.
                getUI.pet.InitPet(-1, true);
                getUI.pet.obj_equip.SetActive(false);
                break;

            case "PetEquipped":
                {
                    getUI.pet.InitPet(ProxyManager.petProxy.FindEquipped());
                    getUI.pet.obj_equip.SetActive(true);
                }
                break;

            case "PetUnlocked":
                break;

            case "ItemGet":
                {
                    // An item gained while any of these panels is open is ignored, so no slot is
                    // marked and no effect is spawned.
                    if (UIPanelManager.Instance.IsUIOpened("UICountryUpgrade")
                        || UIPanelManager.Instance.IsUIOpened("UIActivity")
                        || UIPanelManager.Instance.IsUIOpened("UIRewardGet")
                        || UIPanelManager.Instance.IsUIOpened("UIDailyMission")
                        || UIPanelManager.Instance.IsUIOpened("UISignReward")
                        || UIPanelManager.Instance.IsUIOpened("UICountry")
                        || UIPanelManager.Instance.IsUIOpened("UINewbieTask"))
                    {
                        break;
                    }
                    int itemid = (int)notification.Body;

                    // Only item ids shown in a bag slot react. On a match the bag entry is flagged
                    // selected, the slot count is refreshed, and a count-add particle is spawned
                    // on the slot and tracked in effect.
                    UIItem getitem = bagitems.Find(x => x.mitemid == itemid);
                    if (getitem != null)
                    {
                        BagItem bagitem = ProxyManager.bagProxy.GetBagItem(itemid);
                        bagitem.bIsSelected = true;
                        getitem.RefreshCount();
                        effect.Add(Utility.CreateParticleEffect(ParticleDefine.ITEMCOUNTADD, bagitems.Find(x => x.mitemid == itemid).transform));
                    }
                }
                break;
            
            case Notify.Notify_GuideItemGet:
                {
                    // Guide form of ItemGet: it highlights the slot without touching the bag
                    // entry, then advances the guide even when no slot matched.
                    int itemid = (int)notification.Body;
                    UIItem getitem = bagitems.Find(x => x.mitemid == itemid);
                    if (getitem != null)
                    {
                        getitem.ShowSelect();
                        effect.Add(Utility.CreateParticleEffect(ParticleDefine.ITEMCOUNTADD, bagitems.Find(x => x.mitemid == itemid).transform));
                    }
                    ProxyManager.guideDataProxy.GotoNext();
                }
                break;
            
            case "ItemRemove":
                {
                    int itemid = (int)notification.Body;
                    // Expects the id to belong to one of the bag slots, since Find returns null
                    // otherwise.
                    bagitems.Find(x => x.mitemid == itemid).RefreshCount();
                }
                break;
            
            case "PetSkillGet":
                {
                    int itemid = (int)notification.Body;
                    // Rebuilds the pet view only when the skill belongs to the pet currently
                    // shown.
                    if (itemid == getUI.pet.petid)
                    {
                        getUI.pet.InitPet(getUI.pet.petid, false);
                    }
                }

                break;
            
            case Notify.Notify_AnimEnd:
                // When the close animation ends during gameplay, the level status moves to
                // WaitForFinishCottage, unless the close was a continuous quit.
                if (StateManager.Instance.GetCurrentGAMESTATE() == GAME_STATE.GAME_STATE_GAME && !isContinusQuit)
                {
                    LevelManager.Instance.gameStatus = GameState.WaitForFinishCottage;
                }
                break;

            case Notify.Notify_ParticleDestroy:
                {
                    GameObject obj = (GameObject)notification.Body;
                    // Removes only the first matching entry, so the list stops referring to an
                    // object that destroyed itself.
                    for (var i = 0; i < effect.Count; i++)
                    {
                        if (effect[i] == obj)
                        {
                            effect.RemoveAt(i);
                            break;
                        }
                    }
                    break;
                }
            
            case Notify.Notify_AnimOpen:
                break;

            case "ProgressionTimeChange":
                getUI.collection.UpdateTime();
                break;

            case "ProgressionTimeEnd":
                getUI.obj_collect.SetActive(false);
                break;

            case "CollectShowPreview":
                // The body is the hovered collection item; the preview shows that item's index and
                // is moved to the item's pop anchor.
                var col = (UICollectItem)notification.Body;
                getUI.collection.trans_preview.gameObject.SetActive(true);
                getUI.collection.ShowPreivew(col.index);
                getUI.collection.trans_preview.position = col.trans_pop.position;
                break;
            case "CollectHidePreview":
                getUI.collection.trans_preview.gameObject.SetActive(false);
                break;
            case "GuideEnd":
                var sd = (GuideInfo) notification.Body;
                break;
            
            case "AdShowFinish":
                ProcessAdFinish((string) notification.Body);
                break;
            
            case "AdShowError":
                // A failed ad hides the ad button and asks the button table to lay itself out
                // again.
                getUI.btn_ad.gameObject.SetActive(false);
                getUI.table_func.repositionNow = true;
                break;
            
            case "AdDispose":
                RefreshAd();
                break;
        }
    }

    /// <summary>
    /// 隐藏宠物
    /// </summary>
    private void HidePet()
    {
        getUI.pet.gameObject.SetActive(false);
    }

    /// <summary>
    /// hide loot
    /// </summary>
    private void HideLoot()
    {
        // Fades the backgrounds of the first three bag slots and hides the loot label.
        bagitems[0].sp_bg.alpha = 0;
        bagitems[1].sp_bg.alpha = 0;
        bagitems[2].sp_bg.alpha = 0;

        getUI.lb_loot.alpha = 0f;
        getUI.lb_loot.gameObject.SetActive(false);
    }


    /// <summary>
    /// 刷新界面
    /// </summary>
    /// <param name="isRestart">是否重玩界面</param>
    private void RefreshUI(bool isRestart)
    {
        // Reset on every refresh so that a previous close or ad reward does not carry into this
        // opening.
        isContinusQuit = false;
        adBack = false;
        adItemid = -1;
        
        int level = 0;
        // Cottage levels use the cottage level number. Other battle types use the dungeon's
        // current challenge, and the label shows curChallenge + 1, so challenge 0 reads as 1.
        if (ProxyManager.cottageProxy.curType == BATTLE_TYPE.COTTAGE)
        {
            level = ProxyManager.cottageProxy.Current;
            getUI.lb_level.formatText(ProxyManager.cottageProxy.Current);
        }
        else
        {
            level = ProxyManager.cottageProxy.dungeon.GetCurrentChallenge();
            getUI.lb_level.text = string.Format(Utility.GetString(529),
                ProxyManager.cottageProxy.dungeon.curChallenge + 1);
        }
        // The level file is parsed only when the number changed since the last refresh; curlevel
        // is updated afterwards for the next comparison.
        LoadLevelOject(curlevel == level);
        curlevel = level;

        getUI.pet.InitPet(ProxyManager.petProxy.FindEquipped());
        // Slots 0, 1 and 2 are bound to item ids 1, 2 and 3.
        bagitems[0].InitBagItem(1, OnBagItemSelect);
        bagitems[1].InitBagItem(2, OnBagItemSelect);
        bagitems[2].InitBagItem(3, OnBagItemSelect);
        // Must run after LoadLevelOject, which fills the target fields this reads.
        SetTarget();
      
        getUI.lb_start.text = Utility.GetString(isRestart ? 152 : 61);
        // Starts the hard-level guide when guides are available, the parsed level is hard and that
        // guide has not been passed; isHardlevel was set by LoadLevelOject above.
        if (ProxyManager.guideDataProxy.GuideAvaliable && isHardlevel && !ProxyManager.guideDataProxy.IsGuideTypePassed(GuideType.HardLevel))
        {
            GuideChecker.GuideStepChecker(GuideType.HardLevel, GuideStep.Step0,true);
            ProxyManager.cottageProxy.isGuideLevel = true;
        }
        

        // Above level 7 the bag slots and pet are shown with their lock states; at level 7 or
        // below the pet and loot are hidden and the loot lock is shown.
        if (ProxyManager.cottageProxy.Current > 7)
        {
            bagitems[0].LockItem(!ProxyManager.guideDataProxy.IsGuideTypePassed(GuideType.ItemUnlock) || ProxyManager.cottageProxy.cottage.current < 10);
            // bag_unlock holds two level numbers split by a comma, so "15,20" gives poplevel 15
            // and poplevel1 20. A missing comma or a non-numeric part makes Substring or int.Parse
            // throw.
            var index = ProxyManager.baseValue.bag_unlock.IndexOf(",");
            int poplevel = int.Parse(ProxyManager.baseValue.bag_unlock.Substring(0,index));
            int poplevel1 = int.Parse(ProxyManager.baseValue.bag_unlock.Substring(index+1));
            // && binds tighter than ||, so a slot is locked below its level, and also at exactly
            // that level while unlockHole is positive. With poplevel 15, level 14 is locked, level
            // 15 is locked only if unlockHole > 0, and level 16 is open.
            bagitems[1].LockItem(ProxyManager.bagProxy.unlockHole > 0 && ProxyManager.cottageProxy.cottage.current == poplevel || ProxyManager.cottageProxy.cottage.current < poplevel);
            bagitems[2].LockItem(ProxyManager.bagProxy.unlockHole > 0 && ProxyManager.cottageProxy.cottage.current == poplevel1 || ProxyManager.cottageProxy.cottage.current < poplevel1);
            // Clears any free mark left on the slots by an earlier ad reward.
            bagitems[0].SetFree(false);
            bagitems[1].SetFree(false);
            bagitems[2].SetFree(false);

            var pet = ProxyManager.petProxy.FindEquipped();
            if (pet != null)
            {
                getUI.pet.gameObject.SetActive(true);
                getUI.obj_lockpet.SetActive(false);
                getUI.pet.InitPet(pet);
            }
            else
            {
                getUI.obj_lockpet.SetActive(true);
                HidePet();
            }
        }
        else
        {
            HidePet();
            HideLoot();
            getUI.obj_lockloot.SetActive(true);
        }
        // The collection strip shows only while the progression activity runs, starting at its
        // current progression id.
        if (ProxyManager.activityProxy.ActivityAvaliable(Activity_Type.Progression))
        {
            getUI.obj_collect.SetActive(true);
            var p = ProxyManager.activityProxy.GetActivityT<Progression>(Activity_Type.Progression);
            getUI.collection.Init(p.curProgressionId, false);
        }
        else
        {
            getUI.obj_collect.SetActive(false);
        }

        RefreshAd();
        ProxyManager.adProxy.ClearAd();
    }

    private void RefreshAd()
    {
        // The button shows when the matching ad is available: RetryBoost when HasStart is true,
        // FirstBoost when it is false.
        getUI.btn_ad.gameObject.SetActive((ProxyManager.cottageProxy.HasStart() && AdvertiseManager.Instance.IsAdAvailable("RetryBoost")) || (!ProxyManager.cottageProxy.HasStart() && AdvertiseManager.Instance.IsAdAvailable("FirstBoost")));
        // Button visibility changed, so the table lays out its children again.
        getUI.table_func.repositionNow = true;
    }

    private void OnBagItemSelect()
    {
    }

    #region handle event
    /// <summary>
    /// 主界面按钮点击回调
    /// </summary>
    private void OnClickStart()
    {
        // Clicks made while the panel is animating are ignored.
        if (getUI.IsUIPlayingAnim())
        {
            return;
        }
        if (ProxyManager.cottageProxy.curType == BATTLE_TYPE.COTTAGE)
        {
            // Moves a running ItemUnlock step 3 or HardLevel step 5 guide on before the power
            // check.
            if (ProxyManager.guideDataProxy.GuideAvaliable && (ProxyManager.guideDataProxy.IsExecuteGuideInfo(GuideType.ItemUnlock, GuideStep.Step3) || ProxyManager.guideDataProxy.IsExecuteGuideInfo(GuideType.HardLevel, GuideStep.Step5)))
            {
                ProxyManager.guideDataProxy.GotoNext();
            }

            // Cottage levels need 1 power; without it the power recovery panel opens and the level
            // does not start.
            if (!ProxyManager.playerProxy.HasEnoughPower(1))
            {
                UIPanelManager.Instance.OpenUI("UIPowerRecover");
                return;
            }
        }
        else if(ProxyManager.cottageProxy.curType == BATTLE_TYPE.Dungeon)
        {
        }
       
        // In town state the panel frees resources in a coroutine before loading; in dungeon state
        // it switches to loading then game at once; in any other state it only closes.
        getUI.ChangeCloseAnim(0, "UIStartgameEntry");
        AudioManager.Instance.PlayConfirm();
        UIPanelManager.Instance.CloseUI(getUI.GetUIName(), false);

        if (StateManager.Instance.GetCurrentGAMESTATE() == GAME_STATE.GAME_STATE_TOWN)
        {
            getUI.StartCoroutine(UpdateForFinish());
        }
        else if (StateManager.Instance.GetCurrentGAMESTATE() == GAME_STATE.GAME_STATE_DUNGEON)
        {
            StateManager.Instance.SetNextState(GAME_STATE.GAME_STATE_LOADING, GAME_STATE.GAME_STATE_GAME);
        }

        // Hands the item granted by a finished reward ad to the ad proxy.
        if (adBack)
        {
            ProxyManager.adProxy.SetAdGo(adItemid);
        }
        
    }

    /// <summary>
    /// Frees unused map resources and waits for the release coroutine to finish before asking for
    /// the loading state, followed by game.
    /// </summary>
    IEnumerator UpdateForFinish()
    {
        MapManager.Instance.ReleaseUnuseResource();
        yield return getUI.StartCoroutine(UnityUtil.ReleaseResource(true));
        StateManager.Instance.SetNextState(GAME_STATE.GAME_STATE_LOADING, GAME_STATE.GAME_STATE_GAME);
    }

    private void SetTarget()
    {
        var ui = getUI;
        // Each objective turns on one icon and shows its label as count and goal. For COLLECT,
        // item values below 9 map to icon value - 1 and larger ones to value + 4, so item 3 uses
        // icon 2 and item 9 uses icon 13. Other kinds use fixed icons 8 to 12 and 19.
        if (target == Target.COLLECT)
        {
            // A collect objective whose item is None shows no icon or label.
            if(collectItems[0] != CollectItems.None)
            {
                int col = (int)collectItems[0];
                if (col < 9)
                {
                    ui.TargetObj1[col - 1].SetActive(true);
                }
                else
                {
                    ui.TargetObj1[col + 4].SetActive(true);
                }
                
                ui.TargetLabel1.gameObject.SetActive(true);
                ui.TargetLabel1.formatText(ingrCountTarget[0], target1val);
            }
        }
        else if (target == Target.INGREDIENT)
        {
            ui.TargetObj1[8].SetActive(true);
            ui.TargetLabel1.gameObject.SetActive(true);
            ui.TargetLabel1.formatText(ingrCountTarget[0], target1val);
        }
        else if (target == Target.BLOCKS)
        {
            ui.TargetObj1[9].SetActive(true);
            ui.TargetLabel1.gameObject.SetActive(true);
            // Block, ice, hidden, gem and worm labels pass the same board count as both values.
            ui.TargetLabel1.formatText(TargetBlocks, TargetBlocks);
        }
        else if (target == Target.ICE)
        {
            ui.TargetObj1[10].SetActive(true);
            ui.TargetLabel1.gameObject.SetActive(true);
            ui.TargetLabel1.formatText(TargetIces, TargetIces);
        }
        else if (target == Target.HIDDEN)
        {
            ui.TargetObj1[11].SetActive(true);
            ui.TargetLabel1.gameObject.SetActive(true);
            ui.TargetLabel1.formatText(TargetHiddenObjs, TargetHiddenObjs);
        }
        else if (target == Target.GEM)
        {
            ui.TargetObj1[12].SetActive(true);
            ui.TargetLabel1.gameObject.SetActive(true);
            ui.TargetLabel1.formatText(TargetGems, TargetGems);
        }
        else if (target == Target.WORM)
        {
            ui.TargetObj1[19].SetActive(true);
            ui.TargetLabel1.gameObject.SetActive(true);
            ui.TargetLabel1.formatText(TargetWorms, TargetWorms);
        }
        

        // The second objective mirrors the first, using TargetObj2, TargetLabel2 and index 1 of
        // the arrays.
        if (target2 == Target.COLLECT)
        {
            if(collectItems[1] != CollectItems.None)
            {
                int col = (int)collectItems[1];
                if (col < 9)
                {
                    ui.TargetObj2[col - 1].SetActive(true);
                }
                else
                {
                    ui.TargetObj2[col + 4].SetActive(true);
                }
                ui.TargetLabel2.gameObject.SetActive(true);
                ui.TargetLabel2.formatText(ingrCountTarget[1], target2val);
            }
        }
        else if (target2 == Target.INGREDIENT)
        {
            ui.TargetObj2[8].SetActive(true);
            ui.TargetLabel2.gameObject.SetActive(true);
            ui.TargetLabel2.formatText(ingrCountTarget[1], target2val);
        }
        else if (target2 == Target.BLOCKS)
        {
            ui.TargetObj2[9].SetActive(true);
            ui.TargetLabel2.gameObject.SetActive(true);
            ui.TargetLabel2.formatText(TargetBlocks, TargetBlocks);
        }
        else if (target2 == Target.ICE)
        {
            ui.TargetObj2[10].SetActive(true);
            ui.TargetLabel2.gameObject.SetActive(true);
            ui.TargetLabel2.formatText(TargetIces, TargetIces);
        }
        else if (target2 == Target.HIDDEN)
        {
            ui.TargetObj2[11].SetActive(true);
            ui.TargetLabel2.gameObject.SetActive(true);
            ui.TargetLabel2.formatText(TargetHiddenObjs, TargetHiddenObjs);
        }
        else if (target2 == Target.GEM)
        {
            ui.TargetObj2[12].SetActive(true);
            ui.TargetLabel2.gameObject.SetActive(true);
            ui.TargetLabel2.formatText(TargetGems, TargetGems);
        }
        else if (target2 == Target.WORM)
        {
            ui.TargetObj2[19].SetActive(true);
            ui.TargetLabel2.gameObject.SetActive(true);
            ui.TargetLabel2.formatText(TargetWorms, TargetWorms);
        }
        

        // Icons changed, so the objective table lays itself out again.
        ui.table_objective.repositionNow = true;
    }

    /// <summary>
    /// 出口按钮点击回调
    /// </summary>
    private void OnClickClose()
    {
        if (getUI.IsUIPlayingAnim())
        {
            return;
        }

        // When replaying, a continuous quit with no bag item selected closes to the tips panel and
        // resets the quit counter. Otherwise the panel clears levelRestart and goes to loading
        // with GAME_STATE_MAX next. Outside replay, the main panel opens.
        if (isRestart)
        {
            isContinusQuit = ProxyManager.cottageProxy.CheckContinousQuit() && !ProxyManager.bagProxy.HasBagitemSelected();
            if (isContinusQuit)
            {
                getUI.ChangeCloseAnim(0, "UIstartgameclose");
                UIPanelManager.Instance.CloseUI(getUI.GetUIName(), true);
                UIPanelManager.Instance.OpenUI("UITips");
                ProxyManager.cottageProxy.CleanContinousQuit();
            }
            else
            {
                getUI.ChangeCloseAnim(0, "UIStartgameEntry");
                UIPanelManager.Instance.CloseUI(getUI.GetUIName(), true);

                LevelManager.Instance.levelRestart = false;
                StateManager.Instance.SetNextState(GAME_STATE.GAME_STATE_LOADING, GAME_STATE.GAME_STATE_MAX);
            }
        }
        else
        {
            getUI.ChangeCloseAnim(0, "UIstartgameclose");
            UIPanelManager.Instance.CloseUI(getUI.GetUIName(), true);
            UIPanelManager.Instance.OpenUI("UIMain");
        }
        
        // Tracked particles are destroyed through AutoHide; null entries and objects without
        // AutoHide are skipped, and the list is emptied in every case.
        if (effect.Count > 0)
        {
            for (var i = 0; i < effect.Count; i++)
            {
                if (effect[i] == null)
                {
                    continue;
                }
                var com = effect[i].GetComponent<AutoHide>();
                if (com == null)
                {
                    continue;
                }
                com.DestroyParticle(false);
            }
            effect.Clear();
        }
    }

    /// <summary>
    /// pet changed
    /// </summary>
    private void OnPetChange()
    {
        getUI.pet.InitPet(ProxyManager.petProxy.FindEquipped());
    }

    /// <summary>
    /// 移除宠物按钮点击回调
    /// </summary>
    private void OnClickRemove()
    {
        ProxyManager.petProxy.UnEquipPet();
    }

    /// <summary>
    /// 切换宠物按钮点击回调
    /// </summary>
    private void OnClickReplace()
    {
        UIPanelManager.Instance.OpenUI("UIPetSelect");
    }

    #endregion

    /// <summary>
    ///     移除中介
    /// </summary>
    public override void OnRemove()
    {
        // Releases the slot references when the mediator is removed.
        bagitems.Clear();
        bagitems = null;
    }

    

    private void OnPetWindow()
    {
        UIPanelManager.Instance.OpenUI("UIPetSelect");
    }

    private void LoadLevelOject(bool isLoaded)
    {
        // Returns at once when the caller reports the level as already loaded, keeping the target
        // fields from the earlier parse.
        if (isLoaded)
        {
            return;
        }
        int level = 0;
        if (ProxyManager.cottageProxy.curType == BATTLE_TYPE.COTTAGE)
        {
            level = ProxyManager.cottageProxy.Current;
        }
        else
        {
            level = ProxyManager.cottageProxy.dungeon.GetCurrentChallenge();
        }
        //load level
        var bytes = Resources.Load("Levels/" + level) as TextAsset;
        // index is a cursor over the file with one byte per value, so counts and ids range from 0
        // to 255. The trailing sections are read only while index is below the length, and fields
        // keep their defaults when the file ends early.
        int index = 0;
        int maxindex = bytes.bytes.Length;
        // The header holds the two target kinds, then the column count and the row count.
        target = (Target)bytes.bytes[index++];
        target2 = (Target)bytes.bytes[index++];
        int col = bytes.bytes[index++];
        int row = bytes.bytes[index++];
        Square[] board2 = new Square[row * col];
        SquareBlocks[] modes2 = new SquareBlocks[col * row];
        // Every cell starts empty, with no obstacle, box or portal, so it keeps these values if
        // later sections are absent.
        for (var i = 0; i < modes2.Length; i++)
        {
            var sb = new SquareBlocks();
            sb.block = SquareTypes.EMPTY;
            sb.obstacle = SquareTypes.NONE;
            sb.woodenbox = SquareTypes.NONE;
            sb.portalID = 0;
            modes2[i] = sb;
        }
        // Three header bytes are passed over unread, plus one more when either target is
        // INGREDIENT.
        index++;
        index++;
        index++;
        if (target == Target.INGREDIENT || target2 == Target.INGREDIENT)
        {
            index++;
        }
        // An ingredient target stores one count byte; a collect target stores an item byte and
        // then a count byte. For example, COLLECT with bytes 3 and 20 gives collectItems[0] = 3
        // and a goal of 20.
        if (target == Target.INGREDIENT)
        {
            ingrCountTarget[0] = bytes.bytes[index++];
            target1val = ingrCountTarget[0];
        }
        else if(target == Target.COLLECT)
        {
            collectItems[0] = (CollectItems) bytes.bytes[index++];
            ingrCountTarget[0] = bytes.bytes[index++];
            target1val = ingrCountTarget[0];
        }
        if (target2 == Target.INGREDIENT)
        {
            ingrCountTarget[1] = bytes.bytes[index++];
            target2val = ingrCountTarget[1];
        }
        else if (target2 == Target.COLLECT)
        {
            collectItems[1] = (CollectItems)bytes.bytes[index++];
            ingrCountTarget[1] = bytes.bytes[index++];
            target2val = ingrCountTarget[1];
        }
        // With an ingredient target, one byte per column is passed over.
        if (target == Target.INGREDIENT || target2 == Target.INGREDIENT)
        {
            for (int j = 0; j < col; j++)
            {
                index++;
            }
        }
        //targets
        for (int i = 0; i < row; i++)
        {
            // Cells are stored row by row at i * col + j, so with col 9, row 2, column 3 is cell
            // 21. Each cell has block, obstacle, box and type bytes, preceded by a hidden object
            // byte when either target is HIDDEN.
            for (int j = 0; j < col; j++)
            {
                if (target == Target.HIDDEN || target2 == Target.HIDDEN)
                {
                    modes2[i * col + j].hideObjType = bytes.bytes[index++];
                }

                modes2[i * col + j].block = (SquareTypes)bytes.bytes[index++];
                modes2[i * col + j].obstacle = (SquareTypes)bytes.bytes[index++];
                modes2[i * col + j].woodenbox = (SquareTypes)bytes.bytes[index++];
                modes2[i * col + j].type = bytes.bytes[index++];
            }
        }
        //portals
        if (index < maxindex)
        {
            for (var i = 0; i < row; i++)
            {
                for (var j = 0; j < col; j++)
                {
                    int id = bytes.bytes[index++];
                    // A byte of 64 or more marks a portal entry and holds the id plus 64, so byte
                    // 70 gives an entry with id 6, while byte 6 gives id 6 with PortalIsEntry
                    // false.
                    if (id >= 64)
                    {
                        modes2[i * col + j].PortalIsEntry = true;
                        id -= 64;
                    }
                    else
                    {
                        modes2[i * col + j].PortalIsEntry = false;
                    }

                    modes2[i * col + j].portalID = id;
                }
            }
        }
        //tactic
        if (index < maxindex)
        {
            // One byte is passed over if present, and another with an ingredient target.
            index++;
        }
        if (target == Target.INGREDIENT || target2 == Target.INGREDIENT)
        {
            //special item
            if (index < maxindex)
            {
                index++;
            }
        }
        if (index < maxindex)
        {
            // A count byte is followed by three bytes per bar: row, column and kind. Kind 1 sets
            // HasBar1, kind 2 sets HasBar2 and kind 3 sets both.
            int num_bar = bytes.bytes[index++];
            if (num_bar > 0)
            {
                for (var i = 0; i < num_bar; i++)
                {
                    int r = bytes.bytes[index++];
                    int c = bytes.bytes[index++];
                    int t = bytes.bytes[index++];
                    if (t == 1 || t == 3)
                    {
                        modes2[r * col + c].HasBar1 = true;
                    }
                    if (t == 2 || t == 3)
                    {
                        modes2[r * col + c].HasBar2 = true;
                    }
                }
            }
        }
        int num_pro = 0;
        if (index < maxindex)
        {
            // A count byte is read; when it is positive, the next two bytes are passed over.
            num_pro = bytes.bytes[index++];
            if (num_pro > 0)
            {
                index++;
                index++;
            }
        }
        if (index < maxindex)
        {
            // One byte is passed over, then each cell gets two tile id bytes in row order.
            index++;
            for (var i = 0; i < row; i++)
            {
                for (var j = 0; j < col; j++)
                {
                    modes2[i * col + j].tileId1 = bytes.bytes[index++];
                    modes2[i * col + j].tileId2 = bytes.bytes[index++];
                }
            }
        }
        for (var i = 0; i < row; i++)
        {
            for (var j = 0; j < col; j++)
            {
                // Cells past the end of the data get mask 0, and a stored 255 also becomes 0;
                // border ids below follow the same rule.
                if (index >= bytes.bytes.Length)
                {
                    modes2[i * col + j].mask = 0;
                }
                else
                {
                    modes2[i * col + j].mask = bytes.bytes[index++];
                    if (modes2[i * col + j].mask == 255)
                    {
                        modes2[i * col + j].mask = 0;
                    }
                }
            }
        }

        for (var i = 0; i < row; i++)
        {
            for (var j = 0; j < col; j++)
            {
                if (index >= bytes.bytes.Length)
                {
                    modes2[i * col + j].borderId = 0;
                }
                else
                {
                    modes2[i * col + j].borderId = bytes.bytes[index++];
                    if (modes2[i * col + j].borderId == 255)
                    {
                        modes2[i * col + j].borderId = 0;
                    }
                }
            }
        }
        //bg
        if (index >= bytes.bytes.Length)
        {
        }
        else
        {
            // The next two single bytes are passed over when present.
            index++;
        }
        //bomb
        if (index >= bytes.bytes.Length)
        {
        }
        else
        {
            index++;
        }
        //hardlevel
        bool ishardlevel = false;
        if (index >= bytes.bytes.Length)
        {

        }
        else
        {
            // The level is hard only when this byte equals 1; a missing byte means not hard.
            ishardlevel = bytes.bytes[index++] == 1;
        }
        //gem
        int gemcount = 1;
        if (index >= bytes.bytes.Length)
        {
            
        }
        else
        {
            // The gem count stays 1 when the file ends before it.
            gemcount = bytes.bytes[index++];
        }
        // Counts are reset before the cells are counted, so a new level does not add to the
        // previous one's totals.
        TargetBlocks = 0;
        TargetIces = 0;
        TargetHiddenObjs = 0;
        TargetGems = 0;
        TargetWorms = 0;
        for (int i = 0; i < row; i++)
        {
            for (var j = 0; j < col; j++)
            {
                // Blocks are counted only when a target is BLOCKS, with BLOCK and DOUBLEBLOCK each
                // adding one. Ice on non-empty cells, hidden objects, gems (type 25 or 26) and
                // worms (type 39) are counted for every level.
                if (HasTarget(Target.BLOCKS) && modes2[i * col + j].block == SquareTypes.BLOCK)
                {
                    TargetBlocks++;
                }
                else if (HasTarget(Target.BLOCKS) && modes2[i * col + j].block == SquareTypes.DOUBLEBLOCK)
                {
                    TargetBlocks++;
                }

                if (modes2[i * col + j].block != SquareTypes.EMPTY && (modes2[i * col + j].obstacle == SquareTypes.ICE_BLOCK1 || modes2[i * col + j].obstacle == SquareTypes.ICE_BLOCK2))
                {
                    TargetIces++;
                }
                if (modes2[i * col + j].hideObjType > 0)
                {
                    TargetHiddenObjs++;
                }
                if (modes2[i * col + j].type == 25 || modes2[i * col + j].type == 26)
                {
                    TargetGems++;
                }
                if(modes2[i*col + j].type == 39)
                {
                    TargetWorms++;
                }
            }
        }
        // A hard level shows the hard-level objects and takes the background, close button and
        // mask colours from the panel's hard-level colours; otherwise these are white.
        for (var i = 0; i < getUI.obj_hardlevel.Length; i++)
        {
            getUI.obj_hardlevel[i].SetActive(ishardlevel);
        }
        getUI.lb_wingem.formatText(gemcount);

        if (ishardlevel)
        {
            getUI.sp_bg.color = getUI.col_hardlevel_bg;
            getUI.btn_close.GetComponent<UISprite>().color = getUI.col_hardlevel_close;
            getUI.sp_mask1.color = getUI.col_hardlevel_mask;
        }
        else
        {
            getUI.sp_bg.color = Color.white;
            getUI.btn_close.GetComponent<UISprite>().color = Color.white;
            getUI.sp_mask1.color = Color.white;
        }
        // Kept for the hard-level guide check in RefreshUI.
        isHardlevel = ishardlevel;
    }

    private bool HasTarget(Target tar)
    {
        // True when either objective equals tar.
        return target == tar || target2 == tar;
    }

    private void OnAdShow()
    {
        // Uses the same mark choice as RefreshAd; ProcessAdFinish acts only on these two marks.
        ProxyManager.adProxy.ShowRewardAD(ProxyManager.cottageProxy.HasStart() ? "RetryBoost" : "FirstBoost");
    }

    private void ProcessAdFinish(string mark)
    {
        // Finish notifications for other ad marks are ignored.
        if (string.Compare(mark, "RetryBoost") != 0 && string.Compare(mark, "FirstBoost") != 0)
        {
            return;
        }
        getUI.btn_ad.gameObject.SetActive(false);
        getUI.table_func.repositionNow = true;
        
        // adBack is set even when no slot is unlocked; adItemid is then -1, which matches no slot,
        // so none is marked.
        adItemid = GetAdRandomItem();
        adBack = true;
        for (int i = 0; i < bagitems.Count; i++)
        {
            if (bagitems[i].mitemid != adItemid)
            {
                continue;
            }
            bagitems[i].ProcessSelected(true);
            bagitems[i].SetFree(true);
        }
    }

    private int GetAdRandomItem()
    {
        // Collects the item ids of unlocked slots. The int Range excludes its upper bound, so any
        // pooled id can be picked; an empty pool gives -1.
        var pool = new List<int>();
        for (var i = 0; i < bagitems.Count; i++)
        {
            if (bagitems[i].IsLocked)
            {
                continue;
            }
            pool.Add(bagitems[i].mitemid);
        }

        return pool.Count > 0 ? pool[UnityEngine.Random.Range(0, pool.Count)] : -1;
    }
}
