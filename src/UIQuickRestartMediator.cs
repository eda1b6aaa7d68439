/*
 * Offers a paid quick restart. A refresh picks up to three random items from the quick_start_loot
 * config, shows them and prices the bundle in gold. Confirming charges that sum, adds each picked
 * item to the bag as selected, and restarts the level into the loading state, while closing clears
 * the continuous-fail count instead. The picks and the price stay in fields between refresh and
 * confirm, so confirm acts on the last refresh.
 */
using System.Collections.Generic;
using UnityEngine;
using UNetPkg;

public class UIQuickRestartMediator : BaseCommMediator<UIQuickRestart>
{	
	#region CONST
	
	public const string NAME = "UIQuickRestartMediator";

    public class Notify
    {
        public const string Notify_RefreshUI    = "UIQuickRestart_RefreseUI";
        public const string Notify_AnimEnd      = "UIQuickRestart_AnimEnd";
    }
	
	#endregion

	#region private
	List<UIItem>	itemrewards;

	int price;
	/// <summary>
	/// Item ids picked by the last refresh; OnConfirm reads this list together with price.
	/// </summary>
	List<int> ret;

	#endregion
	
	#region Constructor
	
	public UIQuickRestartMediator(UIQuickRestart ui)
		: base(NAME, ui)
	{
		EventDelegate.Add(ui.btn_close.onClick, OnClose);
		EventDelegate.Add(ui.btn_confirm.onClick, OnConfirm);
		itemrewards = new List<UIItem>();

		ret = new List<int>();
	}
	#endregion
	
	#region Override Base function
	
	protected override void AddNotifies()
	{
        this.AddNotifies<Notify>();
	}
	
	public override void HandleNotification(PureMVC.Interfaces.INotification notification)
	{
		switch (notification.Name)
		{
		case Notify.Notify_RefreshUI:
			RefreshUI((int)notification.Body);
			break;
        case Notify.Notify_AnimEnd:
            if ((bool)notification.Body)
            {
                LevelManager.Instance.RestartLevel(true);
            }
            break;
        }
	}
	
	#endregion
	
	#region Private functions
	
	private void RefreshUI(int count)
	{
		// only 3 allowed.
		if (count > 3)
		{
			// For example, a body of 5 becomes 3, while a smaller count is kept as it is.
			count = 3;
		}

		// Get a list of items.
		// Cost gold base on race item.
		price = 0;
		ret.Clear();
		string list = ProxyManager.baseValue.quick_start_loot;
		List<int> input = new List<int>();
		Utility.ParseIntString(list, ref input);
		// Draws count ids from the parsed config list into ret, which was cleared above.
		Utility.GetRandomArray(ref input, ref ret, count);

		for (int i=0;i<itemrewards.Count;i++)
		{
			itemrewards[i].gameObject.SetActive(false);
		}
		for (int i=0;i<ret.Count;i++)
		{
			if ( i < itemrewards.Count )
			{
				// The price adds each item template's price once; for example, picks priced 20 and
				// 30 give 50 gold.
				price += itemrewards[i].InitBagItemplate(ret[i], 1, true).price;
				itemrewards[i].gameObject.SetActive(true);
			}
			else
			{
				UIItem item = UnityUtil.CreateObject<UIItem>(getUI.obj_rewarditem, getUI.table_reward.transform, true);
				item.gameObject.SetActive(true);
				price += item.InitBagItemplate(ret[i], 1, true).price;
				itemrewards.Add(item);
			}
		}

		getUI.price.SetCost(PriceType.Gold, price, false);
		getUI.table_reward.repositionNow = true;
	}
	
	private void OnClose()
	{
		UIPanelManager.Instance.CloseUI(getUI.GetUIName());
        // Reset continous.
        ProxyManager.cottageProxy.CleanContinousFail();
        AnalyticsManager.Instance.NewDesignEvent(string.Format("QuickRestartClose:{0}", ProxyManager.cottageProxy.Current));
    }
	
	private void OnConfirm()
	{
		// If HasEnoughGold, called with true as its second argument, returns false, nothing is
		// charged and no items are added.
		if (!ProxyManager.playerProxy.HasEnoughGold(price, true))
		{
			return;
		}
		ProxyManager.playerProxy.GoldChange(price, true, false);
		// list to bag.
		for (int i=0;i<ret.Count;i++)
		{
			ItemTemplate temp = ProxyManager.itemTemplateProxy.GetTemplateById(ret[i]);
			// Each item is added in its template's pile amount, while the price above was summed
			// from one template price per item.
			ProxyManager.bagProxy.AddBagItem(ret[i], temp.pile);
			ProxyManager.bagProxy.GetBagItem(ret[i]).bIsSelected = true;
		}
        AnalyticsManager.Instance.NewDesignEvent(string.Format("QuickRestart:{0}", ProxyManager.cottageProxy.Current));
        LevelManager.Instance.RestartLevel(false);
		AudioManager.Instance.PlayConfirm();
        StateManager.Instance.SetNextState(GAME_STATE.GAME_STATE_LOADING, GAME_STATE.GAME_STATE_MAX);
    }
	#endregion
}
