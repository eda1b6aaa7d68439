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
            gold = ProxyManager.baseValue.default_coin;
            power = 5;
			time = Utility.GetCurrentServerTime();
            musicOn = true;
            sfxOn = true;
            autoLockOn = false;
			startGuide = -1;
        }


        public void ToDataSteam( ref string result )
        {
            UNetPkg.ByteStreamWriter bs = new UNetPkg.ByteStreamWriter();
            ToDataSteamWriter( ref bs );
            result = Utility.ToHexString( bs.GetBuffer() );
            bs.Dispose();
        }

        public void ToStruct( byte[] data )
        {
            UNetPkg.ByteStreamReader bs = new UNetPkg.ByteStreamReader( data );
            ToStructReader( ref bs );
            bs.Dispose();
        }

        public void ToDataSteamWriter( ref UNetPkg.ByteStreamWriter bsw )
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

        public void ToStructReader( ref UNetPkg.ByteStreamReader bsr )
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
