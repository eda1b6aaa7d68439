/*
 * Shows transient pop-ups and reward flights on one UI layer, reached through the static Instance.
 * Gold, gem, cost and combo pops each replay an animation or tweens on a fixed object. Reward
 * collection works as a pipeline: CollectPopItem or CollectGold opens the gold or package tween
 * and spawns UIFlyItem copies that raise popGoldCount or popItemCount. Each landing lowers its
 * counter, and when an opening tween finishes, a coroutine waits for that counter to reach zero
 * before closing the tween. Mission completions are popped from missionList one at a time, each
 * waiting for MissionPopEnd.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UNetPkg;
/// <summary>
/// 飘字管理
/// </summary>
public class UIPopCenter : MonoBehaviour {
    private static UIPopCenter instance;

    public GameObject obj_itemDescPop;
    public UILabel lb_itemDesc;

    public GameObject obj_itemPop;
    public UILabel lb_gold;

    public GameObject obj_itemCost;
    public UILabel lb_cost;

    public GameObject obj_gemPop;
    public UILabel lb_gem;

    public Animation missionComplete;
    public UILabel lb_missinDesc;
    public GameObject obj_dailyIcon;
    public GameObject obj_contrackIcon;

    public UILabel lb_explodeCombo;
    public Animation anim_explode;

    public GameObject obj_stepFly;
    public GameObject obj_flyitem;
    public GameObject obj_flyGold;
    public UITweener tw_package;
    public UITweener tw_gold;
    public Transform trans_transfer;
    public UIFlyItem itemFly;
    public UILabel lb_goldTotal;
    public Transform trans_itemend;

    private Stack<int> missionList;
    private bool missionStart;

    private int popGoldCount;
    private int popItemCount;
    int goldrewarad;
    bool hasGold;
    bool hasItem;
    int twitemStatus; // 0 没开始 1 开始 2 已经打完
    int twgoldStatus; // 0 没开始 1 开始 2 已经打完

    public static UIPopCenter Instance {
        get {
            return instance;
        }
    }
    void Start()
    {
        // Only the first instance to start registers, while OnDestroy clears instance
        // unconditionally, so destroying any copy resets Instance to null.
        if (instance == null)
        {
            instance = this;
        }
        missionList = new Stack<int>();
        // These hand-offs to the collect coroutines only fire if Start has run before the first
        // collect call.
        EventDelegate.Add(tw_package.onFinished, ItemCollectStart);
        EventDelegate.Add(tw_gold.onFinished, GoldCollectStart);
    }
    void OnDestroy()
    {
        instance = null;
    }

    // 显示商店购买项的列表
    public void PopItemDesc(UIItem item) {
        // Items without a trans_popdesc anchor show nothing; otherwise the description pop is
        // moved to that anchor's world position.
        if (item.trans_popdesc != null) {
            obj_itemDescPop.gameObject.SetActive(true);
            ItemTemplate itemtem = ProxyManager.itemTemplateProxy.GetTemplateById(item.mitemid);
            lb_itemDesc.text = Utility.GetString(itemtem.des);
            obj_itemDescPop.transform.position = item.trans_popdesc.position;
        }
    }

    public void HideItemDesc() {
        obj_itemDescPop.SetActive(false);
    }

    // 获得金币弹出
    public void PopGold(int gold, float x = 0, float y = 0) {
        obj_itemPop.transform.localPosition = new Vector3(x, y, 0);
        obj_itemPop.SetActive(true);
        lb_gold.formatText(gold);
        Animation missEleAnim = obj_itemPop.GetComponent<Animation>();
        // When the forward play ends, ActiveAnimation calls OnGoldPopover on this object by name,
        // which hides the pop again.
        ActiveAnimation anim = ActiveAnimation.Play(missEleAnim, AnimationOrTween.Direction.Forward);
        anim.eventReceiver = gameObject;
        anim.callWhenFinished = "OnGoldPopover";
        AudioManager.Instance.PlayWavByName(SoundDefine.GetGold);
    }

    void OnGoldPopover()
    {
        obj_itemPop.SetActive(false);
    }

    // 消费金币弹出
    public void PopGoldCost(int gold)
    {
        obj_itemCost.SetActive(true);
        // The cost pop appears at the pointer position, converted through the UI camera.
        Vector3 temp = UICamera.currentCamera.ScreenToWorldPoint(Input.mousePosition);
        obj_itemCost.transform.position = temp;
        lb_cost.text = gold.ToString();
        UITweener[] tweeners = obj_itemCost.GetComponents<UITweener>();
        // Every tweener on the object is reset before it plays, so repeated costs restart the
        // effect from the beginning.
        for (int i = 0; i < tweeners.Length; i++)
        {
            tweeners[i].ResetToBeginning();
            tweeners[i].PlayForward();
        }
        AudioManager.Instance.PlayWavByName(SoundDefine.GoldCost);
    }

    // 给宝石弹出
    public void PopGem(int gem)
    {
        obj_gemPop.SetActive(true);
        lb_gem.formatText(gem);
        Animation missEleAnim = obj_gemPop.GetComponent<Animation>();
        missEleAnim.Play();
        AudioManager.Instance.PlayWavByName(SoundDefine.GemGet);
    }

    public void PushMission(int missionid)
    {
    }

    // 弹出完成了任务的表现
    public void PopMissionComplete()
    {
        missionComplete.gameObject.SetActive(true);
        // Because missionList is a stack, the most recently pushed mission pops first; Pop throws
        // on an empty stack, so the caller has to check Count first, as ProcessMissComplete does.
        int missioin_Idx = missionList.Pop();
        // Positive ids are looked up in the mission templates and shown with the daily icon; zero
        // or negative ids become a string id with its {0} placeholder removed, so 0 gives 315 and
        // -2 gives 317.
        if (missioin_Idx > 0)
        {
            MissionTemplate mission = ProxyManager.missionTmeplateProxy.GetTemplateById(missioin_Idx);
            lb_missinDesc.text = Utility.GetString(mission.idc);
            obj_dailyIcon.SetActive(true);
            obj_contrackIcon.SetActive(false);
        }
        else
        {
            lb_missinDesc.text = Utility.GetString(316 - missioin_Idx - 1).Replace("{0}", string.Empty);
            obj_dailyIcon.SetActive(false);
            obj_contrackIcon.SetActive(true);
        }
        ActiveAnimation anim = ActiveAnimation.Play(missionComplete, AnimationOrTween.Direction.Forward);
        // MissionPopEnd clears missionStart, which releases the wait in ProcessMissComplete.
        EventDelegate.Add(anim.onFinished, MissionPopEnd);
        AudioManager.Instance.PlayWavByName(SoundDefine.MISSIONFINISHTIP);
    }

    // 控制一个任务完成的表现飘出来的进度
    IEnumerator ProcessMissComplete()
    {
        // Missions run strictly one after another: each pop sets missionStart, and the inner loop
        // yields one frame at a time until MissionPopEnd resets it.
        while (missionList.Count > 0)
        {
            missionStart = true;
            PopMissionComplete();
            while (missionStart)
            {
                yield return 1;
            }
        }
    }
    public void CleanMissionComplete()
    {
        missionStart = false;
        // StopAllCoroutines also stops UpdateItemCollect and UpdateGoldCollect if they are
        // waiting.
        StopAllCoroutines();
        missionList.Clear();
    }

    public void MissionPopEnd()
    {
        missionStart = false;
        missionComplete.gameObject.SetActive(false);
    }

    /// <summary>
    /// 显示消除动画 总函数
    /// </summary>
    public void PopComboExplosion(int combo, Square sq)
    {
        lb_explodeCombo.formatText(LocalizationManager.Instance.curExplosionTitle, combo);
        float scale = CameraAdapter.mUIScale;
        // The square's world position becomes a screen offset from the screen centre, scaled into
        // UI units; for example, x 810 on a 1080-wide screen gives (810 - 540) * mUIScale.
        Vector3 pos = Camera.main.WorldToScreenPoint(sq.transform.position);
        lb_explodeCombo.transform.localPosition = new Vector3((pos.x - Screen.width * 0.5f) * scale, (pos.y - Screen.height * 0.5f) * scale, 0);
        anim_explode.Play();

    }

    public void StartStepFly()
    {
        obj_stepFly.SetActive(true);
        // 飞行动画
        Transform goStepFly = obj_stepFly.transform;
        TweenPosition tp = goStepFly.GetComponent<TweenPosition>();
        if (tp == null)
        {
            tp = goStepFly.gameObject.AddComponent<TweenPosition>();
        }
        // The step icon tweens from wherever it currently sits to its parent's origin.
        tp.from = goStepFly.localPosition;
        tp.to = Vector3.zero;
        tp.ResetToBeginning();
        tp.PlayForward();
    }

    public void OnStepAdd()
    {
        // 步数加1
        UIGameBar gameBar = (UIGameBar)UIPanelManager.Instance.GetUI("UIGameBar");
        // Plays the PURCHASE_LIFE particle on the game bar's round label, hides the flying step
        // and resumes combine checking in LevelManager.
        Utility.CreateParticleEffect(ParticleDefine.PURCHASE_LIFE, gameBar.lb_round.transform);
        obj_stepFly.SetActive(false);
        LevelManager.Instance.StartWaitCheckCombines();
    }
    public void GenerateFlyItem(Transform source, Transform target, string icon, float delaytime)
    {
        GameObject goItem = Instantiate(obj_flyitem) as GameObject;
        goItem.SetActive(true);
        goItem.transform.SetParent(transform);
        goItem.transform.localScale = Vector3.one;
        goItem.transform.localPosition = Vector3.zero;
        // The counter is raised before Init and lowered in the landing callback, so
        // UpdateItemCollect waits for this flight.
        popItemCount++;
        UIFlyItem flyItem = goItem.GetComponent<UIFlyItem>();
        flyItem.Init(source, target, icon, delaytime, () => {
            GameObject particle = Utility.CreateParticleEffect(ParticleDefine.TARGET_CHANGE, target);
            particle.GetComponent<UIParticles>().parentWiget = target.GetComponent<UIWidget>();
            particle.GetComponent<UIParticles>().isForward = true;
            popItemCount--;
        });

    }

    // 金币的飞行表现
    public void GenerateFlyGold(Transform source, Transform target = null, string icon = null, float delaytime = 0)
    {
        if (target == null)
        {
            target = tw_gold.transform;
        }        
        // 生成5个金币图标
        for (int i = 0; i < 5; i++)
        {
            GameObject goItem = Instantiate(obj_flyGold) as GameObject;
            goItem.SetActive(true);
            goItem.transform.SetParent(transform);
            goItem.transform.localScale = Vector3.one;
            goItem.transform.localPosition = Vector3.zero;
            popGoldCount++;
            UIFlyItem flyItem = goItem.GetComponent<UIFlyItem>();
            flyItem.index = i;
            flyItem.type = 1;
            // Coins are staggered by index; for example, a delay of 0.1 with delaytime 0 starts
            // them at 0, 0.1, 0.2, 0.3 and 0.4 seconds.
            flyItem.Init(source, target, icon, delaytime + i * flyItem.posUtil.delay, 
                () =>
                {
                    // Only coin index 0 starts the total's number scroll, from goldPrev minus
                    // goldrewarad up to the player's current gold, and posts GoldChange when the
                    // scroll ends; every coin plays the particle and the sound.
                    if (flyItem.index == 0)
                    {
                        GameManager.GetSingleton().SendNotification("GoldScroll");
                        lb_goldTotal.GetComponent<NumberScroll>().SetValue(ProxyManager.playerProxy.goldPrev - goldrewarad, ProxyManager.playerProxy.player.gold, () =>
                        {
                            GameManager.GetSingleton().SendNotification("GoldChange");
                        });
                    } 
                    GameObject particle = Utility.CreateParticleEffect(ParticleDefine.TARGET_CHANGE, target);
                    particle.GetComponent<UIParticles>().parentWiget = target.GetComponent<UIWidget>();
                    particle.GetComponent<UIParticles>().isForward = true;
                    AudioManager.Instance.PlayWavByName(SoundDefine.COINGET);
                    popGoldCount--;
                    
                });
        }

    }

    public void CollectPopItem(List<UIItem> itemrewards, System.Action callback = null)
    {
        // hasGold and hasItem decide which of the two tweens open, so a list holding only gold
        // leaves the package tween untouched.
        hasGold = false;
        hasItem = false;
        for (int i = 0; i < itemrewards.Count; i++)
        {
            if (itemrewards[i].mitemid == ItemDefine.GOLD)
            {
                hasGold = true;
            }
            else
            {
                hasItem = true;
            }
        }
        // 汇总可以得到金币总值
        goldrewarad = 0;

        // Status 1 means the tween is already open or waiting, so a second collect only adds
        // flights to the running counters.
        if (hasGold && twgoldStatus != 1)
        {
            tw_gold.PlayForward();
            twgoldStatus = 1;
        }

        if (hasItem && twitemStatus != 1)
        {
            tw_package.PlayForward();
            twitemStatus = 1;
        }

        for (int i = 0; i < itemrewards.Count; i++)
        {
            if (itemrewards[i].mitemid == ItemDefine.GOLD)
            {
                // 生成飞金币
                Instance.GenerateFlyGold(itemrewards[i].transform, tw_gold.transform, null, i * itemFly.posUtil.delay);

            }
            else
            {
                // 生成飞物品
                Instance.GenerateFlyItem(itemrewards[i].transform, trans_itemend, itemrewards[i].sp_icon.spriteName, i * itemFly.posUtil.delay);

            }
        }
        // The callback runs right after the flights are launched, before any of them land.
        if (callback != null)
        {
            callback();
        }
        // The total label starts from goldPrev; the scroll started by coin index 0 then moves it
        // to the current gold.
        lb_goldTotal.text = ProxyManager.playerProxy.goldPrev.ToString();
    }

    // 收集金币
    public void CollectGold(Transform source, System.Action callback)
    {
        hasGold = true;
        // 汇总可以得到金币总值
        goldrewarad = 0;

        if (hasGold && twgoldStatus != 1)
        {
            tw_gold.PlayForward();
            twgoldStatus = 1;
        }
        Instance.GenerateFlyGold(source, tw_gold.transform);

        if (callback != null)
        {
            callback();
        }
        lb_goldTotal.text = ProxyManager.playerProxy.goldPrev.ToString();
    }

    void FlyItemReach()
    {

    }

    public Vector3 TransferWorldPos(Transform target)
    {
        // Moves the helper transform to the target's world position and returns its local
        // position, which is the target expressed in the space of trans_transfer's parent.
        trans_transfer.position = target.position;
        return trans_transfer.localPosition;
    }

    public void ItemCollectStart()
    {
        // Only status 1 starts the wait, so a finish after the tween has been reversed (status 2)
        // or before any collect (status 0) does nothing.
        if (twitemStatus == 1)
            StartCoroutine(UpdateItemCollect());
    }

    public void GoldCollectStart()
    {
        if (twgoldStatus == 1)
            StartCoroutine(UpdateGoldCollect());
    }

    // 定时器方式控制
    IEnumerator UpdateItemCollect()
    {
        while (popItemCount > 0)
        {
            // After the counter first reaches zero, the coroutine waits 0.5 s and checks again, so
            // flights started during that gap keep the tween open.
            while (popItemCount > 0)
            {
                yield return 1;
            }
            yield return new WaitForSeconds(0.5f);
        }
        tw_package.PlayReverse();
        twitemStatus = 2;
    }
    IEnumerator UpdateGoldCollect()
    {
        while (popGoldCount > 0)
        {
            while (popGoldCount > 0)
            {
                yield return 1;
            }
            yield return new WaitForSeconds(0.5f);
        }
        // Closing the tween and setting status 2 lets the next collect open it again.
        tw_gold.PlayReverse();
        twgoldStatus = 2;
    }
}
