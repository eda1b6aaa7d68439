/*
 * Parses a mail list: a short count followed by that many records of four length-prefixed strings
 * (id, reward, header, content), each read into locals in that order.
 */
using UnityEngine;
using LanraRel;

class MsgSyncGetMailDown : MsgDownBase {

	public MsgSyncGetMailDown(byte[] data) : base(data) {

	}

	protected override void ParseData(byte[] data) {
		using(ByteStreamReader reader = new ByteStreamReader(data)){
			short count = reader.ReadShort();
			for(int i=0;i<count;i++){
				string id = reader.ReadUTF8WithLength();
				string reward = reader.ReadUTF8WithLength();
				string header = reader.ReadUTF8WithLength();
				string content = reader.ReadUTF8WithLength();
			}
		}
	}
}
