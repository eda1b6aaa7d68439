/*
 * Models a pet that players unlock, equip and use for a skill that lasts a number of rounds in a
 * level, and stores its lasting state as bytes. The pet's numbers come from its template, which is
 * looked up by petId through the template proxy each time they are needed. Work reads the
 * template's round count and skill list and starts the skill, which subscribes UpdateSkill to the
 * level's roundOver event. ExecSkill then applies the effect, usually by setting a level flag, and
 * EndSkill clears that same flag once the rounds run out. State changes are announced through
 * GameManager notifications so other code can react.
 */
#define RELEASE
using System;
using UnityEngine;
using FairyGUI;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;


/// <summary>
/// Values are written as ints by ToDataSteamWriter, so LOCK=0, UNEQUIP=1 and EQUIP=2 must keep this
/// order for stored data to read back correctly.
/// </summary>
public enum PET_STATE
{
    LOCK,
    UNEQUIP,
    EQUIP,
}

[Serializable]
public class BasicPet
{
    public int petId;
    public PET_STATE status;
    public int skillPoints;
    /// <summary>
    /// Read by SkillPrice; it is not part of the byte stream, so it must be assigned after loading.
    /// </summary>
    [NonSerialized]
    public Country country;
    /// <summary>
    /// Set by ProcessPetSkill; ExecSkill and EndSkill both switch on it, so they act on the same
    /// skill.
    /// </summary>
    [NonSerialized]
    private int mSkillId;
    [NonSerialized]
    public bool bJustUnlock;

    [NonSerialized]
    public int skillRound;
    [NonSerialized]
    public int skillValue;

    [NonSerialized]
    public bool isSkillActivate;

    /// <summary>
    /// Leaves every field at its default; ToStruct or ToStructReader can then fill the stored ones.
    /// </summary>
    public BasicPet()
    {
    }

    public BasicPet(int _petId)
    {
        petId = _petId;
        // A new pet starts locked, with skillPoints taken from the template's free_use value.
        status = PET_STATE.LOCK;
        UNetPkg.PetTemplate template = ProxyManager.petTemplateProxy.GetTemplateById( petId );
        skillPoints = template.free_use;
    }

	public int SkillPrice
	{
		get
		{
			// A zero or negative reduction counts as no discount and is written back to the
			// country as 100, so reading this price can change the country's value.
			if ( country.petPriceReduce <= 0 )
			{
				country.petPriceReduce = 100;
			}
			UNetPkg.PetTemplate template = ProxyManager.petTemplateProxy.GetTemplateById( petId );
			// Integer percent with truncation: a price of 45 at 80 gives 45*80/100 = 36.
			return template.price * country.petPriceReduce / 100;
		}
	}

    public virtual void Work()
    {
        UNetPkg.PetTemplate template = ProxyManager.petTemplateProxy.GetTemplateById( petId );
		// For skill id 22 in a time-limited level the template's rounds are scaled by 30/5, for
		// example 3 rounds become 3*30/5 = 18.
		if ( int.Parse ( template.skill_id ) == 22 && LevelManager.Instance.limitType == LevelManager.LIMIT.TIME )
		{
			skillRound = template.skill_round * 30 / 5;
		}
		else
		{
			skillRound = template.skill_round;
		}
		skillValue = template.skill_value;
        // skill_id may hold several entries separated by commas; empty entries, such as one left
        // by a trailing comma, are skipped.
        string[] skills = template.skill_id.Split( ',' );
        for ( int i = 0; i < skills.Length; ++i )
        {
            if ( string.IsNullOrEmpty( skills[i] ) ) continue;
            ProcessPetSkill( skills[i] );
        }
    }

    void ProcessPetSkill(string skill)
    {
        int skillId = 0;
        int skillObj = 0;
        // An entry is either a bare id or "id:value", so "7:3" gives skillId 7 and skillObj 3; a
        // colon at position 0 is not taken as a separator.
        if ( skill .IndexOf( ":" ) > 0 )
		{
			skillId = int .Parse( skill.Substring( 0, skill.IndexOf( ":" ) ) );
			skillObj = int.Parse( skill.Substring( skill.IndexOf( ":" ) + 1 ) );
		}
		else
		{
			skillId = int .Parse( skill );
		}

		// Each entry overwrites mSkillId, so with several entries ExecSkill and EndSkill see the
		// last one, while StartSkill only acts on the first because the skill is then already
		// active.
		mSkillId = skillId;
		StartSkill();
		// One analytics event is sent per skill entry, tagged with the pet id and the cottage
		// proxy's current value.
		AnalyticsManager.Instance.NewDesignEvent ("GetPetSkillUse:" + petId.ToString () + ":" + ProxyManager.cottageProxy.Current);
    }

    public void Unlock()
    {
        bJustUnlock = true;
        status = PET_STATE.UNEQUIP;
        GameManager.GetSingleton().SendNotification( "PetUnlocked", petId );
        // The pet proxy decides whether to equip at once; otherwise the pet stays unequipped.
        if ( ProxyManager.petProxy.AutoEquip() )
        {
            Equip();
        }

    }

    public void UnEquip()
    {
        status = PET_STATE.UNEQUIP;
        GameManager.GetSingleton().SendNotification( "PetUnEquipped", petId );
    }

    public void Equip()
    {
        status = PET_STATE.EQUIP;
        GameManager.GetSingleton().SendNotification( "PetEquipped", petId );
    }

    public bool IsOnState(PET_STATE _status)
    {
        return status == _status;
    }

	/// <summary>
	/// LOCK is the only state that counts as not unlocked.
	/// </summary>
	public bool HasUnlocked()
	{
		return status == PET_STATE.EQUIP ||
				status == PET_STATE.UNEQUIP; 
	}

	void StartSkill()
	{
		// Returning early keeps UpdateSkill from being subscribed twice, which would count down
		// two rounds per round.
		if ( isSkillActivate ) return;
		isSkillActivate = true;
		LevelManager.Instance.roundOver += UpdateSkill;
		GameManager.GetSingleton().SendNotification("PetSkillStart");
		GameManager.GetSingleton().SendNotification("UIGameBar_RefreshSkillRound");
	}

	public void EndSkill()
	{
		if ( !isSkillActivate ) return;
		isSkillActivate = false;
		// Unsubscribing stops further countdown calls for this pet.
		LevelManager.Instance.roundOver -= UpdateSkill;
		// Each case removes the flag that the matching ExecSkill case set; skills with a one-time
		// effect have no case here.
		switch ( (PET_SKILL)mSkillId )
		{
		case PET_SKILL.BOMB_WITH_COMMON_DESTROY:
			LevelManager.Instance.RemoveFlag( 1 );
			break;
		case PET_SKILL.INCREASE_ADVANCED_RATE:
			ProxyManager.bagProxy.highAdvanceLotteryRate = false;
			break;
		case PET_SKILL.INCREASE_POWER_GATHER:
			LevelManager.Instance.RemoveFlag( 2 );
			break;
		case PET_SKILL.MORE_GOLD_EXPLODE:
			LevelManager.Instance.RemoveFlag( 4 );
			break;
		case PET_SKILL.TRANSFER_TWICE:
			LevelManager.Instance.RemoveFlag( 8 );
			break;
		case PET_SKILL.ADD_STEP_DROP:
			LevelManager.Instance.RemoveFlag( 32 );
			break;
		case PET_SKILL.ADD_EXPLODE_RANGE:
			LevelManager.Instance.RemoveFlag( 16 );
			break;
		case PET_SKILL.STOP_STEP:
			LevelManager.Instance.RemoveFlag( SquareMask.TIMECHANGE );
			break;
		case PET_SKILL.COMMON_ELIMATE_BOMB:
			LevelManager.Instance.RemoveFlag( 1024 );
			break;
		case PET_SKILL.GENERATE_HIGHER_BOMB:
			LevelManager.Instance.RemoveFlag( 256 );
			break;
		case PET_SKILL.COMMON_ELIMATE_RAINBOW:
			LevelManager.Instance.RemoveFlag( 2048 );
			break;
		case PET_SKILL.REDUCE_COLOR_DROP:
			LevelManager.Instance.RemoveFlag( 512 );
			break;
		case PET_SKILL.CONTINUS_ELIMATE_RAINBOW:
			LevelManager.Instance.RemoveFlag( ItemMask.PET_RAINBOWFLY );
			break;
		}
		GameManager.GetSingleton().SendNotification("PetSkillEnd");
	}

	public void UpdateSkill()
	{
		skillRound--;
		GameManager.GetSingleton().SendNotification("UIGameBar_RefreshSkillRound");
		// The skill ends only when the count reaches exactly zero.
		if ( skillRound == 0 )
		{
			EndSkill();
		}
	}

    /// <summary>
    /// Applies the effect for mSkillId, so Work must have run first to set it.
    /// </summary>
    public void ExecSkill()
    {
        switch ( ( PET_SKILL )mSkillId )
        {
            case PET_SKILL.ADD_STEP:
                LevelManager.Instance.AddLimit();
                break;
            case PET_SKILL.BOMB_WITH_COMMON_DESTROY:
                LevelManager.Instance.SetFlag( 1 );
                break;
            case PET_SKILL.DECREASE_MULTIPLE_BOX:
                LevelManager.Instance.DestroyALLBlock( SquareTypes.SOLIDBLOCK, true, false );
                break;
            case PET_SKILL.DECREASE_MULTIPLE_CHAIN:
                {
                    LevelManager.Instance.DestroyALLBlock( SquareTypes.DOUBLEWIREBLOCK, false, true );
                    LevelManager.Instance.DestroyALLBlock( SquareTypes.WIREBLOCK, false, true );
                    break;
                }
            case PET_SKILL.DECREASE_MULTIPLE_GRASS:
                {
                    LevelManager.Instance.DestroyALLBlock( SquareTypes.BLOCK, false, false );
                    break;
                }
            case PET_SKILL.DECREASE_MULTIPLE_ICE:
                {
                    LevelManager.Instance.DestroyALLBlock( SquareTypes.ICE_BLOCK1, false, true );
                    break;
                }
            case PET_SKILL.DESTROY_COLOR:
                // Blocking the game hands control to the color-destroy sub-state, and the check at
                // the end then leaves the skill running.
                LevelManager.Instance.gameStatus = GameState.BlockedGame;
                LevelManager.Instance.subGameStatus = SubGameState.DestroyColor;
                break;
            case PET_SKILL.INCREASE_ADVANCED_RATE:
                ProxyManager.bagProxy.highAdvanceLotteryRate = true;
                break;
            case PET_SKILL.INCREASE_POWER_GATHER:
                LevelManager.Instance.SetFlag( 2 );
                break;
            case PET_SKILL.MORE_GOLD_EXPLODE:
                LevelManager.Instance.SetFlag( 4 );
                break;
            case PET_SKILL.REDUCE_LOTTERY_TIME:
				{
					GameManager.GetSingleton().SendNotification("UIGameBar_PetReduceLottery");
                    // Passes 60*60*1000 = 3,600,000 to the bag proxy.
                    ProxyManager.bagProxy.ReduceLotteryTime(60 * 60 * 1000);
                    break;
				}
            case PET_SKILL.TRANSFER_TWICE:
                {
                    LevelManager.Instance.SetFlag( 8 );
                    break;
                }
            case PET_SKILL.HIDDEN_REMIDER:
                {
                    LevelManager.Instance.GotoHiddenReminder();
                    break;
                }
			case PET_SKILL.ADD_STEP_DROP:
				{
					LevelManager.Instance.SetFlag( 32 );
					break;
				}
			case PET_SKILL.ADD_EXPLODE_RANGE:
				{
					LevelManager.Instance.SetFlag( 16 );
					break;
				}
			case PET_SKILL.ALL_BLOCK_REDUCE:
				{
					LevelManager.Instance.DestroyALLBlock( SquareTypes.NONE, false, false );
					break;
				}
			case PET_SKILL.BOMB_TO_STEP:
				{
					LevelManager.Instance.ChangeBombToStep();
					break;
				}
			case PET_SKILL.UPGRADE_BOMB:
				{
					LevelManager.Instance.UpgradeBomb();
					break;
				}
			case PET_SKILL.STOP_STEP:
				{
					LevelManager.Instance.SetFlag( SquareMask.TIMECHANGE );
					break;
				}
			case PET_SKILL.COMMON_ELIMATE_BOMB:
				{
					LevelManager.Instance.SetFlag( 1024 );
					break;
				}
			case PET_SKILL.GENERATE_HIGHER_BOMB:
				{
					LevelManager.Instance.SetFlag( 256 );
					break;
				}
			case PET_SKILL.COMMON_ELIMATE_RAINBOW:
				{
					LevelManager.Instance.SetFlag( 2048 );
					break;
				}
			case PET_SKILL.ELIMATE_LEAST_TO_RAINBOW:
				{
					LevelManager.Instance.DestroyLeast();
					break;
				}
			case PET_SKILL.REDUCE_COLOR_DROP:
				{
					LevelManager.Instance.SetFlag( 512 );
					break;
				}
			case PET_SKILL.CONTINUS_ELIMATE_RAINBOW:
				{
					LevelManager.Instance.SetFlag( ItemMask.PET_RAINBOWFLY );
					break;
				}
        }
        // A skill with no rounds left ends right after its effect, unless the game was blocked, as
        // DESTROY_COLOR does.
        if ( LevelManager.Instance.gameStatus != GameState.BlockedGame && skillRound <= 0 )
		{
			EndSkill();
		}
    }

    /// <summary>
    /// Returns the length of the written buffer; the writer is disposed only after its buffer has
    /// been taken.
    /// </summary>
    public int ToDataSteam(out byte[] result)
    {
        LanraRel.ByteStreamWriter bs = new LanraRel.ByteStreamWriter();
        ToDataSteamWriter(ref bs);
        result = bs.GetBuffer();
        bs.Dispose();
        return result.Length;
    }

    public void ToStruct(byte[] data)
    {
        LanraRel.ByteStreamReader bs = new LanraRel.ByteStreamReader(data);
        ToStructReader(ref bs);
        bs.Dispose();
    }

    /// <summary>
    /// Writes exactly three ints in the order petId, status, skillPoints; fields marked
    /// NonSerialized are left out.
    /// </summary>
    public void ToDataSteamWriter(ref LanraRel.ByteStreamWriter bsw)
    {
        bsw.WriteInt(petId);
        bsw.WriteInt((int)status);
        bsw.WriteInt(skillPoints);
    }

    /// <summary>
    /// Must read in the same order that ToDataSteamWriter writes; the stored int is cast straight
    /// back to PET_STATE.
    /// </summary>
    public void ToStructReader(ref LanraRel.ByteStreamReader bsr)
    {
        petId = bsr.ReadInt();
        status = (PET_STATE)bsr.ReadInt();
        skillPoints = bsr.ReadInt();
    }
}
