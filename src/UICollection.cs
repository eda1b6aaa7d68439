/*
 * Builds the milestone bar of the progression activity. Init parses the collect template's
 * thresholds and places one reusable UICollectItem per threshold by moving the progress thumb to
 * it, then restores the bar to the real progress. CheckGiftChange animates the markers that the
 * last battle crossed. ShowPreivew fills a pooled reward list for one milestone, and UpdateTime
 * refreshes the countdown. Init must run before CheckGiftChange, which indexes the markers Init
 * created.
 */
using UnityEngine;
using System.Collections.Generic;
using UNetPkg;

public class UICollection : MonoBehaviour
{
    public UIProgressBar progress;
    public UILabel lb_timeleft;
    public GameObject obj_temp;
    public Transform trans_apple;
    public Transform trans_preview;
    public UITable table_preview;
    public GameObject obj_preview;
    /// <summary>
    /// Markers match thresholds by position and are reused, never removed, across Init calls.
    /// </summary>
    List<UICollectItem> items;
    List<UIItem> itemrewards;

    void Start()
    {
        itemrewards = new List<UIItem>();
    }

    public void Init(int id, bool checkNew = false)
    {
        Progression progression = ProxyManager.activityProxy.GetActivityT<Progression>(Activity_Type.Progression);
        if (items == null)
        {
            items = new List<UICollectItem>();
        }
        CollectTemplate template = ProxyManager.collectTemplateProxy.GetTemplateById(id);
        string content = template.content;
        List<int> total = new List<int>();
        Utility.ParseIntString(content, ref total, ',');
        int max = total[total.Count - 1];
        for (int i = 0; i < total.Count; i++)
        {
            // The bar moves to each threshold only so the marker can copy the thumb's position.
            // For example, threshold 10 with maxtarget 40 puts the thumb at 0.25.
            progress.value = (float)total[i] / (float)progression.maxtarget;
            bool passed = progression.curFinish >= total[i];
            // The first marker always counts as current. With thresholds 10 and 20 and curFinish
            // 15, marker 1 shows "15/20".
            bool isCurTar = i == 0 || (progression.curFinish > total[i - 1] && progression.curFinish < total[i]);
            bool isNew = false;
            if (checkNew)
            {
                // A threshold is new when the latest battleCollect gain crossed it. With curFinish
                // 25 and battleCollect 10, the thresholds above 15 and up to 25 are new.
                isNew = total[i] <= progression.curFinish && total[i] > progression.curFinish - ProxyManager.activityProxy.battleCollect;
            }
            if (i < items.Count)
            {
                if (isNew)
                {
                    // A new marker only hides its count; obj_gift stays as it was.
                    items[i].lb_count.gameObject.SetActive(false);
                }
                else
                {
                    items[i].obj_gift.SetActive(passed);
                    items[i].lb_count.gameObject.SetActive(!passed);
                }
                items[i].lb_count.text = isCurTar ? string.Format("{0}/{1}", progression.curFinish, total[i]) : total[i].ToString();
                items[i].index = i;
                items[i].transform.localPosition = progress.thumb.localPosition;
                // Markers below curRewardGet stay hidden unless they are new. For example,
                // curRewardGet 2 hides markers 0 and 1.
                items[i].gameObject.SetActive(isNew || i > progression.curRewardGet - 1);
            }
            else
            {
                UICollectItem item = UnityUtil.CreateObject<UICollectItem>(obj_temp, trans_apple);
                if (isNew)
                {
                    item.lb_count.gameObject.SetActive(false);
                }
                else
                {
                    item.obj_gift.SetActive(passed);
                    item.lb_count.gameObject.SetActive(!passed);
                }
                item.lb_count.text = isCurTar ? string.Format("{0}/{1}", progression.curFinish, total[i]) : total[i].ToString();
                item.index = i;
                item.transform.localPosition = progress.thumb.localPosition;
                item.gameObject.SetActive(isNew || i > progression.curRewardGet - 1);
                items.Add(item);
            }
        }
        // Restores the bar to the actual progress after the positioning pass.
        progress.value = (float)progression.curFinish / (float)progression.maxtarget;
        UpdateTime();
    }

    /// <summary>
    /// Uses curProgressionId rather than a passed id. It must match the template Init used, or
    /// items can be indexed out of range.
    /// </summary>
    public void CheckGiftChange()
    {
        Progression progression = ProxyManager.activityProxy.GetActivityT<Progression>(Activity_Type.Progression);
        CollectTemplate template = ProxyManager.collectTemplateProxy.GetTemplateById(progression.curProgressionId);
        string content = template.content;
        List<int> total = new List<int>();
        Utility.ParseIntString(content, ref total, ',');
        int max = total[total.Count - 1];
        for (int i = 0; i < total.Count; i++)
        {
            bool isNew = total[i] <= progression.curFinish && total[i] > progression.curFinish - ProxyManager.activityProxy.battleCollect;
            if (isNew)
            {
                items[i].ChangeAppleToGift();
            }
        }
    }

    public void UpdateTime()
    {
        // activityTimeLeft is divided by 1000 before ParseTimeSeconds formats it.
        lb_timeleft.text = Utility.ParseTimeSeconds((ProxyManager.activityProxy.GetActivity(Activity_Type.Progression).activityTimeLeft / 1000), Utility.TIME_FMT.MON_D);
    }

    public void ShowPreivew(int index)
    {
        Progression progression = ProxyManager.activityProxy.GetActivityT<Progression>(Activity_Type.Progression);
        CollectTemplate template = ProxyManager.collectTemplateProxy.GetTemplateById(progression.curProgressionId);
        // Rewards are ';'-separated groups, one per milestone, and each group is a ','-list of
        // "id:count". For example, "5:2,7:1" gives two items. An entry without ':' throws, and so
        // does an index past the last group.
        string[] rewards = template.reward.Split(new char[] { ';' });
        string[] itemstrings = rewards[index].Split(new char[] { ',' });
        // All pooled entries are hidden first, so leftovers from a longer group do not stay
        // visible.
        for (int i = 0; i < itemrewards.Count; i++)
        {
            itemrewards[i].gameObject.SetActive(false);
        }
        for (int i = 0; i < itemstrings.Length; i++)
        {
            string key = itemstrings[i];
            int id = int.Parse(key.Substring(0, key.IndexOf(":")));
            int count = int.Parse(key.Substring(key.IndexOf(":") + 1));
            if (i < itemrewards.Count)
            {
                itemrewards[i].InitBagItemplate(id, count, true);
                itemrewards[i].gameObject.SetActive(true);
            }
            else
            {
                UIItem item = UnityUtil.CreateObject<UIItem>(obj_preview, table_preview.transform);
                item.gameObject.SetActive(true);
                item.InitBagItemplate(id, count, true);
                itemrewards.Add(item);
            }
        }
        // Asks the UITable to lay out the items that are shown now.
        table_preview.repositionNow = true;
    }

    void OnClick()
    {
        UIPanelManager.Instance.OpenUI("UICollectionPop");
    }

}
