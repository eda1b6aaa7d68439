/*
 * Serializes the rename request as the player's current name from playerProxy, length-prefixed
 * UTF-8, so set the name before sending.
 */
using UnityEngine;
using LanraRel;

class MsgChangeNameUp : MsgUpBase {

	public MsgChangeNameUp(){

	}

	public override byte[] ToByte() {
		byte[] data = null;
		using(ByteStreamWriter writer = new ByteStreamWriter()){
			writer.WriteUTF8WithLength(ProxyManager.playerProxy.playerName);
			data = writer.GetBuffer();
		}
		return data;
	}
}
