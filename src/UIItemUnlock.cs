/*
 * Dialog whose content is filled by UIItemUnlockMediator. The view itself owns only a particle
 * effect over the icon: it is created on the first finished open animation, shown again on later
 * opens and hidden as soon as closing starts.
 */
using UnityEngine;

public class UIItemUnlock : UIDialogBase {
	public const string UIName="UIItemUnlock";
	public UISprite sp_icon;
	public UIButton btn_confirm;
	public UILabel lb_desc;

	public Transform trans_effect;
	private GameObject effect;

	public override string GetUIName() {
		return UIName;
	}

	protected override void Init ()
	{
		InitMediator (new UIItemUnlockMediator (this));
	}

	protected override void OnDestroy ()
	{
		base.OnDestroy ();
	}

	protected override void OnPlayOpenAnimEnd ()
	{
		base.OnPlayOpenAnimEnd ();
		// The effect is built only once and then kept; later opens re-enable the same instance
		// rather than creating another.
		if(effect==null)
		{
			effect = Utility.CreateParticleEffect(ParticleDefine.ITEMEFFECT, trans_effect, false);
			effect.GetComponent<UIParticles>().parentWiget = sp_icon;
			effect.GetComponent<UIParticles>().isForward = false;
		}
		else
			effect.SetActive(true);
	}

	protected override void OnPlayCloseAnimBegin ()
	{
		base.OnPlayCloseAnimBegin ();
		if(effect!=null)
			effect.SetActive(false);
	}

	public override void RefreshUI ()
	{
		// The mediator must listen for this exact string, spelling included.
		GameManager.GetSingleton ().SendNotification ("UIItemUnlock_RefreseUI");
	}
}
