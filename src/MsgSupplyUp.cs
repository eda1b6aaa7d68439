/*
 * Builds the supply request with an empty payload.
 */
using UnityEngine;
using LanraRel;

class MsgSupplyUp : MsgUpBase {

	public override byte[] ToByte() {
		byte[] data = null;
		using(ByteStreamWriter writer = new ByteStreamWriter()){
			data = writer.GetBuffer();
		}
		return data;
	}
}
