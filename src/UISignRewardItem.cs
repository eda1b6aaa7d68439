/*
 * Shows one day of the SevenDaySign reward as claimable, claimed or not yet reached, by comparing
 * day with the activity's lastSignReward. OnClick only claims when Refresh has marked the day
 * claimable. OnPress shows or hides the preview only for days that are neither claimable nor
 * claimed.
 */
using UnityEngine;

public class UISignRewardItem : MonoBehaviour {
    public int day;
    public UISprite sp_icon;
    public GameObject obj_empty;
    public UILabel lb_day;
    public Transform trans_pop;
    [HideInInspector]
    public bool canGet;
    [HideInInspector]
    public bool hasget;
    public UIAtlas notgetsprAtlas;
    public UIAtlas cangetsprAtlas;
    public string notgetspr;
    public string cangetspr;
    public bool useSpine;
    public Transform trans_get;

    public void Refresh()
    {
        SevenDaySign signActivity = ProxyManager.activityProxy.GetActivityT<SevenDaySign>(Activity_Type.SevenDaySign);
        canGet = false;
        hasget = false;
        // 如果全领取完毕
        if (signActivity.HasSignRewardGet())
        {
            // In this case no day is claimable, and days up to lastSignReward count as claimed.
            if (day <= signActivity.lastSignReward)
            {
                hasget = true;
            }
        }
        else
        {
            // For example, lastSignReward 2 makes day 3 claimable, days 1 and 2 claimed, and day 4
            // onward not yet reached.
            if (day == signActivity.lastSignReward + 1)
            {
                canGet = true;
            }
            else if (day < signActivity.lastSignReward + 1)
            {
                hasget = true;
            }
        }
        
        if (canGet)
        {
            sp_icon.enabled = true;
            if(useSpine)
            {
                // With useSpine the sprite stays enabled but fully transparent, so none of it
                // shows.
                sp_icon.alpha = 0;
            }
            else
            {
                sp_icon.atlas = cangetsprAtlas;
                sp_icon.spriteName = cangetspr;
                sp_icon.MakePixelPerfect();
            }
            obj_empty.SetActive(false);
        }
        else if (hasget)
        {
            sp_icon.enabled = false;
            obj_empty.SetActive(true);
        }
        else
        {
            sp_icon.enabled = true;
            // Alpha is reset to 1 because the claimable spine path may have set it to 0 on an
            // earlier Refresh.
            sp_icon.alpha = 1f;
            obj_empty.SetActive(false);
            sp_icon.atlas = notgetsprAtlas;
            sp_icon.spriteName = notgetspr;
            sp_icon.MakePixelPerfect();
        }
    }

    // 点击领取
    void OnClick()
    {
        if (!canGet)
        {
            return;
        }
        SevenDaySign signActivity = ProxyManager.activityProxy.GetActivityT<SevenDaySign>(Activity_Type.SevenDaySign);
        // The day is marked claimed before the reward request; this method does not redraw the
        // icon itself, so the shown state changes only on the next Refresh.
        hasget = true;
		if(ProxyManager.guideDataProxy.GuideAvaliable && !ProxyManager.guideDataProxy.IsGuideTypePassed(GuideType.SignReward))
		{// 拉取奖励后
			GuideChecker.GuideStepChecker(GuideType.SignReward, GuideStep.Step3, false);
		}
        signActivity.GetSignReward();
        // 关闭预览
        GameManager.GetSingleton().SendNotification("UISginReward_HidePreview");
    }

    // 长按预览
    void OnPress(bool isHover)
    {
        if (hasget || canGet)
        {
            return;
        }
        if (isHover)
        {
            GameManager.GetSingleton().SendNotification("UISginReward_ShowPreview", this);
            // 开启预览
        }
        else
        {
            // 关闭预览
            GameManager.GetSingleton().SendNotification("UISginReward_HidePreview");
        }
    }
}
