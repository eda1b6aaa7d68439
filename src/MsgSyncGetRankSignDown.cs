/*
 * Parses the rank sign-up reply by reading one bool flag into a local.
 */
using UnityEngine;
using LanraRel;

class MsgSyncGetRankSignDown : MsgDownBase {

	public MsgSyncGetRankSignDown(byte[] data) : base(data) {

	}

	protected override void ParseData(byte[] data) {
		using(ByteStreamReader reader = new ByteStreamReader(data)){
			bool hasJoin = reader.ReadBool();
		}
	}
}
