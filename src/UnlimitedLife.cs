/// <summary>
/// Times an unlimited-life activity in milliseconds. AddUnlimited starts a run or extends one that
/// is still going, TimeManager calls UpdateActivity to count activityTimeLeft down, and EndActivity
/// clears the run. Only unlimitedTimeStart and unlimitedTime are saved, as "start,length", either
/// to PlayerPrefs or for the server. CheckActivity rebuilds the time left from those two values and
/// the server time, so they must be restored before it is called.
/// </summary>
public class UnlimitedLife : BasicActivity
{
    public long unlimitedTimeStart;
    public long unlimitedTime;

    public UnlimitedLife()
    {
        mType = Activity_Type.UnlimitedLife;
        startNotify = "UnlimitedTimeStart";
        endNotify = "UnlimitedTimeEnd";
    }

    // hours of unlimited power, added to the time left when some is still running
    public void AddUnlimited(int hours)
    {
        // The 60L makes the product a long, so a large hour count does not overflow int: 2 hours
        // gives 7200000.
        long time = hours * 60L * 60 * 1000;
        // During a run the start stays the same and the length grows, so start plus length is
        // still the end: with 1h left, adding 2h makes the length 3h. The tick is not registered a
        // second time.
        if (activityTimeLeft > 0)
        {
            unlimitedTime += time;
            activityTimeLeft += time;
            GameManager.GetSingleton().SendNotification("UnlimitedTimeChange");
            return;
        }
        unlimitedTimeStart = Utility.GetCurrentServerTime();
        unlimitedTime = time;
        activityTimeLeft = time;
        TimeManager.Instance.PushTimeEvent(UpdateActivity);
        GameManager.GetSingleton().SendNotification(startNotify, mType);
    }

    public override void UpdateActivity(long timeDelta)
    {
        activityTimeLeft -= timeDelta;
        GameManager.GetSingleton().SendNotification("UnlimitedTimeChange");
        if (activityTimeLeft <= 0)
        {
            EndActivity();
        }
    }

    public override void EndActivity()
    {
        TimeManager.Instance.RemoveTimeEvent(UpdateActivity);
        // A start of zero means no run, and CheckActivity reads a saved "0,0" the same way.
        unlimitedTimeStart = 0;
        unlimitedTime = 0;
        base.EndActivity();
    }

    public override void CheckActivity()
    {
        if (unlimitedTimeStart == 0)
        {
            return;
        }
        // Example: start 1000000, length 3600000 and now 2000000 leave 2600000 ms, so the tick is
        // registered again; an end in the past ends the run at once.
        activityTimeLeft = unlimitedTimeStart + unlimitedTime - Utility.GetCurrentServerTime();
        if (activityTimeLeft > 0)
        {
            TimeManager.Instance.PushTimeEvent(UpdateActivity);
        }
        else
        {
            EndActivity();
        }
    }

    public override void SaveData()
    {
        UnityEngine.PlayerPrefs.SetString(PlayerPrefDefine.UNLIMITEDLIFE, NetSaveData());
    }

    public override void LoadData()
    {
        string data = UnityEngine.PlayerPrefs.GetString(PlayerPrefDefine.UNLIMITEDLIFE);
        if (string.IsNullOrEmpty(data))
        {
            unlimitedTimeStart = 0;
            unlimitedTime = 0;
            return;
        }
        RecoverFromNet(data);
    }

    public override string NetSaveData()
    {
        return string.Format("{0},{1}", unlimitedTimeStart, unlimitedTime);
    }

    public override void RecoverFromNet(string data)
    {
        // A string without a comma throws IndexOutOfRangeException, and a non-numeric field throws
        // FormatException.
        string[] ay = data.Split(',');
        unlimitedTimeStart = long.Parse(ay[0]);
        unlimitedTime = long.Parse(ay[1]);
    }
}
