/*
 * Parses the change-name reply by reading one bool flag into a local.
 */
using UnityEngine;
using LanraRel;

class MsgChangeNameDown : MsgDownBase {

	public MsgChangeNameDown(byte[] data) : base(data) {

	}

	protected override void ParseData(byte[] data) {
		using(ByteStreamReader reader = new ByteStreamReader(data)){
			bool isSame = reader.ReadBool();
		}
	}
}
