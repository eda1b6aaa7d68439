/*
 * Reads an int status, records the score-rank join flag and asks the rank UI to refresh.
 */
using UnityEngine;
using LanraRel;

class MsgJoinScoreRankDown : MsgDownBase {

	public MsgJoinScoreRankDown(byte[] data) : base(data) {

	}

	protected override void ParseData(byte[] data) {
		using(ByteStreamReader reader = new ByteStreamReader(data)){
			int type = reader.ReadInt();
			// Only status 2 or 4 counts as joined; for example, 3 gives false.
			ProxyManager.activityProxy.GetActivityT<ScoreRank>(Activity_Type.ScoreRank).hasJoin = type ==4 || type ==2;
			GameManager.GetSingleton().SendNotification("UIRankInfoMediator_RefreshUI");
		}
	}
}
