/*
 * Drives the country detail panel. It listens for country, pet and gold notifications and reads
 * each country's scene template and live Country record through ProxyManager. It then switches the
 * panel between a locked view (unlock cost and rewards) and an unlocked view (level, pet, gold
 * collection). RefreshUI has to run first because it stores mcountryId, which every later refresh
 * and button handler reads. Unlock and upgrade hide the panel while they run, and their finish
 * notifications show it again. Reward widgets are pooled in itemrewards and reused across
 * refreshes.
 */
using System.Collections.Generic;
using PureMVC.Interfaces;
using UnityEngine;

public class UICountryMediator : BaseCommMediator<UICountry>
{
    /// <summary>
    /// Notification names registered through AddNotifies&lt;Notify&gt;(). Sending Notify_RefreshUI
    /// with a country id as its body redraws the panel for that country.
    /// </summary>
    public class Notify
    {
        public const string Notify_RefreshUI = "UICountry_RefreshUI";
    }

    public const string NAME = "UICountryMediator";

    /// <summary>
    /// The country being shown. Only RefreshUI sets it, and every refresh and button handler reads
    /// it, so handlers act on whichever country was last refreshed.
    /// </summary>
    private int mcountryId;
    /// <summary>
    /// Pool of reward widgets under table_itereward. RefreshUnlock reuses entries by index, creates
    /// new ones only when the list is too short, and hides any surplus.
    /// </summary>
    private List<UIItem> itemrewards;
    /// <summary>
    /// Cached by RefreshUpgrade so that OnDecoration can decide without repeating the level check.
    /// </summary>
    private bool decorationlock;
    /// <summary>
    /// Particle spawned by OnEquip. EquipOver clears it when the effect ends, or Show(false)
    /// destroys it early, so a hidden panel leaves no effect running.
    /// </summary>
    private GameObject equippedEffect;

    /// <summary>
    /// Wires each button to its handler once. The handlers read mcountryId, so clicks only make
    /// sense after RefreshUI has run.
    /// </summary>
    public UICountryMediator(UICountry ui)
        : base(NAME, ui)
    {
        EventDelegate.Add(ui.btn_close.onClick, OnClose);
        EventDelegate.Add(ui.btn_collect.onClick, OnCollect);
        EventDelegate.Add(ui.btn_decoration.onClick, OnDecoration);
        EventDelegate.Add(ui.btn_upgrade.onClick, OnUpgrade);
        EventDelegate.Add(ui.btn_equip.onClick, OnEquip);
        EventDelegate.Add(ui.btn_petDetail.onClick, OnPetDetail);
        EventDelegate.Add(ui.btn_unlock.onClick, OnBtnUnlock);

        itemrewards = new List<UIItem>();
    }

    protected override void AddNotifies()
    {
        AddNotifies<Notify>();
        AddNotify("CountryUpgrade");
        AddNotify("PetUnlocked");
        AddNotify("GoldCollect");
        AddNotify("GoldCollectTime");
        AddNotify("PetEquipped");
        AddNotify("PetUnEquipped");
        AddNotify("GudieStart");
        AddNotify("CountryUpgradeFinish");
        AddNotify("CountryUnlock");
        AddNotify("CountryUnlockFinish");

    }

    public override void HandleNotification(INotification notification)
    {
        switch (notification.Name)
        {
            case Notify.Notify_RefreshUI:
                // The body must be a boxed int country id; any other type makes the unboxing cast
                // throw.
                RefreshUI((int)notification.Body);
                break;
            case "CountryUnlock":
                // The panel stays hidden for the whole unlock or upgrade and comes back on the
                // matching finish notification.
                Show(false);
                break;
            case "CountryUpgrade":
                // Refreshes before hiding so the data is already current when CountryUpgradeFinish
                // shows the panel again.
                RefreshUpgrade();
                Show(false);
                break;
            case "CountryUpgradeFinish":
                Show(true);
                break;
            case "CountryUnlockFinish":
                // After an unlock the country has a Country record, so redrawing the cottage's
                // current scene switches the panel to the unlocked view.
                RefreshUI(ProxyManager.cottageProxy.curScense);
                Show(true);
                break;
            case "PetUnlocked":
                RefreshUpgrade();
                break;
            case "GoldCollect":
                // A gold change redraws only the bar and gold label; a time tick (the case below)
                // redraws only the countdown.
                RefreshCollect(false, true);
                break;
            case "GoldCollectTime":
                RefreshCollect(true, false);
                break;
            case "PetEquipped":
                RefreshUpgrade();
                break;
            case "PetUnEquipped":
                RefreshUpgrade();
                break;
            case "GudieStart":
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Toggles the panel root. Hiding also destroys a running equip effect so it does not outlive
    /// the panel.
    /// </summary>
    void Show(bool isshow)
    {
        getUI.obj_ui.SetActive(isshow);

        if (!isshow && equippedEffect != null)
        {
            equippedEffect.GetComponent<AutoHide>().DestroyParticle();
            equippedEffect = null;
        }
    }

    /// <summary>
    /// btime redraws the collection countdown and bgold redraws the fill bar and gold label. Both
    /// read the live Country, and nothing is drawn while the country is still locked (null).
    /// </summary>
    void RefreshCollect(bool btime, bool bgold)
    {
        UNetPkg.ScenesTemplate template = ProxyManager.scenesTemplateProxy.GetTemplateById(mcountryId);
        Country country = ProxyManager.cottageProxy.cottage.GetCountry(mcountryId);

        if (country != null)
        {
            if (btime)
            {
                if (country.collectTimeLeft <= 0)
                {
                    getUI.lb_collecttime.text = Utility.GetString(166);
                }
                else
                {
                    // collectTimeLeft is divided by 1000 before being formatted as hours, minutes
                    // and seconds. For example, 3723000 becomes 3723 seconds, which is 1 h 2 m 3
                    // s.
                    getUI.lb_collecttime.formatText(Utility.ParseTimeSeconds(country.collectTimeLeft / 1000,
                        Utility.TIME_FMT.SHOW_HMS_ALIGN));
                }
            }

            if (bgold)
            {
                // The float cast makes this a fractional division, so 250 of 1000 gives 0.25 as
                // the bar fill.
                getUI.prograss_time.value = (float)country.GoldCollect / country.GoldMax;
                getUI.lb_collectgod.formatText(country.GoldCollect, country.GoldMax);
            }
        }
    }

    /// <summary>
    /// Entry point for a redraw. It records the country id, toggles the locked and unlocked widget
    /// groups according to whether the cottage has a Country for it yet, and then fills the
    /// matching half.
    /// </summary>
    void RefreshUI(int countryId)
    {
        UICountry ui = getUI;
        mcountryId = countryId;
        UNetPkg.ScenesTemplate template = ProxyManager.scenesTemplateProxy.GetTemplateById(mcountryId);
        // A null Country means this country has not been unlocked.
        Country country = ProxyManager.cottageProxy.cottage.GetCountry(countryId);

        ui.lb_countryName.text = Utility.GetString(template.scene_name);
        ui.obj_lock.SetActive(country == null);
        ui.obj_unlock.SetActive(country != null);
        ui.obj_cliplock.SetActive(country == null);
        ui.btn_unlock.gameObject.SetActive(country == null);
        ui.lb_unlockNeed.gameObject.SetActive(country == null);
        ui.obj_lock.SetActive(country == null);
        ui.lb_unlocktitle.gameObject.SetActive(country == null);
        ui.btn_upgrade.gameObject.SetActive(country != null);
        ui.lb_level.gameObject.SetActive(country != null);

        ui.sp_country.spriteName = template.scene_icon;
        if (country == null)
        {
            RefreshUnlock(template);
        }
        else
        {
            RefreshUpgrade();
        }
    }

    /// <summary>
    /// Builds the locked view. Whether the previous country is already unlocked decides two things:
    /// whether this one can be bought now, and whether the title names the country to unlock first.
    /// </summary>
    void RefreshUnlock(UNetPkg.ScenesTemplate template)
    {
        UICountry ui = getUI;
        // The prerequisite country is the template whose id is one lower.
        UNetPkg.ScenesTemplate pre = ProxyManager.scenesTemplateProxy.GetTemplateById(template.id - 1);

        if (ProxyManager.cottageProxy.cottage.GetCountry(pre.id) != null)
        {
            // The cost text is the unlock cost followed by the gem marker, inserted into the title
            // string.
            ui.lb_unlocktitle.text = string.Format(Utility.GetString(157), ProxyManager.cottageProxy.GetUnlockCost(template.id)
                                                                                + ConstDefine.DYNAMIC_GEM);
        }
        else
        {
            ui.lb_unlocktitle.text = string.Format(Utility.GetString(442), ProxyManager.cottageProxy.GetUnlockCost(template.id) 
                                                                        + ConstDefine.DYNAMIC_GEM, Utility.GetString(pre.scene_name));
        }

        Country country = ProxyManager.cottageProxy.cottage.GetCountry(mcountryId);
        // unlock_reward holds one ';' segment per level, and each segment is a ',' list of
        // itemid:count pairs. Segment 0 is the unlock reward, so "5:100,9:20;..." gives item 5
        // ×100 and item 9 ×20.
        string[] rewardsrc = template.unlock_reward.Split(';');
        //解析解锁城市的奖励
        string[] rewards = rewardsrc[0].Split(',');

        for (int i = 0; i < rewards.Length; ++i)
        {
            string itemstr = rewards[i];
            // Each entry is split at its first ':'. If an entry has no ':', IndexOf returns -1 and
            // Substring throws.
            int itemid = int.Parse(itemstr.Substring(0, itemstr.IndexOf(":")));
            int itemcount = int.Parse(itemstr.Substring(itemstr.IndexOf(":") + 1));

            //查找构建item模版
            if(i<itemrewards.Count)
            {
                itemrewards[i].InitBagItemplate(itemid, itemcount);
                itemrewards[i].gameObject.SetActive(true);
            }
            else
            {
                // The pool is too short, so obj_rewarditem is cloned under the reward table and
                // the table is flagged to lay out its children again.
                UIItem uiitem = UnityUtil.CreateObject<UIItem>(getUI.obj_rewarditem, getUI.table_itereward.transform, true);
                uiitem.gameObject.SetActive(true);
                uiitem.InitBagItemplate(itemid, itemcount);
                itemrewards.Add(uiitem);
                getUI.table_itereward.repositionNow = true;
            }
        }
        
        // Hides pooled widgets beyond this reward count, so leftovers from a country with more
        // rewards do not show.
        for (int i = rewards.Length; i < itemrewards.Count; ++i)
        {
            itemrewards[i].gameObject.SetActive(false);
        }

        ui.obj_max.SetActive(false);

        // Capacity and speed are per-level comma lists, and index 0 is what the country yields
        // right after unlocking.
        string[] cap = template.gold_capacity.Split(',');
        string[] speed = template.gold_collect_speed.Split(',');
        ui.lb_unlockCapacity.formatText(cap[0]);
        ui.lb_unlockSpeed.formatText(speed[0]);

        // If the prerequisite is unlocked, the price and unlock button are shown, with
        // obj_unlockReady lit only when the player has enough gems. Otherwise the country stays
        // clipped and the unlock controls are hidden.
        if(ProxyManager.cottageProxy.cottage.GetCountry(pre.id) != null)
        {
            getUI.sp_country.red = 0;
            getUI.obj_cliplock.SetActive(false);

            getUI.lb_unlockNeed.gameObject.SetActive(true);
            getUI.lb_unlockNeed.formatText(template.unlock_level + " " + ConstDefine.DYNAMIC_GEM);

            getUI.btn_unlock.gameObject.SetActive(true);
            getUI.obj_unlockReady.gameObject.SetActive(ProxyManager.playerProxy.HasEnoughGem(template.unlock_level,false));

        }
        else
        {
            getUI.sp_country.red = 0;
            getUI.obj_cliplock.SetActive(true);
            getUI.lb_unlockNeed.gameObject.SetActive(false);
            getUI.btn_unlock.gameObject.SetActive(false);
        }

    }

    /// <summary>
    /// Fills the unlocked view from the live Country and its template, and does nothing while the
    /// country is locked. It is also called directly on upgrade and pet notifications.
    /// </summary>
    public void RefreshUpgrade()
    {
        getUI.sp_country.red = 1;
        UICountry ui = getUI;
        UNetPkg.ScenesTemplate template = ProxyManager.scenesTemplateProxy.GetTemplateById(mcountryId);
        Country country = ProxyManager.cottageProxy.cottage.GetCountry(mcountryId);

        if (country != null)
        {
            // level is zero-based while the label shows level + 1, so the check uses the displayed
            // level. With decoration_unlock 3, a country at level 1 (shown as 2) is still locked.
            if (country.level + 1 < template.decoration_unlock)
            {
                ui.obj_decorationlock.SetActive(true);
                ui.lb_decorationlock.formatText(template.decoration_unlock);
                decorationlock = true;
            }
            else
            {
                ui.obj_decorationlock.SetActive(false);
                decorationlock = false;
            }

            // At max level the level label is blanked and the max badge is shown instead.
            if (country.GetMaxLevel())
            {
                ui.lb_level.formatText("       ");
                ui.obj_max.SetActive(true);
            }
            else
            {
                ui.lb_level.formatText(country.level + 1);
                ui.obj_max.SetActive(false);
            }
            
            // The country's pet is shown as a black silhouette with a plain border until it is
            // unlocked. After that, its name, cost, skill, equip button and border reflect its
            // equip state.
            BasicPet pet = ProxyManager.petProxy.FindPet(template.unlock_pet);
            ui.obj_petlock.SetActive(!pet.HasUnlocked());
            ui.obj_petunlock.SetActive(pet.HasUnlocked());
            UNetPkg.PetTemplate petmodel = ProxyManager.petTemplateProxy.GetTemplateById(template.unlock_pet);
            ui.sp_pet.spriteName = petmodel.icon;
            if (!pet.HasUnlocked())
            {
                ui.sp_pet.color = Color.black;
                ui.sp_petborder.spriteName = "pet_bg";
                
            }
            else
            {
                ui.sp_pet.color = Color.white;
                ui.lb_petname.text = Utility.GetString(petmodel.name);
                ui.lb_petcost.formatText(pet.SkillPrice);
                ui.lb_petskill.formatText(Utility.GetString(petmodel.des));
                ui.btn_equip.gameObject.SetActive(pet.IsOnState(PET_STATE.UNEQUIP));
                ui.obj_equipped.SetActive(pet.IsOnState(PET_STATE.EQUIP));
                ui.sp_petborder.spriteName = pet.IsOnState(PET_STATE.EQUIP)?"pet_bg2":"pet_bg";
            }
            ui.sp_petborder.MakePixelPerfect();
            // Both the sprite and the button's normalSprite are set, since the button restores
            // normalSprite when its state changes.
            ui.btn_upgrade.GetComponent<UISprite>().spriteName = country.GetMaxLevel() ? "info" : "upgrade";
            ui.btn_upgrade.normalSprite = country.GetMaxLevel() ? "info" : "upgrade";
            // Finishes with a full gold redraw so the countdown and bar match the country just
            // drawn.
            RefreshCollect(true, true);
        }
    }

    void OnClose()
    {
        UIPanelManager.Instance.CloseUI(getUI.GetUIName());
    }

    void OnCollect()
    {
        // CollectGold reports success. On success the collectGold widget is tagged with item id 9
        // and handed to the pop center; on failure a message is shown.
        if(ProxyManager.cottageProxy.cottage.CollectGold(mcountryId))
        {
            getUI.collectGold.mitemid = 9;
            List<UIItem> uilist = new List<UIItem>();
            uilist.Add(getUI.collectGold);
            UIPopCenter.Instance.CollectPopItem(uilist);
        }
        else
        {
            Utility.PopConfirm(Utility.GetString(198), string.Empty);
        }        
    }

    void OnDecoration()
    {
        // Reads the flag cached by the last RefreshUpgrade.
        if (decorationlock)
        {
            UNetPkg.ScenesTemplate template = ProxyManager.scenesTemplateProxy.GetTemplateById(mcountryId);
            Utility.PopConfirm(string.Format(Utility.GetString(174), template.decoration_unlock), string.Empty);
        }
        else
        {
            // The panel is opened before its refresh notification is sent, so it is up when the
            // refresh arrives.
            UIPanelManager.Instance.OpenUI("UIDecoration");

            GameManager.GetSingleton().SendNotification("UIDecoration_RefreshUI");
        }
    }

    void OnUpgrade()
    {
        // If the upgrade tutorial is waiting on step 2, it is advanced before the upgrade panel
        // opens.
        if (ProxyManager.guideDataProxy.GuideAvaliable && ProxyManager.guideDataProxy.IsExecuteGuideInfo(GuideType.ScenseUpgrade, GuideStep.Step2))
        {
            //跳转下一个引导步骤
            GuideChecker.GuideStepChecker(GuideType.ScenseUpgrade, GuideStep.Step2);
        }

        UIPanelManager.Instance.OpenUI("UICountryUpgrade");

        // Passes the current country id to the upgrade panel.
        GameManager.GetSingleton().SendNotification(UICountryUpgradeMediator.Notify.Notify_RefreshUI, mcountryId);
    }

    void OnCountryUpgrade()
    {
        if (ProxyManager.cottageProxy.cottage.GetCountry(mcountryId).GetMaxLevel())
        {
            return;
        }

        ProxyManager.cottageProxy.UpgradeCountry(mcountryId);

    }

    void OnPetDetail()
    {
        UNetPkg.ScenesTemplate template = ProxyManager.scenesTemplateProxy.GetTemplateById(mcountryId);
        UNetPkg.PetTemplate pet = ProxyManager.petTemplateProxy.GetTemplateById(template.unlock_pet);
        Country country = ProxyManager.cottageProxy.cottage.GetCountry(mcountryId);

        // Pet details open only once the displayed level (level + 1) reaches the pet's unlock_val.
        // For example, unlock_val 4 needs level 3.
        if (country.level + 1 < pet.unlock_val)
        {
            Utility.PopConfirm(Utility.GetString(445), string.Empty);
        }
        else
        {
            UIPanelManager.Instance.OpenUI("UIPetDetail");
            GameManager.GetSingleton().SendNotification("UIPetDetail_RefreshUI", template.unlock_pet);
        }
    }

    public override void OnRemove()
    {
        itemrewards.Clear();
        itemrewards = null;
    }

    /// <summary>
    /// Equips this country's pet and plays an effect on its sprite. The stored reference lets
    /// Show(false) destroy the effect early.
    /// </summary>
    void OnEquip()
    {
        AudioManager.Instance.PlayWavByName(SoundDefine.PETEQUIP);
        UNetPkg.ScenesTemplate template = ProxyManager.scenesTemplateProxy.GetTemplateById(mcountryId);
        ProxyManager.petProxy.EquipPet(template.unlock_pet);

        GameObject equipedeffect = Utility.CreateParticleEffect(ParticleDefine.PETEQUIP_EFFECT, getUI.sp_pet.transform, false);
        equipedeffect.GetComponent<UIParticles>().parentWiget = getUI.sp_pet;
        equipedeffect.GetComponent<UIParticles>().isForward = true;
        // cbdelay is set to the effect's lifetime so that EquipOver runs when the effect ends.
        equipedeffect.GetComponent<AutoHide>().cbdelay = equipedeffect.GetComponent<AutoHide>().time;
        equipedeffect.GetComponent<AutoHide>().callback = EquipOver;
        equippedEffect = equipedeffect;
    }

    void EquipOver()
    {
        equippedEffect = null;
    }

    void OnUnEquip()
    {
        UNetPkg.ScenesTemplate template = ProxyManager.scenesTemplateProxy.GetTemplateById(mcountryId);
        BasicPet pet = ProxyManager.petProxy.FindPet(template.unlock_pet);

        pet.UnEquip();
    }

    /// <summary>
    /// Ignores the click if the country is already unlocked. Otherwise it checks gems, then unlocks
    /// the cottage's current scene (curScense) and plays the map unlock effect.
    /// </summary>
    void OnBtnUnlock()
    {
        UNetPkg.ScenesTemplate template = ProxyManager.scenesTemplateProxy.GetTemplateById(mcountryId);
        Country country = ProxyManager.cottageProxy.cottage.GetCountry(template.id);
        if (country != null)
        {
            return;
        }
        if (!ProxyManager.playerProxy.HasEnoughGem(template.unlock_level))
        {
            Utility.PopConfirm(Utility.GetString(441), string.Empty);
        }
        else
        {
            ProxyManager.cottageProxy.UnlockScense(ProxyManager.cottageProxy.curScense);
            // The effect is told whether this panel is currently open.
            MapManager.Instance.ShowUnlockEffect(UIPanelManager.Instance.IsUIOpened(typeof(UICountry).FullName));
        }
    }
}
