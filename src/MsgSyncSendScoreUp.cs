/*
 * Serializes the score submission as the constant int 1 followed by the score-rank activity's
 * current score.
 */
using UnityEngine;
using LanraRel;

class MsgSyncSendScoreUp : MsgUpBase {
	
	public MsgSyncSendScoreUp(){

	}
	
	public override byte[] ToByte() {
		byte[] data = null;
		using(ByteStreamWriter writer = new ByteStreamWriter()){
			writer.WriteInt(1);
			writer.WriteInt(ProxyManager.activityProxy.GetActivityT<ScoreRank>(Activity_Type.ScoreRank).score);
			data = writer.GetBuffer();
		}
		return data;
	}
}
