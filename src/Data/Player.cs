/*
 * Saved player state: gold, money, power with its timer stamp, gems, sound and auto-lock settings,
 * and guide progress. Init fills new-player defaults, while the other fields stay at zero or
 * false. The save format is each field in declaration order, and ToStructReader must read them
 * back in that same order.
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
    public class Player
    {
        public int gold;
        public int money;
        public int power;
        public long time;
		public long powerTimeStart;
		public int gem;
		public bool musicOn;
		public bool sfxOn;
		public bool autoLockOn;
		public int startGuide;

        public Player()
        {

        }

        public void Init()
        {
            // Starting gold comes from the base value table; money, gem and powerTimeStart keep
            // their default 0.
            gold = ProxyManager.baseValue.default_coin;
            power = 5;
			// Stamped with server time, not device time.
			time = Utility.GetCurrentServerTime();
            musicOn = true;
            sfxOn = true;
            autoLockOn = false;
			startGuide = -1;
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

        /// <summary>
        /// Ints, longs and bools interleave, so adding a field means changing writer and reader
        /// together.
        /// </summary>
        public void ToDataSteamWriter( ref LanraRel.ByteStreamWriter bsw )
        {
            bsw.WriteInt( gold );
            bsw.WriteInt( money );
            bsw.WriteInt( power );
            bsw.WriteLong( time );
			bsw.WriteLong( powerTimeStart );
			bsw.WriteInt( gem );
			bsw.WriteBool( musicOn );
			bsw.WriteBool( sfxOn );
			bsw.WriteBool( autoLockOn );
			bsw.WriteInt( startGuide );
        }

        public void ToStructReader( ref LanraRel.ByteStreamReader bsr )
        {
            gold = bsr.ReadInt();
            money = bsr.ReadInt();
            power = bsr.ReadInt();
            time = bsr.ReadLong();
			powerTimeStart = bsr.ReadLong();
			gem = bsr.ReadInt();
			musicOn = bsr.ReadBool();
			sfxOn = bsr.ReadBool();
			autoLockOn = bsr.ReadBool();
			startGuide = bsr.ReadInt();
        }

    }
}
