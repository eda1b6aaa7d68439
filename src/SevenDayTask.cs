/*
 * Runs newbie tasks over days. Start makes one Task per newbie task template and records startDay.
 * CheckDayTask starts each task with status 0 whose id is at most the days since startDay plus
 * one. It runs on each DAY_PASS message and from CheckActivity. CanGetReward is true while any
 * task is complete, or when all tasks are complete or rewarded and the final reward is still
 * untaken. State is a hex string of startDay, rewardHasGet, a short task count and each Task, used
 * for both PlayerPrefs and the network.
 */
using System.Collections.Generic;
using LanraRel;

public class SevenDayTask : BasicActivity
{
    public int startDay;
    public bool rewardHasGet;
    public List<Task> task;

    public SevenDayTask()
    {
        mType = Activity_Type.SevenDayTask;
        task = new List<Task>();
        // ProcessDayPass then runs on every DAY_PASS post.
        MessageDispatcher.AddObserver(ProcessDayPass, RSMessageType.DAY_PASS);
    }

    void ProcessDayPass()
    {
        CheckDayTask();
        GameManager.GetSingleton().SendNotification("UINewbieTask_RefreshUI");
    }

    // one task a day: task id 1 opens on the start day, id 2 the day after, and so on
    public override void Start()
    {
        // A list already built or restored by LoadData or RecoverFromNet stops this, so the saved
        // startDay is kept.
        if (task.Count > 0)
        {
            return;
        }
        startDay = Utility.GetCurrentDay();
        rewardHasGet = false;
        for (int i = 0; i < ProxyManager.newbieTaskTemplateProxy.GetDataCount(); i++)
        {
            Task t = new Task();
            t.Init(ProxyManager.newbieTaskTemplateProxy.GetTemplateByIndex(i));
            task.Add(t);
        }
        CheckDayTask();
    }

    void CheckDayTask()
    {
        // With startDay 100 and today 102, day is 2, so tasks with ids up to 3 and status 0 are
        // started.
        int day = Utility.GetCurrentDay() - startDay;
        for (int i = 0; i < task.Count; i++)
        {
            if (task[i].status == 0 && task[i].taskId <= day + 1)
            {
                task[i].CheckStartTask();
            }
        }
    }

    public int GetTaskCompleted()
    {
        int completed = 0;
        for (int i = 0; i < task.Count; i++)
        {
            // A task counts whether it is complete or its reward is already taken.
            if (task[i].IsComplete() || task[i].HasGetReward())
            {
                completed++;
            }
        }
        return completed;
    }

    public bool CanGetReward()
    {
        for (int i = 0; i < task.Count; i++)
        {
            if (task[i].IsComplete())
            {
                return true;
            }
        }
        // Any complete task makes this true first; otherwise every task must be complete or
        // rewarded and rewardHasGet still false.
        return task.Count > 0 && GetTaskCompleted() >= task.Count && !rewardHasGet;
    }

    public void GetReward()
    {
        rewardHasGet = true;
        ProxyManager.playerProxy.GetReward(ProxyManager.baseValue.newbie_task_reward, false);
        GameManager.GetSingleton().SendNotification("TaskRewardGetSeven");
    }

    public override void SaveData()
    {
        string resultstr = string.Empty;
        ToDataSteam(ref resultstr);
        UnityEngine.PlayerPrefs.SetString(PlayerPrefDefine.NEWBIETASK, resultstr);
    }

    public override void LoadData()
    {
        var datastr = UnityEngine.PlayerPrefs.GetString(PlayerPrefDefine.NEWBIETASK);
        if (string.IsNullOrEmpty(datastr))
        {
            return;
        }
        ToStruct(Utility.ToHexBytes(datastr));
    }

    // started tasks listen again for their events, and the days passed open their tasks
    public override void CheckActivity()
    {
        for (int i = 0; i < task.Count; i++)
        {
            if (task[i].status == 1)
            {
                task[i].CheckStartTask();
            }
        }
        CheckDayTask();
    }

    public void ToDataSteam(ref string result)
    {
        ByteStreamWriter bsw = new ByteStreamWriter();
        ToDataSteamWriter(ref bsw);
        result = Utility.ToHexString(bsw.GetBuffer());
        bsw.Dispose();
    }

    public void ToStruct(byte[] data)
    {
        ByteStreamReader bsr = new ByteStreamReader(data);
        ToStructReader(ref bsr);
        bsr.Dispose();
    }

    public void ToDataSteamWriter(ref ByteStreamWriter bsw)
    {
        bsw.WriteInt(startDay);
        bsw.WriteBool(rewardHasGet);
        // The count is written as a short, and ToStructReader reads it back with ReadShort in the
        // same place.
        bsw.WriteShort((short)task.Count);
        for (int i = 0; i < task.Count; i++)
        {
            task[i].ToDataSteamWriter(ref bsw);
        }
    }

    public void ToStructReader(ref ByteStreamReader bsr)
    {
        startDay = bsr.ReadInt();
        rewardHasGet = bsr.ReadBool();
        short count = bsr.ReadShort();
        // The loaded tasks replace the whole list.
        task = new List<Task>(count);
        for (int i = 0; i < count; i++)
        {
            Task t = new Task();
            t.ToStructReader(ref bsr);
            task.Add(t);
        }
    }

    public override string NetSaveData()
    {
        string result = string.Empty;
        ToDataSteam(ref result);
        return result;
    }

    public override void RecoverFromNet(string data)
    {
        ToStruct(Utility.ToHexBytes(data));
    }
}
