/*
 * Drives the country upgrade preview. RefreshUI, sent with a country id, shows either a max-level
 * summary or the next level's rewards together with bars for current and next capacity and speed,
 * and it nudges the upgrade tutorial. OnUpgrade asks the cottage proxy to upgrade the country
 * RefreshUI stored. If that succeeds, it closes the panel and plays the map upgrade effect. Reward
 * widgets are pooled in itemrewards.
 */
using PureMVC.Interfaces;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UICountryUpgradeMediator : BaseCommMediator<UICountryUpgrade>
{
    public class Notify
    {
        public const string Notify_RefreshUI = "UICountryUpgrade_RefreshUI";
    }

    public const string NAME = "UICountryUpgradeMediator";

    private List<UIItem> itemrewards;
    /// <summary>
    /// Set by RefreshUI and read by OnUpgrade.
    /// </summary>
    private int mCountryId;

    public UICountryUpgradeMediator(UICountryUpgrade ui)
        : base(NAME, ui)
    {
        EventDelegate.Add(ui.btn_close.onClick, OnClose);
        EventDelegate.Add(ui.btn_upgrade.onClick, OnUpgrade);

        itemrewards = new List<UIItem>();
    }

    protected override void AddNotifies()
    {
        AddNotifies<Notify>();
    }

    public override void HandleNotification(INotification notification)
    {
        switch (notification.Name)
        {
            case Notify.Notify_RefreshUI:
                RefreshUI((int)notification.Body);
                break;
            default:
                break;
        }
    }

    private void RefreshUI(int countryId)
    {
        UICountryUpgrade ui = getUI;
        mCountryId = countryId;
        UNetPkg.ScenesTemplate template = ProxyManager.scenesTemplateProxy.GetTemplateById(countryId);
        Country country = ProxyManager.cottageProxy.cottage.GetCountry(countryId);
        ui.sp_cityicon.spriteName = template.scene_icon;

        //城市满级
        if (country.GetMaxLevel())
        {
            string[] rewardsrc1 = template.unlock_reward.Split(';');
            string[] rewards = rewardsrc1[rewardsrc1.Length - 1].Split(',');

            // At max level the whole pool is hidden, so no rewards are listed.
            for (int i = 0; i < itemrewards.Count; ++i)
            {
                itemrewards[i].gameObject.SetActive(false);
            }

            List<int> tempcap = new List<int>();
            Utility.ParseIntString(template.gold_capacity, ref tempcap, ',');
            // Capacity and speed at the current zero-based level.
            int curcap = tempcap[country.level];
            tempcap.Clear();
            Utility.ParseIntString(template.gold_collect_speed, ref tempcap, ',');
            int curspeed = tempcap[country.level];
            ui.progress_capacity.value = curcap / ConstDefine.COUNTRY_MAX_CAPACITY;
            ui.progress_speed.value = curspeed / ConstDefine.COUNTRY_MAX_SPEED;

            // There is no next level, so the next-level bars are emptied.
            ui.progress_next_cap.value = 0f;
            ui.progress_next_speed.value = 0f;

            ui.lb_addcap.text = curcap.ToString();
            ui.lb_addspeed.text = curspeed.ToString() + "/h";
            ui.lb_citylv.formatText("       ");
            ui.obj_max.SetActive(true);
            ui.lb_citylv_next.text = string.Format(Utility.GetString(460), Utility.GetString(template.scene_name));
            ui.upgradeCost.lb_cost.text = Utility.GetString(12);
            ui.obj_rewardhint.SetActive(false);
        }
        else
        {
            string[] rewardsrc = template.unlock_reward.Split(';');
            //解析解锁城市的奖励
            string[] rewards = rewardsrc[country.level + 1].Split(',');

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
                }
                else
                {
                    // The pool is too short, so obj_rewardItem is cloned under the reward table
                    // and a relayout is flagged.
                    UIItem uiitem = UnityUtil.CreateObject<UIItem>(getUI.obj_rewardItem, getUI.table_reward.transform, true);
                    uiitem.gameObject.SetActive(true);
                    uiitem.InitBagItemplate(itemid, itemcount);
                    itemrewards.Add(uiitem);
                    ui.table_reward.repositionNow = true;
                }
            }

            //显示升级前进度条
            List<int> temp = new List<int>();
            Utility.ParseIntString(template.gold_capacity, ref temp, ',');
            // Values at the current and next level. "100,200,400" at level 0 gives current 100 and
            // next 200, so the gain is 100.
            int curcap = temp[country.level];
            int nextcap = temp[country.level + 1];
            int maxcap = temp[temp.Count - 1];
            temp.Clear();
            Utility.ParseIntString(template.gold_collect_speed, ref temp, ',');
            int curpeed = temp[country.level];
            int nextspeed = temp[country.level + 1];
            int maxspeed = temp[temp.Count - 1];
            ui.progress_capacity.value = curcap / ConstDefine.COUNTRY_MAX_CAPACITY;
            ui.progress_speed.value = curpeed / ConstDefine.COUNTRY_MAX_SPEED;
            ui.progress_next_cap.value = nextcap / ConstDefine.COUNTRY_MAX_CAPACITY;
            ui.progress_next_speed.value = nextspeed / ConstDefine.COUNTRY_MAX_SPEED;

            // Each label shows the current value and the gain to the next level.
            ui.lb_addcap.formatText(curcap, nextcap - curcap);
            ui.lb_addspeed.formatText(curpeed, nextspeed - curpeed);

            ui.lb_citylv.formatText(country.level + 1);
            ui.obj_max.SetActive(false);
            ui.upgradeCost.SetCost(country.GetUpgradeCostType(), country.GetUpgradeCost(), false);
            // The next level is shown one-based: the zero-based level plus one, plus one more.
            ui.lb_citylv_next.formatText(country.level + 2);
            ui.obj_rewardhint.SetActive(true);
        }

        // While the upgrade tutorial is unfinished, it is moved to step 3.
        if (ProxyManager.guideDataProxy.GuideAvaliable && !ProxyManager.guideDataProxy.IsGuideTypePassed(GuideType.ScenseUpgrade))
        {
            GuideChecker.GuideStepChecker(GuideType.ScenseUpgrade, GuideStep.Step3, true);
        }
    }

    void OnClose()
    {
        UIPanelManager.Instance.CloseUI(getUI.GetUIName());
    }

    public override void OnRemove()
    {
        itemrewards.Clear();
    }

    //升级
    void OnUpgrade()
    {
        Country country = ProxyManager.cottageProxy.cottage.GetCountry(mCountryId);
        // At max level the button only closes the panel.
        if (country.GetMaxLevel())
        {
            UIPanelManager.Instance.CloseUI(getUI.GetUIName(), false);
            return;
        }

        // UpgradeCountry returns whether the upgrade was accepted, and only then does the panel
        // close and the map effect play.
        if (ProxyManager.cottageProxy.UpgradeCountry(mCountryId))
        {
            //等待通知城市升级
            UIPanelManager.Instance.CloseUI(getUI.GetUIName(), false);
            MapManager.Instance.ShowUpgradeEffect(UIPanelManager.Instance.IsUIOpened(typeof(UICountry).FullName));
        }

        // The tutorial advances after the click whether or not the upgrade was accepted.
        if (ProxyManager.guideDataProxy.GuideAvaliable && ProxyManager.guideDataProxy.IsExecuteGuideInfo(GuideType.ScenseUpgrade, GuideStep.Step3))
        {
            ProxyManager.guideDataProxy.GotoNext();
        }
    }
}
