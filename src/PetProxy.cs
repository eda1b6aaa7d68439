/*
 * Owns the player's pet collection and its equip, unlock and skill point state, looking pets up by
 * id in pet.pets. LoadData or RecoverFromNet must set pet before any other call. EquipPet unequips
 * the currently equipped pet before it equips another. Unlocks and skill point changes open UI or
 * send GameManager notifications. The collection is saved through the binary serializer locally
 * and as a hex stream for the server.
 */
using PureMVC.Patterns;
using System.Collections.Generic;
using UnityEngine;

public class PetProxy : Proxy, IDataSyncable
{
    public Data.Pet pet;

    public PetProxy():base("PetProxy")
    {
    }
    public override void Reset()
    {
        
    }

    public BasicPet NewPet(int petId)
    {
        // Returns an existing pet with this id instead of adding a second one.
        BasicPet target = pet.pets.Find(x => x.petId == petId);
        if (target != null)
            return target;
        target = new BasicPet(petId);
        pet.pets.Add(target);
        return target;

    }

    public bool AutoEquip()
    {
        // True only when no pet is in the EQUIP state.
        bool result = true;
        for (int i = 0; i < pet.pets.Count; i++)
        {
            if (pet.pets[i].status == PET_STATE.EQUIP)
            {
                result = false;
                break;
            }
        }
        return result;
    }

    public void UnlockPet(int petId)
    {
        BasicPet target = FindPet(petId);
        // Unknown or already unlocked pets are ignored, so the unlock panel opens only on a real
        // unlock.
        if (target == null || target.HasUnlocked())
            return;
        target.Unlock();
        UIPanelManager.Instance.OpenUI("UIPetUnlock");
        GameManager.GetSingleton().SendNotification("UIPetUnlock_RefreshUI", petId);
    }

    public BasicPet FindPet(int petId)
    {
        return pet.pets.Find(x => x.petId == petId);
    }

    public BasicPet FindEquipped()
    {
        return pet.pets.Find(x => x.status == PET_STATE.EQUIP);
    }

    public void EquipPet(int petId)
    {
        BasicPet equiped = FindEquipped();
        BasicPet target = FindPet(petId);
        // Equipping the already equipped pet does nothing; an unknown petId still unequips the
        // current pet and leaves none equipped.
        if(equiped != null && target != null && equiped == target)
        {
            return;
        }
        if(equiped != null)
        {
            equiped.UnEquip();
        }
        if(target != null)
        {
            target.Equip();
        }
    }

    public void UnEquipPet()
    {
        BasicPet target = FindEquipped();
        if(target != null)
        {
            target.UnEquip();
        }
    }

    public void AddPetSkill(int petid, int use)
    {
        // petid must exist, because FindPet returns null otherwise and this line throws.
        FindPet(petid).skillPoints += use;
        GameManager.GetSingleton().SendNotification("PetSkillGet", petid);
    }

    public void RemovePetSkill(int petid, int use)
    {
        FindPet(petid).skillPoints -= use;
        GameManager.GetSingleton().SendNotification("PetSkillUse", petid);
    }

    public void SaveData()
    {
        string result = string.Empty;
        BinarySerializeFactory.GetSerilizer().Serialize(pet, ref result);
        PlayerPrefs.SetString(PlayerPrefDefine.PET, result);
    }

    public void LoadData()
    {
        string data = PlayerPrefs.GetString(PlayerPrefDefine.PET);
        Data.Pet _pet = null;
        if (string.IsNullOrEmpty(data))
        {
            // A new player starts with an empty, non-null pet list.
            _pet = new Data.Pet();
            _pet.pets = new List<BasicPet>();
            pet = _pet;
        }
        else
        {
            _pet = BinarySerializeFactory.GetSerilizer().Deserialize<Data.Pet>(data);
            pet = _pet;
        }
    }

    public void ShowPetUnlock()
    {
        // Shows only the first pet with bJustUnlock and clears its flag; other such pets wait for
        // later calls.
        for (int i = 0; i < pet.pets.Count; i++)
        {
            if (pet.pets[i].bJustUnlock)
            {
                UIPanelManager.Instance.OpenUI("UIPetUnlock");
                GameManager.GetSingleton().SendNotification("UIPetUnlock_RefreshUI", pet.pets[i].petId);
                pet.pets[i].bJustUnlock = false;
                break;
            }
        }
    }

    public void EndPetSkill()
    {
        BasicPet target = FindEquipped();
        if (target != null)
        {
            target.EndSkill();
        }
    }

    public string NetSaveData()
    {
        string result = string.Empty;
        pet.ToDataSteam(ref result);
        return result;
    }

    public void RecoverFromNet(string data)
    {
        Data.Pet _pet = null;
        _pet = new Data.Pet();
        // Replaces pet with a new object read from the hex stream.
        _pet.ToStruct(Utility.ToHexBytes(data));
        pet = _pet;
    }
}
