/*
 * Builds the activity-list request; nothing is written, so the payload is empty.
 */
using UnityEngine;
using LanraRel;

class MsgGetActivityUp : MsgUpBase {

	public MsgGetActivityUp(){

	}

	public override byte[] ToByte() {
		byte[] data = null;
		using(ByteStreamWriter writer = new ByteStreamWriter()){
			data = writer.GetBuffer();
		}
		return data;
	}
}
