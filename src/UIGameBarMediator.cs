/*
 * Connects the in-battle HUD view (UIGameBar) to game state through PureMVC notifications. The
 * constructor wires the HUD buttons and reads four combo thresholds. AddNotifies registers both
 * the nested Notify names and plain string event names, and HandleNotification sends each one to a
 * handler that reads LevelManager.Instance and ProxyManager proxies and writes to the view's
 * widgets. RefreshUI builds the starting HUD, and its SetTarget call seeds the target1/target2
 * counters that ProcessTarget later counts down. Rainbow-bar coroutines keep their own
 * rainbowEnergy in step with LevelManager's RainbowEnergy. The pause, back and mask buttons all
 * read the same pause tween's tweenFactor to tell whether the pause panel is showing.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using System.Text;
using System.IO;
using UNetPkg;

/// <summary>
/// Handlers reach the HUD widgets through getUI, which is inherited from BaseCommMediator. Every
/// coroutine below is started on that view component with getUI.StartCoroutine.
/// </summary>
public class UIGameBarMediator : BaseCommMediator<UIGameBar>
{
    /// <summary>
    /// These notification names are passed as a type to AddNotifies&lt;Notify&gt; in AddNotifies,
    /// so HandleNotification receives them. Senders must use the constant values, because the case
    /// labels compare the strings exactly.
    /// </summary>
    public class Notify
    {
        public const string Notify_RefreshUI = "UIGameBar_RefreshUI";
        public const string Notify_ReachRainbow = "UIGameBar_ReachRainbow";
        public const string Notify_SetTarget = "UIGameBar_SetTarget";
        public const string Notify_MissionFinish = "UIGameBar_MissionFinish";
        public const string Notify_PetReduceLottery = "UIGameBar_PetReduceLottery";
        public const string Notify_StartTargetShow = "UIGameBar_StartTargetShow";
        public const string Notify_StepFly = "UIGameBar_StepFly";
        public const string Notify_SetSetpPosition = "UIGameBar_SetSetpPosition";
        public const string Notify_RefreshSkillRound = "UIGameBar_RefreshSkillRound";
        public const string Notify_ShowBattleMask = "UIGameBar_ShowBattleMask";
        public const string Notify_PetEffect = "UIGameBar_PetEffect";
        public const string Notify_GenerateRaibow = "UIGameBar_GenerateRaibow";
        public const string Notify_NomorematchStart = "UIGameBar_NomorematchStart";
        /// <summary>
        /// The value of this constant is "UIGameBar_Nomorematch", not "UIGameBar_NomorematchEnd".
        /// Anyone sending this notification must use the constant rather than build the string from
        /// the field's name.
        /// </summary>
        public const string Notify_NomorematchEnd = "UIGameBar_Nomorematch";
        public const string Notify_NomoreAnimEnd = "UIGameBar_NomoreAnimEnd";
        public const string Notify_ComboGet = "UIGameBar_ComboGet";
        public const string Notify_MaskCanvasActive = "UIGameBar_MaskCanvasActive";
        public const string Notify_MaskCanvasActiveStart = "UIGameBar_MaskCanvasActiveStart";
        public const string Notify_LockPause = "UIGameBar_LockPause";
        public const string Notify_ShowPet = "UIGameBar_ShowPet";
        public const string Notify_ShowPet_EntryBattle = "UIGameBar_ShowPet_EntryBattle";
        public const string Notify_CottageTarget_Finish = "UIGameBar_CottageTarget_Finish";
        public const string Notify_Collect_Change = "UIGameBar_Collect_Change";
        public const string Notify_Pet_Start = "UIGameBar_PetStart";
        /// <summary>
        /// Unlike the other constants, this value has no UIGameBar_ prefix. It is the same text as
        /// the constant's own name.
        /// </summary>
        public const string Notify_ItemMoveEnd = "Notify_ItemMoveEnd";
    }
    /// <summary>
    /// The new modifier hides the base class's NAME. This value is the mediator name handed to the
    /// base constructor.
    /// </summary>
    public new const string NAME = "UIGameBarMediator";

    /// <summary>
    /// The four combo thresholds, read in the constructor. ShowCombo compares a combo count against
    /// them from combo4 down to combo1 with a strict greater-than, so the ladder reads correctly
    /// only when they are in ascending order.
    /// </summary>
    private int combo1;
    private int combo2;
    private int combo3;
    private int combo4;
    /// <summary>
    /// Set by Notify_LockPause. While it is true, OnClickPause plays the confirm sound and then
    /// returns without toggling the pause panel.
    /// </summary>
    private bool lockui = false;
    public UIGameBarMediator(UIGameBar ui)
        : base(UIGameBarMediator.NAME, ui)
    {
        // btn_mask goes to OnMask, which guards and then calls OnClickPause. btn_battlemask goes
        // to OnClickMask, which closes the battle mask opened by Notify_ShowBattleMask.
        EventDelegate.Add(ui.btn_pause.onClick, OnClickPause);
        EventDelegate.Add(ui.btn_music.onClick, OnClickMusic);
        EventDelegate.Add(ui.btn_sfx.onClick, OnClickSfx);
        EventDelegate.Add(ui.btn_back.onClick, OnClickBack);
        EventDelegate.Add(ui.btn_mask.onClick, OnMask);
        EventDelegate.Add(ui.btn_capture.onClick, OnCapture);
        EventDelegate.Add(ui.btn_battlemask.onClick, OnClickMask);

        // The base value string is parsed into a list of ints, and its first four entries become
        // combo1 to combo4 in order. The string must yield at least four numbers, or the list
        // indexing below throws. For example, a string that parses to 3,5,8,12 gives combo1=3,
        // combo2=5, combo3=8 and combo4=12.
        string str = ProxyManager.baseValue.elimation_combo_pop;
        var list = new List<int>();
        Utility.ParseIntString(str, ref list);
        combo1 = list[0];
        combo2 = list[1];
        combo3 = list[2];
        combo4 = list[3];
    }
    /// <summary>
    /// The string names registered here must match the case labels in HandleNotification character
    /// for character. This includes spellings such as "GudieStart" and "GuideDiaologOver".
    /// </summary>
    protected override void AddNotifies()
    {
        this.AddNotifies<Notify>();
        this.AddNotify("RoundChange");
        this.AddNotify("RainbowChange");
        this.AddNotify("LevelCoinChange");
        this.AddNotify("MoveUseChange");
        this.AddNotify("PetSkillGet");
        this.AddNotify("PetSkillUse");
        this.AddNotify("LotteryTimeChange");
        this.AddNotify("PetSkillStart");
        this.AddNotify("PetSkillEnd");
        this.AddNotify("ItemGet");
        this.AddNotify("ItemRemove");
        this.AddNotify("GudieStart");
        this.AddNotify("GuideEnd");
        this.AddNotify("GuideDiaologOver");
        this.AddNotify("LoadingClosed");
        this.AddNotify("BombExplode");
        this.AddNotify("DifficultyRoundChange");
    }

    /// <summary>
    /// Each case casts notification.Body to the type it expects, such as TargetVO, int, bool,
    /// UISprite or Transform. A sender that passes a different type gets an InvalidCastException
    /// here.
    /// </summary>
    public override void HandleNotification(INotification notification)
    {
        switch (notification.Name)
        {
            case Notify.Notify_RefreshUI:
                {
                    RefreshUI();
                    break;
                }
            case Notify.Notify_SetTarget:
                {
                    ProcessTarget((TargetVO)notification.Body);
                    break;
                }
            case Notify.Notify_MissionFinish:
                {
                    // Body is the result level. ProcessMissionPreWin uses it as an index into the
                    // view's retresult array.
                    ProcessMissionPreWin((int)notification.Body);
                    break;
                }
            case Notify.Notify_PetReduceLottery:
                {
                    ProcessPetSkill();
                    break;
                }
            case Notify.Notify_StartTargetShow:
                {
                    StartTargetShow();
                    break;
                }
            case Notify.Notify_StepFly:
                StepFly();
                break;
            case Notify.Notify_SetSetpPosition:
                // Body is the sprite the step-fly effect should start from. The parent is moved
                // onto the round label first and the child is placed afterwards. If the parent
                // moved after the child had been placed, the child would be carried along and
                // leave the sprite's position.
                var sp = (UISprite)notification.Body;
                var _trans = UIPopCenter.Instance.obj_stepFly.transform;
                _trans.parent.transform.position = getUI.lb_round.transform.position;
                _trans.position = sp.transform.position;
                _trans.GetComponent<UISprite>().spriteName = sp.spriteName;
                break;
            case Notify.Notify_RefreshSkillRound:
                // A skillRound above 100 shows the unlimited icon instead of a number. Otherwise
                // the label shows the count, or "X" when it is 0 or below. For example, 150 shows
                // the icon, 3 shows "3" and 0 shows "X". This case reads skillRound without a null
                // check, so it expects an equipped pet.
                if (ProxyManager.petProxy.FindEquipped().skillRound > 100)
                {
                    getUI.obj_roundUnLimit.SetActive(true);
                    getUI.lb_skillleftround.gameObject.SetActive(false);
                }
                else
                {
                    getUI.obj_roundUnLimit.SetActive(false);
                    getUI.lb_skillleftround.gameObject.SetActive(true);
                    getUI.lb_skillleftround.text = ProxyManager.petProxy.FindEquipped().skillRound > 0 ? ProxyManager.petProxy.FindEquipped().skillRound.ToString() : "X";
                }
                break;

            case "RoundChange":
                {
                    OnRoundChange();
                    break;
                }
            case "RainbowChange":
                {
                    OnRainbowChange();
                    break;
                }
            case "LevelCoinChange":
                {
                    OnCoinChange((int)notification.Body);
                    break;
                }
            case "MoveUseChange":
                {
                    OnMoveChange();
                    break;
                }
            case "PetSkillGet": //接收宠物技能发送的
                // Rebuilds the pet widget from the equipped pet in the idle skill state. The
                // PetSkillUse case below differs only in passing SKILL_Using as the last argument.
                getUI.pet.InitPet(ProxyManager.petProxy.FindEquipped(), true, false, 0, 0, BattlePet_State.SKILL_Idle);
                break;
            case "PetSkillUse":  //接收宠物技能发送的
                getUI.pet.InitPet(ProxyManager.petProxy.FindEquipped(), true, false, 0, 0, BattlePet_State.SKILL_Using);
                break;
            case "LotteryTimeChange":
                break;
            case "PetSkillStart":
                // The game state is switched to PetAnimation before the skill animation starts.
                // obj_inactive/obj_active are then swapped, and PetSkillEnd swaps them back.
                LevelManager.Instance.gameStatus = GameState.PetAnimation;
                getUI.anim_petSkill.gameObject.SetActive(true);
                getUI.anim_petSkill.Play();

                // The string overload of StartCoroutine looks the routine up by name on the
                // UIGameBar component. A coroutine named PetSkillUse must therefore exist there,
                // and renaming it is not caught at compile time.
                getUI.StartCoroutine("PetSkillUse");

                getUI.pet.SetBattleState(BattlePet_State.SKILL_Using);
                BasicPet equippedPet = ProxyManager.petProxy.FindEquipped();
                PetTemplate petTemplate = ProxyManager.petTemplateProxy.GetTemplateById(equippedPet.petId);
                getUI.obj_inactive.SetActive(false);
                getUI.obj_active.SetActive(true);
                // pet_skill is the instance RefreshUI created under trans_animPetIcon, so the
                // skill animation plays on that copy.
                getUI.pet_skill.SetAnim(Pet2D_State.Skill);
                break;
            case "PetSkillEnd":
                // Returns the pet widget and the active/inactive pair to the idle arrangement that
                // RefreshUI sets up. gameStatus is not changed here.
                getUI.pet.SetBattleState(BattlePet_State.SKILL_Idle);

                getUI.obj_inactive.SetActive(true);
                getUI.obj_active.SetActive(false);
                break;
            case "ItemGet":
                // A gained item refreshes slot 12 only while the game is Playing and the body is
                // 12. A removal refreshes the slot unconditionally.
                if (LevelManager.Instance.gameStatus == GameState.Playing && (int)notification.Body == 12)
                {
                    getUI.itemMagic.InitBagItem(12, OnClickPackage);
                }
                break;
            case "ItemRemove":
                getUI.itemMagic.InitBagItem(12, OnClickPackage);
                break;
            case Notify.Notify_ShowBattleMask:
                // While the mask is shown, the package button is hidden. OnClickMask reverses all
                // three changes and sets the state back to Playing. obj_magicshow here is a
                // separate field from obj_magicShow in RefreshUI; their names differ only in
                // letter case.
                bool b = (bool)notification.Body;
                getUI.btn_package.gameObject.SetActive(!b);
                getUI.obj_magicshow.SetActive(b);
                getUI.obj_battlemask.SetActive(b);
                break;
            case Notify.Notify_PetEffect:
                getUI.obj_petskilleffect.SetActive(true);
                break;
            case "GuideDiaologOver":
                // The three guide events are passed straight to LevelManager, with no HUD changes
                // here.
                LevelManager.Instance.ProcessGuidDialogOver();
                break;
            case "GudieStart":
                LevelManager.Instance.ProcessGuideStart();
                break;
            case "GuideEnd":
                LevelManager.Instance.ProcessGuideEnd();
                break;
            case Notify.Notify_GenerateRaibow:
                // GenerateRainBow first waits for the bar animation to catch up with the real
                // energy, then turns each full 100 into a rainbow.
                getUI.StartCoroutine(GenerateRainBow());
                break;
            case Notify.Notify_NomorematchStart:
                // Shows the no-more-matches animation and sets the state to RegenLevel.
                // Notify_NomorematchEnd later calls ProcessMatch, and Notify_NomoreAnimEnd hides
                // the animation object.
                getUI.anim_nomore.gameObject.SetActive(true);
                getUI.anim_nomore.Play();
                LevelManager.Instance.gameStatus = GameState.RegenLevel;
                break;
            case Notify.Notify_NomorematchEnd:
                LevelManager.Instance.ProcessMatch();
                break;
            case Notify.Notify_ComboGet:
                int combo = (int)notification.Body;
                ShowCombo(combo);
                break;
            case "LoadingClosed":
                // Only while the level is waiting for a popup is the target show started. The
                // notification is sent through GameManager and comes back to this mediator through
                // the Notify_StartTargetShow case.
                if (LevelManager.Instance.gameStatus == GameState.WaitForPopup)
                {
                    GameManager.GetSingleton().SendNotification(Notify.Notify_StartTargetShow);
                }
                break;
            case Notify.Notify_MaskCanvasActive:
                // True hands control to LevelManager.ProcessMaskActive. False re-enables the three
                // colliders that Notify_MaskCanvasActiveStart disabled, so the two notifications
                // are expected as a pair.
                if ((bool)notification.Body)
                {
                    LevelManager.Instance.ProcessMaskActive();
                }
                else
                {
                    getUI.btn_package.GetComponent<BoxCollider2D>().enabled = true;
                    getUI.pet.GetComponent<BoxCollider2D>().enabled = true;
                    getUI.pet.btn_buy.GetComponent<BoxCollider2D>().enabled = true;
                }
                break;
            case Notify.Notify_MaskCanvasActiveStart:
                getUI.btn_package.GetComponent<BoxCollider2D>().enabled = false;
                getUI.pet.GetComponent<BoxCollider2D>().enabled = false;
                getUI.pet.btn_buy.GetComponent<BoxCollider2D>().enabled = false;
                break;
            case Notify.Notify_LockPause:
                lockui = (bool)notification.Body;
                break;
            case Notify.Notify_NomoreAnimEnd:
                getUI.anim_nomore.gameObject.SetActive(false);
                break;
            case Notify.Notify_ShowPet:
                // The pet is activated at zero scale, so it stays invisible unless the petAppear
                // animation changes its scale.
                if ((bool)notification.Body)
                {
                    getUI.pet.gameObject.SetActive(true);
                    getUI.pet.transform.localScale = Vector3.zero;
                    getUI.anim_petIconAppear.Play("petAppear");
                }
                else
                {
                    getUI.pet.gameObject.SetActive(false);
                }
                break;
            case Notify.Notify_ShowPet_EntryBattle:
                // Same as Notify_ShowPet, except the pet is shown only when one is equipped.
                // Otherwise it is hidden even if the body is true.
                if ((bool)notification.Body && ProxyManager.petProxy.FindEquipped() != null)
                {
                    getUI.pet.gameObject.SetActive(true);
                    getUI.pet.transform.localScale = Vector3.zero;
                    getUI.anim_petIconAppear.Play("petAppear");
                }
                else
                {
                    getUI.pet.gameObject.SetActive(false);
                }
                break;
            case Notify.Notify_CottageTarget_Finish:
                LevelManager.Instance.gameStatus = GameState.ItemGenerate;
                break;
            case Notify.Notify_Collect_Change:
                // Passes true so the label refresh also spawns the particle flash.
                RefreshCollect(true);
                break;
            case "BombExplode":
                if (getUI.pet.pet2d_icon != null)
                {
                    getUI.pet.pet2d_icon.SetAnim(Pet2D_State.Happy);
                }
                break;
            case Notify.Notify_Pet_Start:
                // Unity's bool conversion is false for a null or destroyed Pet2D. equippet is only
                // assigned in RefreshUI when a pet is equipped.
                if (equippet)
                {
                    equippet.SetAnim(Pet2D_State.Start);
                }
                break;
            case "DifficultyRoundChange":
                OnDifficultyMovechange();
                break;
            case Notify.Notify_ItemMoveEnd:
                {
                    // Body is the transform of the item that finished moving. The clone is
                    // parented under that transform's parent, so copying localPosition places it
                    // exactly where the item stands.
                    var _tran = (Transform)notification.Body;
                    var obj = GameObject.Instantiate(getUI.obj_itemGot) as GameObject;
                    obj.SetActive(true);
                    obj.transform.SetParent(_tran.parent);
                    obj.transform.localPosition = _tran.localPosition;
                    break;
                }
        }
    }

    /// <summary>
    /// Picks the label for the highest threshold that combo strictly exceeds. With thresholds
    /// 3,5,8,12, a combo of 6 exceeds 5 but not 8 and shows font_great, while 13 shows
    /// font_awesome. A combo of 3 or less leaves the sprite unchanged and plays nothing, though
    /// alpha is still set to 1.
    /// </summary>
    private void ShowCombo(int combo)
    {
        getUI.sp_combo.alpha=1;
        if( combo > combo4)
        {
            getUI.sp_combo.spriteName = "font_awesome";
        }
        else if( combo > combo3)
        {
            getUI.sp_combo.spriteName = "font_wonderful";
        }
        else if( combo > combo2)
        {
            getUI.sp_combo.spriteName = "font_great";
        }
        else if( combo > combo1)
        {
            getUI.sp_combo.spriteName = "font_good";
        }

        // The same condition as the lowest branch above, so the animation plays only when a sprite
        // name was chosen.
        if( combo > combo1 )
        {
            getUI.sp_combo.MakePixelPerfect();
            getUI.anim_combo.Play();
        }
    }

    /// <summary>
    /// Spawns the PET_SKILL_TIME particle effect on the pet widget.
    /// </summary>
    private void ProcessPetSkill()
    {
        Utility.CreateParticleEffect(ParticleDefine.PET_SKILL_TIME,getUI.pet.transform, false);
    }

    /// <summary>
    /// Builds the starting HUD on Notify_RefreshUI: level label, move or time limit, pet widgets,
    /// targets, rainbow bar, item slot, guide hints and the collect counter. SetTarget runs inside
    /// it, so ProcessTarget's counters are only valid after this has run.
    /// </summary>
    private void RefreshUI()
    {
        getUI.sp_combo.gameObject.SetActive(false);
        int cur = 0;
        // Cottage battles show the current cottage number. Other battles format curChallenge + 1
        // into localized string 529, so a curChallenge of 0 displays as 1.
        if (ProxyManager.cottageProxy.curType == BATTLE_TYPE.COTTAGE)
        {
            cur = ProxyManager.cottageProxy.Current;
            getUI.lb_level.formatText(ProxyManager.cottageProxy.Current);
        }
        else
        {
            cur = ProxyManager.cottageProxy.dungeon.GetCurrentChallenge();
            getUI.lb_level.text = string.Format(Utility.GetString(529), ProxyManager.cottageProxy.dungeon.curChallenge + 1);
        }
        // Asks the NGUI table to lay out its children again, because the level label's text and
        // width may have just changed.
        getUI.table_level.repositionNow = true;

        // A moves limit shows the raw count with the move sprite. A time limit formats the same
        // Limit value as seconds. OnRoundChange repeats this choice on every round change.
        if (LevelManager.Instance.limitType == LevelManager.LIMIT.MOVES)
        {
            getUI.sp_round.spriteName = "move";
            getUI.lb_round.formatText(LevelManager.Instance.Limit);
        }
        else
        {
            getUI.sp_round.spriteName = "time";
            getUI.lb_round.formatText(Utility.ParseTimeSeconds(LevelManager.Instance.Limit, Utility.TIME_FMT.SHOW_MS_ALIGN));
        }
        var PetSkill = ProxyManager.petProxy.FindEquipped();
        getUI.pet.InitPet(PetSkill, true, false, 0, 0, BattlePet_State.SKILL_Idle);
        // When the pet has an icon, sa_equip shares that icon's animation controller.
        if (getUI.pet.pet2d_icon)
        {
            getUI.sa_equip.controller = getUI.pet.pet2d_icon.controller;
        }
        // Starts the coin label at LevelWinCoins. OnCoinChange later overwrites it with this
        // mediator's own running coin total.
        getUI.lb_coin.formatText(LevelManager.Instance.LevelWinCoins);

        // Must run before any Notify_SetTarget, because it seeds target1 and target2.
        SetTarget();

        // Resets the bar fill and the head rotation to the empty position.
        ChangeRainBow(0);

        //宠物技能
        if (PetSkill != null)
        {
            // The same Spine prefab is loaded twice from Resources under Prefabs/Spine/ plus the
            // template's icon: one copy for the skill animation and one for the equip slot. The
            // prefab must exist there for Instantiate to succeed.
            var petTemplate = ProxyManager.petTemplateProxy.GetTemplateById(PetSkill.petId);

            var petAnimPetSkill = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Spine/" + petTemplate.icon));
            petAnimPetSkill.transform.SetParent(getUI.trans_animPetIcon);
            // The skill copy is scaled by 100 and lowered by half its controller height. For
            // example, a Height of 2 puts it at local y = -1 under trans_animPetIcon.
            petAnimPetSkill.transform.localScale = Vector3.one * 100;
            petAnimPetSkill.transform.localPosition = Vector3.zero + Vector3.down * petAnimPetSkill.GetComponent<AnimationController>().Height * 0.5f;
            // The skill copy is tied to sp_skillanimMask with order 2. The equip copy below uses a
            // renderer sortingOrder of 1 instead.
            petAnimPetSkill.GetComponent<UIElement>().parentWiget = getUI.sp_skillanimMask;
            petAnimPetSkill.GetComponent<UIElement>().isForward = true;
            petAnimPetSkill.GetComponent<UIElement>().alwaysupdate = true;
            petAnimPetSkill.GetComponent<UIElement>().order = 2;
            getUI.lb_petname.text = Utility.GetString(petTemplate.skill_name);
            // Replaces the view's pet_skill so that PetSkillStart animates this new instance.
            // sa_skill shares that instance's controller.
            getUI.pet_skill = petAnimPetSkill.GetComponent<Pet2D>();
            getUI.sa_skill.controller = getUI.pet_skill.controller;

            var yp_obj_petskill = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Spine/" + petTemplate.icon));
            yp_obj_petskill.transform.SetParent(getUI.trans_petequip);
            yp_obj_petskill.transform.localScale = Vector3.one;
            yp_obj_petskill.transform.localPosition = Vector3.zero;
            // Kept in equippet, which Notify_Pet_Start uses.
            equippet = yp_obj_petskill.GetComponent<Pet2D>();
            equippet.controller.render.sortingOrder = 1;
            // Both branches hide the pet widget. obj_petShow is shown only when no pet is
            // equipped.
            getUI.obj_petShow.SetActive(false);
            getUI.pet.gameObject.SetActive(false);
        }
        else
        {
            getUI.obj_petShow.SetActive(true);
            getUI.pet.gameObject.SetActive(false);
        }
        // The idle arrangement; PetSkillStart and PetSkillEnd swap these two objects.
        getUI.obj_inactive.SetActive(true);
        getUI.obj_active.SetActive(false);

        //道具显示界面
        if (ProxyManager.guideDataProxy.GuideAvaliable && ProxyManager.guideDataProxy.CheckExtraCondition(GuideType.BattleMagic))
            if (!ProxyManager.bagProxy.HasBagItem(12))
            {
                // When the guide is available and its BattleMagic extra condition holds, one unit
                // of item 12 is added if the bag has none. This happens before the slot below is
                // initialised.
                ProxyManager.bagProxy.AddBagItem(12, 1);
            }
        // OnClickPackage is the slot's click callback.
        getUI.itemMagic.InitBagItem(12, OnClickPackage);

        if (ProxyManager.guideDataProxy.GuideAvaliable)
        {
            // Until each guide type is passed, its hint object is shown and the matching button
            // frame has alpha 0. After it is passed, the hint is hidden and alpha is 1.
            getUI.obj_magicShow.SetActive(!ProxyManager.guideDataProxy.IsGuideTypePassed(GuideType.BattleMagic));
            getUI.btn_package.GetComponent<UISprite>().alpha = ProxyManager.guideDataProxy.IsGuideTypePassed(GuideType.BattleMagic) ? 1 : 0;
            getUI.obj_rainbowShow.SetActive(!ProxyManager.guideDataProxy.IsGuideTypePassed(GuideType.BattleRainbow));
            (getUI.sp_rainbow.transform.parent).GetComponent<UISprite>().alpha = ProxyManager.guideDataProxy.IsGuideTypePassed(GuideType.BattleRainbow) ? 1 : 0;
        }
        else
        {
            // Without the guide, both hints are hidden and the pet widget is hidden again.
            getUI.obj_magicShow.SetActive(false);
            getUI.obj_rainbowShow.SetActive(false);
            getUI.pet.gameObject.SetActive(false);
        }

        //集体性
        getUI.obj_collect.SetActive(ProxyManager.activityProxy.ActivityAvaliable(Activity_Type.Progression));
        // The collect widget is only active when the Progression activity is available, but its
        // label is filled either way, without the particle flash.
        RefreshCollect();
    }

    /// <summary>
    /// val is a fill fraction, with 1 meaning a full bar. Zero or below resets everything to the
    /// 135-degree start. Otherwise the head's fill runs 0.368 ahead of the bar and its rotation
    /// advances 360 degrees per unit. For example, val 0.25 gives bar fill 0.25, head fill 0.618
    /// and z 225.
    /// </summary>
    private void ChangeRainBow(float val)
    {
        if (val <= 0)
        {
            getUI.sp_rainbow.fillAmount = 0;
            getUI.sp_rainbowHead.fillAmount = 0;
            Vector3 _v = getUI.sp_rainbowHead.transform.localEulerAngles;
            _v.z = 135;//百分之三十七点分割
            getUI.sp_rainbowHead.transform.localEulerAngles = _v;
        }
        else
        {
            getUI.sp_rainbow.fillAmount = val;
            getUI.sp_rainbowHead.fillAmount = 0.368f + val;
            Vector3 _v = getUI.sp_rainbowHead.transform.localEulerAngles;
            _v.z = 135 + 360 * val;//百分之三十七点分割
            getUI.sp_rainbowHead.transform.localEulerAngles = _v;
        }
    }

    /// <summary>
    /// Called on every RoundChange to redraw the remaining moves or time, using the same formatting
    /// as RefreshUI.
    /// </summary>
    void OnRoundChange()
    {
        if (LevelManager.Instance.limitType == LevelManager.LIMIT.MOVES)
        {
            getUI.lb_round.formatText(LevelManager.Instance.Limit);
        }
        else
        {
            getUI.lb_round.formatText(Utility.ParseTimeSeconds(LevelManager.Instance.Limit, Utility.TIME_FMT.SHOW_MS_ALIGN));
        }

    }


    /// <summary>
    /// rainbowEnergy is the value the bar currently shows, and it trails
    /// LevelManager.RainbowEnergy. rainbowUpdateEnd is true when no UpdateRainBow coroutine is
    /// running.
    /// </summary>
    int rainbowEnergy = 0;
    bool rainbowUpdateEnd = true;
    /// <summary>
    /// Only one UpdateRainBow runs at a time. Changes that arrive while it runs are still drawn,
    /// because its loop re-reads LevelManager.RainbowEnergy on every frame.
    /// </summary>
    void OnRainbowChange()
    {
        if (rainbowUpdateEnd)
        {
            rainbowUpdateEnd = false;
            getUI.StartCoroutine(UpdateRainBow());
        }
    }

    /// <summary>
    /// Raises the shown energy by 1 per frame, since yielding a plain value waits one frame. When
    /// it reaches 100, the full hint plays and the shown value jumps to the real one, which ends
    /// the loop. For example, going from 40 toward 130, it climbs to 100, jumps to 130 and stops
    /// with the bar drawn full.
    /// </summary>
    public IEnumerator UpdateRainBow()
    {
        getUI.sp_rainbowHead.enabled = true;
        while (rainbowEnergy < LevelManager.Instance.RainbowEnergy)
        {
            rainbowEnergy++;
            ChangeRainBow(rainbowEnergy / 100f);
            if (rainbowEnergy >= 100)
            {
                ShowRainbowFull(true);
                rainbowEnergy = LevelManager.Instance.RainbowEnergy;
            }
            yield return 1;
        }
        // Hides the head sprite and clears the guard so the next RainbowChange can start a new
        // run.
        getUI.sp_rainbowHead.enabled = false;
        rainbowUpdateEnd = true;
    }

    /// <summary>
    /// True restarts both full tweens from the beginning. False hides the hint and disables both
    /// tweens.
    /// </summary>
    public void ShowRainbowFull(bool isFull)
    {
        if (isFull)
        {
            getUI.tw_rainbowHintFull.ResetToBeginning();
            getUI.tw_rainbowHintFull.PlayForward();
            getUI.tw_rainbowHintFull.gameObject.SetActive(true);
            getUI.tw_rainbowIconFull.ResetToBeginning();
            getUI.tw_rainbowIconFull.PlayForward();
        }
        else
        {
            getUI.tw_rainbowHintFull.gameObject.SetActive(false);
            getUI.tw_rainbowHintFull.enabled = false;
            getUI.tw_rainbowIconFull.enabled = false;
        }

    }

    /// <summary>
    /// Waits on fixed updates until UpdateRainBow has caught up. Then each frame it subtracts 100
    /// from both counters and calls AddRainbow. For example, with both at 230, two rainbows are
    /// added, leaving 30, the full hint hidden and the bar at 0.3. The bar is only redrawn once the
    /// shown value drops below 100.
    /// </summary>
    public IEnumerator GenerateRainBow()
    {
        while(rainbowEnergy < LevelManager.Instance.RainbowEnergy) yield return new WaitForFixedUpdate();

        getUI.sp_rainbowHead.enabled = true;
        while (LevelManager.Instance.RainbowEnergy >= 100)
        {
            rainbowEnergy -= 100;
            LevelManager.Instance.RainbowEnergy -= 100;
            LevelManager.Instance.AddRainbow();
            if (rainbowEnergy < 100)
            {
                ShowRainbowFull(false);
                ChangeRainBow(rainbowEnergy / 100f);
            }
            yield return 1;
        }
        getUI.sp_rainbowHead.enabled = false;
    }


    /// <summary>
    /// The confirm sound plays even when the press is ignored. The toggle only works in Playing or
    /// Pause, and not while the tween component is still enabled, which is taken to mean mid-play.
    /// </summary>
    void OnClickPause()
    {
        AudioManager.Instance.PlayConfirm();
        if (lockui) return;
        if (LevelManager.Instance.gameStatus != GameState.Playing && LevelManager.Instance.gameStatus != GameState.Pause)
            return;
        if (getUI.tw_pause.isActiveAndEnabled)
        {
            return;
        }
        // A tweenFactor above 0 means the panel is showing, so this press hides the mask, resumes
        // and reverses from the end. Otherwise it shows the mask, pauses and plays forward from
        // the beginning.
        if (getUI.tw_pause.tweenFactor > 0)  //显示状态
        {
            getUI.btn_mask.gameObject.SetActive(false);

            LevelManager.Instance.Resume();
            getUI.tw_pause.ResetToEnd();
            getUI.tw_pause.PlayReverse();
        }
        else
        {
            getUI.btn_mask.gameObject.SetActive(true);

            LevelManager.Instance.Pause();
            getUI.tw_pause.PlayForward();
            getUI.tw_pause.ResetToBeginning();
        }
    }

    /// <summary>
    /// Works only while the state is Playing. When dragging is blocked, it works only while the
    /// BattleMagic guide is executing Step1.
    /// </summary>
    void OnClickPackage()
    {
        if (LevelManager.Instance.gameStatus != GameState.Playing ||
            (LevelManager.Instance.DragBlocked && !ProxyManager.guideDataProxy.IsExecuteGuideInfo(GuideType.BattleMagic, GuideStep.Step1)))
        {
            return;
        }
        AudioManager.Instance.PlayWavByName(SoundDefine.OPENTREASUREBOX);
        LevelManager.Instance.UseTool();
    }

    /// <summary>
    /// target1 and target2 are the remaining counts shown on the target labels, seeded by
    /// SetTarget. coin is the running total built from LevelCoinChange amounts.
    /// </summary>
    int target1;
    int target2;
    int coin = 0;

    /// <summary>
    /// Makes no change at all while the guide is available, the cottage is number 3, target1 is 1
    /// and BattleRainbow Step3 is not passed. Otherwise, each target slot's counter drops by one
    /// when the event's target type matches. The tick and the empty label follow LevelManager's own
    /// remaining count, not the local counter. For example, BLOCKS seeded at 5 shows 4 after one
    /// matching event.
    /// </summary>
    void ProcessTarget(TargetVO _target)
    {
        if (ProxyManager.guideDataProxy.GuideAvaliable
            && ProxyManager.cottageProxy.Current == 3 && target1 == 1
            && !ProxyManager.guideDataProxy.IsGuideTypePassed(GuideType.BattleRainbow, GuideStep.Step3))
        {
            return;
        }
        UIGameBar battleUI = getUI;
        // COLLECT also requires the event's index to be 0, and it only updates when
        // collectItems[0] is set. INGREDIENT shares ingrCountTarget[0] for its remaining count.
        if (LevelManager.Instance.target == Target.COLLECT)
        {
            if (LevelManager.Instance.collectItems[0] > 0)
            {
                if (_target.target == LevelManager.Instance.target && _target.index == 0)
                    target1--;
                battleUI.TargetReach1.SetActive(LevelManager.Instance.ingrCountTarget[0] == 0);
                if (LevelManager.Instance.ingrCountTarget[0] > 0)
                {
                    battleUI.TargetLabel1.formatText(target1);
                }
                else
                {
                    battleUI.TargetLabel1.text = string.Empty;
                }
            }
        }
        else if (LevelManager.Instance.target == Target.INGREDIENT)
        {
            if (_target.target == LevelManager.Instance.target)
                target1--;
            battleUI.TargetReach1.SetActive(LevelManager.Instance.ingrCountTarget[0] == 0);
            if (LevelManager.Instance.ingrCountTarget[0] > 0)
            {
                battleUI.TargetLabel1.formatText(target1);
            }
            else
            {
                battleUI.TargetLabel1.text = string.Empty;
            }
        }
        else if (LevelManager.Instance.target == Target.BLOCKS)
        {
            if (_target.target == LevelManager.Instance.target)
                target1--;
            battleUI.TargetReach1.SetActive(LevelManager.Instance.TargetBlocks == 0);
            if (LevelManager.Instance.TargetBlocks > 0)
            {
                battleUI.TargetLabel1.formatText(target1);
            }
            else
            {
                battleUI.TargetLabel1.text = string.Empty;
            }
        }
        else if (LevelManager.Instance.target == Target.ICE)
        {
            if (_target.target == LevelManager.Instance.target)
                target1--;
            battleUI.TargetReach1.SetActive(LevelManager.Instance.TargetIces == 0);
            if (LevelManager.Instance.TargetIces > 0)
            {
                battleUI.TargetLabel1.formatText(target1);
            }
            else
            {
                battleUI.TargetLabel1.text = string.Empty;
            }
        }
        else if (LevelManager.Instance.target == Target.HIDDEN)
        {
            if (_target.target == LevelManager.Instance.target)
                target1--;
            battleUI.TargetReach1.SetActive(LevelManager.Instance.TargetHiddenObjs == 0);
            if (LevelManager.Instance.TargetHiddenObjs > 0)
            {
                battleUI.TargetLabel1.formatText(target1);
            }
            else
            {
                battleUI.TargetLabel1.text = string.Empty;
            }
        }
        else if (LevelManager.Instance.target == Target.GEM)
        {
            if (_target.target == LevelManager.Instance.target)
                target1--;
            battleUI.TargetReach1.SetActive(LevelManager.Instance.TargetGems == 0);
            if (LevelManager.Instance.TargetGems > 0)
            {
                battleUI.TargetLabel1.formatText(target1);
            }
            else
            {
                battleUI.TargetLabel1.text = string.Empty;
            }
        }
        else if (LevelManager.Instance.target == Target.WORM)
        {
            if (_target.target == LevelManager.Instance.target)
                target1--;
            battleUI.TargetReach1.SetActive(LevelManager.Instance.TargetCars == 0);
            if (LevelManager.Instance.TargetCars > 0)
            {
                battleUI.TargetLabel1.formatText(target1);
            }
            else
            {
                battleUI.TargetLabel1.text = string.Empty;
            }
        }

        // The second slot mirrors the first using index 1. Its non-collect types read the same
        // LevelManager totals as the first slot.
        if (LevelManager.Instance.target2 == Target.COLLECT)
        {
            if (LevelManager.Instance.collectItems[1] > 0)
            {
                if (_target.target == LevelManager.Instance.target2 && _target.index == 1)
                    target2--;
                battleUI.TargetReach2.SetActive(LevelManager.Instance.ingrCountTarget[1] == 0);
                if (LevelManager.Instance.ingrCountTarget[1] > 0)
                {
                    battleUI.TargetLabel2.formatText(target2);
                }
                else
                {
                    battleUI.TargetLabel2.text = string.Empty;
                }
            }
        }
        else if (LevelManager.Instance.target2 == Target.INGREDIENT)
        {
            if (_target.target == LevelManager.Instance.target2)
                target2--;
            battleUI.TargetReach2.SetActive(LevelManager.Instance.ingrCountTarget[1] == 0);
            if (LevelManager.Instance.ingrCountTarget[1] > 0)
            {
                battleUI.TargetLabel2.formatText(target2);
            }
            else
            {
                battleUI.TargetLabel2.text = string.Empty;
            }
        }
        else if (LevelManager.Instance.target2 == Target.BLOCKS)
        {
            if (_target.target == LevelManager.Instance.target2)
                target2--;
            battleUI.TargetReach2.SetActive(LevelManager.Instance.TargetBlocks == 0);
            if (LevelManager.Instance.TargetBlocks > 0)
            {
                battleUI.TargetLabel2.formatText(target2);
            }
            else
            {
                battleUI.TargetLabel2.text = string.Empty;
            }
        }
        else if (LevelManager.Instance.target2 == Target.ICE)
        {
            if (_target.target == LevelManager.Instance.target2)
                target2--;
            battleUI.TargetReach2.SetActive(LevelManager.Instance.TargetIces == 0);
            if (LevelManager.Instance.TargetIces > 0)
            {
                battleUI.TargetLabel2.formatText(target2);
            }
            else
            {
                battleUI.TargetLabel2.text = string.Empty;
            }
        }
        else if (LevelManager.Instance.target2 == Target.HIDDEN)
        {
            if (_target.target == LevelManager.Instance.target2)
                target2--;
            battleUI.TargetReach2.SetActive(LevelManager.Instance.TargetHiddenObjs == 0);
            if (LevelManager.Instance.TargetHiddenObjs > 0)
            {
                battleUI.TargetLabel2.formatText(target2);
            }
            else
            {
                battleUI.TargetLabel2.text = string.Empty;
            }
        }
        else if (LevelManager.Instance.target2 == Target.GEM)
        {
            if (_target.target == LevelManager.Instance.target2)
                target2--;
            battleUI.TargetReach2.SetActive(LevelManager.Instance.TargetGems == 0);
            if (LevelManager.Instance.TargetGems > 0)
            {
                battleUI.TargetLabel2.formatText(target2);
            }
            else
            {
                battleUI.TargetLabel2.text = string.Empty;
            }
        }
        else if (LevelManager.Instance.target2 == Target.WORM)
        {
            if (_target.target == LevelManager.Instance.target2)
                target2--;
            battleUI.TargetReach2.SetActive(LevelManager.Instance.TargetCars == 0);
            if (LevelManager.Instance.TargetCars > 0)
            {
                battleUI.TargetLabel2.formatText(target2);
            }
            else
            {
                battleUI.TargetLabel2.text = string.Empty;
            }
        }
        // After relaying out the target table, the view's target guide runs only when the guide is
        // available and no guide is currently executing.
        battleUI.table_target.repositionNow = true;
        if (ProxyManager.guideDataProxy.GuideAvaliable &&
            ProxyManager.guideDataProxy.ExecuteGuide == null)
        {
            getUI.TargetGuide();
        }
    }

    /// <summary>
    /// Activates one icon per target slot, shows its label and tick, and seeds target1/target2 when
    /// the count is above 0. A count of 0 leaves the previous counter value. It only activates
    /// objects and never deactivates others. The same choice is then repeated on the PreTarget
    /// widgets, without counters or ticks.
    /// </summary>
    void SetTarget()
    {
        UIGameBar battleUI = getUI;
        if (LevelManager.Instance.target == Target.COLLECT)
        {
            if (LevelManager.Instance.collectItems[0] > 0)
            {
                // Collect item ids below 9 map to index id - 1, and the rest to id + 4. For
                // example, id 1 maps to 0, 8 to 7 and 9 to 13. The other types use fixed indices 8
                // to 12 and 19, so TargetObj arrays need at least 20 entries.
                int ss = (int)LevelManager.Instance.collectItems[0];
                if (ss < 9)
                {
                    battleUI.TargetObj1[ss - 1].SetActive(true);
                }
                else
                {
                    battleUI.TargetObj1[ss + 4].SetActive(true);
                }
                battleUI.TargetLabel1.gameObject.SetActive(true);
                battleUI.TargetReach1.SetActive(LevelManager.Instance.ingrCountTarget[0] == 0);
                if (LevelManager.Instance.ingrCountTarget[0] > 0)
                {
                    battleUI.TargetLabel1.formatText(LevelManager.Instance.ingrCountTarget[0]);
                    target1 = LevelManager.Instance.ingrCountTarget[0];
                }
                else
                {
                    battleUI.TargetLabel1.text = string.Empty;
                }
            }
        }
        else if (LevelManager.Instance.target == Target.INGREDIENT)
        {
            battleUI.TargetObj1[8].SetActive(true);
            battleUI.TargetLabel1.gameObject.SetActive(true);
            battleUI.TargetReach1.SetActive(LevelManager.Instance.ingrCountTarget[0] == 0);
            if (LevelManager.Instance.ingrCountTarget[0] > 0)
            {
                battleUI.TargetLabel1.formatText(LevelManager.Instance.ingrCountTarget[0]);
                target1 = LevelManager.Instance.ingrCountTarget[0];
            }
            else
            {
                battleUI.TargetLabel1.text = string.Empty;
            }
        }
        else if (LevelManager.Instance.target == Target.BLOCKS)
        {
            battleUI.TargetObj1[9].SetActive(true);
            battleUI.TargetLabel1.gameObject.SetActive(true);
            battleUI.TargetReach1.SetActive(LevelManager.Instance.TargetBlocks == 0);
            if (LevelManager.Instance.TargetBlocks > 0)
            {
                battleUI.TargetLabel1.formatText(LevelManager.Instance.TargetBlocks);
                target1 = LevelManager.Instance.TargetBlocks;
            }
            else
            {
                battleUI.TargetLabel1.text = string.Empty;
            }
        }
        else if (LevelManager.Instance.target == Target.ICE)
        {
            battleUI.TargetObj1[10].SetActive(true);
            battleUI.TargetLabel1.gameObject.SetActive(true);
            battleUI.TargetReach1.SetActive(LevelManager.Instance.TargetIces == 0);
            if (LevelManager.Instance.TargetIces > 0)
            {
                battleUI.TargetLabel1.formatText(LevelManager.Instance.TargetIces);
                target1 = LevelManager.Instance.TargetIces;
            }
            else
            {
                battleUI.TargetLabel1.text = string.Empty;
            }
        }
        else if (LevelManager.Instance.target == Target.HIDDEN)
        {
            battleUI.TargetObj1[11].SetActive(true);
            battleUI.TargetLabel1.gameObject.SetActive(true);
            battleUI.TargetReach1.SetActive(LevelManager.Instance.TargetHiddenObjs == 0);
            if (LevelManager.Instance.TargetHiddenObjs > 0)
            {
                battleUI.TargetLabel1.formatText(LevelManager.Instance.TargetHiddenObjs);
                target1 = LevelManager.Instance.TargetHiddenObjs;
            }
            else
            {
                battleUI.TargetLabel1.text = string.Empty;
            }
        }
        else if (LevelManager.Instance.target == Target.GEM)
        {
            battleUI.TargetObj1[12].SetActive(true);
            battleUI.TargetLabel1.gameObject.SetActive(true);
            battleUI.TargetReach1.SetActive(LevelManager.Instance.TargetGems == 0);
            if (LevelManager.Instance.TargetGems > 0)
            {
                battleUI.TargetLabel1.formatText(LevelManager.Instance.TargetGems);
                target1 = LevelManager.Instance.TargetGems;
            }
            else
            {
                battleUI.TargetLabel1.text = string.Empty;
            }
        }
        else if (LevelManager.Instance.target == Target.WORM)
        {
            battleUI.TargetObj1[19].SetActive(true);
            battleUI.TargetLabel1.gameObject.SetActive(true);
            battleUI.TargetReach1.SetActive(LevelManager.Instance.TargetCars == 0);
            if (LevelManager.Instance.TargetCars > 0)
            {
                battleUI.TargetLabel1.formatText(LevelManager.Instance.TargetCars);
                target1 = LevelManager.Instance.TargetCars;
            }
            else
            {
                battleUI.TargetLabel1.text = string.Empty;
            }
        }

        if (LevelManager.Instance.target2 == Target.COLLECT)
        {
            if (LevelManager.Instance.collectItems[1] > 0)
            {
                int ss = (int)LevelManager.Instance.collectItems[1];
                if (ss < 9)
                {
                    battleUI.TargetObj2[ss - 1].SetActive(true);
                }
                else
                {
                    battleUI.TargetObj2[ss + 4].SetActive(true);
                }
                battleUI.TargetLabel2.gameObject.SetActive(true);
                battleUI.TargetReach2.SetActive(LevelManager.Instance.ingrCountTarget[1] == 0);
                if (LevelManager.Instance.ingrCountTarget[1] > 0)
                {
                    battleUI.TargetLabel2.formatText(LevelManager.Instance.ingrCountTarget[1]);
                    target2 = LevelManager.Instance.ingrCountTarget[1];
                }
                else
                {
                    battleUI.TargetLabel2.text = string.Empty;
                }
            }
        }
        else if (LevelManager.Instance.target2 == Target.INGREDIENT)
        {
            battleUI.TargetObj2[8].SetActive(true);
            battleUI.TargetLabel2.gameObject.SetActive(true);
            battleUI.TargetReach2.SetActive(LevelManager.Instance.ingrCountTarget[1] == 0);
            if (LevelManager.Instance.ingrCountTarget[1] > 0)
            {
                battleUI.TargetLabel2.formatText(LevelManager.Instance.ingrCountTarget[1]);
                target2 = LevelManager.Instance.ingrCountTarget[1];
            }
            else
            {
                battleUI.TargetLabel2.text = string.Empty;
            }
        }
        else if (LevelManager.Instance.target2 == Target.BLOCKS)
        {
            battleUI.TargetObj2[9].SetActive(true);
            battleUI.TargetLabel2.gameObject.SetActive(true);
            battleUI.TargetReach2.SetActive(LevelManager.Instance.TargetBlocks == 0);
            if (LevelManager.Instance.TargetBlocks > 0)
            {
                battleUI.TargetLabel2.formatText(LevelManager.Instance.TargetBlocks);
                target2 = LevelManager.Instance.TargetBlocks;
            }
            else
            {
                battleUI.TargetLabel2.text = string.Empty;
            }
        }
        else if (LevelManager.Instance.target2 == Target.ICE)
        {
            battleUI.TargetObj2[10].SetActive(true);
            battleUI.TargetLabel2.gameObject.SetActive(true);
            battleUI.TargetReach2.SetActive(LevelManager.Instance.TargetIces == 0);
            if (LevelManager.Instance.TargetIces > 0)
            {
                battleUI.TargetLabel2.formatText(LevelManager.Instance.TargetIces);
                target2 = LevelManager.Instance.TargetIces;
            }
            else
            {
                battleUI.TargetLabel2.text = string.Empty;
            }
        }
        else if (LevelManager.Instance.target2 == Target.HIDDEN)
        {
            battleUI.TargetObj2[11].SetActive(true);
            battleUI.TargetLabel2.gameObject.SetActive(true);
            battleUI.TargetReach2.SetActive(LevelManager.Instance.TargetHiddenObjs == 0);
            if (LevelManager.Instance.TargetHiddenObjs > 0)
            {
                battleUI.TargetLabel2.formatText(LevelManager.Instance.TargetHiddenObjs);
                target2 = LevelManager.Instance.TargetHiddenObjs;
            }
            else
            {
                battleUI.TargetLabel2.text = string.Empty;
            }
        }
        else if (LevelManager.Instance.target2 == Target.GEM)
        {
            battleUI.TargetObj2[12].SetActive(true);
            battleUI.TargetLabel2.gameObject.SetActive(true);
            battleUI.TargetReach2.SetActive(LevelManager.Instance.TargetGems == 0);
            if (LevelManager.Instance.TargetGems > 0)
            {
                battleUI.TargetLabel2.formatText(LevelManager.Instance.TargetGems);
                target2 = LevelManager.Instance.TargetGems;
            }
            else
            {
                battleUI.TargetLabel2.text = string.Empty;
            }
        }
        else if (LevelManager.Instance.target2 == Target.WORM)
        {
            battleUI.TargetObj2[19].SetActive(true);
            battleUI.TargetLabel2.gameObject.SetActive(true);
            battleUI.TargetReach2.SetActive(LevelManager.Instance.TargetCars == 0);
            if (LevelManager.Instance.TargetCars > 0)
            {
                battleUI.TargetLabel2.formatText(LevelManager.Instance.TargetCars);
                target2 = LevelManager.Instance.TargetCars;
            }
            else
            {
                battleUI.TargetLabel2.text = string.Empty;
            }
        }
        // Relays out the in-bar target table once both slots are set.
        battleUI.table_target.repositionNow = true;

        // Repeats the icon choice for the preview widgets under table_targetShow, showing the
        // starting counts only.
        if (LevelManager.Instance.target == Target.COLLECT)
        {
            if (LevelManager.Instance.collectItems[0] > 0)
            {
                int ss = (int)LevelManager.Instance.collectItems[0];
                if (ss < 9)
                {
                    battleUI.PreTargetObj1[ss - 1].SetActive(true);
                }
                else
                {
                    battleUI.PreTargetObj1[ss + 4].SetActive(true);
                }
                battleUI.PreTargetLabel1.gameObject.SetActive(true);
                if (LevelManager.Instance.ingrCountTarget[0] > 0)
                {
                    battleUI.PreTargetLabel1.formatText(LevelManager.Instance.ingrCountTarget[0]);
                }
                else
                {
                    battleUI.PreTargetLabel1.text = string.Empty;
                }
            }
        }
        else if (LevelManager.Instance.target == Target.INGREDIENT)
        {
            battleUI.PreTargetObj1[8].SetActive(true);
            battleUI.PreTargetLabel1.gameObject.SetActive(true);
            if (LevelManager.Instance.ingrCountTarget[0] > 0)
            {
                battleUI.PreTargetLabel1.formatText(LevelManager.Instance.ingrCountTarget[0]);
            }
            else
            {
                battleUI.PreTargetLabel1.text = string.Empty;
            }
        }
        else if (LevelManager.Instance.target == Target.BLOCKS)
        {
            battleUI.PreTargetObj1[9].SetActive(true);
            battleUI.PreTargetLabel1.gameObject.SetActive(true);
            if (LevelManager.Instance.TargetBlocks > 0)
            {
                battleUI.PreTargetLabel1.formatText(LevelManager.Instance.TargetBlocks);
            }
            else
            {
                battleUI.PreTargetLabel1.text = string.Empty;
            }
        }
        else if (LevelManager.Instance.target == Target.ICE)
        {
            battleUI.PreTargetObj1[10].SetActive(true);
            battleUI.PreTargetLabel1.gameObject.SetActive(true);
            if (LevelManager.Instance.TargetIces > 0)
            {
                battleUI.PreTargetLabel1.formatText(LevelManager.Instance.TargetIces);
            }
            else
            {
                battleUI.PreTargetLabel1.text = string.Empty;
            }
        }
        else if (LevelManager.Instance.target == Target.HIDDEN)
        {
            battleUI.PreTargetObj1[11].SetActive(true);
            battleUI.PreTargetLabel1.gameObject.SetActive(true);
            if (LevelManager.Instance.TargetHiddenObjs > 0)
            {
                battleUI.PreTargetLabel1.formatText(LevelManager.Instance.TargetHiddenObjs);
            }
            else
            {
                battleUI.PreTargetLabel1.text = string.Empty;
            }
        }
        else if (LevelManager.Instance.target == Target.GEM)
        {
            battleUI.PreTargetObj1[12].SetActive(true);
            battleUI.PreTargetLabel1.gameObject.SetActive(true);
            if (LevelManager.Instance.TargetGems > 0)
            {
                battleUI.PreTargetLabel1.formatText(LevelManager.Instance.TargetGems);
            }
            else
            {
                battleUI.PreTargetLabel1.text = string.Empty;
            }
        }
        else if (LevelManager.Instance.target == Target.WORM)
        {
            battleUI.PreTargetObj1[19].SetActive(true);
            battleUI.PreTargetLabel1.gameObject.SetActive(true);
            if (LevelManager.Instance.TargetCars > 0)
            {
                battleUI.PreTargetLabel1.formatText(LevelManager.Instance.TargetCars);
            }
            else
            {
                battleUI.PreTargetLabel1.text = string.Empty;
            }
        }

        if (LevelManager.Instance.target2 == Target.COLLECT)
        {
            if (LevelManager.Instance.collectItems[1] > 0)
            {
                int ss = (int)LevelManager.Instance.collectItems[1];
                if (ss < 9)
                {
                    battleUI.PreTargetObj2[ss - 1].SetActive(true);
                }
                else
                {
                    battleUI.PreTargetObj2[ss + 4].SetActive(true);
                }
                battleUI.PreTargetLabel2.gameObject.SetActive(true);
                if (LevelManager.Instance.ingrCountTarget[1] > 0)
                {
                    battleUI.PreTargetLabel2.formatText(LevelManager.Instance.ingrCountTarget[1]);
                }
                else
                {
                    battleUI.PreTargetLabel2.text = string.Empty;
                }
            }
        }
        else if (LevelManager.Instance.target2 == Target.INGREDIENT)
        {
            battleUI.PreTargetObj2[8].SetActive(true);
            battleUI.PreTargetLabel2.gameObject.SetActive(true);
            if (LevelManager.Instance.ingrCountTarget[1] > 0)
            {
                battleUI.PreTargetLabel2.formatText(LevelManager.Instance.ingrCountTarget[1]);
            }
            else
            {
                battleUI.PreTargetLabel2.text = string.Empty;
            }
        }
        else if (LevelManager.Instance.target2 == Target.BLOCKS)
        {
            battleUI.PreTargetObj2[9].SetActive(true);
            battleUI.PreTargetLabel2.gameObject.SetActive(true);
            if (LevelManager.Instance.TargetBlocks > 0)
            {
                battleUI.PreTargetLabel2.formatText(LevelManager.Instance.TargetBlocks);
            }
            else
            {
                battleUI.PreTargetLabel2.text = string.Empty;
            }
        }
        else if (LevelManager.Instance.target2 == Target.ICE)
        {
            battleUI.PreTargetObj2[10].SetActive(true);
            battleUI.PreTargetLabel2.gameObject.SetActive(true);
            if (LevelManager.Instance.TargetIces > 0)
            {
                battleUI.PreTargetLabel2.formatText(LevelManager.Instance.TargetIces);
            }
            else
            {
                battleUI.PreTargetLabel2.text = string.Empty;
            }
        }
        else if (LevelManager.Instance.target2 == Target.HIDDEN)
        {
            battleUI.PreTargetObj2[11].SetActive(true);
            battleUI.PreTargetLabel2.gameObject.SetActive(true);
            if (LevelManager.Instance.TargetHiddenObjs > 0)
            {
                battleUI.PreTargetLabel2.formatText(LevelManager.Instance.TargetHiddenObjs);
            }
            else
            {
                battleUI.PreTargetLabel2.text = string.Empty;
            }
        }
        else if (LevelManager.Instance.target2 == Target.GEM)
        {
            battleUI.PreTargetObj2[12].SetActive(true);
            battleUI.PreTargetLabel2.gameObject.SetActive(true);
            if (LevelManager.Instance.TargetGems > 0)
            {
                battleUI.PreTargetLabel2.formatText(LevelManager.Instance.TargetGems);
            }
            else
            {
                battleUI.PreTargetLabel2.text = string.Empty;
            }
        }
        else if (LevelManager.Instance.target2 == Target.WORM)
        {
            battleUI.PreTargetObj2[19].SetActive(true);
            battleUI.PreTargetLabel2.gameObject.SetActive(true);
            if (LevelManager.Instance.TargetCars > 0)
            {
                battleUI.PreTargetLabel2.formatText(LevelManager.Instance.TargetCars);
            }
            else
            {
                battleUI.PreTargetLabel2.text = string.Empty;
            }
        }

        // Relays out the preview table after both preview slots are filled.
        battleUI.table_targetShow.repositionNow = true;
    }

    /// <summary>
    /// val is a delta. For example, coin 0 plus 30 shows 30, and a further 20 shows 50.
    /// </summary>
    void OnCoinChange(int val)
    {
        coin += val;
        getUI.lb_coin.formatText(coin);
    }

    void OnMoveChange()
    {
        getUI.lb_use.text = LevelManager.Instance.levelmoveuse.ToString();
    }

    /// <summary>
    /// Shows whether the DIFFICULTY flag is set, as True or False, alongside
    /// versionProxy.cottage_round.
    /// </summary>
    void OnDifficultyMovechange()
    {
        getUI.lb_difficultyRound.gameObject.SetActive(true);
        getUI.lb_difficultyRound.text = string.Format("active:{0},round left:{1}", LevelManager.Instance.HasFlag(CottageLevelFlag.DIFFICULTY), ProxyManager.versionProxy.cottage_round);
    }
    /// <summary>
    /// Flips the stored music setting and applies it. Both the current sprite and the button's
    /// normalSprite are set, so the button does not revert to the old icon after hover or press.
    /// </summary>
    void OnClickMusic()
    {
        AudioManager.Instance.PlayConfirm();
        ProxyManager.playerProxy.player.musicOn = !ProxyManager.playerProxy.player.musicOn;
        AudioManager.Instance.SwitchBGM(ProxyManager.playerProxy.player.musicOn);
        getUI.btn_music.GetComponent<UISprite>().spriteName = ProxyManager.playerProxy.player.musicOn ? "sound_button_01" : "sound_button_02";
        getUI.btn_music.normalSprite = ProxyManager.playerProxy.player.musicOn ? "sound_button_01" : "sound_button_02";
    }

    void OnClickSfx()
    {
        // Unlike music, the confirm sound here plays after SFX has been switched.
        ProxyManager.playerProxy.player.sfxOn = !ProxyManager.playerProxy.player.sfxOn;
        AudioManager.Instance.SwitchSFX(ProxyManager.playerProxy.player.sfxOn);
        getUI.btn_sfx.GetComponent<UISprite>().spriteName = ProxyManager.playerProxy.player.sfxOn ? "volume_button_01" : "volume_button_02";
        getUI.btn_sfx.normalSprite = ProxyManager.playerProxy.player.sfxOn ? "volume_button_01" : "volume_button_02";
        AudioManager.Instance.PlayConfirm();
    }

    /// <summary>
    /// Ignored while the pause tween is playing. An open pause panel is closed and the game resumed
    /// first. Then, if firstMoveGet is set, a quit panel opens; otherwise the pet skill is ended,
    /// timeScale is restored to 1 and the state machine moves to loading.
    /// </summary>
    void OnClickBack()
    {
        if (getUI.tw_pause.isActiveAndEnabled)
        {
            return;
        }
        if (getUI.tw_pause.tweenFactor > 0)  //显示状态
        {
            getUI.btn_mask.gameObject.SetActive(false);

            LevelManager.Instance.Resume();
            getUI.tw_pause.ResetToEnd();
            getUI.tw_pause.PlayReverse();
        }
        if (LevelManager.Instance.firstMoveGet)
        {
            UIPanelManager.Instance.OpenUI("UIIngameQuit");
        }
        else
        {
            ProxyManager.petProxy.EndPetSkill();
            Time.timeScale = 1;
            StateManager.Instance.SetNextState(GAME_STATE.GAME_STATE_LOADING, GAME_STATE.GAME_STATE_MAX);
        }
    }


    /// <summary>
    /// retlevel must be a valid index into retresult. The PreWinAnim coroutine is started by name
    /// on the view, and the pet icon plays Victory if it exists.
    /// </summary>
    void ProcessMissionPreWin(int retlevel)
    {
        getUI.anim_finish.gameObject.SetActive(true);
        getUI.sp_finishret.sprite2D = getUI.retresult[retlevel];
        getUI.sp_finishret.MakePixelPerfect();
        getUI.anim_finish.Play();
        getUI.StartCoroutine("PreWinAnim");
        if (getUI.pet.pet2d_icon != null)
        {
            getUI.pet.pet2d_icon.SetAnim(Pet2D_State.Victory);
        }
    }

    /// <summary>
    /// Applies the same tween guard as OnClickPause, then toggles the pause panel through it.
    /// </summary>
    void OnMask()
    {
        if (getUI.tw_pause.isActiveAndEnabled)
        {
            return;
        }
        OnClickPause();
    }

    /// <summary>
    /// Started when LoadingClosed finds the level in WaitForPopup. CottageTargetShow is a coroutine
    /// on the view, started by name.
    /// </summary>
    void StartTargetShow()
    {
        getUI.anim_cottageTarget.gameObject.SetActive(true);
        getUI.anim_cottageTarget.Play();
        getUI.StartCoroutine("CottageTargetShow");
    }

    void StepFly()
    {
        // The effect's start position is set beforehand by Notify_SetSetpPosition.
        UIPopCenter.Instance.StartStepFly();
    }
    void OnCapture()
    {
        // The coroutine runs on the view component, so it stops if that component is disabled or
        // destroyed.
        getUI.StartCoroutine(Capture());
    }
    /// <summary>
    /// Waits for the end of the frame so that ReadPixels copies the finished frame. The texture is
    /// sent to the UICapture panel, its PNG bytes are taken before Compress converts it in place,
    /// and then it is written to screencapture.png under persistentDataPath. Each capture
    /// overwrites the previous file.
    /// </summary>
    IEnumerator Capture()
    {
        yield return new WaitForEndOfFrame();
        int width = Screen.width;
        int height = Screen.height;
        Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, true);
        tex.ReadPixels(new Rect(0, 0, width, height), 0, 0, true);
        tex.Apply();
        UIPanelManager.Instance.OpenUI("UICapture");
        GameManager.GetSingleton().SendNotification("UICapture_RefreshUI", tex);

        byte[] imagebytes = tex.EncodeToPNG();
        tex.Compress(false);
        Debug.Log(Application.persistentDataPath);
        File.WriteAllBytes(Application.persistentDataPath + "/screencapture.png", imagebytes);
    }


    /// <summary>
    /// Reverses Notify_ShowBattleMask(true) and puts the level back into Playing.
    /// </summary>
    void OnClickMask()
    {
        getUI.obj_battlemask.SetActive(false);
        getUI.btn_package.gameObject.SetActive(true);
        getUI.obj_magicshow.SetActive(false);
        LevelManager.Instance.gameStatus = GameState.Playing;
    }


    /// <summary>
    /// Shows the activity's battleCollect count. With isFlash true, it also spawns a TARGET_CHANGE
    /// particle tied to the label.
    /// </summary>
    private void RefreshCollect(bool isFlash = false)
    {
        getUI.lb_collect.text = ProxyManager.activityProxy.battleCollect.ToString();

        if (isFlash)
        {
            var obj = Utility.CreateParticleEffect(ParticleDefine.TARGET_CHANGE, getUI.obj_collect.transform, false);
            obj.GetComponent<UIParticles>().parentWiget = getUI.lb_collect;
            obj.GetComponent<UIParticles>().isForward = true;
        }
    }

    /// <summary>
    /// The Pet2D in the equip slot, created by RefreshUI only when a pet is equipped, and played by
    /// Notify_Pet_Start.
    /// </summary>
    Pet2D equippet;
}
