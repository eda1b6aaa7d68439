/*
 * Runs the life recovery panel, which switches among three layouts. These are the remaining
 * unlimited-life time, a full-power view, or a countdown with a gold refill button and an optional
 * rewarded ad. OnPowerChange picks the layout from the UnlimitedLife activity's remaining time and
 * the player's power, and RefreshUI adds the price and the ad button on top. Power, timer,
 * unlimited-life and ad notifications re-run parts of this, and timer changes leave the ad button
 * to the other events.
 */
using System.Collections.Generic;
using UnityEngine;
using UNetPkg;

public class UIPowerRecoverMediator : BaseCommMediator<UIPowerRecover>
{	
	#region CONST
	
	public const string NAME = "UIPowerRecoverMediator";
	public class Notify
	{
		public const string Notify_RefreshUI = "UIPowerRecover_RefreseUI";
	}
	
	#endregion

	#region private
	static Dictionary<string, int> hp;
	
	#endregion
	
	#region Constructor
	
	public UIPowerRecoverMediator(UIPowerRecover ui)
		: base(NAME, ui)
	{
		EventDelegate.Add(ui.btn_close.onClick, OnClose);
		EventDelegate.Add(ui.btn_confirm.onClick, OnConfirm);
		EventDelegate.Add(ui.btn_fullOK.onClick, OnClickFullOK);
		EventDelegate.Add(ui.btn_Ad.onClick, OnClickAd);
	}
	#endregion
	
	#region Override Base function
	
	protected override void AddNotifies()
	{
		this.AddNotifies<Notify>();
		AddNotify("PowerChange");
		AddNotify("PowerTimeChange");
		AddNotify("UnlimitedTimeEnd");
		AddNotify("UnlimitedTimeChange");
		AddNotify("AdShowError");
        AddNotify("AdDispose");
    }
	
	public override void HandleNotification(PureMVC.Interfaces.INotification notification)
	{
		switch (notification.Name)
		{
		case Notify.Notify_RefreshUI:
			RefreshUI();
			break;

        case "PowerTimeChange":
            // Timer changes pass false, so the ad button and the button table are left as they
            // are.
            OnPowerChange(false);
            break;

		case "PowerChange":
			OnPowerChange();
			break;

		case "UnlimitedTimeEnd":
			OnPowerChange();
			break;

		case "UnlimitedTimeChange":
			long left = ProxyManager.activityProxy.GetActivity(Activity_Type.UnlimitedLife).activityTimeLeft;
			// activityTimeLeft is divided by 1000 before formatting as seconds. For example, 90500
			// becomes 90 through integer division and is shown in hour-minute-second form.
			getUI.lb_unlimitedleft.formatText(Utility.ParseTimeSeconds(left/1000, Utility.TIME_FMT.SHOW_HMS_ALIGN, true, true));
			break;

        case "AdShowError":
            // When an ad fails to show, its button is hidden and the button table is repositioned.
            getUI.obj_ad.SetActive(false);
            getUI.table_button.repositionNow = true;
            break;

        case "AdDispose":
            RefreshUI();
            break;
		}
	}
	
	#endregion
	
	#region Private functions
	
	private void RefreshUI()
	{
		UIPowerRecover ui = getUI;
		ui.price.SetCost(PriceType.Gold, ProxyManager.baseValue.power_reveal_cost);
		OnPowerChange();
		ui.table_time.repositionNow = true;
		long left = ProxyManager.activityProxy.GetActivity(Activity_Type.UnlimitedLife).activityTimeLeft;
		// The ad button needs all three conditions: no unlimited time left, power not full, and an
		// ad available for the PowerRecover placement.
		getUI.obj_ad.SetActive(left <= 0 && !ProxyManager.playerProxy.IsPowerFull() && AdvertiseManager.Instance.IsAdAvailable("PowerRecover"));
        getUI.lb_ad.text = string.Format("{0}{1}X1", Utility.GetString(536), ConstDefine.DYNAMIC_HEART);
        ui.table_button.repositionNow = true;
	}
	
	private void OnClose()
	{
		UIPanelManager.Instance.CloseUI(getUI.GetUIName());
	}

	private void OnPowerChange(bool refreshBtn = true)
	{
		long left = ProxyManager.activityProxy.GetActivity(Activity_Type.UnlimitedLife).activityTimeLeft;
		// Any positive remaining unlimited time wins over the power checks and returns early,
		// which skips the repositioning and the ad refresh at the end.
		if (left > 0)
		{
			// unlimited.
			getUI.table_time.gameObject.SetActive(false);
			getUI.obj_unlimited.SetActive(true);
			getUI.btn_confirm.gameObject.SetActive(false);
			getUI.btn_fullOK.gameObject.SetActive(true);
			getUI.obj_fulltitle.SetActive(false);
			getUI.obj_powerplus.SetActive(false);
            getUI.lb_unlimitedDesc.gameObject.SetActive(true);
            getUI.lb_unlimitedleft.gameObject.SetActive(true);
            getUI.lb_unlimitedleft.formatText(Utility.ParseTimeSeconds(left/1000, Utility.TIME_FMT.SHOW_HMS_ALIGN, true, true));
			return;
		}
		else
		{
			getUI.obj_unlimited.SetActive(false);
			getUI.obj_powerplus.SetActive(true);
            getUI.lb_unlimitedleft.gameObject.SetActive(false);
            getUI.lb_unlimitedDesc.gameObject.SetActive(false);
            if (ProxyManager.playerProxy.IsPowerFull())
			{
				// full power.
				getUI.table_time.gameObject.SetActive(false);
				getUI.btn_confirm.gameObject.SetActive(false);
				getUI.btn_fullOK.gameObject.SetActive(true);
				getUI.obj_fulltitle.SetActive(true);
			}
			else 
			{
				// not full.
				getUI.table_time.gameObject.SetActive(true);
				getUI.table_time.repositionNow = true;
				getUI.btn_fullOK.gameObject.SetActive(false);
				getUI.btn_confirm.gameObject.SetActive(true);
				getUI.obj_fulltitle.SetActive(false);
				// powerTimeLeft is also divided by 1000 and shown in minute-second form.
				getUI.lb_freeLeft.formatText(Utility.ParseTimeSeconds(ProxyManager.playerProxy.powerTimeLeft/1000, Utility.TIME_FMT.SHOW_MS_ALIGN, true, true));
			}
		}
		getUI.table_time.repositionNow = true;

		if (refreshBtn)
		{
			getUI.obj_ad.SetActive(left <= 0 && !ProxyManager.playerProxy.IsPowerFull() && AdvertiseManager.Instance.IsAdAvailable("PowerRecover"));
			getUI.table_button.repositionNow = true;
		}

	}
	
	private void OnConfirm()
	{
		// At full power, the confirm button only closes the panel and charges nothing.
		if (ProxyManager.playerProxy.IsPowerFull())
		{
			UIPanelManager.Instance.CloseUI(getUI.GetUIName(), false);
			return;
		}

		// Sufficient gold?
		if (!ProxyManager.playerProxy.HasEnoughGold(ProxyManager.baseValue.power_reveal_cost))
		{
			// A player without enough gold is sent to the shop instead of being charged.
			UIPanelManager.Instance.OpenUI("UIShop");
			return;
		}

		// The sound plays first. Then power_reveal_cost gold is charged, PowerChange receives the
		// current power minus 5, and the analytics event below logs 5 power as a source.
		AudioManager.Instance.PlayWavByName(SoundDefine.LIFE_RECOVERY);

		// Cast to ex gold.
		ProxyManager.playerProxy.GoldChange(ProxyManager.baseValue.power_reveal_cost, true, false);
		// gold to power.
		ProxyManager.playerProxy.PowerChange(ProxyManager.playerProxy.player.power - 5);

        GameObject particle = Utility.CreateParticleEffect( ParticleDefine.PWOERRECOVER, getUI.obj_icon.transform, false );
        particle.GetComponentInChildren<UIParticles>().parentWiget = getUI.obj_icon.GetComponent<UIWidget>();

        // Analytic add gem to power.
        AnalyticsManager.Instance.NewResourceEvent(GameAnalyticsSDK.GAResourceFlowType.Source, "power", 5f, "PowerRecover", "PowerRecover");
	}
	
	private void OnClickFullOK()
	{
		UIPanelManager.Instance.CloseUI(getUI.GetUIName(), false);
	}
	
	private void OnClickAd()
	{
		// The ad notifications this panel handles are AdShowError and AdDispose, and the latter
		// re-runs RefreshUI.
		ProxyManager.adProxy.ShowRewardAD("PowerRecover");
	}
	
	#endregion
}
