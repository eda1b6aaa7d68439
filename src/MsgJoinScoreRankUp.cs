/*
 * Builds the join-rank request; nothing is written, so the payload is empty.
 */
using UnityEngine;
using LanraRel;

class MsgJoinScoreRankUp : MsgUpBase {

	public MsgJoinScoreRankUp(){

	}

	public override byte[] ToByte() {
		byte[] data = null;
		using(ByteStreamWriter writer = new ByteStreamWriter()){
			data = writer.GetBuffer();
		}
		return data;
	}
}
