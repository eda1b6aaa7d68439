/*
 * Shows one of three daily-reward slots, picked by rewardid, and plays its claim effect. Refresh
 * reads the shared daily-mission data from ProxyManager. Slots 0 and 1 show coin amounts, and slot
 * 2 shows the item template returned by GetReward. A slot counts as claimed once rewardGet reaches
 * its position plus one. ProcessGetGold animates the coin amount cached by the last Refresh, so
 * Refresh must run first.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIDailyReward : MonoBehaviour
{
    //奖励索引id
    public int rewardid;
    //奖励物品
    public UIItem itemreward;
    //物品数量
    public UILabel lb_count;
    //已领取标记
    public GameObject obj_hasGot;
    //领取按钮
    public UIButton btn_get;
    //领取动画
    public Animation anim_get;
    //滚动数字
    public NumberScroll scroll;

    //标记是否可领取
    private int rewardCount = 0;

    void Start()
    {
    }

    void OnClickGet()
    {
    }

    /// <summary>
    /// 刷新
    /// </summary>
    public void Refresh()
    {
        DailyMissionProxy dm = ProxyManager.dailyMissionProxy;
        // rewardGet counts claimed slots in order, so slot n is claimed when rewardGet >= n + 1.
        // With rewardGet 2, slots 0 and 1 show the claimed mark and hide their count, while slot 2
        // does not.
        switch (rewardid)
        {
            case 0:
                //设置数量
                lb_count.formatText(new object[] { ProxyManager.dailyMissionProxy.dailyMission.rewardCoin1 });
                //是否已领取
                obj_hasGot.SetActive(dm.dailyMission.rewardGet >= 1);
                //显示领取数量
                lb_count.enabled = dm.dailyMission.rewardGet < 1;
                itemreward.mitemid = 9;
                rewardCount = ProxyManager.dailyMissionProxy.dailyMission.rewardCoin1;
                break;
            case 1:
                //设置数量
                lb_count.formatText(new object[] { ProxyManager.dailyMissionProxy.dailyMission.rewardCoin2 });
                //是否已领取
                obj_hasGot.SetActive(dm.dailyMission.rewardGet >= 2);
                //显示领取数量
                lb_count.enabled = dm.dailyMission.rewardGet < 2;
                itemreward.mitemid = 9;
                rewardCount = ProxyManager.dailyMissionProxy.dailyMission.rewardCoin2;
                break;
            case 2:
                //模板id
                UNetPkg.ItemTemplate _item = ProxyManager.itemTemplateProxy.GetTemplateById(ProxyManager.dailyMissionProxy.dailyMission.GetReward());
                // The icon comes from the template, and the count shown is fixed at 1.
                itemreward.sp_icon.spriteName = _item.icon;
                //奖励数量
                lb_count.formatText(new object[] { 1 });
                //是否已领取
                obj_hasGot.SetActive(dm.dailyMission.rewardGet >= 3);
                lb_count.enabled = dm.dailyMission.rewardGet < 3;
                itemreward.mitemid = _item.id;
                break;
            default:
                break;
        }
    }

    public void ProcessGetGold(Action cb)
    {
        anim_get.Play();
        // Scrolls from the amount to twice the amount, for example 50 to 100, and passes cb on to
        // the scroll.
        scroll.SetValue(rewardCount, rewardCount * 2, cb);
    }
}
