/*
 * Drives the level-complete popup. A refresh notification shows the coins and gems won next to
 * totals that still exclude them. Confirming starts five gold icons, plus a gem icon above
 * GEM_LEVEL, tweening toward the totals and closes the popup. GoldGet and GemGet notifications
 * spawn particles and roll the totals up to the player's real balance. A rewarded ad under the
 * DoublePassCoin key starts the doubling animation; StartGoldChange then counts the coin label
 * from the win to double the win, and EndGoldChange starts the fly.
 */
using PureMVC.Interfaces;
using SOTS_Util;
using UnityEngine;

public class UILevelFinishMediator : BaseCommMediator<UILevelFinish>
{
	public class Notify
	{
		public const string Notify_RefreshUI = "UILevelFinish_RefreshUI";
		public const string Notify_AdDouble = "UILevelFinish_AdDouble";
		public const string Notify_GemGet = "UILevelFinish_GemGet";
		public const string Notify_GoldGet = "UILevelFinish_GoldGet";
		public const string Notify_GoldFly = "UILevelFinish_GoldFly";
		public const string Notify_StartGoldChange = "UILevelFinish_StartGoldChangey";
		public const string Notify_EndGoldChange = "UILevelFinish_EndGoldChange";
	}

	public new const string NAME = "UILevelFinishMediator";

	/// <summary>
	/// Counts GoldGet notifications. Only the first one, at 0, starts the total's count-up; later
	/// ones add only particles and sound.
	/// </summary>
	int flygoldindex;

	public UILevelFinishMediator (UILevelFinish ui) : base(NAME, ui)
	{
		EventDelegate.Add (ui.btn_confirm.onClick, OnConfirm);
		EventDelegate.Add (ui.btn_adDouble.onClick, OnClickAd);
	}

	protected override void AddNotifies ()
	{
		this.AddNotifies<Notify> ();
		AddNotify ("ProgressionTimeChange");
		AddNotify ("ProgressionTimeEnd");
		AddNotify ("AdShowFinish");
		AddNotify ("GoldChange");
		AddNotify ("AdShowError");
		AddNotify ("AdDispose");
	}

	public override void HandleNotification (INotification notification)
	{
		switch (notification.Name) {
		case Notify.Notify_RefreshUI:
			RefreshUI ();
			break;
		case "ProgressionTimeChange":
			getUI.collection.UpdateTime ();
			break;
		case "ProgressionTimeEnd":
			break;
		case "AdShowFinish":
			ProcessAdFinish ((string)notification.Body);
			break;
		case Notify.Notify_AdDouble:
			// Calls GoldChange with the negated win coins and spawns a particle on the coin total
			// label.
			var goldVal = LevelManager.Instance.LevelWinCoins;;
			ProxyManager.playerProxy.GoldChange (-1 * goldVal, false, false);
			var clone = Utility.CreateParticleEffect (ParticleDefine.TARGET_CHANGE, getUI.lb_cointotal.transform);
			var particle = clone.GetComponent<UIParticles> ();
			particle.parentWiget = getUI.lb_cointotal;
			particle.isForward = true;
			break;
		case Notify.Notify_GoldGet:
			var clone2 = Utility.CreateParticleEffect (ParticleDefine.TARGET_CHANGE, getUI.trans_goldtotal);
			var particle2 = clone2.GetComponent<UIParticles> ();
			particle2.parentWiget = getUI.lb_cointotal;
			particle2.isForward = true;
			if (flygoldindex == 0) {
				var num = getUI.lb_cointotal.GetComponent<NumberScroll> ();
				// Counts from the value currently shown, which RefreshUI set to the total minus
				// the win, up to the player's gold; for example, 450 shown with 500 held rolls
				// from 450 to 500. The label text must be an integer, or int.Parse throws.
				num.SetValue (int.Parse (getUI.lb_cointotal.text), ProxyManager.playerProxy.player.gold,()=>{;});
			}
			flygoldindex++;
			AudioManager.Instance.PlayWavByName (SoundDefine.GetGold, false);
			break;
		case Notify.Notify_GemGet:
			var clone3 = Utility.CreateParticleEffect (ParticleDefine.TARGET_CHANGE, getUI.trans_gemtotal);
			var particle3 = clone3.GetComponent<UIParticles> ();
			particle3.parentWiget = getUI.lb_gemTotal;
			particle3.isForward = true;
			var num2 = getUI.lb_gemTotal.GetComponent<NumberScroll> ();
			// Rolls the gem total from the balance minus the gems won up to the balance.
			num2.SetValue (ProxyManager.playerProxy.player.gem - LevelManager.Instance.winGem, ProxyManager.playerProxy.player.gem);
			break;
		case Notify.Notify_GoldFly:
			StartGoldFly ();
			break;
		case Notify.Notify_StartGoldChange:
			var goldnum = getUI.lb_coin.GetComponent<NumberScroll> ();
			// For example, 50 coins won rolls the coin label from 50 to 100.
			goldnum.SetValue (LevelManager.Instance.LevelWinCoins, LevelManager.Instance.LevelWinCoins * 2);
			break;
		case Notify.Notify_EndGoldChange:
			StartGoldFly ();
			break;
		case "AdShowError":
			// When the ad fails, the double button is removed and the reward table is laid out
			// again one frame later.
			getUI.btn_adDouble.gameObject.SetActive (false);
			UnityUtil.DelayFrameCall (1, getUI, Respostion);
			break;
		case "AdDispose":
			RefreshUI ();
			break;
		}
	}

	void RefreshUI ()
	{
		getUI.lb_coin.formatText (LevelManager.Instance.LevelWinCoins);
		// The player's balances already include this level's winnings, so subtracting them shows
		// the totals as they were before; the later count-ups close the gap.
		getUI.lb_cointotal.text = (ProxyManager.playerProxy.player.gold - LevelManager.Instance.LevelWinCoins).ToString ();

		getUI.lb_gemTotal.text = (ProxyManager.playerProxy.player.gem - LevelManager.Instance.winGem).ToString ();

		// Gem rows appear only above GEM_LEVEL, the same bound StartGoldFly uses to skip the gem
		// fly.
		getUI.obj_gemTotal.SetActive (ProxyManager.cottageProxy.Current > ConstDefine.GEM_LEVEL);
		getUI.lb_gem.formatText (LevelManager.Instance.winGem);
		getUI.obj_gem.SetActive (ProxyManager.cottageProxy.Current > ConstDefine.GEM_LEVEL);

		if (ProxyManager.activityProxy.ActivityAvaliable (Activity_Type.Progression)) {
			var progression = ProxyManager.activityProxy.GetActivityT<Progression> (Activity_Type.Progression);
			getUI.obj_collect.SetActive (true);
			getUI.collection.Init (progression.curProgressionId, true);
		} else {
			getUI.obj_collect.SetActive (false);
		}
		getUI.btn_adDouble.gameObject.SetActive (AdvertiseManager.Instance.IsAdAvailable("DoublePassCoin",false));
		// The relayout is deferred by one frame, after the button and panels above have changed
		// their active state.
		UnityUtil.DelayFrameCall (1, getUI, Respostion);
	}

	void Respostion(){
		getUI.tb_reward.repositionNow = true;
	}

	private void OnConfirm ()
	{
		if (getUI.IsUIPlayingAnim ()) {
			return;
		}
		// Confirm starts the fly, which also closes the popup. goToNext is set only while the
		// guide is active and the cottage value is below 8.
		StartGoldFly ();
		if (ProxyManager.guideDataProxy.GuideAvaliable && ProxyManager.cottageProxy.Current < 8) {
			LevelManager.Instance.goToNext = true;
		}
	}

	private void OnClickAd(){
		ProxyManager.adProxy.ShowRewardAD ("DoublePassCoin");
	}

	void ProcessAdFinish (string mark)
	{
		// AdShowFinish is shared by every ad key, so any mark other than DoublePassCoin is
		// ignored.
		if (string.Compare (mark, "DoublePassCoin") != 0) {
			return;
		}
		getUI.btn_adDouble.gameObject.SetActive (false);
		// Both buttons are hidden, so the reward cannot be doubled or confirmed again while the
		// doubling animation plays.
		getUI.btn_confirm.gameObject.SetActive (false);
		ProxyManager.playerProxy.GoldChange (-1 * LevelManager.Instance.LevelWinCoins, false, false);
		getUI.anim_adDouble.Play ();
		getUI.StartCoroutine (getUI.AdDoubleAnim ());
		if (ProxyManager.guideDataProxy.GuideAvaliable && ProxyManager.cottageProxy.Current < 8) {
			LevelManager.Instance.goToNext = true;
		}
	}

	public void StartGoldFly ()
	{
		var ui = getUI;
		ITweenPosition tp = null;
		ITweenScale ts = null;
		TweenEvent cb = null;
		// obj_goldFly must hold at least five objects. Each one is tweened toward the gold total
		// with a trailing particle.
		for (int i = 0; i < 5; ++i) {
			var obj = ui.obj_goldFly [i];
			obj.SetActive (true);
			tp = obj.GetComponent<ITweenPosition> ();
			tp.completeEvent = "OnLevelFinishGold";
			tp.delay = tp.delay;
			tp.targetPosition = ui.trans_goldtotal.position;
			cb = obj.GetComponent<TweenEvent> ();
			cb.effect = Utility.CreateParticleEffect (ParticleDefine.GOLD_FOLLOW, obj.transform);
			tp.ProcessTweenWork ();
			ts = obj.GetComponent<ITweenScale> ();
			ts.ProcessTweenWork ();
		}
		// The popup is closed right after the gold tweens start and before the gem fly is set up.
		UIPanelManager.Instance.CloseUI (getUI.GetUIName (), false);
		// At or below GEM_LEVEL there is no gem to fly, matching RefreshUI hiding the gem rows.
		if (ProxyManager.cottageProxy.Current <= ConstDefine.GEM_LEVEL) {
			return;
		}
		var cloneGem = ui.obj_gemFly;
		tp = cloneGem.GetComponent<ITweenPosition> ();
		tp.completeEvent = "OnLevelFinishGem";
		tp.targetPosition = ui.trans_gemtotal.position;
		cb = cloneGem.GetComponent<TweenEvent> ();
		cb.effect = Utility.CreateParticleEffect (ParticleDefine.GOLD_FOLLOW, cloneGem.transform);
		tp.ProcessTweenWork ();
		ts = cloneGem.GetComponent<ITweenScale> ();
		ts.ProcessTweenWork ();
	}
}
