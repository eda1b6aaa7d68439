/*
 * Lottery box panel whose widgets are driven entirely by UILotteryBoxMediator.
 */
using UnityEngine;

public class UILotteryBox : UIPanelBase {
	public const string UIName="UILotteryBox";

	public UIButton btn_close;
	public UIButton btn_buy;
	public UICostItem cost;
	public UIItem[] list_items;
	public UILabel lb_timeleft;
	public LerpUtils lerpUtils;

	public override string GetUIName() {
		return UIName;
	}
	
	protected override void Init ()
	{
		InitMediator (new UILotteryBoxMediator (this));
	}
	
	protected override void OnDestroy ()
	{
		base.OnDestroy ();
	}
	
	public override void RefreshUI ()
	{
		// The notification name is UILottery_RefreshUI, which is not built from UIName, so the
		// mediator must listen for this exact string.
		GameManager.GetSingleton ().SendNotification ("UILottery_RefreshUI");
	}
}
