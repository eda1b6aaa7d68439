/*
 * Reads one length-prefixed ad id string from the reply and initializes the advertising SDK with
 * it.
 */
using UnityEngine;
using LanraRel;

	class MsgGetAdDown : MsgDownBase {

		public MsgGetAdDown(byte[] data) : base(data) {

		}

		protected override void ParseData(byte[] data) {
			using(ByteStreamReader reader = new ByteStreamReader(data)){
				string id = reader.ReadUTF8WithLength();
				AdvertiseManager.Instance.InitSdk(id);
			}
		}
}
