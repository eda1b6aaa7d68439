/*
 * Parses the purchase-sync reply; the reader is opened without reading any field.
 */
using UnityEngine;
using LanraRel;

class MsgSyncPlayerPayDown : MsgDownBase {

	public MsgSyncPlayerPayDown(byte[] data) : base(data) {

	}

	protected override void ParseData(byte[] data) {
		using(ByteStreamReader reader = new ByteStreamReader(data)){
		}
	}
}
