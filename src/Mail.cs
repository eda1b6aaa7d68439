/*
 * A mail holds a type and three text params. Read grants the reward text from param1 through
 * playerProxy, then removes the mail through mailProxy. The stream methods save and restore the
 * fields in a fixed order.
 */
#define RELEASE
using System;
using UnityEngine;
using FairyGUI;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;
using UNetPkg;
using LanraRel;

public enum Mail_Type
{
	Supply = 1,
	UpdateReward = 2,
	Announce = 3,
}

public class Mail
{
	public int mailId;
	public Mail_Type mailType;
	public string param1;
	public string param2;
	public string param3;
	public bool updated;

	public Mail()
	{
	}

	public Mail(Mail_Type type)
	{
		mailType = type;
	}

	/// <summary>
	/// True only for ids above 100: 101 is dynamic, 100 is not.
	/// </summary>
	public bool isDynamic
	{
		get { return mailId > 100; }
	}

	public void Read()
	{
		switch(mailType)
		{
		case Mail_Type.Supply : 
			ProxyManager.playerProxy.GetReward(param1, false);
			break;
		case Mail_Type.UpdateReward :
			// The reward is the text after the first '?' in param1, so "a?1:5" gives "1:5"; with
			// no '?', IndexOf is -1 and Substring(0) keeps the whole string.
			string param = param1;
			int paramIndex = param.IndexOf ('?');
			string content = param.Substring (paramIndex+1);
			ProxyManager.playerProxy.GetReward (content, false);
			break;
		}
		// This runs for every type, so an Announce mail is removed without a reward.
		ProxyManager.mailProxy.RemoveMail (this);
	}

	public int ToDataSteam(out byte[] result)
	{
		ByteStreamWriter bs = new ByteStreamWriter();
		ToDataSteamWriter(ref bs);
		result = bs.GetBuffer();
		bs.Dispose();
		return result.Length;
	}

	public void ToStruct(byte[] data)
	{
		ByteStreamReader bs = new ByteStreamReader(data);
		ToStructReader(ref bs);
		bs.Dispose();
	}

	public void ToDataSteamWriter(ref ByteStreamWriter bsw)
	{
		bsw.WriteInt(mailId);
		bsw.WriteInt((int)mailType);
		bsw.WriteUTF8WithLength(param1);
		bsw.WriteUTF8WithLength(param2);
		bsw.WriteUTF8WithLength(param3);
	}

	/// <summary>
	/// This must read in the same order ToDataSteamWriter writes.
	/// </summary>
	public void ToStructReader(ref ByteStreamReader bsr)
	{
		mailId = bsr.ReadInt();
		mailType = (Mail_Type)bsr.ReadInt();
		param1 = bsr.ReadUTF8WithLength();
		param2 = bsr.ReadUTF8WithLength();
		param3 = bsr.ReadUTF8WithLength();
	}
}
