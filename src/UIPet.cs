/*
 * Drives one pet slot used in the shop, the city and battle. InitPet(BasicPet) picks the mode:
 * battle slots go to InitBattlePet, city slots without a pet go to InitPetUnlock, and all others
 * go to InitPet(int), which treats a negative id as an empty slot. Each path records petid, which
 * the equip, buy, press and click handlers then use. In battle, battleState, set through
 * SetBattleState, decides whether a press shows the description bubble and whether a click can
 * open the buy-pet panel.
 */
using UnityEngine;
using UNetPkg;

/// <summary>
/// Battle slot mode: None hides the skill-point badge, SKILL_Idle shows the equipped pet's points,
/// and SKILL_Using blocks clicks and lets a press show the description bubble.
/// </summary>
public enum BattlePet_State
{
    None,
    SKILL_Idle,
    SKILL_Using,
}

public class UIPet : MonoBehaviour {
    public UISprite sp_icon;
    public UI2DSprite sp2d_icon;
    public Pet2D pet2d_icon;
    public UISprite sp_empty;
    public UILabel lb_desc;
    public UILabel lb_name;
    public UICostItem price;
    public UIButton btn_equip;
    public GameObject obj_equip;
    public GameObject obj_lock;
    public UIButton btn_buy;
    public UILabel lb_unlock;
    public Transform trans_spine;
    public Animation anim_equip;
    [HideInInspector]
    public int petid;         // 宠物id
    private int unlockPrice;
    private BattlePet_State battleState;
    public GameObject obj_Add;
    // Use this for initialization
    void Start () {
        // Both buttons are optional; only the assigned ones get handlers.
        if (btn_equip) { EventDelegate.Add(btn_equip.onClick, OnEquip); }
        if (btn_buy) { EventDelegate.Add(btn_buy.onClick, OnBuySkill); }
    }
    // 商店宠物
    public void InitPet(BasicPet _pet, bool inBattle = false, bool isCity = false, int unlockPet = 0, int unlocklv = 0, BattlePet_State _State = BattlePet_State.None, bool makePixelPerfect = true) {
        if (inBattle) {
            InitBattlePet(_pet, _State);
        } else if (isCity && _pet == null) {
            InitPetUnlock(unlockPet);
            // In this branch _pet is null, so the buy button is always hidden.
            if (btn_buy != null) { btn_buy.gameObject.SetActive(_pet != null && _pet.skillPoints == 0); }
        } else {
            // A missing pet becomes id -1, which InitPet(int) renders as an empty slot.
            InitPet(_pet == null ? -1 : _pet.petId, makePixelPerfect);
            if (btn_buy != null) { btn_buy.gameObject.SetActive(_pet != null && _pet.skillPoints == 0); }
        }
        // The equip marker and the equip button are mutually exclusive by status; both stay hidden
        // for a null pet or any other status, such as LOCK.
        if (obj_equip != null) { obj_equip.SetActive(_pet != null && _pet.status == PET_STATE.EQUIP); }
        if (btn_equip) { btn_equip.gameObject.SetActive(_pet != null && _pet.status == PET_STATE.UNEQUIP); }
    }

    public void InitPetUnlock(int _petid) {
        PetTemplate pet = ProxyManager.petTemplateProxy.GetTemplateById(_petid);
        if (sp_icon != null) {
            // 位置的锁可能有特殊表现形式 姑且这样写                                 
            sp_icon.spriteName = pet.icon;
            sp_icon.MakePixelPerfect();
        }
        // The unlock view always shows the lock and clears the price text, so obj_lock, lb_desc,
        // lb_name and price must be assigned for this path.
        obj_lock.SetActive(true);
        lb_desc.text = Utility.GetString(pet.des);
        lb_name.text = Utility.GetString(pet.name);
        price.lb_cost.text = string.Empty;
        petid = _petid;

    }

    // 初始化宠物
	public void InitPet(int _petid, bool makePixelPerfect = true) {
        if (_petid < 0) {
            // 清空状态
            
            if (sp_empty)
            {
                sp_empty.gameObject.SetActive(true);
            }
            sp_icon.gameObject.SetActive(false);
            lb_desc.text = Utility.GetString(151); // 暂时放在这里
            lb_name.text = string.Empty;
            if (price) { price.SetCost(PriceType.Gold, 0, false); }
        } else {
            if (sp_empty) { sp_empty.gameObject.SetActive(false); }
            sp_icon.gameObject.SetActive(true);
            PetTemplate pt = ProxyManager.petTemplateProxy.GetTemplateById(_petid);
            if (sp_icon != null) {
                // 位置的锁可能有特殊表现形式 姑且这样写                                 
                sp_icon.spriteName = pt.icon;
                if(makePixelPerfect)
                    sp_icon.MakePixelPerfect();
            }
            lb_desc.text = Utility.GetString(pt.des);
            lb_name.text = Utility.GetString(pt.name);
            if (price) {
                BasicPet pet = ProxyManager.petProxy.FindPet(_petid);
                // The cost is 0 once the pet has skill points, otherwise it is its SkillPrice;
                // FindPet must return a pet for this id here.
                price.SetCost(PriceType.Gold, pet.skillPoints > 0 ? 0 : pet.SkillPrice, true);
            }
        }
        petid = _petid;
    }
    // 初始化模版
    public void InitPetTemplate(int _petid) {
        PetTemplate pt = ProxyManager.petTemplateProxy.GetTemplateById(_petid);
        // Only the icon, the description and petid change; the name, price and lock are left as
        // they were.
        sp_icon.spriteName = pt.icon;
        if (lb_desc) { lb_desc.text = Utility.GetString(pt.des); }
        petid = _petid;
    } 

    // 初始化战斗中的宠物
    public void InitBattlePet(BasicPet _pet, BattlePet_State _State) {
        // _pet 为 null 时 等于清空当前宠物信息
        if (_pet == null) {
            if (sp_empty) { sp_empty.gameObject.SetActive(true); }
            // Exactly one icon variant is hidden, checked in the order sp_icon, sp2d_icon,
            // pet2d_icon.
            if (sp_icon != null) {
                sp_icon.gameObject.SetActive(false);
            } else if (sp2d_icon != null) {
                sp2d_icon.gameObject.SetActive(false);
            } else if (pet2d_icon != null) {
                pet2d_icon.gameObject.SetActive(false);
            }
            petid = -1;
            SetBattleState(BattlePet_State.None);
            lb_desc.text = string.Empty;
            return;
        }
        if (sp_empty) { sp_empty.gameObject.SetActive(false); }
        // 获得宠物信息
        PetTemplate pt = ProxyManager.petTemplateProxy.GetTemplateById(_pet.petId);
        if (sp_icon != null) {
            sp_icon.gameObject.SetActive(true);
            // 位置的锁可能有特殊表现形式 姑且这样写                                 
            sp_icon.spriteName = pt.icon;
            sp_icon.MakePixelPerfect();
        } else if (sp2d_icon != null) {
        } else {
            // petid still holds the previously shown pet at this point, so an unchanged pet keeps
            // its Spine instance and only a different id rebuilds it.
            if (pet2d_icon != null && petid != _pet.petId) {
                Destroy(pet2d_icon.gameObject);
                pet2d_icon = null;
            }
            if (pet2d_icon == null) {
                // The prefab path is "Prefabs/Spine/" plus the template icon; the instance is
                // placed at trans_spine's origin with unit scale.
                GameObject obj_spine = Instantiate(Resources.Load("Prefabs/Spine/" + pt.icon)) as GameObject;
                obj_spine.transform.SetParent(trans_spine);
                obj_spine.transform.localPosition = Vector3.zero;
                obj_spine.transform.localScale = Vector3.one;
                pet2d_icon = obj_spine.GetComponent<Pet2D>();
                GameObject tree = GameObject.Find("tree");
                // The pet's UIElement draws relative to the UIWidget on the scene object named
                // "tree", which is looked up by name each time a Spine pet is built.
                pet2d_icon.GetComponent<UIElement>().parentWiget = tree.GetComponent<UIWidget>();
                pet2d_icon.gameObject.SetActive(true);
                pet2d_icon.SetAnim(Pet2D_State.Idle);
            }
        } 
        // 刷新UI
        petid = _pet.petId;

        SetBattleState(_State);
    }
    // 装备
    void OnEquip() {
        AudioManager.Instance.PlayWavByName(SoundDefine.PETEQUIP);
        ProxyManager.petProxy.EquipPet(petid);
    }
    // 卸装
    void OnUnEquip() {
        AudioManager.Instance.PlayWavByName(SoundDefine.PETEUNQUIP);
        ProxyManager.petProxy.UnEquipPet();
    }
    // 解锁
    void OnUnlock() {
        AudioManager.Instance.PlayWavByName(SoundDefine.PETUNLOCK);
        ProxyManager.petProxy.UnlockPet(petid);
    }
    // 状态控制
    public void ProcessState(PET_STATE state) {
        obj_equip.SetActive(state == PET_STATE.EQUIP);
        btn_equip.gameObject.SetActive(state == PET_STATE.UNEQUIP);
        if (obj_lock) { obj_lock.SetActive(state == PET_STATE.LOCK); }
        BasicPet curPet = ProxyManager.petProxy.FindPet(petid);
        if (curPet != null) {
            // 按检查目前宠物的场景解锁状态来现实
            if (lb_unlock) { lb_unlock.gameObject.SetActive(curPet != null && curPet.IsOnState(PET_STATE.LOCK)); }
        }
    }

    private void OnBuySkill()
    {
        // Buying only proceeds while a level exists, is in the Playing state and dragging is not
        // blocked; otherwise the call is silently ignored.
        if(LevelManager.Instance == null) return;
        if(LevelManager.Instance.gameStatus != GameState.Playing) return;
        if(LevelManager.Instance.DragBlocked) return;

        UIPanelManager.Instance.OpenUI("UIBuyPet");
        // The panel is opened first and then told which pet to show through petid.
        GameManager.GetSingleton().SendNotification("UIBuyPet_RefreseUI", petid);
    }

    void OnPress(bool isPress)
    {
        // A press while the skill is in use shows the pet description in a bubble; any release
        // closes the bubble, whatever the state.
        if(isPress && battleState == BattlePet_State.SKILL_Using){
            PetTemplate pt = ProxyManager.petTemplateProxy.GetTemplateById(petid);
            UIPanelManager.Instance.OpenUI("UIBubble");
            GameManager.GetSingleton().SendNotification("UIBubble_RefreshUI", Utility.GetString(pt.des));
        } else if(!isPress){
            UIPanelManager.Instance.CloseUI("UIBubble");
        }
    }

    void OnClick()
    {
        // Clicks are ignored while the skill is in use, outside GAME_STATE_GAME, or when no pet is
        // equipped; otherwise they still pass through OnBuySkill's own checks.
        if(battleState == BattlePet_State.SKILL_Using) return;
        // 只在游戏状态中起作用
        if(StateManager.Instance.GetCurrentGAMESTATE() == GAME_STATE.GAME_STATE_GAME){
            // 尝试获得已装备的宠物
            BasicPet curPet = ProxyManager.petProxy.FindEquipped();
            if(curPet == null) return;

            OnBuySkill();
        }
    }

    public void SetBattleState(BattlePet_State _state)
    {
        battleState = _state;
        switch (_state)
        {
            case BattlePet_State.None:
                lb_desc.transform.parent.gameObject.SetActive(false);
                break;
            case BattlePet_State.SKILL_Idle:
                // The badge always reads the equipped pet, not petid; FindEquipped must return a
                // pet whenever this state is set.
                BasicPet curPet = ProxyManager.petProxy.FindEquipped();
                lb_desc.transform.parent.gameObject.SetActive(true);
                // For example, 3 points shows "3", while 0 points disables the label, so no badge
                // text is drawn even though its parent is active.
                lb_desc.enabled = curPet.skillPoints > 0;
                lb_desc.text = curPet.skillPoints.ToString();
                break;
            case BattlePet_State.SKILL_Using:
                lb_desc.transform.parent.gameObject.SetActive(false);
                break;
        }
    }

    public void SendMessage(string msg) {
    }
}
