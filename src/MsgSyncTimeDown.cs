/*
 * Parses the server time, sent as a long count of milliseconds, into a DateTime and passes the raw
 * value to TimeManager.
 */
using UnityEngine;
using LanraRel;
using System;

class MsgSyncTimeDown : MsgDownBase {

	/// <summary>
	/// MaxValue is replaced during construction, because ParseData runs from the base constructor.
	/// </summary>
	DateTime mTime = DateTime.MaxValue;
	public DateTime Time {
		get { return mTime; }
	}

	public MsgSyncTimeDown(byte[] data) : base(data) {

	}

	protected override void ParseData(byte[] data) {
		using(ByteStreamReader reader = new ByteStreamReader(data)){
			long longTime = reader.ReadLong();
			// The epoch is 1970-01-01 08:00, so 0 gives that instant and 86,400,000 gives
			// 1970-01-02 08:00.
			mTime = new DateTime(1970,1,1,8,0,0,0);
			mTime = mTime.AddMilliseconds((double)longTime);
			Debug.Log("mTime is "+mTime);
			TimeManager.Instance.SyncServer(longTime);
		}
	}
}
