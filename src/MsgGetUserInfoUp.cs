/*
 * Builds the user-info request; nothing is written, so the payload is empty.
 */
using UnityEngine;
using LanraRel;

class MsgGetUserInfoUp : MsgUpBase {

	public MsgGetUserInfoUp(){

	}

	public override byte[] ToByte() {
		byte[] data = null;
		using(ByteStreamWriter writer = new ByteStreamWriter()){
			data = writer.GetBuffer();
		}
		return data;
	}
}
