/*
 * Protocol codes shared by the requests and NetManager's dispatch switch; each value must equal
 * the code the server uses for that message.
 */
using UnityEngine;

public class PROTO_CODE {
	public const int SYNC_TIME = 10004;
	public const int SUPPLY = 10005;
	public const int SYNC_PLAYER = 10003;
	public const int GET_USERINFO = 10002;
	public const int REGIST = 10001;
	public const int CHANGE_NAME = 10007;
	public const int GET_ACTIVITY = 20001;
	public const int CANCEL_SAVE = 10006;
	public const int GET_ANOUNCE = 20002;
	public const int SEND_RANK_SCORE = 10008;
	public const int GET_RANK = 10009;
	public const int JOIN_SCORE = 20004;
	/// <summary>
	/// No case in NetManager's switch handles this code.
	/// </summary>
	public const int GET_JOIN = 20003;
	public const int GET_AD_ID = 10012;
	public const int GET_MAIL = 10013;
	public const int DELETE_MAIL = 10014;
}
