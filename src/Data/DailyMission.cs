/*
 * Holds the day's missions, how many completion rewards were claimed, two coin rewards and one
 * item reward id. Reset rebuilds all of these from the mission template proxy and base values, and
 * ResetSpecific swaps one mission for a random replacement. ResetTemplateArrayIndex re-places the
 * current missions at the end of the proxy's list, as after loading. ProcessMission adds progress
 * to missions by type, and completion counts drive the reward checks.
 */
using System;
using System.Collections.Generic;


namespace Data
{
    [Serializable]
    public class DailyMission
    {
        public List<Mission> missions;
        public int rewardGet;
        public int rewardCoin1;
        public int rewardCoin2;
        public int rewardID;

        public DailyMission()
        {
            missions = new List<Mission>();
        }

        // three missions a day; MissionTemplateProxy keeps the ones in use at the end of its list,
        // mission i at index count - 1 - i
        public void Reset()
        {
            missions.Clear();
            for ( int i = 0; i < 3; ++i )
            {
                Mission mission = new Mission();
                mission.Reset( ProxyManager.missionTmeplateProxy.GetRandom( i ) );
                missions.Add( mission );
            }
            // A new day has no rewards claimed.
            rewardGet = 0;

            // daily_coin: "coin1,coin2"; dailymission_reward: item ids, one is the third reward
            List<int> coins = new List<int>();
            Utility.ParseIntString( ProxyManager.baseValue.daily_coin, ref coins, ',' );
            rewardCoin1 = coins[0];
            rewardCoin2 = coins[1];
            List<int> rewards = new List<int>();
            Utility.ParseIntString( ProxyManager.baseValue.dailymission_reward, ref rewards, ',' );
            // Range with int bounds excludes the maximum, so any index from 0 to Count - 1 can be
            // picked.
            rewardID = rewards[UnityEngine.Random.Range( 0, rewards.Count )];
        }

        public void ResetSpecific( int missionId )
        {
            // Find gives null when no current mission has this id, so the id must be one of
            // today's.
            Mission mission = missions.Find( x => x.missionId == missionId );
            mission.Reset( ProxyManager.missionTmeplateProxy.ReplaceWithRandom( missionId ) );
            // The notification carries the old id, since missionId is the parameter.
            GameManager.GetSingleton().SendNotification( "MissionChanged", missionId );
        }

        public void ResetTemplateArrayIndex()
        {
            int count = ProxyManager.missionTmeplateProxy.GetDataCount();
            for ( int i = 0; i < missions.Count; ++i )
            {
                // E.g. with 20 templates, missions 0, 1, 2 go to indexes 19, 18, 17.
                ProxyManager.missionTmeplateProxy.RelpaceIndex( missions[i].missionId, count - 1 - i );
            }
        }

        public void ProcessMission( MISSION_TYPE type, int val )
        {
            for ( int i = 0; i < missions.Count; ++i )
            {
                if ( missions[i].missionType == type )
                {
                    // Every mission of the type progresses, so two missions of one type both
                    // count.
                    missions[i].Increase( val );
                }
            }
        }

        public int GetMissionFinish()
        {
            int finish = 0;
            for ( int i = 0; i < missions.Count; ++i )
            {
                if ( missions[i].IsComplete() )
                {
                    finish++;
                }
            }
            return finish;
        }

        public bool AnyMissionComplete()
        {
            return GetMissionFinish() > 0;
        }

        public bool AllMissionComplete()
        {
            // With no missions, 0 >= 0 makes this true.
            return GetMissionFinish() >= missions.Count;
        }

        public bool IsAllRewaradGet()
        {
            // rewardGet counts claims; 2 finished with 1 claimed gives false, and nothing finished
            // gives true.
            return rewardGet >= GetMissionFinish();
        }

        public int GetReward()
        {
            return rewardID;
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
            // Mission count as a short, each mission, then the four ints; ToStructReader reads the
            // same order.
            bsw.WriteShort( ( short )missions.Count );
            for ( int i = 0; i < missions.Count; ++i )
            {
                missions[i].ToDataSteamWriter( ref bsw );
            }
            bsw.WriteInt( rewardGet );
            bsw.WriteInt( rewardCoin1 );
            bsw.WriteInt( rewardCoin2 );
            bsw.WriteInt( rewardID );
        }

        public void ToStructReader( ref LanraRel.ByteStreamReader bsr )
        {
            short missionCount = bsr.ReadShort();
            missions = new List<Mission>( ( int )missionCount );
            for ( int i = 0; i < missionCount; ++i )
            {
                Mission mission = new Mission();
                mission.ToStructReader( ref bsr );
                missions.Add( mission );
            }
            rewardGet = bsr.ReadInt();
            rewardCoin1 = bsr.ReadInt();
            rewardCoin2 = bsr.ReadInt();
            rewardID = bsr.ReadInt();
        }
    }
}
