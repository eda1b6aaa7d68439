/*
 * Builds the rank sign-up request with an empty payload.
 */
using UnityEngine;
using LanraRel;

class MsgSyncGetRankSignUp : MsgUpBase {

	public override byte[] ToByte() {
		byte[] data = null;
		using(ByteStreamWriter writer = new ByteStreamWriter()){
			data = writer.GetBuffer();
		}
		return data;
	}
}
