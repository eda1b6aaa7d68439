/// <summary>
/// Seven-day sign-in. GetSignReward advances lastSignReward, stamps today in lastSignDay and grants
/// that entry of sign_reward, so HasSignRewardGet stays true for the rest of that day. SaveData and
/// LoadData keep both ints as PlayerPrefs strings, and an empty value loads as -1. NetSaveData and
/// RecoverFromNet use "reward,day" text.
/// </summary>
public class SevenDaySign : BasicActivity
{
    // index (0-6) of the last day whose reward was taken, -1 before the first
    public int lastSignReward;
    /// <summary>
    /// The Utility.GetCurrentDay value at the last claim, -1 before any.
    /// </summary>
    public int lastSignDay;

    public SevenDaySign()
    {
        mType = Activity_Type.SevenDaySign;
        lastSignReward = -1;
        lastSignDay = -1;
    }

    public bool HasSignRewardGet()
    {
        return lastSignDay == Utility.GetCurrentDay();
    }

    // sign_reward: the seven days' rewards separated by ';', each "id:count,id:count"
    public string GetCurSignReward(int day)
    {
        return ProxyManager.baseValue.sign_reward.Split(';')[day];
    }

    public void GetSignReward()
    {
        // The increment comes before the lookup, so the first claim goes from -1 to 0 and takes
        // the first sign_reward entry.
        lastSignReward++;
        lastSignDay = Utility.GetCurrentDay();
        ProxyManager.playerProxy.GetReward(GetCurSignReward(lastSignReward), true);
        GameManager.GetSingleton().SendNotification("SignRewardGet");
    }

    public override void SaveData()
    {
        UnityEngine.PlayerPrefs.SetString(PlayerPrefDefine.SIGNREWARD, lastSignReward.ToString());
        UnityEngine.PlayerPrefs.SetString(PlayerPrefDefine.SIGNDAY, lastSignDay.ToString());
    }

    public override void LoadData()
    {
        string reward = UnityEngine.PlayerPrefs.GetString(PlayerPrefDefine.SIGNREWARD);
        if (string.IsNullOrEmpty(reward))
        {
            lastSignReward = -1;
        }
        else
        {
            lastSignReward = int.Parse(reward);
        }

        string day = UnityEngine.PlayerPrefs.GetString(PlayerPrefDefine.SIGNDAY);
        if (string.IsNullOrEmpty(day))
        {
            lastSignDay = -1;
        }
        else
        {
            lastSignDay = int.Parse(day);
        }
    }

    public override string NetSaveData()
    {
        return string.Format("{0},{1}", lastSignReward, lastSignDay);
    }

    public override void RecoverFromNet(string data)
    {
        string[] ay = data.Split(',');
        lastSignReward = int.Parse(ay[0]);
        lastSignDay = int.Parse(ay[1]);
    }
}
