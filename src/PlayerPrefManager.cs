/*
 * Saves and restores game state. SaveGameData writes a version key and a server-check flag to
 * PlayerPrefs, has every proxy save itself, then flushes. LoadGameData loads the proxies and then,
 * based on whether earlier local data exists and on that flag, either asks the server for an
 * existing save or just sends device info. The server reply reaches SetUserInfo. CheckExistSave
 * opens the recovery UI when dataInfo contains "-", and RecoverUser splits dataInfo on "&" into
 * ten proxy segments in the same order the UserInfo property builds them. Pause and resume
 * handlers charge one power during an unfinished battle and refund it on resume.
 */
using UnityEngine;
using LanraRel;

public class UserInfo
{
	public int level;
	public int gold;
	public string items;
	public string name;
	public string dataInfo;
	
	/// <summary>
	/// The read order (level, gold, items, name, dataInfo) must match the server message exactly.
	/// Empty items default to five zeros, and an empty name defaults to the local player's name.
	/// </summary>
	public void ToStructReader(ref ByteStreamReader bsr)
	{
		this.level = bsr.ReadInt();
		this.gold = bsr.ReadInt();
		this.items = bsr.ReadUTF8WithLength();
		if (string.IsNullOrEmpty(this.items))
			this.items = "0,0,0,0,0";
		this.name = bsr.ReadUTF8WithLength();
		if (string.IsNullOrEmpty(this.name))
			this.name = ProxyManager.playerProxy.playerName;
		this.dataInfo = bsr.ReadUTF8WithLength();
	}
}

public class PlayerPrefManager : MonoBehaviour
{
	private static PlayerPrefManager _instance;
	
	public static PlayerPrefManager Instance
	{
		get
		{
			return _instance;
		}
	}
	
	private BinarySerizlized serilizer;
	
	/// <summary>
	/// Set only when a pause actually charged power, so that resume refunds exactly once.
	/// </summary>
	private bool isBattlePowerReduce;
	
	public bool needCheckSave = false;
	
	public UserInfo info;
	
	void Awake()
	{
		_instance = this;

        serilizer = BinarySerializeFactory.GetSerilizer();
		
		MessageDispatcher.AddObserver(ProcessApplicationPause, RSMessageType.APPLICATION_PAUSE);
		MessageDispatcher.AddObserver(ProcessApplicationResume, RSMessageType.APPLICATION_RESUME);
	}
	
	private void ProcessApplicationPause()
	{
		if (ProxyManager.playerProxy == null)
			return;
		if (LevelManager.Instance != null) 
		{
			// Power is charged only when the battle has started (firstMoveGet), is not won, and
			// the player has at least 1 power.
			if(LevelManager.Instance.firstMoveGet && LevelManager.Instance.gameStatus != 
				GameState.Win && ProxyManager.playerProxy.HasEnoughPower(1, false))
			{
				ProxyManager.playerProxy.PowerChange(1,false);
				isBattlePowerReduce = true;
			}
		}
		
		ProxyManager.playerProxy.lastQuitDay = Utility.GetCurrentDay();
		SaveGameData();
        ProxyManager.playerProxy.CheckSendDeviceInfo();
	}
	
	private void ProcessApplicationResume()
	{
		if (isBattlePowerReduce)
		{
			isBattlePowerReduce = false;
			ProxyManager.playerProxy.PowerChange(-1,false);
			SaveGameData();
		}
	}
	
	void OnDestroy()
	{
		_instance = null;
		serilizer = null;
	}
	
	public void SaveGameData()
	{
		if (ProxyManager.playerProxy == null)
			return;
		
		// The presence of the VERSION key is what LoadGameData treats as "local data exists".
		PlayerPrefs.SetString(PlayerPrefDefine.VERSION,Application.version);
		
		// Stored as bool.ToString ("True" or "False") so LoadGameData can read it back with
		// bool.Parse.
		PlayerPrefs.SetString(PlayerPrefDefine.NEEDCHECKSAVE,needCheckSave.ToString());
		
		ProxyManager.guideDataProxy.SaveData();
		ProxyManager.playerProxy.SaveData();
		ProxyManager.petProxy.SaveData();
		ProxyManager.dailyMissionProxy.SaveData();
		ProxyManager.bagProxy.SaveData();
		ProxyManager.cottageProxy.SaveData();
		ProxyManager.activityProxy.SaveData();
		ProxyManager.adProxy.SaveData();
		ProxyManager.mailProxy.SaveData();
		ProxyManager.versionProxy.SaveData();
		ProxyManager.shareProxy.SaveData();
		
		PlayerPrefs.Save();
	}
	
	public void LoadGameData()
	{
		// Checked before the proxies load, so it reflects whether a save existed at startup.
		bool hasdata = PlayerPrefs.HasKey(PlayerPrefDefine.VERSION);
		
		ProxyManager.guideDataProxy.InitServerData(PlayerPrefs.GetString(PlayerPrefDefine.GUIDE));
		ProxyManager.playerProxy.LoadData();
		ProxyManager.petProxy.LoadData();
		ProxyManager.dailyMissionProxy.LoadData();
		ProxyManager.bagProxy.LoadData();
		ProxyManager.cottageProxy.LoadData();
		ProxyManager.activityProxy.LoadData();
		ProxyManager.adProxy.LoadData();
		ProxyManager.mailProxy.LoadData();
		ProxyManager.versionProxy.LoadData();
		ProxyManager.shareProxy.LoadData();
		
		TimeManager.Instance.CheckDayPass();
		
		// No local data, or a stored flag of True, queries the server. An empty flag or False only
		// sends device info.
		if (hasdata)
		{
			string guide = PlayerPrefs.GetString(PlayerPrefDefine.NEEDCHECKSAVE);
            if (string.IsNullOrEmpty(guide))
            {
                ProxyManager.playerProxy.CheckSendDeviceInfo();
            }
            else
            {
                needCheckSave = bool.Parse(guide);
                if (needCheckSave)
                    FindExitSave();
                else
                    ProxyManager.playerProxy.CheckSendDeviceInfo();
            }
		}
		else
		{
			needCheckSave = true;
			FindExitSave();
		}
		
		ProxyManager.playerProxy.CheckFlag();

		// Ads are requested only once cottageProxy.Current reaches 5.
		if (ProxyManager.cottageProxy.Current >= 5)
			AdvertiseManager.Instance.AskAdvertise();
		
		TimeManager.Instance.SendSyncServer();
	}
	
	public void FindExitSave()
	{
		NetManager.Instance.SendData(0, PROTO_CODE.GET_USERINFO, new MsgGetUserInfoUp().ToByte());
	}
	
	public void SetUserInfo(ByteStreamReader bsr)
	{
		info = new UserInfo();
		info.ToStructReader(ref bsr);
	}
	
	public void CheckExistSave()
	{
		if (info != null && !string.IsNullOrEmpty(info.dataInfo))
		{
			if (info.dataInfo.IndexOf("-") >= 0)
			{
				UIPanelManager.Instance.OpenUI("UIDataRecover");
			}
		}
	}
	
	/// <summary>
	/// Joins ten proxy snapshots with "&amp;". shareProxy is not included, which is why RecoverUser
	/// reads indices 0 to 9.
	/// </summary>
	public string UserInfo
	{
		get
		{
			string userdata = ProxyManager.guideDataProxy.NetSaveData() + "&" + 
				ProxyManager.playerProxy.NetSaveData() + "&"+ 
				ProxyManager.petProxy.NetSaveData()+ "&" + 
				ProxyManager.dailyMissionProxy.NetSaveData() + "&" + 
				ProxyManager.bagProxy.NetSaveData() + "&" + 
				ProxyManager.cottageProxy.NetSaveData() + "&" + 
				ProxyManager.activityProxy.NetSaveData() + "&" + 
				ProxyManager.adProxy.NetSaveData() + "&" + 
				ProxyManager.mailProxy.NetSaveData() + "&" + 
				ProxyManager.versionProxy.NetSaveData();
			return userdata;
		}
	}
	
	/// <summary>
	/// Requires info to be set and dataInfo to hold at least ten "&amp;"-separated parts.
	/// Afterwards info and the flag are cleared and saved, so the next load does not query the
	/// server again.
	/// </summary>
	public void RecoverUser()
	{
		string userdata = info.dataInfo;
		string[] datas = userdata.Split('&');
		
		ProxyManager.guideDataProxy.RecoverFromNet(datas[0]);
		ProxyManager.playerProxy.RecoverFromNet(datas[1]);
		ProxyManager.petProxy.RecoverFromNet(datas[2]);
		ProxyManager.dailyMissionProxy.RecoverFromNet(datas[3]);
		ProxyManager.bagProxy.RecoverFromNet(datas[4]);
		ProxyManager.cottageProxy.RecoverFromNet(datas[5]);
		ProxyManager.activityProxy.RecoverFromNet(datas[6]);
		ProxyManager.adProxy.RecoverFromNet(datas[7]);
		ProxyManager.mailProxy.RecoverFromNet(datas[8]);
		ProxyManager.versionProxy.RecoverFromNet(datas[9]);
		
		TimeManager.Instance.CheckDayPass();
		
		info = null;
		needCheckSave = false;
		SaveGameData();
		UICamera.SetTouchGameObject(null);
	}
	
	/// <summary>
	/// Tells the server to drop the stored save and saves locally with the flag cleared.
	/// </summary>
	public void CancelSave()
	{
		needCheckSave = false;
		NetManager.Instance.SendData(0, PROTO_CODE.CANCEL_SAVE, new MsgCancelSaveUp().ToByte());
		info = null;
		SaveGameData();
	}
}
