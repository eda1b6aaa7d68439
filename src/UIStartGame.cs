/*
 * Sets up the dialog shown before a level starts and registers its mediator. When the open
 * animation ends, it runs guide checks and plays bag-slot unlock effects based on the current
 * cottage level. It then notifies listeners, and it also notifies them when the close animation
 * ends. Dungeon battles skip everything after the base hooks, so neither notification is sent
 * there.
 */
using UnityEngine;
using PureMVC.Interfaces;

public class UIStartGame : UIDialogBase
{
    public const string UIName = "UIStartGame";
    public UILabel lb_level;
    public UITable table_objective;
    public UIItem[] list_bagitem;
    public UIButton btn_start;
    public UIPet pet;
    public UIButton btn_replacePet;
    public UIButton btn_close;
    public UILabel lb_start;
    public GameObject obj_restart;

    public GameObject obj_objective;
    public GameObject obj_loot;
    public GameObject[] TargetObj1;
    public GameObject[] TargetObj2;

    public UILabel TargetLabel1;
    public UILabel TargetLabel2;

    public GameObject obj_condition;

    public UIButton btn_petWindow;
    public GameObject obj_lockpet;
    public GameObject obj_lockloot;

    public UILabel lb_loot;
    public Color col_hardlevel_bg;
    public Color col_hardlevel_close;
    public Color col_hardlevel_mask;
    public UISprite sp_bg;
    public UISprite sp_mask1;
    public UILabel lb_wingem;
    public GameObject[] obj_hardlevel;
    public GameObject obj_collect;
    public UICollection collection;
    public UITable table_func;
    public UIButton btn_ad;

    /// <summary>
    /// Particle effect on the start button. It is created once, reused by later opens and hidden
    /// when closing starts.
    /// </summary>
    private GameObject effect;

    public override string GetUIName()
    {
        return UIName;
    }

    protected override void Init()
    {
        InitMediator(new UIStartGameMediator(this));
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    protected override void OnPlayOpenAnimEnd()
    {
        base.OnPlayOpenAnimEnd();
        // In a dungeon only the base hook runs: no guide checks, unlock effects or open
        // notification.
        if (ProxyManager.cottageProxy.curType == BATTLE_TYPE.Dungeon)
        {
            return;
        }
        GuideDataProxy proxy = ProxyManager.guideDataProxy;
        if (proxy.GuideAvaliable)
        {
            // Only the first matching guide branch runs. The flash-plane guide step wins, then the
            // start-button effect on level 8 or 9 after that guide has passed, then the
            // item-unlock lock display.
            if (proxy.CheckExtraCondition(GuideType.FlashPlane))
            {
                GuideChecker.GuideStepChecker(GuideType.FlashPlane, GuideStep.Step2, true);
            }
            else if (proxy.IsGuideTypePassed(GuideType.FlashPlane) && (ProxyManager.cottageProxy.Current == 8 || ProxyManager.cottageProxy.Current == 9))
            {
                
                if (effect == null)
                {
                    effect = Utility.CreateParticleEffect("Flashstartgame", btn_start.transform, false);
                }
                else
                {
                    effect.SetActive(true);
                }
            }
            else if (proxy.CheckExtraCondition(GuideType.ItemUnlock))
            {
                obj_lockpet.SetActive(true);
                obj_lockloot.SetActive(false);
            }
        }
        // Unlock effects only play above level 7. The item-unlock guide uses the first slot;
        // otherwise the two unlock levels in bag_unlock pick the second or third slot.
        if (ProxyManager.cottageProxy.Current > 7)
        {
            if (ProxyManager.guideDataProxy.CheckExtraCondition(GuideType.ItemUnlock))
            {
                list_bagitem[0].PlayUnlock();
            }
            else if (ProxyManager.bagProxy.unlockHole > 0)
            {
                // bag_unlock must hold two integers split by one comma, or int.Parse throws. With
                // "10,20", a current level of 20 plays the unlock on list_bagitem[2].
                int splicon = ProxyManager.baseValue.bag_unlock.IndexOf(",");
                int hole1 = int.Parse(ProxyManager.baseValue.bag_unlock.Substring(0, splicon));
                int hole2 = int.Parse(ProxyManager.baseValue.bag_unlock.Substring(splicon + 1));
                if (ProxyManager.cottageProxy.cottage.current == hole1)
                {
                    list_bagitem[1].PlayUnlock();
                }
                else if (ProxyManager.cottageProxy.cottage.current == hole2)
                {
                    list_bagitem[2].PlayUnlock();
                }
            }
        }
        GameManager.GetSingleton().SendNotification("UIStartGame_AnimOpen");
    }

    protected override void OnPlayCloseAnimBegin()
    {
        base.OnPlayCloseAnimBegin();
        if (effect != null)
        {
            effect.SetActive(false);
        }
    }

    protected override void OnPlayCloseAnimEnd()
    {
        base.OnPlayCloseAnimEnd();
        // The closing notification is also skipped in dungeons, which matches the open side.
        if (ProxyManager.cottageProxy.curType == BATTLE_TYPE.Dungeon)
        {
            return;
        }
        GameManager.GetSingleton().SendNotification("UIStartGame_AnimEnd");
    }
}
