/*
 * Creates every proxy and holds it in a static field, so the rest of the game reaches each one as
 * ProxyManager.x. Each Init builds the template proxies as new, empty objects. The stateful
 * PureMVC proxies go through InitProxy instead, which keeps and resets an existing instance or
 * creates and registers a new one.
 */
using System;

using PureMVC.Patterns;

using UNetPkg;

public class ProxyManager
{
    public static PetTemplateProxy petTemplateProxy;
    /// <summary>
    /// baseValue is a record rather than a proxy, and Init does not assign it.
    /// </summary>
    public static BaseValue baseValue;
    public static ItemTemplateProxy itemTemplateProxy;
    public static ScenesTemplateProxy scenesTemplateProxy;
    public static MissionTemplateProxy missionTmeplateProxy;
	public static Item3DTemplateProxy item3DTemplateProxy;
	public static ShopTemplateProxy shopTemplateProxy;
    public static ActivityTemplateProxy activityTemplateProxy;
    public static NewbieTaskTemplateProxy newbieTaskTemplateProxy;
    public static CollectTemplateProxy collectTemplateProxy;
    public static MailTemplateProxy mailTemplateProxy;
    public static DungeonTemplateProxy dungeonTemplateProxy;

	public static PlayerProxy playerProxy;
	public static CottageProxy cottageProxy;
	public static DailyMissionProxy dailyMissionProxy;
	public static BagProxy bagProxy;
	public static PetProxy petProxy;
	public static ActivityProxy activityProxy;
	public static AdProxy adProxy;
    public static MailProxy mailProxy;
    public static VersionProxy versionProxy;
    public static SharePorxy shareProxy;
    public static GuideDataProxy guideDataProxy;

    public static void Init()
    {
        ProxyManager.petTemplateProxy = new PetTemplateProxy();
        ProxyManager.itemTemplateProxy = new ItemTemplateProxy();
        ProxyManager.scenesTemplateProxy = new ScenesTemplateProxy();
        ProxyManager.missionTmeplateProxy = new MissionTemplateProxy();
		ProxyManager.item3DTemplateProxy = new Item3DTemplateProxy();
		ProxyManager.shopTemplateProxy = new ShopTemplateProxy();
        ProxyManager.activityTemplateProxy = new ActivityTemplateProxy();
        ProxyManager.newbieTaskTemplateProxy = new NewbieTaskTemplateProxy();
        ProxyManager.collectTemplateProxy = new CollectTemplateProxy();
        ProxyManager.mailTemplateProxy = new MailTemplateProxy();
        ProxyManager.dungeonTemplateProxy = new DungeonTemplateProxy();

		ProxyManager.InitProxy<PlayerProxy>(ref ProxyManager.playerProxy);
		ProxyManager.InitProxy<CottageProxy>(ref ProxyManager.cottageProxy);
		ProxyManager.InitProxy<DailyMissionProxy>(ref ProxyManager.dailyMissionProxy);
		ProxyManager.InitProxy<BagProxy>(ref ProxyManager.bagProxy);
		ProxyManager.InitProxy<PetProxy>(ref ProxyManager.petProxy);
		ProxyManager.InitProxy<ActivityProxy>(ref ProxyManager.activityProxy);
		ProxyManager.InitProxy<AdProxy>(ref ProxyManager.adProxy);
		ProxyManager.InitProxy<MailProxy>(ref ProxyManager.mailProxy);
        ProxyManager.InitProxy<VersionProxy>(ref ProxyManager.versionProxy);
        ProxyManager.InitProxy<SharePorxy>(ref ProxyManager.shareProxy);
        ProxyManager.InitProxy<GuideDataProxy>(ref ProxyManager.guideDataProxy);
    }

    /// <summary>
    /// The ref lets the static field be filled in place. On a repeat Init, an existing proxy is
    /// only reset and stays registered, keeping whatever data its Reset leaves. Otherwise T is
    /// built through its public parameterless constructor and registered with GameManager, so
    /// constructors such as PlayerProxy's observer subscriptions run once per created instance.
    /// </summary>
    private static void InitProxy<T>(ref T instance) where T : Proxy
    {
        if (instance != null)
        {
            instance.Reset();
            return;
        }

        instance = (T)Activator.CreateInstance(typeof(T));
        GameManager.GetSingleton().RegisterProxy(instance);
    }
}
