/*
 * Drives one item slot: its icon, count, buy button, selection frame, and lock and free states.
 * InitBagItemplate shows a template's icon, count and description. InitBagItem shows what the bag
 * holds through RefreshCount and stores a click callback. RefreshCount sets useAvailable from
 * whether the bag has the item, and OnClick uses that to choose between opening the buy UI and
 * toggling the bag item's selection. LockItem, PlayUnlock and SetFree set flags that make OnClick
 * return early.
 */
using System;
using UnityEngine;

public class UIItem : MonoBehaviour
{
    public UISprite sp_bg;
    public UISprite sp_icon;
    public UILabel lb_count;
    public UIButton btn_buy;
    public bool bIsChangeBgOnSelect=false;
    
    /// <summary>
    /// Invoked after a selection toggle in OnClick; set by InitBagItem.
    /// </summary>
    public Action callback;    

    public UILabel lb_desc;
    public Transform trans_popdesc;

    public GameObject obj_select;
    public GameObject obj_countbg;
    public GameObject obj_get;//可以免费获取物品的提示

    public GameObject obj_show;

    public GameObject obj_free;

    public Animation anim_select;
    public Animation anim_unlock;

    /// <summary>
    /// True only when RefreshCount found the item in the bag. While it is false, clicks open the
    /// buy UI instead.
    /// </summary>
    bool useAvailable = false;
    [HideInInspector]
    public int mitemid;

    UIAtlas oriAtlas;

    public GameObject obj_lock;
    public GameObject obj_unlock;

    bool locked=false;
    bool freeUse = false;

    void Awake()
    {
        if (sp_icon != null)
            oriAtlas = sp_icon.atlas;
    }
    void Start()
    {
        if (btn_buy != null)
            EventDelegate.Add(btn_buy.onClick, OnClickBuy);
    }

    public UNetPkg.ItemTemplate InitBagItemplate(int itemid, int count = 0,bool snap=true)
    {
        mitemid = itemid;
        var t = ProxyManager.itemTemplateProxy.GetTemplateById(itemid);

        //设置图标
        if (sp_icon)
        {
            // Id 17 uses the localized atlas; every other id restores the atlas captured in Awake.
            if (itemid == 17)
            {
                sp_icon.atlas = LocalizationManager.Instance.curAtlas;
            }
            else
            {
                sp_icon.atlas = oriAtlas;
            }

            sp_icon.spriteName = t.icon;
            if (snap)
            {
                sp_icon.MakePixelPerfect();
            }
        }

        //设置数量
        if (lb_count)
        {
            // A count of 0 falls back to the template's pile value, so InitBagItemplate(id) with
            // no count shows t.pile.
            if (count == 0)
                lb_count.formatText(t.pile);
            else
                lb_count.formatText(count);
        }

        if (lb_desc)
        {
            lb_desc.text = Utility.GetString(t.des);
        }

        return t;
    }

    /// <summary>
    /// 初始化公用道具条目
    /// </summary>
    /// <param name="itemid"></param>
    /// <param name="_callback"></param>
    /// <returns></returns>     
 
    public UNetPkg.ItemTemplate InitBagItem(int itemid, Action _callback = null)
    {
        mitemid = itemid;
        var t = ProxyManager.itemTemplateProxy.GetTemplateById(itemid);

        //设置图标
        if (sp_icon != null)
        {
            sp_icon.spriteName = t.icon;
            sp_icon.MakePixelPerfect();
        }
        //设置数量
        RefreshCount();
        //设置回调
        callback = _callback;

        return t;
    }

    void OnPress(bool isHover)
    {
        // Only slots with a popup anchor show a description while pressed; releasing the press
        // hides it.
        if (trans_popdesc != null)
        {
            if (isHover)
            {
                UIPopCenter.Instance.PopItemDesc(this);
            }
            else
            {
                UIPopCenter.Instance.HideItemDesc();
            }
        }
    }

    void OnClick()
    {
        //如果新手引导激活 则触发商城购买
        if(ProxyManager.guideDataProxy.GuideAvaliable)
        {
            if(ProxyManager.guideDataProxy.ExecuteGuide != null)
            {
                // During a HardLevel guide, a click only sends this item id to the start-game UI
                // and skips every other check.
                if(ProxyManager.guideDataProxy.ExecuteGuide.guideType == GuideType.HardLevel)
                {
                    GameManager.GetSingleton().SendNotification("UIStartGame_GuideItemGet",mitemid);                    
                    return;
                }                
            }
        }
        // Slots without a buy button ignore clicks that get past the guide check.
        if (btn_buy == null)
            return;


        //游戏中 如果当前主人不是动的 不允许使用技能
        if (mitemid == 12 && StateManager.Instance.GetCurrentGAMESTATE() == GAME_STATE.GAME_STATE_GAME)
        {
            // Item 12 in the game state is blocked unless the level is playing and dragging is not
            // blocked, or the BattleMagic guide is at Step1.
            if (LevelManager.Instance.gameStatus != GameState.Playing || (LevelManager.Instance.DragBlocked && !ProxyManager.guideDataProxy.IsExecuteGuideInfo(GuideType.BattleMagic,GuideStep.Step1)))
            {
                return;
            }
        }
        //道具解锁中 点击任意道具直接结束引导
        if (ProxyManager.guideDataProxy.GuideAvaliable && ProxyManager.guideDataProxy.IsExecuteGuideInfo(GuideType.ItemUnlock, GuideStep.Step2))
        {
            // Any click during ItemUnlock Step2 advances the guide, even on a locked or free slot,
            // because this runs before those checks.
            ProxyManager.guideDataProxy.GotoNext();
        }
        if (locked)
        {
            return;
        }
        if (freeUse)
        {
            return;
        }
        if (!useAvailable)
        {
            OnClickBuy();
        }
        else
        {
            if (bIsChangeBgOnSelect)
            {
                // Selection is stored on the bag item, so RefreshCount can later redraw the same
                // frame from it.
                var _bagitem = ProxyManager.bagProxy.GetBagItem(mitemid);
                if (_bagitem.bIsSelected)
                {
                    AudioManager.Instance.PlayWavByName(SoundDefine.ITEMUNEQUIP);
                }
                else
                {
                    AudioManager.Instance.PlayWavByName(SoundDefine.ITEMEQUIP);
                }
                _bagitem.bIsSelected = !_bagitem.bIsSelected;

                if (_bagitem.bIsSelected)
                {
                    ProcessSelected(true);
                }
                else
                {
                    ProcessSelected(false);
                }
                obj_select.SetActive(_bagitem.bIsSelected);
                obj_countbg.SetActive(!_bagitem.bIsSelected);
                sp_bg.spriteName = _bagitem.bIsSelected ? "item_frame02" : "item_frame01";
            }
            if (callback != null)
                callback();
        }
    }

    void OnClickBuy()
    {
        UIPanelManager.Instance.OpenUI("UIBuyItem");
        GameManager.GetSingleton().SendNotification("UIBuyItem_RefreseUI",mitemid);
    }

    public void ShowSelect()
    {
        obj_select.SetActive(true);
        obj_countbg.SetActive(false);
        btn_buy.gameObject.SetActive(false);
        lb_count.gameObject.SetActive(false);
    }

    //刷新个数
    public void RefreshCount()
    {
        var item = ProxyManager.bagProxy.GetBagItem(mitemid);

        
        // An owned item shows its count and hides the buy button; an item not in the bag shows the
        // buy button instead. Both branches hide obj_free, so SetFree has to run after
        // RefreshCount for the free mark to show.
        if (item != null)
        {
            lb_count.gameObject.SetActive(true);
            //设置数量
            lb_count.formatText(item.count);
            btn_buy.gameObject.SetActive(false);
            useAvailable = true;

            if (bIsChangeBgOnSelect)
            {
                obj_select.SetActive(item.bIsSelected);
                obj_countbg.SetActive(!item.bIsSelected);
                sp_bg.spriteName = item.bIsSelected ? "item_frame02" : "item_frame01";
            }
            if (obj_free)
            {
                obj_free.SetActive(false);                             
            }
        }
        else 
        {
            btn_buy.gameObject.SetActive(true);
            lb_count.gameObject.SetActive(false);
            if (bIsChangeBgOnSelect)
            {
                obj_select.SetActive(false);
                obj_countbg.SetActive(true);
                sp_bg.spriteName = "item_frame01";
            }
            useAvailable = false;
            if (obj_free)
            {
                obj_free.SetActive(false);
            }
        }
    }

    void OnLongPress()
    {
    }

    public void LockItem(bool _lock)
    {
        locked = _lock;
        obj_lock.SetActive(_lock);
        obj_unlock.SetActive(!_lock);
    }

    public void PlayUnlock()
    {
        // When the animation ends, NGUI calls OnUnlockFinish by name on the eventReceiver set
        // below.
        ActiveAnimation act = ActiveAnimation.Play(anim_unlock, AnimationOrTween.Direction.Forward);
        act.eventReceiver = this.gameObject;
        act.callWhenFinished = "OnUnlockFinish";
        ProxyManager.bagProxy.unlockHole = 0;

        // This object's name goes to UICamera.SetTouchGameObject until OnUnlockFinish passes null.
        UICamera.SetTouchGameObject(this.name);
    }

    void OnUnlockFinish()
    {
        //清理
        UICamera.SetTouchGameObject(null);
        //设置解锁
        locked = false;

        // After the unlock finishes, the ItemUnlock Step2 check runs only if the guide's extra
        // condition holds.
        if(ProxyManager.guideDataProxy.CheckExtraCondition(GuideType.ItemUnlock))
        {
            GuideChecker.GuideStepChecker(GuideType.ItemUnlock,GuideStep.Step2,true);
        }
    }

    public bool IsLocked
    {
        get
        {
            return locked;
        }
    }
    public void SendMessage(string msg)
    {
    }

    public void SetFree(bool _free)
    {
        // A free slot is drawn selected and OnClick ignores it. Turning free off hides obj_free
        // but leaves the selection visuals for RefreshCount to reset.
        freeUse = _free;
        obj_free.SetActive(freeUse);
        if(freeUse)
        {
            obj_select.SetActive(true);
            obj_countbg.SetActive(false);
            sp_bg.spriteName = "item_frame02";
        }
    }

    public void ProcessSelected(bool bIsplay)
    {
        // Plays the selection animation when true and stops it when false.
        if(bIsplay)
        {
            anim_select.Play();
        }
        else
        {
            anim_select.Stop();
        }
    }

}
