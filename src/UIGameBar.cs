/*
 * In-battle HUD panel holding the level, round, coin, target, pet, rainbow, combo and item widgets
 * that its mediator updates. Init also loads localized result and banner sprites. Several
 * coroutines each poll an animation until it stops and then move the game on: confirming a win,
 * firing the equipped pet's skill, or signalling that the opening target show is over. The two
 * guide methods pick the first unpassed battle tutorial whose extra condition holds. The
 * coroutines share LevelManager's game state, so OnDestroy stops them before the panel goes away.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIGameBar : UIPanelBase
{
    public const string UIName = "UIGameBar";
    public UILabel lb_level;
    public UITable table_level;
    public UILabel lb_round;
    public UILabel lb_coin;
    public UITable table_target;
    public UIPet pet;
    public UIButton btn_package;
    public UISprite sp_rainbow;
    public UISprite sp_rainbowHead;
    public UIButton btn_pause;
    public UIButton btn_music;
    public UIButton btn_sfx;
    public UIButton btn_back;
    public GameObject obj_buy;
    public UIButton btn_capture;
    public TweenPosition tw_pause;
    public Animation anim_finish;
    public GameObject[] TargetObj1;
    public GameObject[] TargetObj2;
    public UILabel TargetLabel1;
    public UILabel TargetLabel2;
    public GameObject TargetReach1;
    public GameObject TargetReach2;
    public UILabel lb_use;
    public UILabel lb_difficultyRound;
    public GameObject itemFly;
    public GameObject rainbowFly;
    public GameObject obj_stepFly;
    public UIButton btn_mask;
    public UIWidget ui_coin;
    public Animation anim_cottageTarget;
    public GameObject[] PreTargetObj1;
    public GameObject[] PreTargetObj2;
    public UILabel PreTargetLabel1;
    public UILabel PreTargetLabel2;
    public GameObject obj_cottageTarget;
    public UITable table_targetShow;
    public UISprite sp_round;
    public Animation anim_petSkill;
    public Animation anim_peteffect;
    public Transform trans_animPetIcon;
    public UISprite sp_skillanimMask;
    public UILabel lb_petname;
    public UILabel lb_skillleftround;
    public GameObject obj_roundUnLimit;
    public GameObject obj_inactive;
    public GameObject obj_active;
    public UILabel lb_skillcal;
    public UIItem itemMagic;
    public GameObject obj_battlemask;
    public UIButton btn_battlemask;
    public GameObject obj_petskilleffect;
    public GameObject obj_magicshow;
    public Animation anim_nomore;
    public Animation anim_combo;
    public UISprite sp_combo;
    public Transform trans_petequip;
    private Pet2D petequip;
    public UITweener tw_rainbowIconFull;
    public UITweener tw_rainbowHintFull;
    public Sprite[] retresult;
    public UI2DSprite sp_finishret;
    public UI2DSprite sp_magictime;
    public UI2DSprite sp_nomatch;
    public Animation anim_petIconAppear;
    public GameObject obj_collect;
    public UILabel lb_collect;
    public Pet2D pet_skill;
    public UISpineAlpha sa_skill;
    public UISpineAlpha sa_equip;
    public GameObject obj_rainbowShow;
    public GameObject obj_magicShow;
    public GameObject obj_petShow;
    public GameObject obj_itemGot;


    public override string GetUIName() {
        return UIName;
    }

    protected override void Init() {
        InitMediator(new UIGameBarMediator(this));
        // Sprites come from the folder for the current language, so switching language changes
        // which images the indices below pick. The folder must hold at least five sprites, or the
        // indexing throws.
        Sprite[] sps = Resources.LoadAll<Sprite>(string.Format("Localization/{0}/", LocalizationManager.Instance.curLang) + ConstDefine.PopPack);
        // retresult is an inspector array and needs at least three slots; the picks from sps are
        // fixed, and slot 0 takes sps[4].
        retresult[0] = sps[4];
        retresult[1] = sps[2];
        retresult[2] = sps[3];
        sp_magictime.sprite2D = sps[0];
        // MakePixelPerfect resizes each widget to its new sprite's native size, so the images
        // differ in size between languages without stretching.
        sp_magictime.MakePixelPerfect();
        sp_nomatch.sprite2D = sps[1];
        sp_nomatch.MakePixelPerfect();
    }

    protected override void OnDestroy() {
        // Stops the polling coroutines first, so none resumes after destruction to change
        // LevelManager state or touch destroyed animations.
        StopAllCoroutines();
        base.OnDestroy();
    }
    
    public override void RefreshUI()
    {
        GameManager.GetSingleton().SendNotification("UIGameBar_RefreshUI");
        // Also sends the coin label's transform as the body of an item-move-end notification,
        // giving its handler the coin widget's position.
        GameManager.GetSingleton().SendNotification("Notify_ItemMoveEnd", lb_coin.transform);
    }

    private void OnPreWinOver() {
        LevelManager.Instance.OnReachConfirm();
    }
    private IEnumerator PreWinAnim() {
        // Yielding 1 waits one frame per check, so the win is confirmed on the first frame after
        // the finish animation stops.
        while(anim_finish.isPlaying) { yield return 1; }
        OnPreWinOver();
    }
    private IEnumerator PetSkillUse() {

        while(anim_petSkill.isPlaying) { yield return 1; }
        OnPetSkillAnimFinish();
    }
    // The level's opening target show: when its animation ends, the equipped pet's slot appears,
    // the boosters are placed and play starts.
    private IEnumerator CottageTargetShow() {
        while(anim_cottageTarget.isPlaying) { yield return 1; }
        GameManager.GetSingleton().SendNotification(UIGameBarMediator.Notify.Notify_ShowPet_EntryBattle, true);
        GameManager.GetSingleton().SendNotification(UIGameBarMediator.Notify.Notify_CottageTarget_Finish);
    }
    /// <summary>
    /// Hides the skill animation and then runs the equipped pet's skill, so a pet must be equipped;
    /// play resumes only after the skill has run.
    /// </summary>
    private void OnPetSkillAnimFinish() {
        anim_petSkill.gameObject.SetActive(false);
        ProxyManager.petProxy.FindEquipped().ExecSkill();
        LevelManager.Instance.gameStatus = GameState.Playing;
    }

    /// <summary>
    /// The else-if chain starts at most one tutorial per call, checked in a fixed order:
    /// BattleStatus at Step2, then BattleNut and BattleGrass at Step1, then BattleClay at Step2.
    /// For example, if BattleStatus is passed and BattleNut's condition fails, BattleGrass is tried
    /// next.
    /// </summary>
    public void TargetGuide() {

        if(!ProxyManager.guideDataProxy.IsGuideTypePassed(GuideType.BattleStatus) && ProxyManager.guideDataProxy.CheckExtraCondition(GuideType.BattleStatus)) {
            GuideChecker.GuideStepChecker(GuideType.BattleStatus, GuideStep.Step2, true);
        } else if(!ProxyManager.guideDataProxy.IsGuideTypePassed(GuideType.BattleNut) && ProxyManager.guideDataProxy.CheckExtraCondition(GuideType.BattleNut)) {
            GuideChecker.GuideStepChecker(GuideType.BattleNut, GuideStep.Step1, true);
        } else if(!ProxyManager.guideDataProxy.IsGuideTypePassed(GuideType.BattleGrass) && ProxyManager.guideDataProxy.CheckExtraCondition(GuideType.BattleGrass)) {
            GuideChecker.GuideStepChecker(GuideType.BattleGrass, GuideStep.Step1, true);
        }else if(!ProxyManager.guideDataProxy.IsGuideTypePassed(GuideType.BattleClay) && ProxyManager.guideDataProxy.CheckExtraCondition(GuideType.BattleClay)) {
            GuideChecker.GuideStepChecker(GuideType.BattleClay, GuideStep.Step2, true);
        }
    }
    private IEnumerator CheckTargetGuide() {
        // Same selection as TargetGuide, but it waits in fixed-update steps while dragging is
        // blocked, so the tutorial only starts once the board accepts input.
        while(LevelManager.Instance.DragBlocked) {
            yield return new WaitForFixedUpdate();
        }
        if(!ProxyManager.guideDataProxy.IsGuideTypePassed(GuideType.BattleStatus) && ProxyManager.guideDataProxy.CheckExtraCondition(GuideType.BattleStatus)) {
            GuideChecker.GuideStepChecker(GuideType.BattleStatus, GuideStep.Step2, true);
        } else if(!ProxyManager.guideDataProxy.IsGuideTypePassed(GuideType.BattleNut) && ProxyManager.guideDataProxy.CheckExtraCondition(GuideType.BattleNut)) {
            GuideChecker.GuideStepChecker(GuideType.BattleNut, GuideStep.Step1, true);
        } else if(!ProxyManager.guideDataProxy.IsGuideTypePassed(GuideType.BattleGrass) && ProxyManager.guideDataProxy.CheckExtraCondition(GuideType.BattleGrass)) {
            GuideChecker.GuideStepChecker(GuideType.BattleGrass, GuideStep.Step1, true);
        }else if(!ProxyManager.guideDataProxy.IsGuideTypePassed(GuideType.BattleClay) && ProxyManager.guideDataProxy.CheckExtraCondition(GuideType.BattleClay)) {
            GuideChecker.GuideStepChecker(GuideType.BattleClay, GuideStep.Step2, true);
        }
    }
}
