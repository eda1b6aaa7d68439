/*
 * Parses the supply reply: a bool, then a string only when it is true. That string goes into the
 * supply field and into a new Supply mail.
 */
using UnityEngine;
using LanraRel;

class MsgSupplyDown : MsgDownBase {

	public string supply;
	public MsgSupplyDown(byte[] data) : base(data) {

	}

	protected override void ParseData(byte[] data) {
		using(ByteStreamReader reader = new ByteStreamReader(data)){
			bool hasAward = reader.ReadBool();
			if(hasAward){
				supply = reader.ReadUTF8WithLength();
				Mail tMail = new Mail(Mail_Type.Supply);
				tMail.param1 = supply;
				ProxyManager.mailProxy.PushMail(tMail);
			}
		}
	}
}
