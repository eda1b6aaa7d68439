/*
 * Builds the announcement request; nothing is written, so the payload is empty.
 */
using UnityEngine;
using LanraRel;

class MsgAnounceUp : MsgUpBase {

	public MsgAnounceUp(){

	}

	public override byte[] ToByte() {
		byte[] data = null;
		using(ByteStreamWriter writer = new ByteStreamWriter()){
			data = writer.GetBuffer();
		}
		return data;
	}
}
