/*
 * Parses the user-info reply, whose leading bool says whether saved data exists. If it does, the
 * same reader, now positioned after the flag, goes to SetUserInfo. If not, the save check is
 * turned off and the device is registered.
 */
using UnityEngine;
using LanraRel;

class MsgGetUserInfoDown : MsgDownBase {

	public string supply;
	public MsgGetUserInfoDown(byte[] data) : base(data) {

	}

	protected override void ParseData(byte[] data) {
		using(ByteStreamReader reader = new ByteStreamReader(data)){
			bool isExist = reader.ReadBool();
			if(isExist){
				PlayerPrefManager.Instance.SetUserInfo(reader);
			}else{
				PlayerPrefManager.Instance.needCheckSave = false;
				ProxyManager.playerProxy.RegisterDeviceInfo();
			}

		}
	}
}
