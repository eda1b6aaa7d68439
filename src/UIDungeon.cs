/*
 * Dungeon dialog with start, claim, unlock and back buttons, a gem cost, a chances-left label,
 * lock and unlock states, reward and challenge tables and claimed and no-chance markers. The
 * mediator created in Init drives them, and RefreshUI only sends its refresh notification.
 */
using UnityEngine;

public class UIDungeon : UIDialogBase
{
    public const string UIName = "UIDungeon";
    public UIButton btn_start;
    public UIButton btn_getreward;
    public UIButton btn_unlock;
    public UIButton btn_back;
    public UICostItem lb_gemNeed;
    public UILabel lb_chanceLeft;
    public GameObject obj_lock;
    public GameObject obj_unlock;
    public UITable table_reward;
    public GameObject obj_rewarditem;
    public UILabel lb_name;
    public UILabel lb_Desc;
    public UITable table_challenge;
    public GameObject obj_challenge;
    public GameObject obj_hasget;
    public GameObject obj_nochance;
    public override string GetUIName()
    {
        return UIName;
    }

    protected override void Init()
    {
        InitMediator(new UIDungeonMediator(this));
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
    public override void RefreshUI()
    {
        GameManager.GetSingleton().SendNotification("UIDungeon_RefreshUI");

    }
}
