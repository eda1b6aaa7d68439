/*
 * Daily mission panel, a panel base rather than a dialog base, holding mission rows, daily reward
 * slots, a progress bar, claim, OK and ad buttons and NPC tween and animation objects. The
 * mediator made in Init drives them, and RefreshUI reaches it only through a named notification.
 */
using UnityEngine;

public class UIDailyMission : UIPanelBase
{
    public const string UIName = "UIDailyMission";
    public UITable table_mission;
    public UIButton btn_close;
    public UIButton btn_getReward;
    public UIMission[] missions;
    public UILabel lb_context;
    public UILabel lb_getreward;
    public UITweener tw_dialog;
    public GameObject obj_npc;
    public UIDailyReward[] dailyreward;
    public UIProgressBar progress;
    public UILabel lb_progress;
    public UIButton btn_ok;
    public UIButton btn_Ad;
    public Animation anim_girl_out;

    public override string GetUIName() {
        return UIName;
    }

    protected override void Init() {
        InitMediator(new UIDailyMissionMediator(this));
    }

    protected override void OnDestroy() {
        
        base.OnDestroy();
    }
    public override void RefreshUI()
    {
        GameManager.GetSingleton().SendNotification("UIDailyMission_RefreshUI");

    }
}
