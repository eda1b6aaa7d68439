/*
 * In-battle quit dialog showing the level objectives and a quit warning cost, with continue and
 * quit buttons handled by its mediator. When the close animation ends, it moves the level to its
 * finishing state only if isQuitGame was set.
 */
using UnityEngine;

public class UIIngameQuit : UIDialogBase
{
    public const string UIName = "UIIngameQuit";
    public UIButton btn_continue;
    public UIButton btn_quit;
    public UITable table_objective;
    public UICostItem lb_quitWarnning;
    public GameObject[] TargetObj1;
    public GameObject[] TargetObj2;
    public UILabel TargetLabel1;
    public UILabel TargetLabel2;
    public UISprite TargetRet1;
    public UISprite TargetRet2;

    [HideInInspector]
    public bool isQuitGame = false;
    public override string GetUIName() {
        return UIName;
    }

    protected override void Init() {
        InitMediator(new UIIngameQuitMediator(this));
    }

    protected override void OnDestroy() {
        base.OnDestroy();
    }
    public override void RefreshUI()
    {
        GameManager.GetSingleton().SendNotification("UIIngameQuit_RefreshUI");

    }

    protected override void OnPlayCloseAnimEnd() {
        base.OnPlayCloseAnimEnd();
        // Changing state after the close animation means the level ends only once the dialog is
        // off screen.
        if(isQuitGame) {
            LevelManager.Instance.gameStatus = GameState.WaitForFinishCottage;

        }
    }
}
