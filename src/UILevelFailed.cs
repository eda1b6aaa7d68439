/*
 * Level-failed dialog that exposes its objective, reward, cost, collection and hard-level styling
 * widgets to UILevelFailedMediator, which fills them and handles their clicks. The view's only
 * behaviour of its own is announcing the end of its close animation.
 */
using UnityEngine;

public class UILevelFailed : UIDialogBase {
	public const string UIName="UILevelFailed";
	
	public UIButton btn_confirm;
	public UIButton btn_close;
	public UIButton btn_advertise;
	public UICostItem cost;
	public UITable table_objective;
	public UICostItem lb_quitWarnning;
	public UITable table_reward;
	public GameObject obj_itemreward;
	public UIButton btn_quit;

	public GameObject obj_itemGive_hint;

	public Transform trans_step;
	//1是圆的2是方的
	public GameObject[] TargetObj1;
	public GameObject[] TargetObj2;
	public UILabel TargetLabel1;
	public UILabel TargetLabel2;
	public UISprite TargetRet1;
	public UISprite TargetRet2;
	public UISprite sp_step;

	public UILabel lb_failtext;

	public UISprite sp_bg;
	public UISprite sp_mask1;
	public Color col_hardlevel_bg;
	public Color col_hardlevel_close;
	public Color col_hardlevel_mask;
	public GameObject[] obj_hardlevel;

	public GameObject obj_collect;
	public UITable table_collect;
	public UILabel lb_collect;
	
	public GameObject obj_ad;

	public override string GetUIName() {
		return UIName;
	}
	
	protected override void Init ()
	{
		InitMediator (new UILevelFailedMediator (this));
	}
	
	protected override void OnDestroy ()
	{
		base.OnDestroy ();
	}

    protected override void OnPlayCloseAnimEnd()
    {
        base.OnPlayCloseAnimEnd();
        // This is sent after the base close handling, so whatever listens for
        // UILevelFailed_AnimEnd runs only once the dialog has fully animated out.
        GameManager.GetSingleton().SendNotification("UILevelFailed_AnimEnd");
    }
}
