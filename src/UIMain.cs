/*
 * Main screen dialog. UIMainMediator handles most widgets, while this view keeps the level label
 * and the collect marker pinned to bones of a Spine animation. It does this with a per-frame
 * coroutine that runs from the start of the open animation to the end of the close animation and
 * restarts when the app regains focus. RefreshUI and the end of the open animation also decide
 * which one-off popup, guide or activity to launch, using proxy state such as newCottagePass.
 * RefreshUI reads that flag and OnPlayOpenAnimEnd clears it. In the dungeon game state, both
 * methods skip this logic.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Spine;

public class UIMain : UIDialogBase {
    public const string UIName = "UIMain";

    public UILabel lb_power;
    public UILabel lb_time;
	public UILabel lb_gold;
    public UILabel lb_level;
	public GameObject obj_level;

	public UIButton btn_buyPower;
	public UIButton btn_buyGold;
    public UIButton btn_daily;
    public UIButton btn_option;
    public UIButton btn_cottage;
    public UILabel lb_country;
    public UIButton btn_left;
    public UIButton btn_right;
    public UIButton btn_random;
    public UIButton btn_country;
    public GameObject obj_dailyReady;
	public GameObject obj_gem;
	public UILabel lb_gem;
	public UIButton btn_cameraback;

	public GameObject obj_contract;
	public GameObject obj_country;
	public UIButton btn_contract;
	public GameObject obj_gemfly;
    public TweenPosition tw_country;
    

    public GameObject obj_screenLock;

	public GameObject obj_unlockhint;
	public GameObject obj_collecthint;
	public GameObject obj_uphint;
	public GameObject obj_unlockgohint;
	public UILabel lb_unlock;
	public UIButton btn_unlock;
	public UIButton btn_collect;
	public UIButton btn_upgrade;

	public UIButton btn_gem;

    public GameObject obj_freeguide;

    public UIButton btn_sign;

    public Animation anim_sign;
    public GameObject obj_sighReady;
    public GameObject obj_signIcon;

    public GameObject obj_sign;

    public UIButton btn_activity;
    public UILabel lb_activitytime;

    public GameObject obj_block;

    public UIButton btn_share;

    public UILabel lb_share;

    public GameObject obj_unlimited;

    public UIButton btn_advertise;

    public UIButton btn_newbieTask;
    public GameObject obj_newbieReady;

    public GameObject obj_collect;

    public GameObject obj_mail;
    public UIButton btn_mail;

    public UIButton btn_head;

    public GameObject obj_waittomorrow;

    public UILabel lb_adleft;

    public UIButton btn_rank;

    public UIButton btn_dungeon;

	public GameObject obj_town;

	public GameObject obj_sharereward;
	public UISprite sp_share;

    #region NewFunctions
    public AnimationController plane;

    Vector3 posLabel;

	public Transform trans_goldIcon;
	public UIItem itemFlyGold;

    /// <summary>
    /// CheckUnlockPreview scans these in array order and previews the first one whose unlockLevel
    /// is above the current cottage.
    /// </summary>
    public UnlockFunction[] unlockFunctions;
    public UIUnlockPreview unlockPreview;

    public UIButton btn_DelayRate;

	public override string GetUIName() {
		return UIName;
	}
	
    /// <summary>
    /// These bones are looked up once in Init and read every frame by UpdateSpineMove. offset holds
    /// obj_collect's initial local position.
    /// </summary>
    Bone root;
    Bone flag;
    Vector3 offset;
	protected override void Init ()
	{
		InitMediator (new UIMainMediator (this));
		posLabel = lb_level.transform.localPosition;
		offset = obj_collect.transform.localPosition;
        // UpdateSpineMove reads both bones every frame, so they must be found here before the
        // coroutine starts.
        flag = plane.FindBone("zi");
        root = plane.FindBone("root");
    }

	/// <summary>
	/// Each frame, this turns a bone height on the plane animation into a world point. It projects
	/// that point to the screen with UIPanelManager's UI camera, maps it back to the world with
	/// UICamera.currentCamera, and moves the target there.
	/// </summary>
	IEnumerator UpdateSpineMove () {
        while (true)
        {
            Vector3 worldPos = plane.transform.position;
            // Only the bone's WorldY is used, scaled by the plane's world Y scale, so the label
            // follows the bone vertically and keeps the plane's X. For example, bone WorldY 2 with
            // lossyScale.y 0.5 puts the point 1 unit above the plane's position.
            Vector3 zipos = worldPos + new Vector3(0, flag.WorldY * plane.transform.lossyScale.y, 0);

            float fal = CameraAdapter.mUIScale;
            Vector3 vr = UIPanelManager.Instance.uicamera.WorldToScreenPoint(new Vector3(zipos.x, zipos.y, zipos.z));
            // If no UICamera is current, the label stays where it was for that frame.
            if (UICamera.currentCamera != null)
                lb_level.transform.position = UICamera.currentCamera.ScreenToWorldPoint(vr);

            // The collect marker is repositioned only while it is active in the hierarchy.
            if (obj_collect.activeInHierarchy)
            {
                Vector3 bgpos = worldPos + new Vector3(0, root.WorldY * plane.transform.lossyScale.y, 0);
                Vector3 vrbg = UIPanelManager.Instance.uicamera.WorldToScreenPoint(new Vector3(bgpos.x, bgpos.y, bgpos.z));
                if (UICamera.currentCamera != null)
                {
                    obj_collect.transform.position = UICamera.currentCamera.ScreenToWorldPoint(vrbg);
                    // Adding the saved initial local position after placing the marker at the root
                    // bone keeps it shifted from that point as it was laid out.
                    obj_collect.transform.localPosition += offset;
                }
                
            }            

            yield return 1;
        }
    }
    #endregion
	
	protected override void OnDestroy ()
	{
		base.OnDestroy ();
	}
	
	public override void RefreshUI ()
	{
        // In the dungeon state only the mediator refresh happens; no guide, popup, activity or
        // preview logic runs.
        if (StateManager.Instance.GetCurrentGAMESTATE() == GAME_STATE.GAME_STATE_DUNGEON)
        {
            GameManager.GetSingleton().SendNotification("UIMain_RefreshUI");
            return;
        }
		
		// This is set before the refresh notification, so the mediator's refresh sees curScense as
		// 1 while the ScenseUpgrade guide is still pending.
		if (ProxyManager.guideDataProxy.GuideAvaliable&&!ProxyManager.guideDataProxy.IsGuideTypePassed (GuideType.ScenseUpgrade)) {
			ProxyManager.cottageProxy.curScense=1;
		}

		GameManager.GetSingleton ().SendNotification ("UIMain_RefreshUI");

		// This runs only after a cottage pass and once Current reaches FIRST_GIFT. For example,
		// with FIRST_GIFT at 5, a Current of 5 passes (5 > 4) and a Current of 4 does not.
		if (ProxyManager.cottageProxy.newCottagePass && ProxyManager.cottageProxy.Current > ConstDefine.FIRST_GIFT - 1) 
        {
			// Only the first matching milestone in the chain below acts on each refresh: the
			// rating dialog at 32 first, then the first, second and third gift activities at their
			// levels.
			Gift gift=ProxyManager.activityProxy.GetActivityT<Gift>(Activity_Type.Gift);

            //弹出好评
            if (ProxyManager.cottageProxy.FirstMeet(32))
            {
                UIPanelManager.Instance.OpenUI(UIRate.UIName);
            }
            //检查新手礼包
            else if (ProxyManager.cottageProxy.FirstMeet(ConstDefine.FIRST_GIFT))
            {
				ProxyManager.activityProxy.StartActivity(ConstDefine.FirstActivity,true);
            }
            else if (ProxyManager.cottageProxy.FirstMeet(gift.gift2Level))
            {
				ProxyManager.activityProxy.StartActivity(ConstDefine.SecondActiviy,true);
            }
            else if (ProxyManager.cottageProxy.FirstMeet(gift.gift3Level))
            {
				ProxyManager.activityProxy.StartActivity(ConstDefine.ThirdActivity,true);
            }            
            
			// This runs after the milestone chain, whether or not any branch matched.
			ProxyManager.activityProxy.CheckActivityStart ();
		}

        // This runs on every refresh outside the dungeon, even when no cottage was passed.
        CheckUnlockPreview();
    }
	
	protected override void OnPlayOpenAnimEnd ()
	{
		base.OnPlayOpenAnimEnd ();

        if (StateManager.Instance.GetCurrentGAMESTATE() == GAME_STATE.GAME_STATE_DUNGEON)
        {
            
            return;
        }

        // At most one guide from this ordered chain starts on each open; earlier entries take
        // priority.
        if (ProxyManager.guideDataProxy.GuideAvaliable)
        {
            if (ProxyManager.guideDataProxy.CheckExtraCondition(GuideType.GameIntroduce))
            {
                GuideChecker.GuideStepChecker(GuideType.GameIntroduce, GuideStep.Step0, true);     
            }
            else if (ProxyManager.guideDataProxy.CheckExtraCondition(GuideType.GameIntroduce2))
            {
                GuideChecker.GuideStepChecker(GuideType.GameIntroduce2, GuideStep.Step0, true);
                
            }
            else if (ProxyManager.guideDataProxy.CheckExtraCondition(GuideType.FlashPlane))
            {
                GuideChecker.GuideStepChecker(GuideType.FlashPlane, GuideStep.Step0, true);
            }
            else if (ProxyManager.guideDataProxy.CheckExtraCondition(GuideType.ItemUnlock))
            {
                // This makes sure the player holds bag item 1 before the ItemUnlock guide starts,
                // adding one only if none is held.
                if (!ProxyManager.bagProxy.HasBagItem(1))
                {
                    ProxyManager.bagProxy.AddBagItem(1, 1);
                }

                GuideChecker.GuideStepChecker(GuideType.ItemUnlock, GuideStep.Step0, true);
            }
            else if (ProxyManager.guideDataProxy.CheckExtraCondition(GuideType.SignReward))
            {
                GuideInfo guide = ProxyManager.guideDataProxy.GetCurrentGuide(GuideType.SignReward);
                // The SignReward guide resumes at its stored step instead of starting from Step0.
                GuideChecker.GuideStepChecker(GuideType.SignReward, guide.guideStep, true);
            }
            else if (ProxyManager.guideDataProxy.CheckExtraCondition(GuideType.NewbiwTask))
            {
                GuideChecker.GuideStepChecker(GuideType.NewbiwTask, GuideStep.Step0, true);
                ProxyManager.activityProxy.GetActivity(Activity_Type.SevenDayTask).Start();
            }
            else if (ProxyManager.guideDataProxy.IsGuideTypePassed(GuideType.FlashPlane)
               && ProxyManager.cottageProxy.Current<=9)
            {
                GameManager.GetSingleton().SendNotification("UIMain_GuideFreeCottage");
            }
            else if (ProxyManager.guideDataProxy.CheckExtraCondition(GuideType.GemUnlock))
            {
                GuideChecker.GuideStepChecker(GuideType.GemUnlock, GuideStep.Step0, true);
            }
            else if (ProxyManager.guideDataProxy.CheckExtraCondition(GuideType.ScenseUpgrade))
            {
                GuideChecker.GuideStepChecker(GuideType.ScenseUpgrade, GuideStep.Step0, true);
            }
            else if (ProxyManager.guideDataProxy.CheckExtraCondition(GuideType.DailyMission))
            {
                GuideChecker.GuideStepChecker(GuideType.DailyMission, GuideStep.Step0, true);
            }

            // This is checked after the chain, whichever guide started, but only while guides are
            // available.
            if (ProxyManager.bagProxy.unlockPop)
            {
                UIPanelManager.Instance.OpenUI(UIItemUnlock.UIName);
            }
        }

        PlayerPrefManager.Instance.CheckExistSave();

        if (ProxyManager.cottageProxy.newCottagePass)
        {
            // Once this is cleared, RefreshUI's cottage-pass branch stops running until the flag
            // is set again.
            ProxyManager.cottageProxy.newCottagePass = false;
            // every time pass the cottage, check rateCounter and show rate
            if (ProxyManager.cottageProxy.Current > 32 && !ProxyManager.versionProxy.isRated)
            {
                // Each pass beyond cottage 32 calls ReduceRate. The rating dialog opens only when
                // AnyPopUI is true, no guide is executing and rateCounter is zero or below.
                ProxyManager.versionProxy.ReduceRate();

                if (AnyPopUI() && ProxyManager.guideDataProxy.ExecuteGuide == null && ProxyManager.versionProxy.rateCounter <= 0)
                {
                    UIPanelManager.Instance.OpenUI(UIRate.UIName);
                }   
            }

        }
    }

    /// <summary>
    /// Returns true when UIPanelManager reports null as the top UI name.
    /// </summary>
    bool AnyPopUI()
    {
        string str = UIPanelManager.Instance.GetCurTopUIName();
        return str == null;
    }


    /// <summary>
    /// The follow loop starts as the open animation begins, so the label is positioned while the
    /// dialog animates in.
    /// </summary>
    protected override void OnPlayOpenAnimBegine()
    {
        StartCoroutine(UpdateSpineMove());
    }

    protected override void OnPlayCloseAnimEnd()
    {
        base.OnPlayCloseAnimEnd();
        // This stops the follow loop along with every other coroutine on this component.
        StopAllCoroutines();
    }

    /// <summary>
    /// Checks every 60 seconds until the MainReward ad is available, then sends AdCDChange once.
    /// </summary>
    IEnumerator CheckAdvertise()
	{
        while (!AdvertiseManager.Instance.IsAdAvailable("MainReward", false))
            yield return new WaitForSeconds(60);

        GameManager.GetSingleton().SendNotification("AdCDChange");
    }

    void CheckUnlockPreview()
    {
        // Both are hidden first, so the preview appears only when a future unlock exists, and
        // btn_DelayRate stays hidden. For example, unlock levels [5, 10, 20] with a current level
        // of 7 preview the 10 entry; at 20 or above, nothing is shown.
        unlockPreview.gameObject.SetActive(false);
        btn_DelayRate.gameObject.SetActive(false);
        int curLevel = ProxyManager.cottageProxy.Current;
        for (int i = 0; i < unlockFunctions.Length; i++)
        {
            if (unlockFunctions[i].unlockLevel > curLevel)
            {
                unlockPreview.gameObject.SetActive(true);
                unlockPreview.SetPreview(unlockFunctions[i]);
                break;
            }
        }
    }

    void OnApplicationFocus(bool isFocus)
    {
        if (isFocus)
        {
            // Stopping everything before restarting keeps a single follow loop running after focus
            // returns.
            StopAllCoroutines();
            StartCoroutine(UpdateSpineMove());
        }
    }
}
