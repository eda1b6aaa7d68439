/*
 * Drives the level-failed popup. A refresh notification carrying the number of continues already
 * used fills in the level goals, the continue price or free-item text, the reward items for this
 * continue, and either the ad offer or the quit button. Button clicks then continue the battle,
 * request an ad, or close the popup. The restart flag is the state shared between the close paths
 * and the animation-end notification: OnClose and OnQuit decide whether to set it, and a set flag
 * restarts the level when AnimEnd arrives. mcontinueCount keeps the last count so that a dismissed
 * ad can rebuild the same view.
 */
using System.Collections.Generic;
using PureMVC.Interfaces;
using UnityEngine;

public class UILevelFailedMediator : BaseCommMediator<UILevelFailed>
{
	public class Notify
	{
		public const string Notify_RefreshUI = "UILevelFailed_RefreshUI";
		public const string Notify_AnimEnd = "UILevelFailed_AnimEnd";
	}

	public new const string NAME = "UILevelFailedMediator";

	/// <summary>
	/// Pool of reward widgets created under table_reward. Entries are reused across refreshes and
	/// only ever added, never removed, so each refresh hides them all and then reactivates as many
	/// as it needs.
	/// </summary>
	private List<UIItem> itemList;

	/// <summary>
	/// Continue count from the last RefreshUI, reused when an AdDispose notification rebuilds the
	/// view.
	/// </summary>
	private int mcontinueCount;

	/// <summary>
	/// Set by the close paths and read on AnimEnd. RefreshUI clears it, so a reopened popup starts
	/// without a pending restart.
	/// </summary>
	private bool restart;

	public UILevelFailedMediator (UILevelFailed ui) : base(NAME, ui)
	{
		EventDelegate.Add (ui.btn_close.onClick, OnClose);
		EventDelegate.Add (ui.btn_confirm.onClick, OnClickContinue);
		EventDelegate.Add (ui.btn_quit.onClick, OnQuit);
		EventDelegate.Add (ui.btn_advertise.onClick,OnAdvertise);
		itemList = new List<UIItem> ();
	}


	protected override void AddNotifies ()
	{
		this.AddNotifies<Notify> ();
		AddNotify ("BattleContinue");
		AddNotify ("AdShowError");
		AddNotify ("AdDispose");
	}

	public override void HandleNotification (INotification notification)
	{
		switch (notification.Name) {
		case Notify.Notify_RefreshUI:
			// The body must be a boxed int, since it indexes the cost and reward lists in
			// RefreshUI; a body of any other type fails the cast.
			RefreshUI ((int)notification.Body);
			// Passes the step sprite, whose sprite name RefreshUI has just set, to the game bar
			// under the notification name as written.
			GameManager.GetSingleton ().SendNotification ("UIGameBar_SetSetpPosition",getUI.sp_step);
			break;
		case Notify.Notify_AnimEnd:
			// Only a close path that chose a full restart sets this flag. When UIQuickRestart was
			// opened instead, the flag stays false and nothing restarts here.
			if (restart) {
				LevelManager.Instance.RestartLevel (true);
			}
			break;
		case "BattleContinue":
			ProcessContinue ();
			break;
		case "AdShowError":
			// If the ad cannot be shown, the ad block is swapped back for the quit button, giving
			// the same layout as when no ad was available.
			getUI.obj_ad.SetActive (false);
			getUI.btn_quit.gameObject.SetActive (true);
			break;
		case "AdDispose":
			// Rebuilds the view with the stored count, which also re-checks whether the ad block
			// should still be offered.
			RefreshUI (mcontinueCount);
			break;
		}
	}

	/// <summary>
	/// RefreshUI runs again on AdDispose, so each step sets both the shown and the hidden state
	/// rather than only switching things on.
	/// </summary>
	void RefreshUI (int continueCount)
	{
		mcontinueCount = continueCount;
		restart = false;
		SetTarget ();
		getUI.lb_quitWarnning.SetCost (PriceType.Gold, LevelManager.Instance.LevelWinCoins, false);
		// When bag item 13 is held, the text shows its count and the cost label shows a fixed
		// string instead of a gold price. Otherwise the gold price for this continue is shown.
		if (ProxyManager.bagProxy.HasBagItem (13)) {
			getUI.lb_failtext.text = string.Format (Utility.GetString (343), ProxyManager.bagProxy.GetBagItem (13).count);
			var item = ProxyManager.itemTemplateProxy.GetTemplateById (13);
			getUI.cost.lb_cost.text = Utility.GetString (347).ToUpper ();
		} else {
			getUI.lb_failtext.text = Utility.GetString (170);
			// continue_cost is a comma-separated list of gold prices indexed by continue count.
			// For example, "100,200,400" with continueCount 1 gives 200. A count past the end of
			// the list throws.
			var strCosts = ProxyManager.baseValue.continue_cost;
			var cost = new List<int> ();
			Utility.ParseIntString (strCosts, ref cost, ',');
			var price = cost [continueCount];
			getUI.cost.SetCost (PriceType.Gold, price, false);
		}
		// Hides the whole pool first so that widgets left over from a refresh with more rewards do
		// not stay visible.
		for (var i = 0; i < itemList.Count; i++) {
			itemList [i].gameObject.SetActive (false);
		}
		var hasItem = false;
        // continue_reward holds one group per continue count, separated by ';', and each group is
        // a comma list of id:count pairs. For example, "3:1,5:2;4:1" with continueCount 0 yields
        // item 3 x1 and item 5 x2.
        var continueStrs = ProxyManager.baseValue.continue_reward.Split(';');
        var contenstr = continueStrs[continueCount];
        var givenIds = contenstr.Split(',');
        for (var i = 0; i < givenIds.Length; i++) {
			var givenId = givenIds [i];
			// An empty entry, such as the one after a trailing comma, ends the list. The hint
			// below then depends only on the entries read before it.
			if (string.IsNullOrEmpty(givenId)) {
				break;
			}
			// Splits at the first colon, so "5:2" gives id 5 and count 2. An entry without a colon
			// makes IndexOf return -1, and Substring then throws.
			var givenLen = givenId.IndexOf (':');
			var itemId = int.Parse (givenId.Substring (0, givenLen));
			var itemCnt = int.Parse (givenId.Substring (givenLen + 1));
			// Reuses the pooled widget at this index if one exists; otherwise it instantiates one
			// from obj_itemreward under the reward table and adds it to the pool.
			if (i < itemList.Count) {
                itemList[i].gameObject.SetActive(true);
                itemList[i].InitBagItemplate(itemId, itemCnt, true);
            } else {
				var item = UnityUtil.CreateObject<UIItem> (getUI.obj_itemreward, getUI.table_reward.transform, true);
				item.gameObject.SetActive (true);
				item.InitBagItemplate (itemId, itemCnt, true);
				itemList.Add (item);
			}
			hasItem = true;
		}
        
        // The table is laid out again because the set of active reward widgets may have changed.
        getUI.table_reward.repositionNow = true;
		// The reward hint is shown only if at least one id:count pair was parsed.
		getUI.obj_itemGive_hint.SetActive (hasItem);
		// The step sprite depends on whether the level is limited by moves or by time. The same
		// sprite is sent to the game bar after this method returns.
		getUI.sp_step.spriteName = (LevelManager.Instance.limitType == LevelManager.LIMIT.MOVES) ? "step5" : "time30";
		// Hard levels show extra markers and tint the background, close button and mask with the
		// colours set on the UI. Other levels reset these to white, because the widgets keep
		// whatever colour an earlier refresh gave them.
		for (var i = 0; i < getUI.obj_hardlevel.Length; i++) {
			getUI.obj_hardlevel [i].SetActive (LevelManager.Instance.HardLevel);
		}	
		if (LevelManager.Instance.HardLevel) {	
			getUI.sp_bg.color = getUI.col_hardlevel_bg;
			getUI.btn_close.GetComponent<UISprite> ().color = getUI.col_hardlevel_close;
			getUI.sp_mask1.color = getUI.col_hardlevel_mask;
		} else {
			getUI.sp_bg.color = Color.white;
			getUI.btn_close.GetComponent<UISprite> ().color = Color.white;
			getUI.sp_mask1.color = Color.white;
		}
		// While the Progression activity runs, the collect block replaces the quit warning, so
		// only one of the two is visible.
		if (ProxyManager.activityProxy.ActivityAvaliable (Activity_Type.Progression)) {
			getUI.obj_collect.SetActive (true);
			getUI.lb_collect.formatText (ProxyManager.activityProxy.battleCollect);
			getUI.lb_quitWarnning.gameObject.SetActive (false);
			getUI.table_collect.repositionNow = true;
		} else {
			getUI.obj_collect.SetActive (false);
			getUI.lb_quitWarnning.gameObject.SetActive (true);
		}
		// The ad offer appears only for the first continue and only if an ad is ready. It takes
		// the place of the quit button, and the two are toggled opposite each other in both
		// branches.
		if (AdvertiseManager.Instance.IsAdAvailable("Continue",false) && continueCount == 0) {
			getUI.obj_ad.SetActive (true);
			getUI.btn_quit.gameObject.SetActive (false);
		} else {
			getUI.obj_ad.SetActive (false);
			getUI.btn_quit.gameObject.SetActive (true);
		}
		ProxyManager.versionProxy.cottage_lastStart = ProxyManager.cottageProxy.Current;
	}

	/// <summary>
	/// Shows the first goal and, when target2 is not NONE, the second. Each goal type lights a
	/// fixed slot in TargetObj1 or TargetObj2. The label reads the goal value minus the remaining
	/// counter, out of the goal value, wrapped in one colour tag when the counter is zero and
	/// another otherwise. For example, a goal of 20 with a counter of 5 reads 15 of 20 with the
	/// wrong mark.
	/// </summary>
	void SetTarget(){
		UILevelFailed failed = getUI;
		var ret1 = false;
		var ret2 = false;
		failed.TargetRet1.gameObject.SetActive (true);
		if (LevelManager.Instance.target == Target.COLLECT) {
			var collect = (int)LevelManager.Instance.collectItems[0];
			if (collect > 0) {
				// Collect kinds 1 to 8 map to slots 0 to 7, and kinds 9 and up skip ahead by four,
				// so kind 9 lands in slot 13. A kind of 0 or less leaves the goal without an icon
				// or label and the mark on wrong.
				if (collect < 9) {
					failed.TargetObj1 [collect - 1].SetActive (true);
				} else {
					failed.TargetObj1 [collect + 4].SetActive (true);
				}
				failed.TargetLabel1.gameObject.SetActive (true);
				ret1 = LevelManager.Instance.ingrCountTarget [0] == 0;
				failed.TargetLabel1.formatText (new object[]{ (ret1 ? "[AAC806]" : "[F8560E]") + (LevelManager.Instance.target1val - LevelManager.Instance.ingrCountTarget [0]) + "[-]", LevelManager.Instance.target1val });
			}
		} else if (LevelManager.Instance.target == Target.INGREDIENT) {
			// Each non-collect goal type uses its own fixed slot: 8, 9, 10, 11, 12 and 19 for
			// ingredient, blocks, ice, hidden, gem and worm.
			failed.TargetObj1 [8].SetActive (true);
			failed.TargetLabel1.gameObject.SetActive (true);
			ret1 = LevelManager.Instance.ingrCountTarget [0] == 0;
			failed.TargetLabel1.formatText (new object[]{ (ret1 ? "[AAC806]" : "[F8560E]") + (LevelManager.Instance.target1val - LevelManager.Instance.ingrCountTarget [0]) + "[-]", LevelManager.Instance.target1val });
		}else if (LevelManager.Instance.target == Target.BLOCKS) {
			failed.TargetObj1 [9].SetActive (true);
			failed.TargetLabel1.gameObject.SetActive (true);
			ret1 = LevelManager.Instance.TargetBlocks == 0;
			failed.TargetLabel1.formatText (new object[]{ (ret1 ? "[AAC806]" : "[F8560E]") + (LevelManager.Instance.targetBlocksval - LevelManager.Instance.TargetBlocks) + "[-]", LevelManager.Instance.targetBlocksval });
		}else if (LevelManager.Instance.target == Target.ICE) {
			failed.TargetObj1 [10].SetActive (true);
			failed.TargetLabel1.gameObject.SetActive (true);
			ret1 = LevelManager.Instance.TargetIces == 0;
			failed.TargetLabel1.formatText (new object[]{ (ret1 ? "[AAC806]" : "[F8560E]") + (LevelManager.Instance.targetIcesval - LevelManager.Instance.TargetIces) + "[-]", LevelManager.Instance.targetIcesval });
		}else if (LevelManager.Instance.target == Target.HIDDEN) {
			failed.TargetObj1 [11].SetActive (true);
			failed.TargetLabel1.gameObject.SetActive (true);
			ret1 = LevelManager.Instance.TargetHiddenObjs == 0;
			failed.TargetLabel1.formatText (new object[]{ (ret1 ? "[AAC806]" : "[F8560E]") + (LevelManager.Instance.targetHiddenObjsval - LevelManager.Instance.TargetHiddenObjs) + "[-]", LevelManager.Instance.targetHiddenObjsval });
		}else if (LevelManager.Instance.target == Target.GEM) {
			failed.TargetObj1 [12].SetActive (true);
			failed.TargetLabel1.gameObject.SetActive (true);
			ret1 = LevelManager.Instance.TargetGems == 0;
			failed.TargetLabel1.formatText (new object[]{ (ret1 ? "[AAC806]" : "[F8560E]") + (LevelManager.Instance.targetGemsval - LevelManager.Instance.TargetGems) + "[-]", LevelManager.Instance.targetGemsval });
		}else if (LevelManager.Instance.target == Target.WORM) {
			failed.TargetObj1 [19].SetActive (true);
			failed.TargetLabel1.gameObject.SetActive (true);
			ret1 = LevelManager.Instance.TargetCars == 0;
			failed.TargetLabel1.formatText (new object[]{ (ret1 ? "[AAC806]" : "[F8560E]") + (LevelManager.Instance.targetCarsval - LevelManager.Instance.TargetCars) + "[-]", LevelManager.Instance.targetCarsval });
		}
		// ret1 stays false for a goal type not handled above, so such a goal shows the wrong mark
		// with no icon or label switched on.
		failed.TargetRet1.spriteName = ret1 ? "right" : "wrong";
		bool haveT2 = LevelManager.Instance.target2 != Target.NONE;
		failed.TargetRet2.gameObject.SetActive (haveT2);
		if (haveT2) {
			if (LevelManager.Instance.target2 == Target.COLLECT) {
				var collect2 = (int)LevelManager.Instance.collectItems [1];
				// Uses the same slot mapping as the first goal, but reads the second entries of
				// collectItems and ingrCountTarget.
				if (collect2 > 0) {
					if (collect2 < 9) {
						failed.TargetObj2 [collect2 - 1].SetActive (true);
					} else {
						failed.TargetObj2 [collect2 + 4].SetActive (true);
					}

					failed.TargetLabel2.gameObject.SetActive (true);
					ret2 = LevelManager.Instance.ingrCountTarget [1] == 0;
					failed.TargetLabel2.formatText (new object[]{ (ret2 ? "[AAC806]" : "[F8560E]") + (LevelManager.Instance.target2val - LevelManager.Instance.ingrCountTarget [1]) + "[-]", LevelManager.Instance.target2val });
				}
			} else if (LevelManager.Instance.target2 == Target.INGREDIENT) {
				failed.TargetObj2 [8].SetActive (true);
				failed.TargetLabel2.gameObject.SetActive (true);
				ret2 = LevelManager.Instance.ingrCountTarget [1] == 0;
				failed.TargetLabel2.formatText (new object[]{ (ret2 ? "[AAC806]" : "[F8560E]") + (LevelManager.Instance.target2val - LevelManager.Instance.ingrCountTarget [1]) + "[-]", LevelManager.Instance.target2val });
			}else if (LevelManager.Instance.target2 == Target.BLOCKS) {
				failed.TargetObj2 [9].SetActive (true);
				failed.TargetLabel2.gameObject.SetActive (true);
				ret2 = LevelManager.Instance.TargetBlocks == 0;
				failed.TargetLabel2.formatText (new object[]{ (ret2 ? "[AAC806]" : "[F8560E]") + (LevelManager.Instance.targetBlocksval - LevelManager.Instance.TargetBlocks) + "[-]", LevelManager.Instance.targetBlocksval });
			}else if (LevelManager.Instance.target2 == Target.ICE) {
				failed.TargetObj2 [10].SetActive (true);
				failed.TargetLabel2.gameObject.SetActive (true);
				ret2 = LevelManager.Instance.TargetIces == 0;
				failed.TargetLabel2.formatText (new object[]{ (ret2 ? "[AAC806]" : "[F8560E]") + (LevelManager.Instance.targetIcesval - LevelManager.Instance.TargetIces) + "[-]", LevelManager.Instance.targetIcesval });
			}else if (LevelManager.Instance.target2 == Target.HIDDEN) {
				failed.TargetObj2 [11].SetActive (true);
				failed.TargetLabel2.gameObject.SetActive (true);
				ret2 = LevelManager.Instance.TargetHiddenObjs == 0;
				failed.TargetLabel2.formatText (new object[]{ (ret2 ? "[AAC806]" : "[F8560E]") + (LevelManager.Instance.targetHiddenObjsval - LevelManager.Instance.TargetHiddenObjs) + "[-]", LevelManager.Instance.targetHiddenObjsval });
			}else if (LevelManager.Instance.target2 == Target.GEM) {
				failed.TargetObj2 [12].SetActive (true);
				failed.TargetLabel2.gameObject.SetActive (true);
				ret2 = LevelManager.Instance.TargetGems == 0;
				failed.TargetLabel2.formatText (new object[]{ (ret2 ? "[AAC806]" : "[F8560E]") + (LevelManager.Instance.targetGemsval - LevelManager.Instance.TargetGems) + "[-]", LevelManager.Instance.targetGemsval });
			}else if (LevelManager.Instance.target2 == Target.WORM) {
				failed.TargetObj2 [19].SetActive (true);
				failed.TargetLabel2.gameObject.SetActive (true);
				ret2 = LevelManager.Instance.TargetCars == 0;
				failed.TargetLabel2.formatText (new object[]{ (ret2 ? "[AAC806]" : "[F8560E]") + (LevelManager.Instance.targetCarsval - LevelManager.Instance.TargetCars) + "[-]", LevelManager.Instance.targetCarsval });
			}

			failed.TargetRet2.spriteName = ret2 ? "right" : "wrong";
		}
		// The objective table is laid out again because the number of active goal widgets varies.
		failed.table_objective.repositionNow = true;		
	}

	/// <summary>
	/// Clicks are ignored while the UI animation plays. Continuing is handed to LevelManager; the
	/// popup itself closes only when the BattleContinue notification reaches ProcessContinue.
	/// </summary>
	private void OnClickContinue ()
	{
		if (getUI.IsUIPlayingAnim ()) {
			return;
		}
		LevelManager.Instance.GoOnFailed (true);
	}

	/// <summary>
	/// Plays the continue sound, tells the game bar to run its step animation, and closes the popup
	/// without setting restart, so AnimEnd will not restart the level.
	/// </summary>
	private void ProcessContinue ()
	{
		AudioManager.Instance.PlayWavByName (SoundDefine.LEVELCONTINUE, false);
		GameManager.GetSingleton ().SendNotification ("UIGameBar_StepFly");
		UIPanelManager.Instance.CloseUI (getUI.GetUIName (), false);
	}

	/// <summary>
	/// Calls PowerChange(1, false) and then chooses how to leave. While the ItemUnlock guide is
	/// still pending, the level restarts. Otherwise, if CheckContinousFail(1) reports more than one
	/// and power is enough, the quick-restart panel opens and restart stays false. In every other
	/// case restart is set, and the level restarts when AnimEnd arrives.
	/// </summary>
	private void OnClose ()
	{
		if (getUI.IsUIPlayingAnim ()) {
			return;
		}
		ProxyManager.playerProxy.PowerChange (1, false);
		if (ProxyManager.guideDataProxy.GuideAvaliable && !ProxyManager.guideDataProxy.IsGuideTypePassed (GuideType.ItemUnlock)) {
			restart = true;
			UIPanelManager.Instance.CloseUI (getUI.GetUIName (), false);
		} else {
			//if have no power,change restart to true
			if (ProxyManager.cottageProxy.CheckContinousFail (1) > 1
				&& ProxyManager.playerProxy.HasEnoughPower (1, false)) {
				restart = false;
				UIPanelManager.Instance.CloseUI (getUI.GetUIName (), false);
				UIPanelManager.Instance.OpenUI ("UIQuickRestart");
			} else {
				restart = true;
				UIPanelManager.Instance.CloseUI (getUI.GetUIName (), false);
			}
		}
	}
		
	/// <summary>
	/// Makes the same decision as OnClose, reached from the quit button that the ad offer hides on
	/// the first continue.
	/// </summary>
	private void OnQuit(){
		if (getUI.IsUIPlayingAnim ()) {
			return;
		}
		ProxyManager.playerProxy.PowerChange (1, false);
		if (ProxyManager.guideDataProxy.GuideAvaliable && !ProxyManager.guideDataProxy.IsGuideTypePassed (GuideType.ItemUnlock)) {
			restart = true;
			UIPanelManager.Instance.CloseUI (getUI.GetUIName (), false);
		} else {
			//if have no power,change restart to true
			if (ProxyManager.cottageProxy.CheckContinousFail (1) > 1
				&& ProxyManager.playerProxy.HasEnoughPower (1, false)) {
				restart = false;
				UIPanelManager.Instance.CloseUI (getUI.GetUIName (), false);
				UIPanelManager.Instance.OpenUI ("UIQuickRestart");
			} else {
				restart = true;
				UIPanelManager.Instance.CloseUI (getUI.GetUIName (), false);
			}

		}
	}

    /// <summary>
    /// Requests a rewarded ad under the Continue key, the same key RefreshUI checks for
    /// availability. Failure arrives as AdShowError and dismissal as AdDispose.
    /// </summary>
    private void OnAdvertise()
    {
        ProxyManager.adProxy.ShowRewardAD("Continue");
    }
}
