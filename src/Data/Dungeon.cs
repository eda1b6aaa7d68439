/*
 * Tracks the unlocked dungeon, the index of its current challenge, tries left and whether the
 * finish reward was taken, saved as four fields in that order. UnlockDungeon pays the template's
 * gem price and resets progress. DungeonPass advances the index, and GetCurrentChallenge maps it
 * onto the template's dungeon_level list.
 */
#define RELEASE
using System;
using UnityEngine;
using FairyGUI;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;


namespace Data
{
    [Serializable]
    public class Dungeon
    {
        public int curDungeon;
        public int curChallenge;
		public int chanceLeft;
		public bool getreward;

        public Dungeon()
        {
            curDungeon = 0;
            curChallenge = 0;
			// Two tries before any dungeon is unlocked; unlocking replaces this with the
			// template's free_times.
			chanceLeft = 2;
			getreward = false;
        }
        public void ToDataSteam( ref string result )
        {
            LanraRel.ByteStreamWriter bs = new LanraRel.ByteStreamWriter();
            ToDataSteamWriter( ref bs );
            result = Utility.ToHexString( bs.GetBuffer() );
            bs.Dispose();
        }

        public void ToStruct( byte[] data )
        {
            LanraRel.ByteStreamReader bs = new LanraRel.ByteStreamReader( data );
            ToStructReader( ref bs );
            bs.Dispose();
        }

        public void ToDataSteamWriter( ref LanraRel.ByteStreamWriter bsw )
        {
            bsw.WriteInt( curDungeon );
            bsw.WriteInt( curChallenge );
			bsw.WriteInt( chanceLeft );
			bsw.WriteBool( getreward );
        }

        public void ToStructReader( ref LanraRel.ByteStreamReader bsr )
        {
            curDungeon = bsr.ReadInt();
            curChallenge = bsr.ReadInt();
			chanceLeft = bsr.ReadInt();
			getreward = bsr.ReadBool();
        }

		public void GetReward(int id)
		{
			UNetPkg.DungeonTemplate template = ProxyManager.dungeonTemplateProxy.GetTemplateById(id);
			ProxyManager.playerProxy.GetReward(template.finish_reward, true);
			getreward = true;
			GameManager.GetSingleton ().SendNotification ("DungeonRewardGet");
		}

		public void DungeonPass()
		{
			// No upper bound here; GetCurrentChallenge indexes with this value.
			curChallenge++;
		}

		public bool UnlockDungeon(int id)
		{
			UNetPkg.DungeonTemplate template = ProxyManager.dungeonTemplateProxy.GetTemplateById(id);
			// The gem check comes before any change, so a failed unlock leaves state untouched.
			if (ProxyManager.playerProxy.HasEnoughGem (template.unlock_gem, true) == false) {
				return false;
			}
			ProxyManager.playerProxy.GemChange (template.unlock_gem);
			curDungeon = id;
			// A newly unlocked dungeon starts at its first challenge.
			curChallenge = 0;
			chanceLeft = template.free_times;
			GameManager.GetSingleton ().SendNotification ("DungeonUnlock");
			return true;
		}

		public int GetCurrentChallenge()
		{
			UNetPkg.DungeonTemplate template = ProxyManager.dungeonTemplateProxy.GetTemplateById(this.curDungeon);
			string[] cLevel = template.dungeon_level.Split (',');
			// E.g. dungeon_level "101,102,103" with curChallenge 1 gives 102.
			return int.Parse (cLevel [curChallenge]);
		}
    }
}
