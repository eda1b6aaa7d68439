/*
 * Level-complete dialog whose widgets are filled by UILevelFinishMediator. When it opens, it asks
 * the Progression collection to check for gift changes. AdDoubleAnim wraps the ad-doubling
 * animation in start and end notifications. When it closes, it either shows a pending Progression
 * reward or moves the level on.
 */
using System.Collections;
using UnityEngine;

public class UILevelFinish : UIDialogBase {
	public const string UIName="UILevelFinish";
	
	public UIButton btn_confirm;
	public UILabel lb_coin;
	public UILabel lb_cointotal;
	public GameObject obj_gold;
	public GameObject obj_gem;
	public UITable tb_reward;
	public UILabel lb_gem;
	public UILabel lb_gemTotal;
	public GameObject obj_gemTotal;

	public UIButton btn_adDouble;
	public GameObject[] obj_goldFly;
	public GameObject obj_gemFly;

	public GameObject obj_collect;
	public UICollection collection;

	public Transform trans_coinPop;

	public UITable table_funcs;

	public Transform trans_goldtotal;
	public Transform trans_gemtotal;
	public Animation anim_adDouble;
	
	public override string GetUIName() {
		return UIName;
	}
	
	protected override void Init ()
	{
		InitMediator (new UILevelFinishMediator (this));
	}
	
	protected override void OnDestroy ()
	{
		base.OnDestroy ();
	}
	
	public override void RefreshUI ()
	{
	}

	protected override void OnPlayOpenAnimEnd ()
	{
		base.OnPlayOpenAnimEnd ();
		// This is skipped when the Progression activity is unavailable, so the collection is left
		// untouched.
		if(ProxyManager.activityProxy.ActivityAvaliable(Activity_Type.Progression))
		{
			collection.CheckGiftChange();
		}
	}

	// The ad's doubling animation: the coins count up to double, and when it ends they fly to the total.
	public IEnumerator AdDoubleAnim ()
	{
		GameManager.GetSingleton ().SendNotification (UILevelFinishMediator.Notify.Notify_StartGoldChange);
		// This loop polls once per frame while anim_adDouble plays. The animation must already be
		// playing when the coroutine starts; otherwise the end notification is sent in the same
		// frame as the start.
		while (anim_adDouble.isPlaying) { yield return 1; }
		GameManager.GetSingleton ().SendNotification (UILevelFinishMediator.Notify.Notify_EndGoldChange);
	}

	protected override void OnPlayCloseAnimEnd ()
	{
		base.OnPlayCloseAnimEnd ();
		Progression pro = ProxyManager.activityProxy.GetActivityT<Progression>(Activity_Type.Progression);
        // Only one branch runs. A new reward is shown if there is one, and the game moves to
        // WaitForFinishCottage only when there is none.
        if (!pro.HasNewReward())
        {
			LevelManager.Instance.gameStatus = GameState.WaitForFinishCottage;

        }
        else
        {
			pro.ShowNewReward();
        }
	}
}
