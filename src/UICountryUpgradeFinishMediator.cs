/*
 * Runs the panel shown after a country is unlocked or upgraded. RefreshUI picks the reward segment
 * for the reached level, fills pooled reward widgets while keeping them invisible, and shows
 * capacity and speed for that level. A later TableAppear notification fades the rewards in one
 * after another and attaches a particle to each as its tween finishes. A successful share scrolls
 * each reward count, and closing first flies the rewards out, then closes the panel, shows pet
 * unlocks and destroys the particles. TableAppear reads cityId, so RefreshUI must come first.
 */
using System.Collections.Generic;
using PureMVC.Interfaces;
using UnityEngine;
public class UICountryUpgradeFinishMediator : BaseCommMediator<UICountryUpgradeFinish>
{
    public class Notify
    {
        public const string Notify_RefreshUI = "UICountryUpgradeFinish_RefreshUI";
        public const string Notify_TableAppear = "UICountryUpgradeFinish_TableAppear";
        public const string Notify_AnimEnd = "UICountryUpgradeFinish_AnimEnd";
    }

    public const string NAME = "UICountryUpgradeFinishMediator";

    private int cityId;
    private List<UIItem> itemrewards;
    /// <summary>
    /// Particles attached by TableAppear, all destroyed together when the panel closes.
    /// </summary>
    private List<GameObject> effects;
    /// <summary>
    /// The NumberScroll on each shown reward's count label, rebuilt on every RefreshUI and driven
    /// by ProcessShare.
    /// </summary>
    private List<NumberScroll> numbers;
    /// <summary>
    /// Index of the next reward to receive a particle. The finish callbacks take it in turn, in the
    /// order their tweens end.
    /// </summary>
    private int rewardindex;

    public UICountryUpgradeFinishMediator(UICountryUpgradeFinish ui)
        : base(NAME, ui)
    {
        EventDelegate.Add(ui.btn_close.onClick, OnClose);
        EventDelegate.Add(ui.btn_share.onClick, OnShare);
        itemrewards = new List<UIItem>();
        effects = new List<GameObject>();
        numbers = new List<NumberScroll>();
    }

    protected override void AddNotifies()
    {
        AddNotifies<Notify>();
        AddNotify("ShareSuccess");
    }

    public override void HandleNotification(INotification notification)
    {
        switch (notification.Name)
        {
            case Notify.Notify_RefreshUI:
                // The body must be a boxed int country id.
                RefreshUI((int)notification.Body);
                break;
            case Notify.Notify_TableAppear:
                TableAppear();
                break;
            case Notify.Notify_AnimEnd:
                break;
            case "ShareSuccess":
                ProcessShare((string)notification.Body);
                break;
            default:
                break;
        }
    }

    void RefreshUI(int cid)
    {
        cityId = cid;
        UNetPkg.ScenesTemplate template = ProxyManager.scenesTemplateProxy.GetTemplateById(cityId);
        UICountryUpgradeFinish ui = getUI;
        Country country = ProxyManager.cottageProxy.cottage.GetCountry(cityId);
        ui.sp_city.spriteName = template.scene_icon;
        ui.lb_level.formatText(country.level + 1);
        numbers.Clear();
        // Level 0 means the country was just unlocked, so the unlock rewards are shown; otherwise
        // the rewards for the reached level are shown.
        if (country.level == 0)
        {
            RefreshUnlock(template);
        }
        else
        {
            RefreshUpgrade(template);
        }

        getUI.lb_cityname.text = Utility.GetString(template.scene_name);

        List<int> temp = new List<int>();
        Utility.ParseIntString(template.gold_capacity, ref temp, ',');
        
        // The comma lists are indexed by the zero-based level, so "100,200,400" at level 1 shows
        // 200.
        ui.lb_capacity.formatText(temp[country.level]);
        temp.Clear();
        Utility.ParseIntString(template.gold_collect_speed, ref temp, ',');
        ui.lb_speed.formatText(temp[country.level]);
        temp.Clear();
        temp = null;

        AudioManager.Instance.PlayWavByName(SoundDefine.SCENEUPGRADE, true);
        // Every pooled reward starts invisible, and TableAppear makes them visible as they animate
        // in.
        for (int i = 0; i < itemrewards.Count; ++i)
        {
            itemrewards[i].GetComponent<UISprite>().alpha = 0f;
        }
    }

    /// <summary>
    /// Unlock variant: uses segment 0 of unlock_reward, sets its own title and shows the unlock
    /// banner.
    /// </summary>
    void RefreshUnlock(UNetPkg.ScenesTemplate template)
    {
        UICountryUpgradeFinish ui = getUI;
        Country country = ProxyManager.cottageProxy.cottage.GetCountry(cityId);
        string[] rewardsrc = template.unlock_reward.Split(';');
        //解析解锁城市的奖励
        string[] rewards = rewardsrc[0].Split(',');
        // Hides the whole pool first; only the entries refilled below become visible again.
        for (int i = 0; i < itemrewards.Count; ++i)
        {
            itemrewards[i].gameObject.SetActive(false);
        }

        for (int i = 0; i < rewards.Length; ++i)
        {
            string itemstr = rewards[i];
            int itemid = int.Parse(itemstr.Substring(0, itemstr.IndexOf(":")));
            int itemcount = int.Parse(itemstr.Substring(itemstr.IndexOf(":") + 1));

            //查找构建item模版
            if (i < itemrewards.Count)
            {
                itemrewards[i].InitBagItemplate(itemid, itemcount);
                itemrewards[i].gameObject.SetActive(true);
                // The count label's scroller is collected so a share can animate it.
                numbers.Add(itemrewards[i].lb_count.GetComponent<NumberScroll>());
            }
            else
            {
                UIItem uiitem = UnityUtil.CreateObject<UIItem>(getUI.obj_rewarditem, getUI.table_reward.transform, true);
                uiitem.gameObject.SetActive(true);
                uiitem.InitBagItemplate(itemid, itemcount);
                itemrewards.Add(uiitem);
                numbers.Add(uiitem.lb_count.GetComponent<NumberScroll>());
            }
        }
        
        // Lays the table out once, after all the widgets are filled.
        ui.table_reward.repositionNow = true;
        ui.lb_title.text = Utility.GetString(350);
        ui.obj_unlock.SetActive(true);
    }

    /// <summary>
    /// Upgrade variant: reads the segment matching the current level, so level 2 reads the third
    /// ';' segment, and it hides the unlock banner.
    /// </summary>
    void RefreshUpgrade(UNetPkg.ScenesTemplate template)
    {
        UICountryUpgradeFinish ui = getUI;
        Country country = ProxyManager.cottageProxy.cottage.GetCountry(cityId);
        string[] rewardsrc = template.unlock_reward.Split(';');
        //解析解锁城市的奖励
        string[] rewards = rewardsrc[country.level].Split(',');
        for (int i = 0; i < itemrewards.Count; ++i)
        {
            itemrewards[i].gameObject.SetActive(false);
        }

        for (int i = 0; i < rewards.Length; ++i)
        {
            string itemstr = rewards[i];
            int itemid = int.Parse(itemstr.Substring(0, itemstr.IndexOf(":")));
            int itemcount = int.Parse(itemstr.Substring(itemstr.IndexOf(":") + 1));

            if (i < itemrewards.Count)
            {
                itemrewards[i].InitBagItemplate(itemid, itemcount);
                itemrewards[i].gameObject.SetActive(true);
                numbers.Add(itemrewards[i].lb_count.GetComponent<NumberScroll>());
            }
            else
            {
                UIItem uiitem = UnityUtil.CreateObject<UIItem>(getUI.obj_rewarditem, getUI.table_reward.transform, true);
                uiitem.gameObject.SetActive(true);
                uiitem.InitBagItemplate(itemid, itemcount);
                itemrewards.Add(uiitem);
                numbers.Add(uiitem.lb_count.GetComponent<NumberScroll>());
            }

        }
        
        ui.table_reward.repositionNow = true;
        ui.lb_title.text = Utility.GetString(351);
        ui.obj_unlock.SetActive(false);
    }

    void OnClose()
    {
        // The rewards fly out first. Closing the panel, showing pet unlocks and destroying the
        // particles happen only in the callback that runs after.
        UIPopCenter.Instance.CollectPopItem(itemrewards, () => 
        {
            AudioManager.Instance.PlayConfirm();
            UIPanelManager.Instance.CloseUI(getUI.GetUIName(), false);
            ProxyManager.petProxy.ShowPetUnlock();

            for (int i = 0; i < effects.Count; ++i)
            {
                effects[i].gameObject.SetActive(false);
                GameObject.Destroy(effects[i].gameObject);
            }

            effects.Clear();
        });
    }

    public override void OnRemove()
    {
        itemrewards.Clear();
        itemrewards = null;
    }

    public void TableAppear()
    {
        // Reset so that the first tween to finish gets the first widget.
        rewardindex = 0;
        Country country = ProxyManager.cottageProxy.cottage.GetCountry(cityId);
        UNetPkg.ScenesTemplate template = ProxyManager.scenesTemplateProxy.GetTemplateById(cityId);
        string[] rewardsrc = template.unlock_reward.Split(';');
        //解析解锁城市的奖励
        string[] rewards = rewardsrc[country.level].Split(',');

        UITweener uiwidgettw = null;
        UITweener tw = getUI.obj_rewarditem.GetComponent<UITweener>();
        for (int i = 0; i < rewards.Length; ++i)
        {
            itemrewards[i].GetComponent<UISprite>().alpha = 1f;
            uiwidgettw = itemrewards[i].GetComponent<UITweener>();
            uiwidgettw.ResetToBeginning();
            // Staggers the fade-ins: item i waits i times the template delay, so a 0.1 s delay
            // gives 0, 0.1 and 0.2 s.
            uiwidgettw.delay = tw.delay * i;
            uiwidgettw.PlayForward();

            if (i == rewards.Length - 1)
            {
                EventDelegate.Add(uiwidgettw.onFinished,()=> {
                    // Uses rewardindex rather than i because the callback runs later; each
                    // finished tween decorates the next widget in turn.
                    GameObject effect = Utility.CreateParticleEffect(ParticleDefine.ITEMEFFECT, itemrewards[rewardindex++].transform, false);
                    effect.GetComponent<UIParticles>().parentWiget = itemrewards[rewardindex - 1].sp_bg;
                    effect.GetComponent<UIParticles>().isForward = false;
                    effects.Add(effect);
                });
            }
            else
            {
                // Clears handlers left from an earlier TableAppear before adding the particle
                // spawner.
                uiwidgettw.onFinished.Clear();
                EventDelegate.Add(uiwidgettw.onFinished, ()=>{
                        GameObject effect = Utility.CreateParticleEffect(ParticleDefine.ITEMEFFECT, itemrewards[rewardindex++].transform, false);
                        effect.GetComponent<UIParticles>().parentWiget = itemrewards[rewardindex - 1].sp_bg;
                        effect.GetComponent<UIParticles>().isForward = false;
                        effects.Add(effect);
                });
            }        
           
        }
    }

    void OnShare()
    {
        ShareManager.Instance.Share("ShareUpdate");
    }

    void ProcessShare(string param)
    {
        // Reacts only to the share tag that OnShare sends.
        if (string.Compare("ShareUpdate", param) != 0)
        {
            return;
        }

        for(int i = 0;i< numbers.Count;i++)
        {
            if(i == 0)
            {
                // Every scroller gets SetValue(2), but only the first is given OnClose, so the
                // panel closes when that one finishes.
                numbers[i].SetValue(2,OnClose);
            }
            else
            {
                numbers[i].SetValue(2);
            }
        }
    }
}
