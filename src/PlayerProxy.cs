/*
 * Keeps the player's saved state plus share and version bookkeeping, each as a PureMVC proxy
 * reached through ProxyManager. PlayerProxy owns gold, gems and a power meter capped at 5. Power
 * refills one point per life_time period, driven by TimeManager ticks while running and by a
 * catch-up in CheckTime after load or resume; changes go out as GameManager notifications.
 * SharePorxy holds ShareModel entries with daily play counts and cooldowns, and VersionProxy
 * tracks the last seen app version, rating and a stepwise difficulty table. Each saves to
 * PlayerPrefs and to a network string, reading fields back in the order written.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using PureMVC.Patterns;

using Data;

using UNetPkg;
using LanraRel;

public class PlayerProxy : PureMVC.Patterns.Proxy ,IDataSyncable
{
    public Data.Player player;
    public int createDay;
    /// <summary>
    /// Time left until the next power point, counted down by UpdatePower; a full period is
    /// baseValue.life_time * 1000.
    /// </summary>
    public long powerTimeLeft;
    public bool isShare;
    public string playerName;
    public string supplyStr;
    public int goldBuy;
    public int lastQuitDay;
    /// <summary>
    /// Bit set of PLAYER_MASK values. It is not saved and is cleared on every load, so CheckFlag
    /// may set the poor bit again.
    /// </summary>
    private int flag;

    // don't want to save this
    public int goldPrev;
    /// <summary>
    /// Set by ProcessRate and consumed on the next resume to report a finished rating.
    /// </summary>
    private bool israting = false;

    public PlayerProxy() : base("PlayerProxy")
    {
        MessageDispatcher.AddObserver(this.ProcessApplicationPause, RSMessageType.APPLICATION_PAUSE);
        MessageDispatcher.AddObserver(this.ProcessApplicationResume, RSMessageType.APPLICATION_RESUME);
        MessageDispatcher.AddObserver(this.ProcessDayPass, RSMessageType.DAY_PASS);
    }

    private void ProcessDayPass()
    {
        GameManager.GetSingleton().SendNotification("UISginReward_RefreseUI");
    }

    public override void Reset()
    {
    }

    /////////////////////////////////////////////////////////////
    #region gold and power
    /////////////////////////////////////////////////////////////

    /// <summary>
    /// 根据cost计算玩家是否有足够的金币
    /// 调用时不需要检查消费情况
    /// </summary>
    /// <param name="cost">金币价格</param>
    public bool HasEnoughGold(int cost, bool pop = false)
    {
        // cost is gold to spend. A negative cost (a gain) passes whenever gold is not below it.
        // With pop set, a shortfall opens the shop panel.
        bool ret = player.gold >= cost;

        if (!ret && pop)
        {
			UIPanelManager.Instance.OpenUI("UIShop");
            return ret;
        }

        return ret;
    }

    /// <summary>
    /// 根据cost计算玩家是否有足够的力量
    /// 调用时不需要检查消费情况
    /// </summary>
    /// <param name="cost">力量价格</param>
    public bool HasEnoughPower(int cost, bool pop = false)
    {
		// While the UnlimitedLife activity still has time left, any positive cost counts as
		// affordable.
		if (ProxyManager.activityProxy.GetActivity(Activity_Type.UnlimitedLife).activityTimeLeft > 0 && cost > 0)
		{
			return true;
		}
        bool ret = player.power >= cost;

        if (!ret && pop)
        {
            return ret;
        }

        return ret;
    }

    /// <summary>
    /// 根据cost负值正值增加或扣除玩家的金币
    /// </summary>
    /// <param name="cost">金币消费</param>
    /// <param name="pop">是否弹出获得金币提示</param>
    /// <param name="sendMsg">即使cost为0是否发送金币改变的消息保持UI同步</param>
	public void GoldChange(int cost, bool pop = true, bool sendMsg = false)
    {
        // goldPrev keeps the amount from before this call, even when the spend is refused.
        this.goldPrev = player.gold;
        if (!this.HasEnoughGold(cost))
        {
            return;
        }

        // Positive cost spends and negative cost adds, so GoldChange(-50) raises gold by 50.
        player.gold -= cost;
        
        // Spends always notify; gains notify GoldChange only when sendMsg is set.
        if (cost > 0 || sendMsg)
        {
            GameManager.GetSingleton().SendNotification("GoldChange");
        }

        Vector3 screenPos;
        screenPos = Input.mousePosition;

        // Spends pop the cost, and gains pop the amount gained as a positive number.
        if (pop)
        {
            if (cost > 0)
            {
                UIPopCenter.Instance.PopGoldCost(cost);
            }
            else if (cost < 0 && pop)
            {
                UIPopCenter.Instance.PopGold(-1 * cost, 0f, 0f);
            }
        }
    }

    /// <summary>
    /// 根据cost正值增加或扣除玩加的力量
    /// </summary>
    /// <param name="cost">体力消费</param>
    /// <param name="resetTime">当增加体力时是否重置体力恢复倒计时</param>
    public void PowerChange(int cost, bool resetTime = false)
    {
		// During UnlimitedLife, spending power is ignored while gains still apply.
		if (ProxyManager.activityProxy.GetActivity(Activity_Type.UnlimitedLife).activityTimeLeft > 0 && cost > 0)
		{
			return;
		}
        if (!this.HasEnoughPower(cost))
        {
            return;
        }

        player.power -= cost;

		// Below the cap, the countdown restarts when it has run out or still shows a full period.
		// ResetPowerUpdate stamps powerTimeStart, and UpdatePower is registered with TimeManager.
		if (!IsPowerFull ())
		{
			if (powerTimeLeft <= 0 || ProxyManager.playerProxy.powerTimeLeft >= ProxyManager.baseValue.life_time * 1000)
			{
				ResetPowerUpdate(false);
				TimeManager.Instance.PushTimeEvent (UpdatePower);
			}
		} 
		else
		{
			if (IsPowerFull())
			{
				// At the cap, power is clamped to 5 and the countdown tick is removed.
				player.power = 5;
				TimeManager.Instance.RemoveTimeEvent (UpdatePower);
			}
		}

        // resetTime only refreshes the countdown to a full period, and only when power is full.
        if (resetTime && IsPowerFull())
        {
            this.ResetPowerUpdate(true);
        }

        GameManager.GetSingleton().SendNotification("PowerChange");

        // A negative cost means power was gained, which also sends UIMain_PowerGain.
        if (cost < 0)
        {
            GameManager.GetSingleton().SendNotification("UIMain_PowerGain");
        }
    }

    /// <summary>
    /// TimeManager tick: subtracts elapsed time, and once the countdown passes zero grants one
    /// point per elapsed period. With a period of 600000 and powerTimeLeft at -1300000, the loop
    /// adds 600000 twice, leaving -100000 with count 3. PowerChange(-3) then adds three points and,
    /// if power is still below 5, restarts the countdown at a full period.
    /// </summary>
    void UpdatePower(long timeDelta)
    {
		powerTimeLeft -= timeDelta;
		GameManager.GetSingleton ().SendNotification ("PowerTimeChange");
		if (powerTimeLeft <= 0) 
		{
			int count = 1;
			while (-powerTimeLeft > ProxyManager.baseValue.life_time * 1000) 
			{
				powerTimeLeft += ProxyManager.baseValue.life_time * 1000;
				count++;
			}

			PowerChange (-count, false);
		}

    }

    /// <summary>
    /// The cap of 5 is written out here and in PowerChange and CheckTime.
    /// </summary>
    public bool IsPowerFull()
    {
        return player.power >= 5;
    }
	#endregion
	#region gem
	public bool HasEnoughGem(int cost , bool pop = false)
	{
		bool ret = player.gem >= cost;
		if(!ret && pop)
		{
			Utility.PopConfirm(Utility.GetString(527),string.Empty,false);
			return ret;
		}
		return ret;
	}
	public void GemChange(int cost)
	{
        // Gems do not change until the cottage level passes ConstDefine.GEM_LEVEL; until then the
        // call just returns.
        if (ProxyManager.cottageProxy.Current <= ConstDefine.GEM_LEVEL)
        {
            return;
        }
		if(!this.HasEnoughGem(cost))
		{
			return;
		}
		player.gem -= cost;
		GameManager.GetSingleton ().SendNotification ("GemChange");
	}
	#endregion

    /////////////////////////////////////////////////////////////
    #region save and load
    /////////////////////////////////////////////////////////////

    public void SaveData()
    {
        string output = string.Empty;

        // The player record is serialized into one string; the remaining fields each go into their
        // own PlayerPrefs key as text.
        BinarySerializeFactory.GetSerilizer().Serialize<Data.Player>(this.player, ref output);

        PlayerPrefs.SetString(PlayerPrefDefine.PLAYER, output);
        PlayerPrefs.SetString(PlayerPrefDefine.CreateDay, this.createDay.ToString());
        PlayerPrefs.SetString(PlayerPrefDefine.PlayerName, this.playerName);
        PlayerPrefs.SetString(PlayerPrefDefine.PlayerBuyGold, this.goldBuy.ToString());
        PlayerPrefs.SetString(PlayerPrefDefine.LastQuitDay, this.lastQuitDay.ToString());
    }

    public void LoadData ()
	{
        this.flag = 0;

        string serialized = PlayerPrefs.GetString(PlayerPrefDefine.PLAYER);

        Data.Player temp = null;
        // No saved record means a first run, so a fresh Player is built with its Init defaults.
        if (string.IsNullOrEmpty(serialized))
        {
            temp = new Data.Player();
            temp.Init();
        }
        else
        {
            temp = BinarySerializeFactory.GetSerilizer().Deserialize<Data.Player>(serialized);
        }

		this.player = temp;

        // Audio and screen sleep follow the loaded settings: autoLockOn keeps the system timeout,
        // otherwise the screen never sleeps.
        AudioManager.Instance.SwitchBGM(this.player.musicOn);
        AudioManager.Instance.SwitchSFX(this.player.sfxOn);
        Screen.sleepTimeout = (ProxyManager.playerProxy.player.autoLockOn) ? SleepTimeout.SystemSetting : SleepTimeout.NeverSleep;

        string day = PlayerPrefs.GetString(PlayerPrefDefine.CreateDay);
        if (string.IsNullOrEmpty(day))
        {
            this.createDay = 0;
        }
        else
        {
            this.createDay = int.Parse(day);
        }

        string shared = PlayerPrefs.GetString(PlayerPrefDefine.SHARE);
        if (string.IsNullOrEmpty(shared))
        {
            this.isShare = false;
        }
        else
        {
            this.isShare = bool.Parse(shared);
        }

        string name = PlayerPrefs.GetString(PlayerPrefDefine.PlayerName);
        if (string.IsNullOrEmpty(name))
        {
            // The default name is string 499 plus the server time modulo 10000, so a time ending
            // in 12345 gives the suffix 2345.
            this.playerName = Utility.GetString(499) + (Utility.GetCurrentServerTime() % 10000);
        }
        else
        {
            this.playerName = name;
        }

        string goldstring = PlayerPrefs.GetString(PlayerPrefDefine.PlayerBuyGold);
        if (string.IsNullOrEmpty(goldstring))
        {
            this.goldBuy = 0;
        }
        else
        {
            this.goldBuy = int.Parse(goldstring);
        }

        string quitday = PlayerPrefs.GetString(PlayerPrefDefine.LastQuitDay);
        if (string.IsNullOrEmpty(quitday))
        {
            // With no saved quit day, the current day is used.
            this.lastQuitDay = Utility.GetCurrentDay();
        }
        else
        {
            this.lastQuitDay = int.Parse(quitday);
        }

		// Credits power recovered while the game was closed and restarts the countdown if power is
		// still below the cap.
		CheckTime();
    }
    #endregion

    /////////////////////////////////////////////////////////////
    #region process message
    /////////////////////////////////////////////////////////////
    
    public void ProcessApplicationPause()
    {
    }

    #region flag
    public void SetFlag(int _flag)
    {
        // Flags form a bit mask: SetFlag ORs bits in, RemoveFlag clears them, and HasFlag is true
        // when any requested bit is set. For example, a flag of 0b101 queried with 0b100 gives
        // true.
        this.flag |= _flag;
        GameManager.GetSingleton().SendNotification("PlayerFlagChange");
    }

    public bool HasFlag(int _flag)
    {
        int tempflag = this.flag & _flag;
        return tempflag > 0;
    }

    public void RemoveFlag(int _flag)
    {
        this.flag &= ~_flag;
        GameManager.GetSingleton().SendNotification("PlayerFlagChange");
    }

    /// <summary>
    /// Starts the poor-player gift if the flag is already set. Otherwise it sets the flag first,
    /// but only when the player has bought no gold, the cottage level is above 45 and gift3Level is
    /// still -1.
    /// </summary>
    public void CheckFlag()
    {
        if (this.HasFlag(PLAYER_MASK.PLAYER_MASK_POOR))
        {
			ProxyManager.activityProxy.GetActivityT<Gift>(Activity_Type.Gift).StartGift(ConstDefine.PoorActivity, false);
        }
        else if (this.goldBuy == 0 && ProxyManager.cottageProxy.Current > 45 && ProxyManager.activityProxy.GetActivityT<Gift>(Activity_Type.Gift).gift3Level == -1)
        {
            this.SetFlag(PLAYER_MASK.PLAYER_MASK_POOR);
			ProxyManager.activityProxy.GetActivityT<Gift>(Activity_Type.Gift).StartGift(ConstDefine.PoorActivity, false);
        }
    }
    #endregion

    public void ProcessApplicationResume()
    {
        // Resume runs the offline power catch-up and the gift check, then refreshes the power
        // display.
        CheckTime();
        this.CheckFlag();

        // 玩家界面的电力上限可能发生变化
        GameManager.GetSingleton().SendNotification("PowerChange");
        if (this.israting)
        {
            GameManager.GetSingleton().SendNotification("UIRate_RateSuccess");
            this.israting = false;
        }
    }

	/// <summary>
	/// Grants the whole periods elapsed since powerTimeStart. With a 600000 period and 1500000
	/// elapsed, count is 2 and power rises by 2. If power is still below 5, powerTimeStart moves
	/// forward 1200000 and powerTimeLeft becomes 600000 - 300000 = 300000. Reaching the cap clamps
	/// power to 5 and zeroes the countdown.
	/// </summary>
	public void CheckTime () 
	{
		if (!IsPowerFull ()) 
		{
			int count = (int)((Utility.GetCurrentServerTime () - player.powerTimeStart) / (ProxyManager.baseValue.life_time * 1000));
			player.power += count;
			if (player.power > 5)
			{
				player.power = 5;
				powerTimeLeft = 0;
			}
			if (!IsPowerFull ())
			{
				player.powerTimeStart += count * ProxyManager.baseValue.life_time * 1000;
				powerTimeLeft = ProxyManager.baseValue.life_time * 1000 - (Utility.GetCurrentServerTime () - player.powerTimeStart);
				TimeManager.Instance.PushTimeEvent (UpdatePower);
			}
		}
	}

	/// <summary>
	/// Sets a full countdown. Unless onlyRefresh is set, it also moves powerTimeStart to now, so
	/// CheckTime measures from this point.
	/// </summary>
	void ResetPowerUpdate(bool onlyRefresh)
	{
        this.powerTimeLeft = ProxyManager.baseValue.life_time * 1000;

		if(!onlyRefresh)
		{
			player.powerTimeStart = Utility.GetCurrentServerTime ();
			GameManager.GetSingleton ().SendNotification ("PowerTimeChange");
		}
	}

    /// <summary>
    /// reward is a comma list of id:count pairs. A gold id adds gold without a popup through
    /// GoldChange with the count negated; any other id goes into the bag. A string with no ':' at
    /// all is ignored, while a malformed pair makes int.Parse throw partway through.
    /// </summary>
    public void GetReward(string reward, bool popreward = false)
    {
        if (reward.IndexOf(":") < 0)
        {
            return;
        }

        string[] rarray = reward.Split(',');
        foreach (var r in rarray)
        {
            int id = int.Parse(r.Substring(0, r.IndexOf(":")));
            int count = int.Parse(r.Substring(r.IndexOf(":") + 1));

            if (id == ItemDefine.GOLD)
            {
                this.GoldChange(-1 * count, false);
            }
            else
            {
                ProxyManager.bagProxy.AddBagItem(id, count);
            }
        }

        // With popreward set, the reward panel opens and receives the raw reward string.
        if (popreward)
        {
			UIPanelManager.Instance.OpenUI ("UIRewardGet");
            GameManager.GetSingleton().SendNotification("UIRewardGet_RefreshUI", reward);
        }
    }

    #endregion

    public void CheckSendDeviceInfo()
    {
        var msg = new MsgSyncPlayerUp();
        NetManager.Instance.SendData(0, PROTO_CODE.SYNC_PLAYER, msg.ToByte());
    }

    public void RegisterDeviceInfo()
    {
        var msg = new MsgRegistUp();
        NetManager.Instance.SendData(0, PROTO_CODE.REGIST, msg.ToByte());
    }

    public void ProcessDeviceInfoSend()
    {
        this.createDay = Utility.GetCurrentDay();
    }

    /// <summary>
    /// Runs once: after versionProxy.isRated is set it returns at once; before that it grants 1000
    /// gold and marks israting.
    /// </summary>
    public void ProcessRate()
    {
        if (ProxyManager.versionProxy.isRated == true)
        {
            return;
        }

        this.israting = true;

        ProxyManager.versionProxy.isRated = true;
        ProxyManager.playerProxy.GoldChange(-1000, false);
    }

    public void ChangeName(string name)
    {
        this.playerName = name;
        GameManager.GetSingleton().SendNotification("PlayerNameChange");
    }

	/// <summary>
	/// Joins the player stream and five fields with commas. The name may itself contain commas,
	/// which RecoverFromNet allows for.
	/// </summary>
	public string NetSaveData()
	{
		string ret = string.Empty;

		this.player.ToDataSteam(ref ret);

		return string.Format(
			"{0},{1},{2},{3},{4},{5}",
			ret, this.createDay, this.playerName, this.isShare, this.goldBuy, this.lastQuitDay
		);
	}

	/// <summary>
	/// Reads fields from both ends: the player at 0, createDay at 1, the last three from the end,
	/// and the name from everything between. For parts [hex, 3, a, b, False, 0, 12], n is 7, and
	/// the name joins parts 2 and 3 into "a,b".
	/// </summary>
	public void RecoverFromNet(string data)
	{
        this.flag = 0;

        var parts = data.Split(',');

        var temp = new Data.Player();
        temp.ToStruct(Utility.ToHexBytes(parts[0]));
        this.player = temp;

        AudioManager.Instance.SwitchBGM(this.player.musicOn);
        AudioManager.Instance.SwitchSFX(this.player.sfxOn);
        Screen.sleepTimeout = (ProxyManager.playerProxy.player.autoLockOn) ? SleepTimeout.SystemSetting : SleepTimeout.NeverSleep;

        int n = parts.Length;
        this.createDay = int.Parse(parts[1]);
        this.playerName = string.Join(",", parts, 2, n - 5);
        this.isShare = bool.Parse(parts[n - 3]);
        this.goldBuy = int.Parse(parts[n - 2]);
        this.lastQuitDay = int.Parse(parts[n - 1]);

        // The offline power catch-up and the gift check run only after the new state is in place.
        this.CheckTime();
		CheckFlag ();
	}
}

/// <summary>
/// One shareable action with a daily play allowance and a cooldown between plays. cdinterval and
/// cdTimeLeft use the scale of TimeManager deltas: the constructor's interval multiplied by 1000.
/// </summary>
public class ShareModel
{
    public string name;
    public long cdTimeLeft;
    public long cdinterval;
    public int playLeft;
    public int playLimit;
    public long timestart;
    public int current;

    public ShareModel() { }

    public ShareModel(string _name, long _cdinterval, int _limit)
    {
        this.name = _name;
        this.cdTimeLeft = 0;
        this.cdinterval = _cdinterval * 1000;
        this.playLeft = _limit;
        this.playLimit = _limit;

        if(cdTimeLeft > 0)
        {
            this.timestart = Utility.GetCurrentServerTime();
            TimeManager.Instance.PushTimeEvent(UpdateCD);
        }
    }

    /// <summary>
    /// Counts the cooldown down, clamps it to 0 and unregisters itself once it runs out.
    /// </summary>
    public void UpdateCD(long timeDelta)
    {
        this.cdTimeLeft -= timeDelta;

        if (this.cdTimeLeft <= 0)
        {
            this.cdTimeLeft = 0;
            TimeManager.Instance.RemoveTimeEvent(UpdateCD);
        }
    }

    /// <summary>
    /// ShareMain pays the share_reward entry at index current as gold. ShareUpdate pays the current
    /// scene's unlock_reward entry for the country level. current and playLeft then advance, and
    /// the cooldown restarts only while plays remain and the interval is above zero.
    /// </summary>
    public void ProcessPlay()
    {
        if (string.Compare(this.name, "ShareMain") == 0)
        {
            string[] rarray = ProxyManager.baseValue.share_reward.Split(',');
            ProxyManager.playerProxy.GoldChange(-1 * int.Parse(rarray[this.current]), false, false);
        }
        else if (string.Compare(this.name, "ShareUpdate") == 0)
        {
            Country country = ProxyManager.cottageProxy.cottage.GetCountry(ProxyManager.cottageProxy.curScense);

            ScenesTemplate template = ProxyManager.scenesTemplateProxy.GetTemplateById(country.countryId);

            string[] cottageReward = template.unlock_reward.Split(';');
            string reward = cottageReward[country.level];

            ProxyManager.playerProxy.GetReward(reward);
        }

        this.current++;
        this.playLeft--;
        //　后续的cd
        if (this.playLeft > 0)
        {
            this.cdTimeLeft = this.cdinterval;
            if (cdTimeLeft > 0)
            {
                this.timestart = Utility.GetCurrentServerTime();
                TimeManager.Instance.PushTimeEvent(UpdateCD);
            }
        }
    }

    public bool IsAvaliable()
    {
        return this.cdTimeLeft <= 0 && this.playLeft > 0;
    }

    /// <summary>
    /// The day-pass reset restores the plays and the reward index but leaves any running cooldown
    /// alone.
    /// </summary>
    public void Reset()
    {
        this.current = 0;
        this.playLeft = this.playLimit;
    }

    /// <summary>
    /// Field order here must match ToStructReader; timestart is not written.
    /// </summary>
    public void ToDataSteamWriter(ref ByteStreamWriter bsw)
    {
        bsw.WriteUTF8WithLength(this.name);
        bsw.WriteLong(this.cdTimeLeft);
        bsw.WriteLong(this.cdinterval);
        bsw.WriteInt(this.playLeft);
        bsw.WriteInt(this.playLimit);
        bsw.WriteInt(this.current);
    }

    public void ToStructReader(ref ByteStreamReader bsr)
    {
        this.name = bsr.ReadUTF8WithLength();
        this.cdTimeLeft = bsr.ReadLong();
        this.cdinterval = bsr.ReadLong();
        this.playLeft = bsr.ReadInt();
        this.playLimit = bsr.ReadInt();

        // A cooldown that was still running when saved resumes ticking after load.
        if(this.cdTimeLeft > 0)
        {
            TimeManager.Instance.PushTimeEvent(UpdateCD);
        }

        // current is read last because the writer puts it last.
        this.current = bsr.ReadInt();
    }
}

/// <summary>
/// shares stays null until LoadData or RecoverFromNet fills it, and CheckTime and GetShare need it
/// set.
/// </summary>
public class SharePorxy : Proxy, IDataSyncable
{
    List<ShareModel> shares;

    public SharePorxy()
        : base("SharePorxy")
    {
        MessageDispatcher.AddObserver(this.ProcessApplicationPause, RSMessageType.APPLICATION_PAUSE);
        MessageDispatcher.AddObserver(this.ProcessApplicationResume, RSMessageType.APPLICATION_RESUME);
        MessageDispatcher.AddObserver(ProcessDayPass, RSMessageType.DAY_PASS);
    }

    void ProcessDayPass()
    {
        // A day pass before any load has nothing to reset.
        if (this.shares == null)
        {
            return;
        }
        for(int i = 0; i < this.shares.Count; i++)
        {
            this.shares[i].Reset();
        }
    }

    #region save & load
    public void SaveData()
    {
        string str = string.Empty;

        this.ToDataSteam(ref str);

        PlayerPrefs.SetString(PlayerPrefDefine.SHAREDATA, str.ToString());
        
    }

    public void LoadData()
    {
        string data = PlayerPrefs.GetString(PlayerPrefDefine.SHAREDATA);
        if (string.IsNullOrEmpty(data))
        {
            this.InitShareList();
        }
        else
        {
            this.ToStruct(Utility.ToHexBytes(data));
        }

        CheckTime();
    }
    #endregion

    /// <summary>
    /// ShareMain allows one play per share_reward entry with interval 180 (180000 after scaling);
    /// ShareUpdate has no cooldown and 999 plays.
    /// </summary>
    void InitShareList()
    {
        string [] sharesValue = ProxyManager.baseValue.share_reward.Split(',');
        
        this.shares = new List<ShareModel>();
        this.shares.Add(new ShareModel("ShareMain", 180, sharesValue.Length));
        this.shares.Add(new ShareModel("ShareUpdate", 0, 999));
    }

    #region event process
    public void ProcessApplicationPause()
    {
    }

    public void ProcessApplicationResume()
    {
    }

    /// <summary>
    /// Applies the time elapsed since each entry's timestart to its cooldown.
    /// </summary>
    public void CheckTime()
    {
        for(int i = 0; i< this.shares.Count; i++)
        {
            long timeDelta = Utility.GetCurrentServerTime() - this.shares[i].timestart;
            this.shares[i].UpdateCD(timeDelta);
        }
    }
    #endregion

    public ShareModel GetShare(string name)
    {
        for(int i = 0; i < this.shares.Count; i++)
        {
            if(string.Compare(this.shares[i].name, name) == 0)
            {
                return this.shares[i];
            }
        }

        return null;
    }

    public void ToDataSteam(ref string result)
    {
        var bsw = new ByteStreamWriter();

        this.ToDataSteamWriter(ref bsw);

        result = Utility.ToHexString(bsw.GetBuffer());

        bsw.Dispose();
    }

    public void ToStruct(byte[] data)
    {
        ByteStreamReader bsr = new ByteStreamReader(data);

        this.ToStructReader(ref bsr);

        bsr.Dispose();
    }

    public void ToDataSteamWriter(ref ByteStreamWriter bsw)
    {
        if (this.shares == null)
        {
            // The entry count is written as a short ahead of the entries; a null list writes 0.
            bsw.WriteShort(0);
            return;
        }

        bsw.WriteShort(this.shares.Count);
        for (int i = 0; i < this.shares.Count; i++)
        {
            this.shares[i].ToDataSteamWriter(ref bsw);
        }
    }

    public void ToStructReader(ref ByteStreamReader bsr)
    {
        short count = bsr.ReadShort();
        // A count of zero or less falls back to the default list, so loading never leaves shares
        // null.
        if (count > 0)
        {
            this.shares = new List<ShareModel>(count);
            for (int i = 0; i < count; i++)
            {
                ShareModel sm = new ShareModel();
                sm.ToStructReader(ref bsr);
                this.shares.Add(sm);
            }
        }
        else
        {
            this.InitShareList();
        }
    }

    public string NetSaveData()
    {
        string ret = string.Empty;
        this.ToDataSteam(ref ret);
        return ret;
    }

    public void RecoverFromNet(string data)
    {
        this.ToStruct(Utility.ToHexBytes(data));
    }
}

/// <summary>
/// verison holds the app version that was last processed; the cottage_ fields track the current
/// step of the difficulty table.
/// </summary>
public class VersionProxy : Proxy, IDataSyncable
{
    public string verison;
    public string lastUpdateRewardVersion;

    public int cottage_lastStart;

    public int cottage_fail;
    public int cottage_index;
    public int cottage_round;

    public bool isRated;
    public int rateCounter;

    public VersionProxy() : base("VersionProxy")
    {
    }

    public override void Reset()
    {
    }

    #region save & load
    public void SaveData()
    {
        string str = string.Empty;

        this.ToDataSteam(ref str);

        PlayerPrefs.SetString(PlayerPrefDefine.VERSIONINFO, str.ToString());
    }

    public void LoadData()
    {
        string data = PlayerPrefs.GetString(PlayerPrefDefine.VERSIONINFO);
        // With no saved data, the running version is taken and play starts at the first difficulty
        // step.
        if (string.IsNullOrEmpty(data))
        {
            // 第一次进入这个游戏
            this.verison = Application.version;
            this.cottage_index = 0;
            this.SetCottageFail();
            this.SetCottageFailRound();
        }
        else
        {
            this.ToStruct(Utility.ToHexBytes(data));
            // cottage_round is not in the stream, so it is recomputed from the loaded index.
            this.SetCottageFailRound();
        }

        CheckVersion();
    }
    #endregion

    /// <summary>
    /// Acts only when the stored version differs from the app's and is below 2.0; a stored 2.0 or
    /// higher returns without updating verison. version_update_reward is read as
    /// "&lt;version&gt;?&lt;reward&gt;". If the app is at least that version, an UpdateReward mail
    /// carries the reward part. The guide is then skipped and the version recorded.
    /// </summary>
    private void CheckVersion()
    {
        if (string.Compare(this.verison, Application.version) == 0)
        {
            return;
        }

        if (CompareVersion(this.verison, "2.0") >= 0)
        {
            return;
        }
		var temp = ProxyManager.baseValue.version_update_reward;
		int splitIndex = temp.IndexOf('?');
		string compareVersion = temp.Substring (0, splitIndex);
		if (CompareVersion (Application.version, compareVersion) >= 0) 
		{
			Mail mail = new Mail (Mail_Type.UpdateReward);
			mail.param1 = ProxyManager.baseValue.version_update_reward.Substring (splitIndex + 1);
			ProxyManager.mailProxy.PushMail (mail);
		}

        // reset guide
        ProxyManager.guideDataProxy.SkipGuide();

        this.verison = Application.version;
    }

    /// <summary>
    /// Compares the dot-separated parts as numbers, padding the shorter version with 0, so "1.10"
    /// vs "1.9" gives 1 and "2" vs "2.0" gives 0. Parts that are not both integers fall back to
    /// string.Compare, and null is treated as empty.
    /// </summary>
    private static int CompareVersion(string a, string b)
    {
        string[] pa = (a ?? string.Empty).Split('.');
        string[] pb = (b ?? string.Empty).Split('.');
        for (int i = 0; i < Math.Max(pa.Length, pb.Length); i++)
        {
            int x = 0, y = 0;
            string sa = i < pa.Length ? pa[i] : "0";
            string sb = i < pb.Length ? pb[i] : "0";
            if (int.TryParse(sa, out x) && int.TryParse(sb, out y))
            {
                if (x != y) return x < y ? -1 : 1;
            }
            else if (string.Compare(sa, sb) != 0)
            {
                return string.Compare(sa, sb);
            }
        }
        return 0;
    }

    /// <summary>
    /// cottage_difficult_down is a comma list of fail:round pairs. The index is clamped into range,
    /// then the part before ':' becomes cottage_fail. For "3:5,6:4", index 1 gives 6, and index 7
    /// is clamped to 1.
    /// </summary>
    public void SetCottageFail()
    {
        string failcottage = ProxyManager.baseValue.cottage_difficult_down;
        var failarray = failcottage.Split(',');
        if (this.cottage_index < 0)
        {
            this.cottage_index = 0;
        }

        if (this.cottage_index > failarray.Length - 1)
        {
            this.cottage_index = failarray.Length - 1;
        }

        string temp = failarray[this.cottage_index];
        int index = temp.IndexOf(':');

        this.cottage_fail = int.Parse(temp.Substring(0, index));
    }

    /// <summary>
    /// Uses the same lookup and clamping but takes the part after ':', so "3:5,6:4" at index 0
    /// gives 5.
    /// </summary>
    public void SetCottageFailRound()
    {
        string failcottage = ProxyManager.baseValue.cottage_difficult_down;
        var failarray = failcottage.Split(',');

        if (this.cottage_index < 0)
        {
            this.cottage_index = 0;
        }

        if (this.cottage_index > failarray.Length - 1)
        {
            this.cottage_index = failarray.Length - 1;
        }

        string temp = failarray[this.cottage_index];
        int index = temp.IndexOf(':');

        this.cottage_round = int.Parse(temp.Substring(index + 1));
    }

    #region cottage diffyct
    /// <summary>
    /// Once cottage_fail has run out, the round count comes from the current step before the index
    /// advances, and the fail threshold comes from the next step. At the last step, the clamp keeps
    /// reusing that step.
    /// </summary>
    public bool CottageFailTrigger()
    {
        if (this.cottage_fail <= 0)
        {
            this.SetCottageFailRound();

            this.cottage_index++;
            this.SetCottageFail();

            return true;
        }
        return false;
    }

    public void ResetCottageFail()
    {
        this.cottage_index = 0;
        this.SetCottageFail();
        this.SetCottageFailRound();
    }

    /// <summary>
    /// Each call spends one round; at zero the cottage trigger is removed and the count is held at
    /// 0.
    /// </summary>
    public void UpdateDiffcultyDown()
    {
        this.cottage_round--;
        if (this.cottage_round <= 0)
        {
            LevelManager.Instance.RemoveCottageTrigger();
            this.cottage_round = 0;
        }
    }

    #endregion

    #region rate us
    public void ResetRate()
    {
        this.rateCounter = 10;
    }

    public void ReduceRate()
    {
        this.rateCounter--;
    }
    #endregion

    public void ToDataSteam(ref string result)
    {
        var bsw = new ByteStreamWriter();

        this.ToDataSteamWriter(ref bsw);

        result = Utility.ToHexString(bsw.GetBuffer());

        bsw.Dispose();
    }

    public void ToStruct(byte[] data)
    {
        ByteStreamReader bsr = new ByteStreamReader(data);

        this.ToStructReader(ref bsr);

        bsr.Dispose();
    }

    /// <summary>
    /// Order must match ToStructReader; cottage_round is not written.
    /// </summary>
    public void ToDataSteamWriter(ref ByteStreamWriter bsw)
    {
        bsw.WriteUTF8WithLength(this.verison);
        bsw.WriteUTF8WithLength(this.lastUpdateRewardVersion);
        bsw.WriteInt(this.cottage_lastStart);
        bsw.WriteInt(this.cottage_fail);
        bsw.WriteInt(this.cottage_index);
        bsw.WriteBool(this.isRated);
        bsw.WriteInt(this.rateCounter);
    }

    public void ToStructReader(ref ByteStreamReader bsr)
    {
        this.verison = bsr.ReadUTF8WithLength();
        this.lastUpdateRewardVersion = bsr.ReadUTF8WithLength();
        this.cottage_lastStart = bsr.ReadInt();
        this.cottage_fail = bsr.ReadInt();
        this.cottage_index = bsr.ReadInt();
        this.isRated = bsr.ReadBool();
        this.rateCounter = bsr.ReadInt();
    }

    public string NetSaveData()
    {
        string ret = string.Empty;
        this.ToDataSteam(ref ret);
        return ret;
    }

    public void RecoverFromNet(string data)
    {
		this.ToStruct(Utility.ToHexBytes(data));

		// A restored version goes through the same update check as a local load.
		this.CheckVersion ();
    }
}
