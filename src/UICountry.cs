/*
 * Scene detail dialog holding many widgets for locked and unlocked states: unlock and upgrade
 * buttons, level and collect-timer readouts, decoration and pet sections, and a reward table. The
 * mediator built in Init fills and switches them. This class adds two hooks: when the open
 * animation ends it may advance the scene-upgrade tutorial, and RefreshUI sends the refresh
 * notification with the current scene as its body.
 */
using UnityEngine;

public class UICountry : UIDialogBase
{
    public const string UIName = "UICountry";
    public UITable table_lock;
    public UITable table_upgrade;
    public UIButton btn_close;
    public UILabel lb_countryName;
    public UISprite sp_country;
    public UILabel lb_unlocktitle;
    public UISprite sp_pet;
    public UITable table_itereward;
    public GameObject obj_rewarditem;
    public GameObject obj_unlock;
    public GameObject obj_lock;
    public UIButton btn_upgrade;
    public UIButton btn_unlock;
    public UILabel lb_level;
    public UIProgressBar prograss_time;
    public UILabel lb_collecttime;
    public UILabel lb_collectgod;
    public UIButton btn_collect;
    public UIButton btn_decoration;
    public GameObject obj_decorationlock;
    public UILabel lb_decorationlock;
    public GameObject obj_cliplock;
    public GameObject obj_petlock;
    public GameObject obj_petunlock;
    public UILabel lb_petname;
    public UILabel lb_petcost;
    public UILabel lb_petskill;
    public UIButton btn_equip;
    public GameObject obj_equipped;
    public GameObject obj_max;
    public UILabel lb_unlockCapacity;
    public UILabel lb_unlockSpeed;
    public UISprite sp_petborder;
    public UIButton btn_petDetail;
    public UILabel lb_unlockNeed;
    public GameObject obj_unlockReady;
    public UIItem collectGold;
    public GameObject obj_ui;

    public override string GetUIName()
    {
        return UIName;
    }

    protected override void Init()
    {
        InitMediator(new UICountryMediator(this));
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
    protected override void OnPlayCloseAnimEnd() {
        base.OnPlayCloseAnimEnd(); 
    }
    protected override void OnPlayOpenAnimEnd() {
        base.OnPlayOpenAnimEnd();
        // Runs after the open animation so the tutorial step points at widgets already in place.
        // It does so only when guides are enabled and the scene-upgrade guide is not yet passed,
        // and it always asks for Step2 of that guide.
        if(ProxyManager.guideDataProxy.GuideAvaliable && !ProxyManager.guideDataProxy.IsGuideTypePassed(GuideType.ScenseUpgrade)) {
            GuideChecker.GuideStepChecker(GuideType.ScenseUpgrade, GuideStep.Step2, true);
        }
    }
    
    public override void RefreshUI()
    {
        // The body carries the cottage proxy's current scene, so the handler redraws for whichever
        // scene is active when this is called.
        GameManager.GetSingleton().SendNotification("UICountry_RefreshUI", ProxyManager.cottageProxy.curScense);

    }
}
