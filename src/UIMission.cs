/*
 * Shows one daily mission slot at a fixed queue index, with its progress and a paid refresh. init
 * reads the mission at missionIndex, caches the template id and refresh price, and hides progress,
 * cost and the change button once the mission is complete. OnChange asks for confirmation, and
 * ChangeConfirm charges gold, flashes and calls ResetMission. OnChangeSuccess reruns init when the
 * notified id matches.
 */
using UnityEngine;

public class UIMission : MonoBehaviour
{
    public UILabel lb_name;
    public UILabel lb_result;
    public UICostItem refresh_cost;
    public UILabel lb_adTimeCounter;
    public UIButton btn_change;
    public UISprite sp_icon;

    public GameObject obj_done;
    public GameObject obj_finish;

    int missionIndex;//队列id
    [HideInInspector]
    public int misssionId;
    int price = 0;

    public UITweener[] tw_flash;

    void Start()
    {
        EventDelegate.Add(btn_change.onClick, OnChange);
        // Only the first flash tween hides itself when it finishes, so tw_flash needs at least one
        // entry.
        EventDelegate.Add(tw_flash[0].onFinished, () => { tw_flash[0].gameObject.SetActive(false); });
    }

    /// <summary>
    /// A negative index keeps the stored missionIndex, which is how OnChangeSuccess redraws the
    /// same slot.
    /// </summary>
    public void init(int _missionIndex = -1)
    {
        //初始化索引
        if (_missionIndex >= 0)
            missionIndex = _missionIndex;
        //获取任务队列
        Mission mi = ProxyManager.dailyMissionProxy.dailyMission.missions[missionIndex];


        UNetPkg.MissionTemplate t = ProxyManager.missionTmeplateProxy.GetTemplateById(mi.missionId);
        misssionId = t.id;
        price = t.refresh_price;
        //名称
        lb_name.text = Utility.GetString(t.idc);
        //获取结果
        lb_result.gameObject.SetActive(!mi.IsComplete());
        //完成标记
        obj_done.SetActive(mi.IsComplete());
        //完成
        obj_finish.SetActive(mi.IsComplete());
        //刷新消费
        refresh_cost.gameObject.SetActive(!mi.IsComplete());
        btn_change.gameObject.SetActive(!mi.IsComplete());
        //图标
        sp_icon.spriteName = t.icon;
        sp_icon.MakePixelPerfect();

        //进度格式化
        if (!mi.IsComplete())
        {
            // For example, current 3 and target 10 fill the label with 3 and 10.
            lb_result.formatText(mi.current, mi.target);
        }

        //刷新消费数量
        refresh_cost.SetCost(PriceType.Gold, t.refresh_price, false);
    }

    /// <summary>
    /// 目标任务切换
    /// </summary>
    void OnChangeSuccess(object _missionId)
    {
        // The id compared here is the one from before the reset, so a match rereads the slot and
        // shows the replacement mission.
        if (misssionId == (int)_missionId)
        {
            init(-1);
        }
    }

    private void OnChange()
    {
        Utility.PopConfirm(Utility.GetString(335), ConstDefine.DYNAMIC_GOLD+" " + price, true, ChangeConfirm, null);
    }

    private void ChangeConfirm()
    {
        // Without enough gold the shop opens and nothing is charged.
        if (!ProxyManager.playerProxy.HasEnoughGold(price, false))
        {
            UIPanelManager.Instance.OpenUI("UIShop");
            return;
        }
        //记录每日任务刷新
        AnalyticsManager.Instance.NewDesignEvent(string.Format("MissionChange:{0}",misssionId));
        //扣费
        ProxyManager.playerProxy.GoldChange(price, true,false);

        for (int i = 0; i < tw_flash.Length; i++)
        {
            tw_flash[i].gameObject.SetActive(true);
            tw_flash[i].ResetToBeginning();
            tw_flash[i].PlayForward();
        }

        AudioManager.Instance.PlayWavByName(SoundDefine.MISSION_REFRESH);

        //发送更换通知
        ProxyManager.dailyMissionProxy.ResetMission(misssionId);
    }
}
