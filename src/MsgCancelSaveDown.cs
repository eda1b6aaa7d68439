/*
 * Parses the cancel-save reply by reading its single bool result; nothing else is consumed.
 */
using UnityEngine;
using LanraRel;

class MsgCancelSaveDown : MsgDownBase {

	public MsgCancelSaveDown(byte[] data) : base(data) {

	}

	protected override void ParseData(byte[] data) {
		using(ByteStreamReader reader = new ByteStreamReader(data)){
			bool ret = reader.ReadBool();
		}
	}
}
