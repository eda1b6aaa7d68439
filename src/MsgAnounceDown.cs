/*
 * Parses the announcement reply into Announce mails and pushes each to the mail proxy, then raises
 * a single "MailGet" notification if any arrived.
 */
using UnityEngine;
using LanraRel;

class MsgAnounceDown : MsgDownBase {

	public MsgAnounceDown(byte[] data) : base(data) {

	}

	protected override void  ParseData(byte[] data) {
		using(ByteStreamReader reader = new ByteStreamReader(data)){
			// Layout: a short count, then per entry an int id and two length-prefixed UTF-8
			// strings.
			short count = reader.ReadShort();
			if(count>0){
				for(int i=0;i<count;i++){
					int mailId = reader.ReadInt();
					string param1 = reader.ReadUTF8WithLength();
					string param2 = reader.ReadUTF8WithLength();
					Mail tmpMail = new Mail();
					// Ids are offset by 100, so server id 5 becomes mail 105.
					tmpMail.mailId = 100+mailId;
					tmpMail.mailType = Mail_Type.Announce;
					tmpMail.param1 = param1;
					tmpMail.param2 = param2;
					tmpMail.updated = true;
					ProxyManager.mailProxy.PushMail(tmpMail);
				}
				GameManager.GetSingleton().SendNotification("MailGet");
			}
		}
	}
}
