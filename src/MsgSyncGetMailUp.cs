/*
 * Builds the mail-list request; nothing is written, so the payload is empty.
 */
using UnityEngine;
using LanraRel;

class MsgSyncGetMailUp : MsgUpBase {

	public MsgSyncGetMailUp(){

	}

	public override byte[] ToByte() {
		byte[] data = null;
		using(ByteStreamWriter writer = new ByteStreamWriter()){
			data = writer.GetBuffer();
		}
		return data;
	}
}
