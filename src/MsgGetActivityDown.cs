/*
 * Parses the activity list: a short count, then per entry an int id, an int type and a long time.
 * Each type and time pair goes to the activity proxy, and the id is read only to advance the
 * stream.
 */
using UnityEngine;
using LanraRel;
using System;

class MsgGetActivityDown : MsgDownBase {

	DateTime mTime = DateTime.MaxValue;



	public MsgGetActivityDown(byte[] data) : base(data) {

	}

	protected override void ParseData(byte[] data) {
		using(ByteStreamReader reader = new ByteStreamReader(data)){
			short count = reader.ReadShort();
			if(count > 0){
				for(int i = 0;i<count;i++){
					int id = reader.ReadInt();
					int type = reader.ReadInt();
					long time = reader.ReadLong();
					ProxyManager.activityProxy.ProcessActivityGet(type,time);
				}
			}
		}
	}
}
