/*
 * Shows one seven-day task: its day, description, reward item and status marks. init resolves the
 * template and reward. CheckResult reads the task from the SevenDayTask activity to toggle the
 * claim, done, in-progress, locked and open-tomorrow marks. Clicking the obj_done button claims
 * through the Task, redraws via CheckResult and pops the reward item. Each of these looks the task
 * up by mtaskId, so init must set it first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UINewbieTaskItem : MonoBehaviour
{
    public UILabel lb_day;
    public UILabel lb_desc;
    public UIItem rewardItem;

    public GameObject obj_done;
    public GameObject[] obj_finish;
    public GameObject obj_processing;
    public GameObject obj_lock;
    public GameObject obj_openTommorw;

    public Animation anim_rewrdGet;

    [HideInInspector]
    public int mtaskId;

    void Start()
    {
        //获取下级按钮
        UIButton rewardbutton = obj_done.GetComponent<UIButton>();
        EventDelegate.Add(rewardbutton.onClick, OnGetReward);
    }

    /// <summary>
    /// A null task reuses the stored mtaskId.
    /// </summary>
    public void init(Task task = null)
    {
        if (task != null)
        {
            mtaskId = task.taskId;
        }

        //获取模板
        UNetPkg.NewbieTaskTemplate temp = ProxyManager.newbieTaskTemplateProxy.GetTemplateById(mtaskId);

        //天数
        lb_day.formatText(mtaskId);

        RefreshDescription();

        //奖励
        string rewardItem = temp.reward;
        // The reward text has the form itemid:count, so "5:3" shows item 5 with count 3. Without a
        // colon, IndexOf returns -1 and Substring throws.
        int pos = rewardItem.IndexOf(":");
        int itemid = int.Parse(rewardItem.Substring(0, pos));
        UIItem _item = this.rewardItem;
        _item.InitBagItemplate(itemid, int.Parse(rewardItem.Substring(pos + 1)));

        CheckResult();
    }

    private void RefreshDescription()
    {
        var a = ProxyManager.activityProxy.GetActivityT<SevenDayTask>(Activity_Type.SevenDayTask);
        // Find returns null when no task in the activity has this id.
        var t = a.task.Find((Task x) => {
            return x.taskId == mtaskId;
        });

        var temp = ProxyManager.newbieTaskTemplateProxy.GetTemplateById(mtaskId);
        // Task types not listed here leave lb_desc unchanged.
        switch (t.TaskType)
        {
            case MISSION_TYPE.LEVEL_REACH:
                // Once status is above 2, progress shows the target value; before that it shows
                // the cottage's Current value.
                lb_desc.text = string.Format(Utility.GetString(temp.desc), t.targetval, t.status > 2 ? t.targetval : ProxyManager.cottageProxy.Current, t.targetval);
                break;
            case MISSION_TYPE.LEVEL_CHALLENGE:
                lb_desc.text = string.Format(Utility.GetString(temp.desc), t.targetval, t.current, t.targetval);
                break;
            case MISSION_TYPE.SCENSE_UNLOCK_REACH:
                UNetPkg.ScenesTemplate scenesUnlock = ProxyManager.scenesTemplateProxy.GetTemplateById(t.targetval);
                lb_desc.text = string.Format(Utility.GetString(temp.desc), Utility.GetString(scenesUnlock.scene_name));
                break;
            case MISSION_TYPE.SCENSE_UPGRADE_REACH:
                // Upgrade tasks take the scene from target and pass targetval as a second value,
                // whereas unlock tasks take the scene from targetval.
                UNetPkg.ScenesTemplate scenesUpgrade = ProxyManager.scenesTemplateProxy.GetTemplateById(t.target);
                lb_desc.text = string.Format(Utility.GetString(temp.desc), Utility.GetString(scenesUpgrade.scene_name), t.targetval);
                break;
            case MISSION_TYPE.GOLD_COLLECT:
                lb_desc.text = string.Format(Utility.GetString(temp.desc), t.targetval, t.current, t.targetval);
                break;
            case MISSION_TYPE.BOOST_USE:
                lb_desc.text = string.Format(Utility.GetString(temp.desc), t.current, t.targetval);
                break;

        }
    }

    private void OnGetReward()
    {
        AudioManager.Instance.PlayWavByName(SoundDefine.GETREWARD);
        var a = ProxyManager.activityProxy.GetActivityT<SevenDayTask>(Activity_Type.SevenDayTask);
        var t = a.task.Find((Task x) => {
            return x.taskId == mtaskId;
        });
        t.GetReward();
        CheckResult();

        List<UIItem> items = new List<UIItem>();
        items.Add(rewardItem);

        UIPopCenter.Instance.CollectPopItem(items, null);
    }

    public void CheckResult()
    {
        var a = ProxyManager.activityProxy.GetActivityT<SevenDayTask>(Activity_Type.SevenDayTask);
        var t = a.task.Find((Task x) => {
            return x.taskId == mtaskId;
        });

        obj_done.SetActive(t.IsComplete());
        for (int i = 0; i < obj_finish.Length; i++)
        {
            obj_finish[i].SetActive(t.HasGetReward());
        }
        obj_processing.SetActive(t.status == 1);
        // A task opens tomorrow when its id is two ahead of the days elapsed. For example, start
        // day 10, today 12 and task 4 give 4 - 2 = 2.
        bool open_tommorw = ((mtaskId - (Utility.GetCurrentDay() - a.startDay)) == 2);
        // The lock shows only for status 0 tasks that do not open tomorrow.
        obj_lock.SetActive(t.status == 0 && !open_tommorw);
        obj_openTommorw.SetActive(open_tommorw);
    }

    //获取完成动画
    public void FinishGetReward()
    {
        anim_rewrdGet.Play();
    }
}
