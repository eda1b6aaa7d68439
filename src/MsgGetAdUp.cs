/*
 * Builds the ad-id request with an empty payload; the reply supplies the id.
 */
using UnityEngine;
using LanraRel;

class MsgGetAdUp : MsgUpBase {

	public MsgGetAdUp(){

	}

	public override byte[] ToByte() {
		byte[] data = null;
		using(ByteStreamWriter writer = new ByteStreamWriter()){
			data = writer.GetBuffer();
		}
		return data;
	}
}
