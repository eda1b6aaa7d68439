/*
 * Shows the treasure lottery panel. A refresh fills five reward slots from a configured item list
 * and shows the gold price, and LotteryTimeChange notifications keep the countdown label current.
 * Buying uses a free draw first, then gold, and otherwise opens the shop. A successful buy hides
 * the button and resets the lerp utility.
 */
using PureMVC.Interfaces;
using System.Collections.Generic;
using UnityEngine;

public class UILotteryBoxMediator : BaseCommMediator<UILotteryBox>
{
	public class Notify
	{
		public const string Notify_RefreshUI = "UILottery_RefreshUI";
	}

	public new const string NAME = "UILotteryBoxMediator";

	public UILotteryBoxMediator (UILotteryBox ui) : base(NAME, ui)
	{
		EventDelegate.Add (ui.btn_close.onClick, OnClose);
		EventDelegate.Add (ui.btn_buy.onClick, OnBuy);
	}

	protected override void AddNotifies ()
	{
		this.AddNotifies<Notify> ();
		AddNotify ("LotteryTimeChange");
	}

	public override void HandleNotification (INotification notification)
	{
		switch(notification.Name)
		{
		case Notify.Notify_RefreshUI:
			RefreshUI ();
			break;
		case "LotteryTimeChange":
			LotteryTimeChange ();
			break;
		default:
			break;
		}
	}

	private void RefreshUI ()
	{
		// treasure_item must list at least five ids; with fewer, an index below throws.
		var strItems = ProxyManager.baseValue.treasure_item;
		var items = new List<int> ();
		Utility.ParseIntString (strItems, ref items);
		getUI.list_items [0].InitBagItemplate (items [0]);
		getUI.list_items [1].InitBagItemplate (items [1]);
		getUI.list_items [2].InitBagItemplate (items [2]);
		getUI.list_items [3].InitBagItemplate (items [3]);
		getUI.list_items [4].InitBagItemplate (items [4]);
		items.Clear();
		items = null;
		getUI.btn_buy.gameObject.SetActive (true);
		getUI.cost.SetCost (PriceType.Gold, ProxyManager.baseValue.treasure_price, false);
		LotteryTimeChange ();
	}

	private void OnClose ()
	{
		UIPanelManager.Instance.CloseUI (getUI.GetUIName (), true);
	}

	private void OnBuy ()
	{
		// A free draw takes priority, so no gold is charged while one is available.
		if (ProxyManager.bagProxy.HasFreeLottery ()) {
			ProcessLottery ();
		} else if (ProxyManager.playerProxy.HasEnoughGold (ProxyManager.baseValue.treasure_price)) {
			ProxyManager.playerProxy.GoldChange (ProxyManager.baseValue.treasure_price, true);
			ProcessLottery ();
		} else {
			UIPanelManager.Instance.OpenUI ("UIShop");
		}
	}

	void ProcessLottery ()
	{
		getUI.btn_buy.gameObject.SetActive (false);
		getUI.lerpUtils.Reset ();
	}
		
	void LotteryTimeChange ()
	{
		// lotteryLeft is divided by 1000 before formatting. At zero or less, the label is cleared
		// and the cost is set to 0 with the last flag true.
		if (ProxyManager.bagProxy.lotteryLeft > 0) {
			getUI.lb_timeleft.formatText (Utility.ParseTimeSeconds (ProxyManager.bagProxy.lotteryLeft / 1000));
		} else {
			getUI.lb_timeleft.text = string.Empty;
			getUI.cost.SetCost (PriceType.Gold, 0, true);
		}
	}
}
