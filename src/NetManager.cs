/*
 * Lazily created singleton that wraps a MessageCenter: it creates HTTP channels and sends encoded
 * request bytes. On each ProcessRecvData call it drains received messages and turns each into its
 * parsed Down message by protocol code. Parsing inside each message constructor applies the
 * game-state changes, while most per-code handlers only log. NetManager is a plain class, so
 * something must call ProcessRecvData regularly for replies to take effect.
 */
using UnityEngine;
using LanraRel;
using LanraRel.Net;
using System.Collections.Generic;

public class NetManager {
	static NetManager sInstance = null;

	/// <summary>
	/// Creates the instance on first access; after Free, the next access builds a new one.
	/// </summary>
	public static NetManager Instance {
		get {
			if (sInstance == null) {
				sInstance = new NetManager();
			}
			return sInstance;
		}
	}


	MessageCenter mCenter;

	/// <summary>
	/// Protocol codes registered through AddListenCode, kept free of duplicates.
	/// </summary>
	List<int> mListenCode;

	public NetManager() {
		mCenter = new MessageCenter(ErrorProcess);
		mListenCode = new List<int>();
	}

	/// <summary>
	/// Leaves this object's fields null, so only a fresh Instance may be used afterwards.
	/// </summary>
	public void Free() {
		mCenter.Free();
		mCenter = null;
		mListenCode.Clear();
		mListenCode = null;
		sInstance = null;
	}

	public void CreateChannel(int channelId) {
		mCenter.CreateChannel(NetSocketType.Http,channelId);
	}

	public void SetRemote(int channelId,string remote) {
		mCenter.SetRemote(channelId,remote);
	}

	public void AddListenCode(int code) {
		if (!mListenCode.Contains(code)) {
			mListenCode.Add(code);
		}
	}

	public void SendData(int channelId,int code,byte[] data) {
		// With no connectivity the request is dropped, with no error and no retry.
		if (Application.internetReachability == NetworkReachability.NotReachable) {
			return;
		}
		mCenter.SendMessage(channelId,code,data);
	}

	public void ProcessRecvData() {
		// Each call takes the messages received so far and handles them in array order.
		Message[] msgs = mCenter.GetRecvMessage();
		for (int i = 0; i < msgs.Length; i++) {
			ProcessRecvMessage(msgs[i]);
		}
	}

	/// <summary>
	/// Error callback given to MessageCenter; its body is empty, so socket errors cause no action
	/// here.
	/// </summary>
	private void ErrorProcess(NetSocketErr err,Message msg){
	}

	/// <summary>
	/// The Down constructor parses and applies the reply before its handler runs; codes with no
	/// case, including PROTO_CODE.GET_JOIN, are ignored.
	/// </summary>
	private static void ProcessRecvMessage(Message msg) {
		switch (msg.Code) {
		case PROTO_CODE.SYNC_TIME:
			ProcessSyncTime(new MsgSyncTimeDown(msg.Data));
			break;
		case PROTO_CODE.SUPPLY:
			ProcessSupply(new MsgSupplyDown(msg.Data));
			break;
		case PROTO_CODE.SYNC_PLAYER:
			ProcessSyncPlayer(new MsgSyncPlayerDown(msg.Data));
			break;
		case PROTO_CODE.GET_USERINFO:
			ProcessGetUserInfo(new MsgGetUserInfoDown(msg.Data));
			break;
		case PROTO_CODE.REGIST:
			ProcessRegiste(new MsgRegistDown(msg.Data));
			break;
		case PROTO_CODE.CHANGE_NAME:
			ProcessChangeName(new MsgChangeNameDown(msg.Data));
			break;
		case PROTO_CODE.GET_ACTIVITY:
			ProcessGetActivity(new MsgGetActivityDown(msg.Data));
			break;
		case PROTO_CODE.CANCEL_SAVE:
			ProcessCancelSave(new MsgCancelSaveDown(msg.Data));
			break;
		case PROTO_CODE.GET_ANOUNCE:
			ProcessGetAnounce(new MsgAnounceDown(msg.Data));
			break;
		case PROTO_CODE.SEND_RANK_SCORE:
			ProcessSendScore(new MsgSyncSendScoreDown(msg.Data));
			break;
		case PROTO_CODE.GET_RANK:
			ProcessGetRank(new MsgSyncGetRankDown(msg.Data));
			break;
		case PROTO_CODE.JOIN_SCORE:
			ProcessJoin(new MsgJoinScoreRankDown(msg.Data));
			break;
		case PROTO_CODE.GET_AD_ID:
			ProcessGetAdId(new MsgGetAdDown(msg.Data));
			break;
		case PROTO_CODE.GET_MAIL:
			ProcessDefault(new MsgSyncGetMailDown(msg.Data));
			break;
		case PROTO_CODE.DELETE_MAIL:
			ProcessDefault(new MsgDeleteMailDown(msg.Data));
			break;
		}
	}

	private static void ProcessSyncTime(MsgSyncTimeDown msg) {
		NetUtility.Log("Rect Time = " + msg.Time);
	}
	private static void ProcessSupply(MsgSupplyDown msg) {
		NetUtility.Log("supply= "+msg.supply);
	}
	private static void ProcessSyncPlayer(MsgSyncPlayerDown msg) {
		NetUtility.Log("syncplayer");
	}
	private static void ProcessGetUserInfo(MsgGetUserInfoDown msg) {
		NetUtility.Log("get user info");
	}
	private static void ProcessRegiste(MsgRegistDown msg) {
		NetUtility.Log("regist");
	}
	private static void ProcessChangeName(MsgChangeNameDown msg) {
		NetUtility.Log("change name");
	}
	private static void ProcessGetActivity(MsgGetActivityDown msg) {
		NetUtility.Log("get activity");
	}
	private static void ProcessCancelSave(MsgCancelSaveDown msg) {
		NetUtility.Log("cancel save");
	}
	private static void ProcessGetAnounce(MsgAnounceDown msg) {
		NetUtility.Log("get announce");
		// Runs after MsgAnounceDown's constructor has already pushed the newly parsed announcement
		// mails.
		ProxyManager.mailProxy.ClearDynamicMail();
	}
	private static void ProcessSendScore(MsgSyncSendScoreDown msg) {
		NetUtility.Log("send score");
	}
	private static void ProcessGetRank(MsgSyncGetRankDown msg) {
		NetUtility.Log("get rank");
	}
	private static void ProcessJoin(MsgJoinScoreRankDown msg) {
		NetUtility.Log("join rank ");
	}
	private static void ProcessGetAdId(MsgGetAdDown msg) {
		NetUtility.Log("get ad id ");
	}
	private static void ProcessDefault(MsgDownBase msg) {
		
	}




}
