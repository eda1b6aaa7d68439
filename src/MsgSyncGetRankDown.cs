/*
 * Parses the ranking reply into RankPlayer entries, stores them on the score-rank activity and
 * opens the UIRank panel.
 */
using UnityEngine;
using LanraRel;

class MsgSyncGetRankDown : MsgDownBase {

	public MsgSyncGetRankDown(byte[] data) : base(data) {

	}

	protected override void ParseData(byte[] data) {
		using(ByteStreamReader reader = new ByteStreamReader(data)){
			int type = reader.ReadInt();
			int rankStart = reader.ReadInt();
			// After the two leading ints comes a short count, then a name and an int score for
			// each entry.
			short count = reader.ReadShort();
			RankPlayer[] ranks = new RankPlayer[count];
			for(int i=0;i<(int)count;i++){
				string name = reader.ReadUTF8WithLength();
				int score = reader.ReadInt();
				// The third argument is the entry's zero-based position within this reply.
				ranks[i] = new RankPlayer(name,score,i);
			}
			ProxyManager.activityProxy.GetActivityT<ScoreRank>(Activity_Type.ScoreRank).SetRank(ranks);
			UIPanelManager.Instance.OpenUI("UIRank");
		}
	}
}
