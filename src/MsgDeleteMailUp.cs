/*
 * Serializes a delete-mail request holding one mail id string, which the string constructor stores
 * in deleteid for ToByte to write.
 */
using UnityEngine;
using LanraRel;

class MsgDeleteMailUp : MsgUpBase {

	string deleteid;

	public MsgDeleteMailUp(){

	}
	public MsgDeleteMailUp(string mailId):base(mailId){
		deleteid = mailId;
	}

	public override byte[] ToByte() {
		byte[] data = null;
		using(ByteStreamWriter writer = new ByteStreamWriter()){
			writer.WriteUTF8WithLength(deleteid);
			data = writer.GetBuffer();
		}
		return data;
	}
}
