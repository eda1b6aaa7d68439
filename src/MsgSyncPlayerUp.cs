/*
 * Serializes a player sync record with the same field layout as the purchase record, but with a
 * false bool and the literal "SKU" where the shop id goes. Fields carry no tags, so the reader
 * must expect exactly this order.
 */
using UnityEngine;
using LanraRel;
using System;

class MsgSyncPlayerUp : MsgUpBase {

	public MsgSyncPlayerUp(){

	}

	public override byte[] ToByte() {
		byte[] data = null;
		using(ByteStreamWriter writer = new ByteStreamWriter()){
			
			string model  = (SystemInfo.deviceModel+"/"+SystemInfo.operatingSystem);
			// A string over 32 characters is cut to 30, so a 40-character model string becomes 30
			// characters.
			if(model.Length > 32){
				
				model = model.Substring(0,30);
			}
			writer.WriteUTF8WithLength(model);
			string registTime = DateTime.Now.ToShortDateString()+"/"+DateTime.Now.ToShortTimeString();
			writer.WriteUTF8WithLength(registTime);
			writer.WriteInt(ProxyManager.cottageProxy.Current);
			writer.WriteInt(ProxyManager.playerProxy.player.gold);
			writer.WriteUTF8WithLength(Application.version);
			
			BagProxy proxy = ProxyManager.bagProxy;
			writer.WriteUTF8WithLength(string.Format("{0},{1},{2},{3},{4}",
			                                         proxy.GetBagCount(1),
			                                         proxy.GetBagCount(2),
			                                         proxy.GetBagCount(3),
			                                         proxy.GetBagCount(12),
			                                         proxy.GetBagCount(13)));
			writer.WriteBool(false);
			writer.WriteUTF8WithLength("SKU");
			writer.WriteByte((byte)2);
			writer.WriteUTF8WithLength(PlayerPrefManager.Instance.UserInfo);
			writer.WriteUTF8WithLength(ProxyManager.playerProxy.playerName);
			data = writer.GetBuffer();
		}
		return data;
	}
}
