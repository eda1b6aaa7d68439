/*
 * Reads the score-submit result and sets the score-rank activity's needUpdateRank to its opposite:
 * true clears the flag and false sets it.
 */
using UnityEngine;
using LanraRel;

class MsgSyncSendScoreDown : MsgDownBase {
	
	public MsgSyncSendScoreDown(byte[] data) : base(data) {
		
	}
	
	protected override void ParseData(byte[] data) {
		using(ByteStreamReader reader = new ByteStreamReader(data)){
			bool ret = reader.ReadBool();
			if(ret){
				ProxyManager.activityProxy.GetActivityT<ScoreRank>(Activity_Type.ScoreRank).needUpdateRank = false;
			}else{
				ProxyManager.activityProxy.GetActivityT<ScoreRank>(Activity_Type.ScoreRank).needUpdateRank = true;
			}
		}
	}
}
