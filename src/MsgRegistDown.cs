/*
 * Parses the registration reply by reading one bool result into a local.
 */
using UnityEngine;
using LanraRel;

class MsgRegistDown : MsgDownBase {

	public MsgRegistDown(byte[] data) : base(data) {

	}

	protected override void ParseData(byte[] data) {
		using(ByteStreamReader reader = new ByteStreamReader(data)){
			bool ret = reader.ReadBool();
		}
	}
}
