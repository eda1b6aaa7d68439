/*
 * Parses the delete-mail reply; the reader is opened and disposed without reading any field.
 */
using UnityEngine;
using LanraRel;

class MsgDeleteMailDown : MsgDownBase {

	public MsgDeleteMailDown(byte[] data) : base(data) {

	}

	protected override void ParseData(byte[] data) {
		using(ByteStreamReader reader = new ByteStreamReader(data)){

		}
	}
}
