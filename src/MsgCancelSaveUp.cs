/*
 * Builds the cancel-save request; no fields are written, so the payload is empty.
 */
using UnityEngine;
using LanraRel;

class MsgCancelSaveUp : MsgUpBase {

	public MsgCancelSaveUp(){

	}

	public override byte[] ToByte() {
		byte[] data = null;
		using(ByteStreamWriter writer = new ByteStreamWriter()){
			data = writer.GetBuffer();
		}
		return data;
	}
}
