/*
 * Drives the main game screen. The constructor binds each button of the UIMain view to a handler.
 * AddNotifies subscribes to game and UI notifications, and HandleNotification routes each one to a
 * refresh method that reads the ProxyManager proxies and toggles widgets. RefreshUI does the full
 * pass, and the Refresh/Change helpers update single areas. Scene browsing shares currentSences
 * with cottageProxy.curScense, and CottageChange writes both together. Most button handlers open a
 * panel by name, start a guide step or change the game state.
 */
using UnityEngine;
using System;
using PureMVC.Interfaces;
using System.Collections;
using System.Collections.Generic;
using UNetPkg;

/// <summary>
/// Mediator over a UIMain view, which the members reach through getUI.
/// </summary>
public class UIMainMediator : BaseCommMediator<UIMain>
{
	/// <summary>
	/// Hides the base Notify with its own names. Every value carries a "UIMain_" prefix so it is
	/// distinct from other mediators' names. The type goes to base.AddNotifies, and
	/// HandleNotification switches on these constants.
	/// </summary>
	public new class Notify
	{
		public const string Notify_RefreshUI = "UIMain_RefreshUI";			// 刷新UI		
		public const string Notify_PowerGain = "UIMain_PowerGain";			// Power增加效果	
		public const string Notify_CoutryFly = "UIMain_CoutryFly";			// Country解锁飞行	
		public const string Notify_SetSetpPosition = "UIMain_SetSetpPosition";	// 更换位置

		
		public const string Notify_FlashCottage = "UIMain_FlashCottage";	// 打开免费公寓入口		
		public const string Notify_GemFly = "UIMain_GemFly";	// 打开第一个宝石飞行		
		public const string Notify_ScreenLock = "UIMain_ScreenLock";		
		public const string Notify_GuideFreeCottage = "UIMain_GuideFreeCottage";
		public const string Notify_SignEffect = "UIMain_SignEffect";
		public const string Notify_AdFinish = "UIMain_AdFinish";
		public const string Notify_MapGoldCollect = "UIMain_MapGoldCollect";		// 购买完国家之后的飞行
	}

	public const string NAME = "UIMainMediator";
	
	/// <summary>
	/// Scene id shown on the main screen. It stays 0 until RefreshUI copies cottageProxy.curScense,
	/// and the arrow logic keeps it between 1 and the scene template count.
	/// </summary>
	int currentSences = 0;
	/// <summary>
	/// Only set to true, by Notify_FlashCottage or Notify_GuideFreeCottage. RefreshUI reapplies it
	/// to obj_freeguide, so once set, every full refresh shows the free-guide marker again, even
	/// after OnClickCottage hid it.
	/// </summary>
	bool showFreeGuide = false;
	/// <summary>
	/// Handlers are added to each button's onClick list once, when the mediator is built, and the
	/// shown code never removes them.
	/// </summary>
	public UIMainMediator(UIMain ui) : base(NAME, ui)
	{
		EventDelegate.Add(ui.btn_buyGold.onClick, OnClickBuyGold);
		EventDelegate.Add(ui.btn_cottage.onClick, OnClickCottage);
		EventDelegate.Add(ui.btn_daily.onClick, OnClickDaily);
		EventDelegate.Add(ui.btn_left.onClick, OnClickLeft);
		EventDelegate.Add(ui.btn_option.onClick, OnClickOption);
		EventDelegate.Add(ui.btn_right.onClick, OnClickRight);
		EventDelegate.Add(ui.btn_buyPower.onClick, OnClickBuyPower);
		EventDelegate.Add(ui.btn_random.onClick, OnClickRandom);

		EventDelegate.Add(ui.btn_country.onClick, OnClickCountry);
		EventDelegate.Add(ui.btn_cameraback.onClick, OnClickCameraBack);
		EventDelegate.Add(ui.btn_contract.onClick, OnClickContract);
		EventDelegate.Add(ui.btn_collect.onClick, OnClickCollectGold);
		EventDelegate.Add(ui.btn_upgrade.onClick, OnClickUpgrade);
		EventDelegate.Add(ui.btn_unlock.onClick, OnClickUnlock);
		EventDelegate.Add(ui.btn_gem.onClick, OnClickGem);

		EventDelegate.Add(ui.btn_sign.onClick, onClickSign);
		EventDelegate.Add(ui.btn_activity.onClick, OnClickActivity);
		EventDelegate.Add(ui.btn_share.onClick, OnShare);
		EventDelegate.Add(ui.btn_advertise.onClick, OnAdvertise);
		EventDelegate.Add(ui.btn_newbieTask.onClick, OnNewbieTask);
		EventDelegate.Add(ui.btn_mail.onClick,OnMail);
		EventDelegate.Add(ui.btn_rank.onClick, OnRank);
		EventDelegate.Add(ui.btn_dungeon.onClick, OnDungeon);
		EventDelegate.Add(ui.btn_DelayRate.onClick, OnDelayRate);
	}

	/// <summary>
	/// A notification reaches HandleNotification only if its name is registered here or through the
	/// Notify type passed to the base method.
	/// </summary>
	protected override void AddNotifies()
	{
		base.AddNotifies<Notify>();
		AddNotify(GameNotify.GoldChange);
		AddNotify(GameNotify.PowerChange);
		AddNotify(GameNotify.PowerTimeChange);
		AddNotify(GameNotify.CountryUnlock);
		AddNotify(GameNotify.CountryUpgrade);
		AddNotify(GameNotify.GemChange);
		AddNotify(GameNotify.CameraMoveEnd);
		AddNotify("GuideEnd");
		AddNotify(GameNotify.CountrySelect);
		AddNotify(GameNotify.CheckOver);
		AddNotify(GameNotify.GoldCollect);
		AddNotify(GameNotify.MissionRewardGet);
		AddNotify(GameNotify.RefreshSignReward);
		AddNotify(GameNotify.GiftStart);
		AddNotify(GameNotify.GiftEnd);
		AddNotify(GameNotify.GiftTimeChange);
		AddNotify(GameNotify.CountryUpgradeFinish);
		AddNotify(GameNotify.CountryUnlock);
		AddNotify(GameNotify.CountryUnlockFinish);
		AddNotify(GameNotify.UnlimitedTimeStart);
		AddNotify(GameNotify.UnlimitedTimeChange);
		AddNotify(GameNotify.UnlimitedTimeEnd);
		AddNotify(GameNotify.AdCDStart);
		AddNotify(GameNotify.AdCDFinish);
		AddNotify(GameNotify.ProgressionTimeStart);
		AddNotify(GameNotify.ProgressionTimeEnd);
		AddNotify(GameNotify.TaskComplete);
		AddNotify(GameNotify.TaskRewardGet);
		AddNotify(GameNotify.TaskRewardGetSeven);
		AddNotify(GameNotify.SupplyGet);
		AddNotify(GameNotify.MailRead);
		AddNotify(GameNotify.AdCDChange);
		AddNotify(GameNotify.AdCountFull);
		AddNotify(GameNotify.AdCountClear);
		AddNotify(GameNotify.MailChange);
		AddNotify(GameNotify.PlayerFlagChange);
		AddNotify(GameNotify.RankStateChange);
		AddNotify(GameNotify.ShareSuccess);
		AddNotify(GameNotify.AdShowFinish);
		AddNotify(GameNotify.AdShowError);
		AddNotify(UIRateMediator.Notify.Notify_RateSuccess);
		AddNotify(GameNotify.GoldScroll);
		AddNotify(GameNotify.AdDispose);
	}
	
	/// <summary>
	/// Each body is cast to the type the case expects: CameraState for CameraMoveEnd, int for
	/// CountrySelect and RankStateChange, Vector3 for Notify_SetSetpPosition, bool for
	/// Notify_ScreenLock, string for AdShowFinish. A body of another type throws
	/// InvalidCastException.
	/// </summary>
	public override void HandleNotification(INotification notification)
	{
		switch (notification.Name)
		{
			// Animates the gold label from its shown value to the new total instead of replacing
			// the text.
			case GameNotify.GoldScroll:
				GoldChange(true);
				break;
			case Notify.Notify_RefreshUI:
				RefreshUI();
				break;
			// After the gold label, the hints of the scene in cottageProxy.curScense are
			// re-evaluated without moving the camera.
			case GameNotify.GoldChange:		// 金币初始化处理
				GoldChange();
				CottageChange(ProxyManager.cottageProxy.curScense, false);
				break;
		case GameNotify.PowerChange:
			PowerChange();
			break;
		case GameNotify.PowerTimeChange:
			PowerTimeChange();
			break;
		// RefreshUI(false) leaves the gold label untouched. obj_block stays up until
		// CountryUpgradeFinish or CountryUnlockFinish hides it.
		case GameNotify.CountryUnlock:
			RefreshUI(false);
			getUI.obj_block.SetActive(true);
			break;
		case GameNotify.CountryUpgrade:
			RefreshUI(false);
			getUI.obj_block.SetActive(true);
			break;
		case GameNotify.CountryUpgradeFinish:
		case GameNotify.CountryUnlockFinish:
			getUI.obj_block.SetActive(false);
			break;
		case Notify.Notify_PowerGain:
			Utility.CreateParticleEffect(ParticleDefine.LIFE_REGEN,getUI.lb_power.transform);
			break;
		case GameNotify.GemChange:
			GemChange();
			CottageChange(ProxyManager.cottageProxy.curScense, false);
			break;
		// The camera-back button is visible only while the camera has come to rest in the Near
		// state.
		case GameNotify.CameraMoveEnd:
			getUI.btn_cameraback.gameObject.SetActive((CameraState)notification.Body == CameraState.Near);
			break;
		case "GuideEnd":
			{
				GuideInfo info = (GuideInfo)notification.Body;
				// The first guide step that is executing decides the branch, so at most one of the
				// three actions runs per GuideEnd.
				if(ProxyManager.guideDataProxy.IsExecuteGuideInfo(GuideType.GameIntroduce, GuideStep.Step0))
				{
					getUI.btn_cottage.gameObject.SetActive(true);
				}
				else if(ProxyManager.guideDataProxy.IsExecuteGuideInfo(GuideType.FlashPlane, GuideStep.Step0))
				{
					getUI.obj_freeguide.SetActive(true);
				}
				else if(ProxyManager.guideDataProxy.IsExecuteGuideInfo(GuideType.GemUnlock, GuideStep.Step1))
				{
					// The ScenseUpgrade step is started one frame later, not within this
					// notification.
					UnityUtil.DelayFrameCall(1, getUI, ()=> {
						GuideChecker.GuideStepChecker(GuideType.ScenseUpgrade, GuideStep.Step0, true);
					});
				}
				break;
			}
		case Notify.Notify_SetSetpPosition:
				{
					// Body is a world position. StartCountryFly later tweens this same transform
					// from its localPosition, so this sets the start point of the country fly.
					Transform tran = getUI.tw_country.transform;
					tran.position = (Vector3)notification.Body;
				}
			break;
		case GameNotify.CountrySelect:
			CottageChange((int)notification.Body, false);
			break;
		// Besides showing the marker, it re-runs the guide step that is executing, if guides are
		// on and one exists.
		case Notify.Notify_FlashCottage:
			getUI.obj_freeguide.SetActive(true);
			showFreeGuide = true;
				if(ProxyManager.guideDataProxy.GuideAvaliable && ProxyManager.guideDataProxy.ExecuteGuide != null)
				{
					GuideChecker.GuideStepChecker(ProxyManager.guideDataProxy.ExecuteGuide.guideType, ProxyManager.guideDataProxy.ExecuteGuide.guideStep);
				}
			break;
			case Notify.Notify_GemFly:
				// Locks the screen while the map moves. It stays locked until Notify_ScreenLock
				// with false, or until StartCountryFly finishes.
				MapManager.Instance.MoveToNearCountry(currentSences, false);
				getUI.obj_screenLock.SetActive(true);
				break;
			case Notify.Notify_ScreenLock:
				getUI.obj_screenLock.SetActive((bool)notification.Body);
				break;
			case GameNotify.CheckOver:
				UILoading.GetSingleton().Close();
				break;
			case GameNotify.MissionRewardGet:
				getUI.obj_dailyReady.SetActive(false);
				break;
			case GameNotify.GoldCollect:
				// Uses currentSences, which CottageChange keeps equal to cottageProxy.curScense.
				CottageChange(currentSences, false);
				break;
			case Notify.Notify_GuideFreeCottage:
				showFreeGuide = true;
				getUI.obj_freeguide.SetActive(true);
				break;
			case GameNotify.RefreshSignReward:
				RefreshSign();
				break;
			
		case GameNotify.GiftEnd:
					RefreshActivity();
			break;
		case GameNotify.GiftStart:
				RefreshActivity();
			break;
		case GameNotify.GiftTimeChange:
				RefreshActivityTime();
		break;
		case Notify.Notify_SignEffect:
			getUI.obj_sign.SetActive(true);
			break;
		// Unlimited life swaps the power count for the unlimited marker. PowerTimeChange then
		// picks which timer text to show.
		case GameNotify.UnlimitedTimeStart:
			getUI.lb_power.gameObject.SetActive(false);
			getUI.obj_unlimited.SetActive(true);
			PowerTimeChange();
			break;
		case GameNotify.UnlimitedTimeChange:
			PowerTimeChange();
			break;
		case GameNotify.UnlimitedTimeEnd:
			getUI.lb_power.gameObject.SetActive(true);
			getUI.obj_unlimited.SetActive(false);
			PowerTimeChange();
			break;
		case GameNotify.AdCDStart:
			break;
		case GameNotify.AdCDFinish:
			break;

		case GameNotify.ProgressionTimeStart:
			getUI.obj_collect.SetActive(true);
			break;
		case GameNotify.ProgressionTimeEnd:
			getUI.obj_collect.SetActive(false);
			break;
		case GameNotify.TaskComplete:
			getUI.obj_newbieReady.SetActive(true);
			break;
		case GameNotify.TaskRewardGet:
		case GameNotify.TaskRewardGetSeven:
			// Recomputed instead of cleared, so the marker stays while other SevenDayTask rewards
			// remain claimable.
			getUI.obj_newbieReady.SetActive(ProxyManager.activityProxy.GetActivityT<SevenDayTask>(Activity_Type.SevenDayTask).CanGetReward());
			break;
		case GameNotify.MailRead:
		case GameNotify.MailChange:
			// The mail marker shows only while mailProxy reports at least one mail.
			getUI.obj_mail.SetActive(ProxyManager.mailProxy.GetMailCount() > 0);
			break;
		case GameNotify.AdCDChange:
			RefreshAdTime();
			break;
		case GameNotify.AdShowFinish:
			ProcessAdFinish((string)notification.Body);
			break;
		case GameNotify.RankStateChange:
			{
					int index = (int)notification.Body;
					RefreshRank();
			}
			break;
		case GameNotify.AdCountFull:
				RefreshAdTime();
		break;
		case GameNotify.AdCountClear:
				RefreshAdTime();
		break;
		case GameNotify.PlayerFlagChange:
			RefreshUI(false);
			break;
		case GameNotify.ShareSuccess:
			ProcessShare();
			// The share sprite is chosen by isShare, and the button's normal sprite is copied from
			// it so the pressed and idle looks match.
			getUI.sp_share.spriteName = ProxyManager.playerProxy.isShare ? "camera2" : "camera";
			getUI.btn_share.normalSprite = getUI.sp_share.spriteName;
			break;
		case Notify.Notify_MapGoldCollect:
			StartGoldFly();
			break;
		case GameNotify.AdShowError:
			// Hides the ad button until the next RefreshAdTime re-evaluates it.
			getUI.btn_advertise.gameObject.SetActive(false);
			break;
		case UIRateMediator.Notify.Notify_RateSuccess:
			// The delayed-rate button stays visible only while the version has not been rated.
			getUI.btn_DelayRate.gameObject.SetActive(!ProxyManager.versionProxy.isRated);
			break;
		case GameNotify.AdDispose:
				RefreshAdTime();
			break;
		}
	}

	void RefreshActivity()
	{
		// The activity button and its countdown are shown only while the Gift activity is
		// available.
		if(ProxyManager.activityProxy.GetActivityT<Gift>(Activity_Type.Gift).ActivityAvaliable())
		{
			getUI.btn_activity.gameObject.SetActive(true);
			RefreshActivityTime();
		}
		else
		{
			getUI.btn_activity.gameObject.SetActive(false);
		}
	}
	void RefreshActivityTime()
	{
		// activityTimeLeft is in milliseconds. For example, 3725000 becomes 3725 seconds, shown as
		// 1 h 2 min 5 s.
		getUI.lb_activitytime.formatText(Utility.ParseTimeSeconds( ProxyManager.activityProxy.GetActivity(Activity_Type.Gift).activityTimeLeft / 1000,Utility.TIME_FMT.SHOW_HMS_ALIGN,true,true,false));
	}
	/// <summary>
	/// Refreshes the reward ad button and its reward text.
	/// </summary>
	void RefreshAdTime()
	{
		AdProxy adProxy = ProxyManager.adProxy;
		getUI.lb_adleft.gameObject.SetActive(true);
		// The ad button needs cottage level Current of at least 8 and an available "MainReward"
		// ad.
		getUI.btn_advertise.gameObject.SetActive(ProxyManager.cottageProxy.Current >= 8 && AdvertiseManager.Instance.IsAdAvailable("MainReward"));
			// ad_reward_poor is a comma-separated list indexed by curAdStep and clamped to its
			// last entry. With "100,200,500", step 1 gives "200", and steps 3 and above give
			// "500".
			string[] adArray = ProxyManager.baseValue.ad_reward_poor.Split(',');
			string rewardGold = string.Empty;
			if(adProxy.curAdStep >= adArray.Length)
			{
				rewardGold = adArray[adArray.Length - 1];
			}
			else
			{
				rewardGold = adArray[ProxyManager.adProxy.curAdStep];
			}
			// String entry 522 is used as a format with the reward as its first argument.
			getUI.lb_adleft.text = string.Format(Utility.GetString(522),rewardGold);
			getUI.obj_waittomorrow.SetActive(false);
			getUI.lb_adleft.gameObject.SetActive(true);
	}

	void RefreshSign()
	{
		SevenDaySign signData = ProxyManager.activityProxy.GetActivityT<SevenDaySign>(Activity_Type.SevenDaySign);
		// During the guide, the sign button stays hidden until SignReward step 3 is passed.
		if(ProxyManager.guideDataProxy.GuideAvaliable && !ProxyManager.guideDataProxy.IsGuideTypePassed(GuideType.SignReward, GuideStep.Step3))
		{
			getUI.btn_sign.gameObject.SetActive(false);
			return;
		}
		// The button is shown while lastSignReward is below 6 and hidden from 6 on.
		getUI.btn_sign.gameObject.SetActive(signData.lastSignReward < 6);
		// Ready state: a reward is still to be taken and the series is not finished. The ready
		// marker and sign effect show, and the plain icon hides. Otherwise it is the reverse.
		if(!signData.HasSignRewardGet() && signData.lastSignReward < 6)
		{
			getUI.anim_sign.Stop();
			getUI.obj_sighReady.SetActive(true);
			getUI.obj_signIcon.SetActive(false);
			getUI.obj_sign.SetActive(true);
		}
		else
		{
			getUI.obj_sighReady.SetActive(false);
			getUI.anim_sign.Stop();
			
			getUI.obj_sign.SetActive(false);
			getUI.obj_signIcon.SetActive(true);
		}
	}

	void GoldFly()
	{

	}

	/// <summary>
	/// Full refresh of the main screen. refreshGold false keeps the gold label as it is, which the
	/// country unlock and upgrade cases rely on.
	/// </summary>
	void RefreshUI(bool refreshGold = true)
	{
		// Resync first, because CottageChange and RefreshArrow below both read currentSences.
		currentSences = ProxyManager.cottageProxy.curScense;
		if(refreshGold)
			getUI.lb_gold.text = ProxyManager.playerProxy.player.gold.ToString();
		getUI.lb_power.text = ProxyManager.playerProxy.player.power.ToString();
		bool unlimited = ProxyManager.activityProxy.GetActivity(Activity_Type.UnlimitedLife).activityTimeLeft > 0;
		getUI.lb_power.gameObject.SetActive(!unlimited);
		getUI.obj_unlimited.SetActive(unlimited);
		PowerTimeChange();
		// Past max_level, the level label shows string entry 346 instead of the number.
		if(ProxyManager.cottageProxy.Current > ProxyManager.baseValue.max_level)
		{
			getUI.lb_level.text = Utility.GetString(346);
		}
		else
		{
			getUI.lb_level.formatText(ProxyManager.cottageProxy.Current);
		}
		if(ProxyManager.guideDataProxy.GuideAvaliable)
		{
			CottageChange(currentSences, true);

			// Before GameIntroduce is passed, the cottage button is hidden. obj_freeguide is set
			// again near the end from showFreeGuide.
			if(!ProxyManager.guideDataProxy.IsGuideTypePassed(GuideType.GameIntroduce))
			{
				getUI.btn_cottage.gameObject.SetActive(false);
				getUI.obj_freeguide.SetActive(false);
			}
			// Here the gem entry ends up hidden until GemUnlock is passed. The contract entry is
			// hidden in every branch.
			if(!ProxyManager.guideDataProxy.IsGuideTypePassed(GuideType.GemUnlock))
			{
				bool avalibalexist = ProxyManager.guideDataProxy.IsGuideTypePassed(GuideType.GemUnlock);
				getUI.obj_gem.SetActive(avalibalexist);
				getUI.obj_contract.SetActive(false);
			}
			else
			{
				getUI.obj_gem.SetActive(true);
				getUI.obj_contract.SetActive(false);
			}


			getUI.btn_daily.gameObject.SetActive(ProxyManager.guideDataProxy.IsGuideTypePassed(GuideType.DailyMission));
			// The newbie-task button needs the NewbiwTask guide passed and hides for good once
			// rewardHasGet is set.
			getUI.btn_newbieTask.gameObject.SetActive ( ProxyManager.guideDataProxy.IsGuideTypePassed (GuideType.NewbiwTask) && !ProxyManager.activityProxy.GetActivityT<SevenDayTask>(Activity_Type.SevenDayTask).rewardHasGet);
			getUI.obj_newbieReady.SetActive(ProxyManager.activityProxy.GetActivityT<SevenDayTask>(Activity_Type.SevenDayTask).CanGetReward());
		}
		else
		{
			// Without guides, the gem entry is always shown and the newbie-task button depends
			// only on rewardHasGet.
			getUI.obj_gem.SetActive(true);
			getUI.obj_contract.SetActive(false);
			CottageChange(currentSences, true);
			getUI.btn_newbieTask.gameObject.SetActive ( !ProxyManager.activityProxy.GetActivityT<SevenDayTask>(Activity_Type.SevenDayTask).rewardHasGet);
			getUI.obj_newbieReady.SetActive(ProxyManager.activityProxy.GetActivityT<SevenDayTask>(Activity_Type.SevenDayTask).CanGetReward());
		}
		getUI.obj_dailyReady.SetActive(ProxyManager.dailyMissionProxy.CanGetReward());

		GemChange();
		RefreshSign();
		RefreshArrow();
		RefreshActivity();
		// Runs after the guide branch, so this flag alone decides whether the free-guide marker
		// shows.
		getUI.obj_freeguide.SetActive(showFreeGuide);
		RefreshAdTime();
		getUI.obj_collect.SetActive(ProxyManager.activityProxy.ActivityAvaliable(Activity_Type.Progression));
		getUI.obj_mail.SetActive(ProxyManager.mailProxy.GetMailCount() > 0);
		RefreshShare();
		RefreshRank();
	}

	void ProcessShare()
	{
		RefreshShare();
	}
	void RefreshShare()
	{
		// The share button is always hidden here, and only its sprite and label are kept current.
		getUI.btn_share.gameObject.SetActive(false);
		getUI.sp_share.spriteName = ProxyManager.playerProxy.isShare ? "camera2" : "camera";
		getUI.btn_share.normalSprite = getUI.sp_share.spriteName;
		if(!ProxyManager.playerProxy.isShare)
		{
			getUI.lb_share.gameObject.SetActive(true);
			// While not yet shared, the label is formatted with the fixed value 2000.
			getUI.lb_share.formatText(2000);
		}
		else
		{
			getUI.lb_share.gameObject.SetActive(false);
		}
	}
	void RefreshRank()
	{
		// obj_town is shown only while the game is in the town state.
		if(StateManager.Instance.GetCurrentGAMESTATE() == GAME_STATE.GAME_STATE_TOWN)
		{
			getUI.obj_town.SetActive(true);
		}
		else
		{
			getUI.obj_town.SetActive(false);
		}
	}

	void OnClickBuyGold()
	{
		UIPanelManager.Instance.OpenUI("UIShop");
	}

	void OnClickCottage()
	{
		// Past max_level, only a confirm with string entry 338 is shown and nothing opens.
		if(ProxyManager.cottageProxy.Current > ProxyManager.baseValue.max_level)
		{
			Utility.PopConfirm(Utility.GetString(338), string.Empty, false);
			return;
		}
		AudioManager.Instance.PlayWavByName(SoundDefine.PLANEFLY);

		if(ProxyManager.guideDataProxy.GuideAvaliable)
		{
			// During the GameIntroduce step 2 or GameIntroduce2 step 0 guide steps, the guide is
			// advanced. The game state is then entered directly when at least 1 power is held,
			// otherwise the power-recover panel opens. Returning skips UIStartGame.
			if(ProxyManager.guideDataProxy.IsExecuteGuideInfo(GuideType.GameIntroduce, GuideStep.Step2))
			{
				GuideChecker.GuideStepChecker(GuideType.GameIntroduce, GuideStep.Step2);
                if (ProxyManager.playerProxy.HasEnoughPower(1, false))
                {
                    getUI.StartCoroutine(this.UpdateForFinish());
                }
                else {
                    UIPanelManager.Instance.OpenUI("UIPowerRecover");
                }
				return;
			}
			else if(ProxyManager.guideDataProxy.IsExecuteGuideInfo(GuideType.GameIntroduce2, GuideStep.Step0))
			{
				GuideChecker.GuideStepChecker(GuideType.GameIntroduce2, GuideStep.Step0);
				if(ProxyManager.playerProxy.HasEnoughPower(1, false))
				{
					getUI.StartCoroutine(this.UpdateForFinish());
				}
				else {
				UIPanelManager.Instance.OpenUI("UIPowerRecover");
                }
				               
				return;
			}
			else if(ProxyManager.guideDataProxy.IsExecuteGuideInfo(GuideType.FlashPlane, GuideStep.Step1))
			{
                GuideChecker.GuideStepChecker(GuideType.FlashPlane, GuideStep.Step1);
			}
			else if(ProxyManager.guideDataProxy.IsExecuteGuideInfo(GuideType.ItemUnlock, GuideStep.Step1))
			{
                GuideChecker.GuideStepChecker(GuideType.ItemUnlock, GuideStep.Step1);
			}
		}
		getUI.obj_freeguide.SetActive(false);
		// The main panel is closed before UIStartGame opens. UIStartGame is then told to refresh
		// with false as its body.
		UIPanelManager.Instance.CloseUI("UIMain",false);
		UIPanelManager.Instance.OpenUI("UIStartGame");
		GameManager.GetSingleton().SendNotification(UIStartGameMediator.Notify.Notify_RefreshUI, false);
	}

	void OnClickDaily()
	{
		UIPanelManager.Instance.OpenUI("UIDailyMission");
	}

	void RefreshArrow()
	{
		// Scene ids run from 1 to GetDataCount. With 5 scenes, id 1 shows only the right arrow, id
		// 5 only the left arrow, and id 3 both.
		getUI.btn_left.gameObject.SetActive(currentSences > 1);
		getUI.btn_right.gameObject.SetActive(currentSences < ProxyManager.scenesTemplateProxy.GetDataCount());
	}

	void OnClickLeft()
	{
		// At the first scene it returns before any sound or camera move.
		if(currentSences <= 1)
			return;
		AudioManager.Instance.PlayWavByName(SoundDefine.SWITCHSCENE);
		if(currentSences > 1)
			currentSences--;
		RefreshArrow();
		// Moves the camera to the new scene. CottageChange also stores the id and refreshes the
		// arrows.
		CottageChange(currentSences, true);
	}
	void OnClickOption()
	{
		UIPanelManager.Instance.OpenUI("UIOption");
	}
	void OnClickRight()
	{
		// At the last scene it returns before any sound or camera move.
		if(currentSences >= ProxyManager.scenesTemplateProxy.GetDataCount())
			return;
		AudioManager.Instance.PlayWavByName(SoundDefine.SWITCHSCENE);
		if(currentSences < ProxyManager.scenesTemplateProxy.GetDataCount())
			currentSences++;
		RefreshArrow();
		CottageChange(currentSences, true);
	}
	void OnClickBuyPower()
	{
		UIPanelManager.Instance.OpenUI("UIPowerRecover");
	}
	void GoldChange(bool scroll = false)
	{
		// The gold label must already hold a plain integer. Before RefreshUI fills it, int.Parse
		// would throw a FormatException.
		int oldCount = int.Parse(getUI.lb_gold.text);
		if(scroll)
		{
			getUI.lb_gold.GetComponent<NumberScroll>().SetValue(oldCount, ProxyManager.playerProxy.player.gold);
		}
		else
		{
			getUI.lb_gold.text = ProxyManager.playerProxy.player.gold.ToString();
		}
	}
	void PowerChange()
	{
		getUI.lb_power.text = ProxyManager.playerProxy.player.power.ToString();
		PowerTimeChange();
	}
	void GemChange()
	{
		getUI.lb_gem.text = ProxyManager.playerProxy.player.gem.ToString();
	}
	void OnClickRandom()
	{
		AudioManager.Instance.PlayConfirm();
		UIPanelManager.Instance.OpenUI("UIEnterGame");
	}

	void PowerTimeChange()
	{
		// Priority: an active unlimited-life countdown as hours, minutes and seconds. Otherwise
		// string entry 150 when power is full. Otherwise the countdown to the next power point as
		// minutes and seconds. Both timers are in milliseconds.
		if(ProxyManager.activityProxy.GetActivity(Activity_Type.UnlimitedLife).activityTimeLeft > 0)
		{
			getUI.lb_time.text = Utility.ParseTimeSeconds(ProxyManager.activityProxy.GetActivity(Activity_Type.UnlimitedLife).activityTimeLeft / 1000, Utility.TIME_FMT.SHOW_HMS_ALIGN, true, true);
		}
		else if(ProxyManager.playerProxy.IsPowerFull())
		{
			getUI.lb_time.text = Utility.GetString(150);
		}
		else
		{
			getUI.lb_time.text = Utility.ParseTimeSeconds(ProxyManager.playerProxy.powerTimeLeft / 1000, Utility.TIME_FMT.SHOW_MS_ALIGN, true, true);
		}
	}
	// 城区变化
	void CottageChange(int senseId, bool movecamera)
	{
		// Shows the name and hints for scene senseId. A null country means the scene is not
		// unlocked yet. Unlock hints appear only without guides or once GemUnlock is passed. Hints
		// for unlocked scenes appear only without guides or once ScenseUpgrade is passed. When
		// those checks fail, the hint objects keep their previous state.
		ScenesTemplate sensesTemplate = ProxyManager.scenesTemplateProxy.GetTemplateById(senseId);
		
		Country country = ProxyManager.cottageProxy.cottage.GetCountry(sensesTemplate.id);
		if(country == null)
		{
			if(!ProxyManager.guideDataProxy.GuideAvaliable || (ProxyManager.guideDataProxy.GuideAvaliable &&ProxyManager.guideDataProxy.IsGuideTypePassed(GuideType.GemUnlock)))
			{
				// The go-hint shows when the country can be unlocked now, otherwise the unlock
				// cost shows.
				if(ProxyManager.cottageProxy.CheckCountryCanUnlock(sensesTemplate.id))
				{
					getUI.obj_unlockhint.SetActive(false);
					getUI.obj_unlockgohint.SetActive(true);
				}
				else
				{
					getUI.lb_unlock.formatText(ProxyManager.cottageProxy.GetUnlockCost(senseId));
					getUI.obj_unlockgohint.SetActive(false);
					getUI.obj_unlockhint.SetActive(true);
				}
			}
			// Locked scenes get the DYNAMIC_MAINLOCK prefix before the name, and the label is
			// marked changed after each text swap.
			getUI.lb_country.text = ConstDefine.DYNAMIC_MAINLOCK + " " + Utility.GetString(sensesTemplate.scene_name);
			getUI.lb_country.MarkAsChanged();
			getUI.obj_collecthint.SetActive(false);
			getUI.obj_uphint.SetActive(false);
		}
		else
		{
			getUI.lb_country.text = Utility.GetString(sensesTemplate.scene_name);
			getUI.lb_country.MarkAsChanged();
			if(!ProxyManager.guideDataProxy.GuideAvaliable || (ProxyManager.guideDataProxy.GuideAvaliable &&ProxyManager.guideDataProxy.IsGuideTypePassed(GuideType.ScenseUpgrade)))
			{
				getUI.obj_unlockhint.SetActive(false);
				// Priority for unlocked scenes: the collect hint, then the upgrade hint, then
				// none. The upgrade hint also needs UpgradeHintAvaliable.
				if(country.GoldCollectAvaliable)
				{
					getUI.obj_collecthint.SetActive(true);
					getUI.obj_uphint.SetActive(false);
					getUI.obj_unlockgohint.SetActive(false);
				}
				else if(country.CanUpgrade())
				{
					getUI.obj_collecthint.SetActive(false);
					getUI.obj_uphint.SetActive(ProxyManager.cottageProxy.UpgradeHintAvaliable());	// 是否显示升级提示需要判断宝石解锁引导开启
					getUI.obj_unlockgohint.SetActive(false);
				}
				else
				{
					getUI.obj_collecthint.SetActive(false);
					getUI.obj_uphint.SetActive(false);
					getUI.obj_unlockgohint.SetActive(false);
				}
			}
		}
		// Both copies of the scene id are written together. Handlers reading curScense (gold and
		// gem) and those reading currentSences (buttons) then agree.
		ProxyManager.cottageProxy.curScense = senseId;
		// The camera move is skipped, not queued, when no MapManager exists or the camera is
		// already moving.
		if(movecamera && MapManager.Instance != null && MapManager.Instance.scenseCamera.cameraState != CameraState.Moving)
		{
			MapManager.Instance.MoveToDefaultCamera(senseId);
		}
		currentSences = senseId;
		RefreshArrow();
	}
	void OnClickCountry()
	{
		// The country panel needs a cottage level above GEM_LEVEL, otherwise it shows string entry
		// 544.
		if(ProxyManager.cottageProxy.Current <= ConstDefine.GEM_LEVEL)
		{
			Utility.PopConfirm(Utility.GetString(544), string.Empty, false);
			return;
		}
		MapManager.Instance.MoveToNearCountry(currentSences,true);
		if(ProxyManager.guideDataProxy.GuideAvaliable && ProxyManager.guideDataProxy.IsExecuteGuideInfo(GuideType.ScenseUpgrade, GuideStep.Step1))
		{
			GuideChecker.GuideStepChecker(GuideType.ScenseUpgrade, GuideStep.Step1);
		}
		UIPanelManager.Instance.OpenUI("UICountry");
	}
	void OnClickCameraBack()
	{
		// Ignored while UIDecoration is open.
		if(UIPanelManager.Instance.IsUIOpened("UIDecoration"))
		{
			return;
		}
		getUI.btn_cameraback.gameObject.SetActive(false);
		MapManager.Instance.MoveBack();
	}
	void OnClickContract()
	{

	}

	/// <summary>
	/// Locks the screen and tweens tw_country from its local position to its parent's origin. When
	/// the tween finishes, the tween object is swapped for obj_country, the map buildings are shown
	/// and the screen is unlocked.
	/// </summary>
	public void StartCountryFly()
	{
		getUI.obj_screenLock.SetActive(true);
		getUI.tw_country.gameObject.SetActive(true);
		Transform tran = getUI.tw_country.transform;
		getUI.tw_country.from = tran.localPosition;
		getUI.tw_country.to = Vector3.zero;
		getUI.tw_country.ResetToBeginning();
		getUI.tw_country.PlayForward();
		EventDelegate.Add(getUI.tw_country.onFinished, ()=>{
			getUI.tw_country.gameObject.SetActive(false);
			getUI.obj_country.gameObject.SetActive(true);
			MapManager.Instance.ShowBuildings();
			getUI.obj_screenLock.SetActive(false);
		});
	}

	void OnClickCollectGold()
	{
		// Only an unlocked country, one GetCountry returns, is collected. The gold fly starts
		// after TryCollect.
		Country country = ProxyManager.cottageProxy.cottage.GetCountry(currentSences);
		if(country != null)
		{
			country.TryCollect();
			MapManager.Instance.StartGoldFly(currentSences);
		}
	}

	void OnClickUpgrade()
	{
		// The map is moved to the current country before the upgrade panel opens. The panel then
		// receives the scene id in its RefreshUI notification.
		MapManager.Instance.MoveToNearCountry(currentSences,true);
		UIPanelManager.Instance.OpenUI("UICountryUpgrade");
		GameManager.GetSingleton().SendNotification(UICountryUpgradeMediator.Notify.Notify_RefreshUI, currentSences);
	}
	void OnClickGem()
	{
		UIPanelManager.Instance.OpenUI("UIGemPop");
	}

	void onClickSign()
	{
		if(ProxyManager.guideDataProxy.GuideAvaliable && ProxyManager.guideDataProxy.IsExecuteGuideInfo(GuideType.SignReward, GuideStep.Step2))
		{
			GuideChecker.GuideStepChecker(GuideType.SignReward, GuideStep.Step2);
		}
		UIPanelManager.Instance.OpenUI("UISignReward");
	}
	void OnClickActivity()
	{
		UIPanelManager.Instance.OpenUI("UIActivity");
	}
	void OnClickUnlock()
	{
		MapManager.Instance.MoveToNearCountry(currentSences,true);
		UIPanelManager.Instance.OpenUI("UICountry");
	}
	void OnShare()
	{
		UIPanelManager.Instance.OpenUI("UICapture");
	}
	void OnAdvertise()
	{
		ProxyManager.adProxy.ShowRewardAD("MainReward");
	}
	void OnNewbieTask()
	{
		UIPanelManager.Instance.OpenUI("UINewbieTask");
	}
	void OnSupply()
	{
		UIPanelManager.Instance.OpenUI("UISupply");
	}
	void OnMail()
	{
		UIPanelManager.Instance.OpenUI("UIMail");
	}
	void OnRank()
	{
		// Sends a GET_RANK request built from a new MsgSyncGetRankUp, and nothing further happens
		// here.
		NetManager.Instance.SendData(0, PROTO_CODE.GET_RANK, new MsgSyncGetRankUp().ToByte());
	}
	void OnDungeon()
	{
		// Enters the dungeon through the loading state.
		StateManager.Instance.SetNextState(GAME_STATE.GAME_STATE_LOADING, GAME_STATE.GAME_STATE_DUNGEON);
	}

	void StartCheckAd()
	{
		// Stopping by name first keeps at most one CheckAdvertise coroutine running on the view.
		// Starting by name needs that method on the UIMain component.
		getUI.StopCoroutine("CheckAdvertise");
		getUI.StartCoroutine("CheckAdvertise");
	}

	void StartGoldFly()
	{
		UIPopCenter.Instance.GenerateFlyGold(getUI.itemFlyGold.transform);
	}

	/// <summary>
	/// Releases unused map resources, waits for UnityUtil.ReleaseResource to finish on the view,
	/// and only then switches to the game through the loading state.
	/// </summary>
	IEnumerator UpdateForFinish()
	{
		MapManager.Instance.ReleaseUnuseResource();
		yield return getUI.StartCoroutine(UnityUtil.ReleaseResource(true, true));
		StateManager.Instance.SetNextState(GAME_STATE.GAME_STATE_LOADING, GAME_STATE.GAME_STATE_GAME);
	}

	void ProcessAdFinish(string mark)
	{
		// Only the "MainReward" placement hides the ad button and restarts the ad check. Other
		// marks are ignored here.
		if(string.Compare(mark, "MainReward") == 0)
		{
			getUI.btn_advertise.gameObject.SetActive(false);
			StartCheckAd();
		}
	}

	void OnDelayRate()
	{
		UIPanelManager.Instance.OpenUI("UIRate");
	}
}
