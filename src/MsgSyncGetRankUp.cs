/*
 * Builds the rank request, whose only payload is the constant int 1.
 */
using UnityEngine;
using LanraRel;

class MsgSyncGetRankUp : MsgUpBase {
	
	public override byte[] ToByte() {
		byte[] data = null;
		using(ByteStreamWriter writer = new ByteStreamWriter()){
			writer.WriteInt(1);
			data = writer.GetBuffer();
		}
		return data;
	}
}
