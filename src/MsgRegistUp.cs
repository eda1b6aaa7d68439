/*
 * Serializes registration as the device model and OS string, a constant byte 2, then the app
 * version.
 */
using UnityEngine;
using LanraRel;

class MsgRegistUp : MsgUpBase {

	public override byte[] ToByte() {
		byte[] data = null;
		using(ByteStreamWriter writer = new ByteStreamWriter()){
			string model  = (SystemInfo.deviceModel+"/"+SystemInfo.operatingSystem);
			// Strings over 32 characters are cut to their first 30; a string of exactly 32 stays
			// whole.
			if(model.Length > 32){
				
				model = model.Substring(0,30);
			}
			writer.WriteUTF8WithLength(model);
			writer.WriteByte((byte)2);
			writer.WriteUTF8WithLength(Application.version);
			data = writer.GetBuffer();
		}
		return data;
	}
}
