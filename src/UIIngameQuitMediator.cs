/*
 * Mediator for the in-game quit dialog, which shows the level's one or two goals with their
 * progress and a gold warning, then lets the player continue or quit. A refresh notification runs
 * RefreshUI, which draws the goals through SetTarget and then sets the warning amount from
 * LevelManager's LevelWinCoins. All goal data is read from the LevelManager singleton when the
 * refresh runs, so the dialog shows the level as it stands at that moment. Quitting stores the
 * current cottage as the last start, reports a failed progression to GameAnalytics, marks the UI
 * as quitting, closes it and sets Time.timeScale to 1. Continuing only clears the quit flag and
 * closes the panel.
 */
using UnityEngine;
using PureMVC.Patterns;
using PureMVC.Interfaces;
using UNetPkg;
using GameAnalyticsSDK;

public class UIIngameQuitMediator :BaseCommMediator<UIIngameQuit>
{
	public new const string NAME = "UIIngameQuitMediator";

	public class Notify
	{
		public const string Notify_RefreshUI = "UIIngameQuit_RefreshUI";
	}

	/// <summary>
	/// Both buttons are wired once here, and each handler closes this panel itself.
	/// </summary>
	public UIIngameQuitMediator(UIIngameQuit ui) : base (NAME, ui){ 
		EventDelegate.Add(ui.btn_continue.onClick, OnContinue);
		EventDelegate.Add(ui.btn_quit.onClick, OnQuit);
	}

	protected override void AddNotifies()
	{
		this.AddNotifies<Notify>();
	}

	public override void HandleNotification (INotification notification)
	{
		switch (notification.Name)
		{
		case Notify.Notify_RefreshUI:
			RefreshUI();
			break;
		}
	}

	/// <summary>
	/// Goals are drawn before the warning label, and both read LevelManager as it is at this call.
	/// </summary>
	void RefreshUI()
	{
		SetTarget();
		// Shows the level's coin reward as a gold amount on the quit warning label.
		getUI.lb_quitWarnning.SetCost(PriceType.Gold, LevelManager.Instance.LevelWinCoins, false);
	}

	/// <summary>
	/// Fills up to two goal rows, each with an icon (one object switched on in TargetObj1 or
	/// TargetObj2), a progress label and a right or wrong sprite. Progress is shown as done against
	/// total, where done is the goal total minus the count still left. Done is coloured green with
	/// [00ff00] when nothing is left and red with [ff0000] otherwise, and closed by [-]. Example:
	/// target1val 20 with ingrCountTarget[0] at 5 gives a red 15 against 20.
	/// </summary>
	private void SetTarget()
	{
		UIIngameQuit ui = getUI;
		// These stay false unless a matched goal has nothing left, so an unmatched goal type or an
		// empty collect slot ends with the "wrong" sprite.
		bool t1IsReady = false;
		bool t2IsReady = false;

		// The first result marker is shown whatever the goal; the second is shown only when a
		// second goal exists.
		ui.TargetRet1.gameObject.SetActive(true);

		if (LevelManager.Instance.target == Target.COLLECT) {
			// A collect goal whose item id is zero or less shows no icon and no label.
			if(LevelManager.Instance.collectItems[0] > 0) {
				int id = (int)LevelManager.Instance.collectItems[0];
				// Ids below 9 use slot id-1, so id 3 uses slot 2; larger ids use slot id+4, so id
				// 9 uses slot 13. Collect icons therefore never land on slots 8 to 12, which the
				// other goal types use.
				if(id < 9) {
					ui.TargetObj1[id-1].SetActive(true);
				} else {
					ui.TargetObj1[id+5-1].SetActive(true);
				}
				
				ui.TargetLabel1.gameObject.SetActive(true);
				// ingrCountTarget[0] holds what is still left of the first goal, and zero means it
				// is met.
				t1IsReady = (LevelManager.Instance.ingrCountTarget[0] == 0);
				ui.TargetLabel1.formatText(new object[] { string.Format("{0}{1}{2}", 
				                                                        t1IsReady ? "[00ff00]" : "[ff0000]",
				                                                        LevelManager.Instance.target1val-LevelManager.Instance.ingrCountTarget[0],
				                                                        "[-]"), 
					LevelManager.Instance.target1val });
			}
		} else if (LevelManager.Instance.target == Target.INGREDIENT) {
			// Ingredient goals use fixed icon slot 8 and the same counter and total as a collect
			// goal.
			ui.TargetObj1[8].SetActive(true);
			ui.TargetLabel1.gameObject.SetActive(true);
			t1IsReady = (LevelManager.Instance.ingrCountTarget[0] == 0);
			ui.TargetLabel1.formatText(new object[] { string.Format("{0}{1}{2}", 
			                                                        t1IsReady ? "[00ff00]" : "[ff0000]",
			                                                        LevelManager.Instance.target1val-LevelManager.Instance.ingrCountTarget[0],
			                                                        "[-]"), 
				LevelManager.Instance.target1val });
		} else if (LevelManager.Instance.target == Target.BLOCKS) {
			// Block, ice, hidden, gem and worm goals each use a fixed icon slot (9, 10, 11, 12 and
			// 19) and read their own remaining counter and total, not the per-slot arrays.
			ui.TargetObj1[9].SetActive(true);
			ui.TargetLabel1.gameObject.SetActive(true);
			t1IsReady = (LevelManager.Instance.TargetBlocks == 0);
			ui.TargetLabel1.formatText(new object[] { string.Format("{0}{1}{2}", 
			                                                        t1IsReady ? "[00ff00]" : "[ff0000]",
			                                                        LevelManager.Instance.targetBlocksval-LevelManager.Instance.TargetBlocks,
			                                                        "[-]"), 
				LevelManager.Instance.targetBlocksval });
		} else if (LevelManager.Instance.target == Target.ICE) {
			ui.TargetObj1[8+2].SetActive(true);
			ui.TargetLabel1.gameObject.SetActive(true);
			t1IsReady = (LevelManager.Instance.TargetIces == 0);
			ui.TargetLabel1.formatText(new object[] { string.Format("{0}{1}{2}", 
			                                                        t1IsReady ? "[00ff00]" : "[ff0000]",
			                                                        LevelManager.Instance.targetIcesval-LevelManager.Instance.TargetIces,
			                                                        "[-]"), 
				LevelManager.Instance.targetIcesval });
		} else if (LevelManager.Instance.target == Target.HIDDEN) {
			ui.TargetObj1[11].SetActive(true);
			ui.TargetLabel1.gameObject.SetActive(true);
			t1IsReady = (LevelManager.Instance.TargetHiddenObjs == 0);
			ui.TargetLabel1.formatText(new object[] { string.Format("{0}{1}{2}", 
			                                                        t1IsReady ? "[00ff00]" : "[ff0000]",
			                                                        LevelManager.Instance.targetHiddenObjsval-LevelManager.Instance.TargetHiddenObjs,
			                                                        "[-]"), 
				LevelManager.Instance.targetHiddenObjsval });
		} else if (LevelManager.Instance.target == Target.GEM) {
			ui.TargetObj1[12].SetActive(true);
			ui.TargetLabel1.gameObject.SetActive(true);
			t1IsReady = (LevelManager.Instance.TargetGems == 0);
			ui.TargetLabel1.formatText(new object[] { string.Format("{0}{1}{2}", 
			                                                        t1IsReady ? "[00ff00]" : "[ff0000]",
			                                                        LevelManager.Instance.targetGemsval-LevelManager.Instance.TargetGems,
			                                                        "[-]"), 
				LevelManager.Instance.targetGemsval });
		} else if (LevelManager.Instance.target == Target.WORM) {
			ui.TargetObj1[19].SetActive(true);
			ui.TargetLabel1.gameObject.SetActive(true);
			// The worm goal is counted with TargetCars against targetCarsval.
			t1IsReady = LevelManager.Instance.TargetCars == 0;
			ui.TargetLabel1.formatText(new object[] { string.Format("{0}{1}{2}", t1IsReady ? "[00ff00]" : "[ff0000]", LevelManager.Instance.targetCarsval-LevelManager.Instance.TargetCars, 
			                                                        "[-]"), 
				LevelManager.Instance.targetCarsval });
		}

		// The second row is shown only when target2 is not NONE.
		ui.TargetRet2.gameObject.SetActive(LevelManager.Instance.target2 != Target.NONE);

		// Collect and ingredient goals here read index 1 of collectItems and ingrCountTarget with
		// target2val, while the other goal types read the same counters the first row uses.
		if (LevelManager.Instance.target2 == Target.COLLECT) {
			if(LevelManager.Instance.collectItems[1] > 0) {
				int id = (int)LevelManager.Instance.collectItems[1];
				if(id < 9) {
					ui.TargetObj2[id-1].SetActive(true);
				} else {
					ui.TargetObj2[id+5-1].SetActive(true);
				}
				
				ui.TargetLabel2.gameObject.SetActive(true);
				t2IsReady = (LevelManager.Instance.ingrCountTarget[1] == 0);
				ui.TargetLabel2.formatText(new object[] { string.Format("{0}{1}{2}", 
				                                                        t2IsReady ? "[00ff00]" : "[ff0000]",
				                                                        LevelManager.Instance.target2val-LevelManager.Instance.ingrCountTarget[1],
				                                                        "[-]"), 
					LevelManager.Instance.target2val });
			}
		} else if (LevelManager.Instance.target2 == Target.INGREDIENT) {
			ui.TargetObj2[8].SetActive(true);
			ui.TargetLabel2.gameObject.SetActive(true);
			t2IsReady = (LevelManager.Instance.ingrCountTarget[1] == 0);
			ui.TargetLabel2.formatText(new object[] { string.Format("{0}{1}{2}", 
			                                                        t2IsReady ? "[00ff00]" : "[ff0000]",
			                                                        LevelManager.Instance.target2val-LevelManager.Instance.ingrCountTarget[1],
			                                                        "[-]"), 
				LevelManager.Instance.target2val });
		} else if (LevelManager.Instance.target2 == Target.BLOCKS) {
			ui.TargetObj2[9].SetActive(true);
			ui.TargetLabel2.gameObject.SetActive(true);
			t2IsReady = (LevelManager.Instance.TargetBlocks == 0);
			ui.TargetLabel2.formatText(new object[] { string.Format("{0}{1}{2}", 
			                                                        t2IsReady ? "[00ff00]" : "[ff0000]",
			                                                        LevelManager.Instance.targetBlocksval-LevelManager.Instance.TargetBlocks,
			                                                        "[-]"), 
				LevelManager.Instance.targetBlocksval });
		} else if (LevelManager.Instance.target2 == Target.ICE) {
			ui.TargetObj2[8+2].SetActive(true);
			ui.TargetLabel2.gameObject.SetActive(true);
			t2IsReady = (LevelManager.Instance.TargetIces == 0);
			ui.TargetLabel2.formatText(new object[] { string.Format("{0}{1}{2}", 
			                                                        t2IsReady ? "[00ff00]" : "[ff0000]",
			                                                        LevelManager.Instance.targetIcesval-LevelManager.Instance.TargetIces,
			                                                        "[-]"), 
				LevelManager.Instance.targetIcesval });
		} else if (LevelManager.Instance.target2 == Target.HIDDEN) {
			ui.TargetObj2[11].SetActive(true);
			ui.TargetLabel2.gameObject.SetActive(true);
			t2IsReady = (LevelManager.Instance.TargetHiddenObjs == 0);
			ui.TargetLabel2.formatText(new object[] { string.Format("{0}{1}{2}", 
			                                                        t2IsReady ? "[00ff00]" : "[ff0000]",
			                                                        LevelManager.Instance.targetHiddenObjsval-LevelManager.Instance.TargetHiddenObjs,
			                                                        "[-]"), 
				LevelManager.Instance.targetHiddenObjsval });
		} else if (LevelManager.Instance.target2 == Target.GEM) {
			ui.TargetObj2[12].SetActive(true);
			ui.TargetLabel2.gameObject.SetActive(true);
			t2IsReady = (LevelManager.Instance.TargetGems == 0);
			ui.TargetLabel2.formatText(new object[] { string.Format("{0}{1}{2}", 
			                                                        t2IsReady ? "[00ff00]" : "[ff0000]",
			                                                        LevelManager.Instance.targetGemsval-LevelManager.Instance.TargetGems,
			                                                        "[-]"), 
				LevelManager.Instance.targetGemsval });
		}
		else if (LevelManager.Instance.target2 == Target.WORM) {
			ui.TargetObj2[19].SetActive(true);
			ui.TargetLabel2.gameObject.SetActive(true);
			t2IsReady = LevelManager.Instance.TargetCars == 0;
			ui.TargetLabel2.formatText(new object[] { string.Format("{0}{1}{2}", t2IsReady ? "[00ff00]" : "[ff0000]", LevelManager.Instance.targetCarsval-LevelManager.Instance.TargetCars, 
			                                                        "[-]"), 
				LevelManager.Instance.targetCarsval });
		}
		
		// With no second goal t2IsReady stays false, but that row is hidden by the step above.
		ui.TargetRet1.spriteName = (t1IsReady ? "right" : "wrong");
		ui.TargetRet2.spriteName = (t2IsReady ? "right" : "wrong");
		
		// Asks the objective table to lay out its rows again, since rows may have been switched on
		// above.
		ui.table_objective.repositionNow = true;
	}

	private void OnQuit()
	{
		// Clicks are ignored while the dialog is still animating, so quitting cannot start part
		// way through an animation.
		if (getUI.IsUIPlayingAnim ()) 
			return;

		// Stores the current cottage as the last start before reporting the failure for the
		// cottage's current value.
		ProxyManager.versionProxy.cottage_lastStart = ProxyManager.cottageProxy.Current;
		AnalyticsManager.Instance.NewProgressionEvent(GAProgressionStatus.Fail, "level", ProxyManager.cottageProxy.cottage.current);

		// Set before CloseUI, so the flag already holds while the panel closes.
		getUI.isQuitGame = true;
		UIPanelManager.Instance.CloseUI(getUI.GetUIName(), false);
		AudioManager.Instance.PlayConfirm ();
		ProxyManager.playerProxy.PowerChange(1, false);
		// Sets game time back to normal speed when leaving the level.
		Time.timeScale = 1;

	}

	/// <summary>
	/// Unlike quitting, this neither checks the animation state nor touches Time.timeScale.
	/// </summary>
	private void OnContinue()
	{
		getUI.isQuitGame = false;
		AudioManager.Instance.PlayConfirm ();
		UIPanelManager.Instance.CloseUI(getUI.GetUIName(), false);
	}
}
