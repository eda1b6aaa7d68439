/*
 * Tracks one task built from a template. Init parses the task's goal. CheckStartTask sets status 1
 * and either completes the task at once or subscribes ProcessTask to the matching message.
 * ProcessTask or Increase later mark the task complete and unsubscribe. Status is 0 before start,
 * 1 while running, 2 when complete (IsComplete) and 3 once GetReward has run (HasGetReward). Each
 * completion sends a TaskComplete notification with taskId. ToDataSteam and ToStruct save and
 * restore the six fields as ints in one fixed order.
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

public class Task
{
	public int taskId;
	public MISSION_TYPE TaskType;
	public int status;
	public int current;
	/// <summary>
	/// For SCENSE_UPGRADE_REACH this is the country id passed to GetCountry; it is not assigned
	/// when the template target has no comma.
	/// </summary>
	public int target;
	/// <summary>
	/// Goal value: compared with cottageProxy.Current for LEVEL_REACH, passed to GetCountry for
	/// SCENSE_UNLOCK_REACH, the required level for SCENSE_UPGRADE_REACH, and the count Increase
	/// stops at.
	/// </summary>
	public int targetval;

	public Task()
	{

	}

	public void Init(int taskid)
	{
		this.taskId = taskid;
		NewbieTaskTemplate template = ProxyManager.newbieTaskTemplateProxy.GetTemplateById(taskid);
		TaskType = (MISSION_TYPE)template.type;
		status = 0;
		current = 0;
		// Target text is one number or two joined by a comma: "5" sets only targetval to 5, while
		// "3,4" sets target 3 and targetval 4. int.Parse throws on empty or non-numeric text.
		int index = template.target.IndexOf (",");
		if (index < 0) {
			targetval = int.Parse (template.target);
		} else {
			target = int.Parse (template.target.Substring (0, index));
			targetval = int.Parse (template.target.Substring (index+1));
		}
	}

	public void Init(NewbieTaskTemplate template)
	{
		taskId = template.id;
		status = 0;
		current = 0;
		TaskType = (MISSION_TYPE)template.type;
		int index = template.target.IndexOf (",");
		if (index < 0) {
			targetval = int.Parse (template.target);
		} else {
			target = int.Parse (template.target.Substring (0, index));
			targetval = int.Parse (template.target.Substring (index+1));
		}
		if (status == 1) {
			if (TaskType == MISSION_TYPE.LEVEL_REACH) {
				MessageDispatcher.AddObserver (ProcessTask, RSMessageType.NEW_COTTAGE);
			} else if(TaskType == MISSION_TYPE.LEVEL_CHALLENGE)
			{
				MessageDispatcher.AddObserver (ProcessTask, RSMessageType.NEW_COTTAGE);
			} else if(TaskType == MISSION_TYPE.SCENSE_UNLOCK_REACH)
			{
				MessageDispatcher.AddObserver (ProcessTask, RSMessageType.SCENSE_UNLOCK);
			} else if(TaskType == MISSION_TYPE.SCENSE_UPGRADE_REACH)
			{
				MessageDispatcher.AddObserver (ProcessTask, RSMessageType.SCENSE_UPGRADE);
			} else if(TaskType == MISSION_TYPE.GOLD_COLLECT)
			{
				MessageDispatcher.AddObserver (ProcessTask, RSMessageType.GOLD_COLLECT);
			} else if(TaskType == MISSION_TYPE.BOOST_USE)
			{
				MessageDispatcher.AddObserver (ProcessTask, RSMessageType.BOOST_USE);
			}
		}
	}

	public void ProcessTask()
	{
		switch (TaskType) {
		case MISSION_TYPE.LEVEL_REACH:
			if (ProxyManager.cottageProxy.Current == targetval) {
				status = 2;
				MessageDispatcher.RemoveObserver (ProcessTask, RSMessageType.NEW_COTTAGE);
				GameManager.GetSingleton ().SendNotification ("TaskComplete", taskId);
			}
			break;
		case MISSION_TYPE.LEVEL_CHALLENGE:
			Increase (1);
			break;
		case MISSION_TYPE.SCENSE_UNLOCK_REACH:
			if (ProxyManager.cottageProxy.cottage.GetCountry (targetval) != null) {
				status = 2;
				MessageDispatcher.RemoveObserver (ProcessTask, RSMessageType.SCENSE_UNLOCK);
				GameManager.GetSingleton ().SendNotification ("TaskComplete", taskId);
			}
			break;
		case MISSION_TYPE.SCENSE_UPGRADE_REACH:
			Country country = ProxyManager.cottageProxy.cottage.GetCountry (target);
			// The level check adds one before comparing: with targetval 2, a country at level 1
			// already counts as done. A null country keeps the task waiting for the next message.
			if (country != null && country.level + 1 >= targetval) {
				status = 2;
				MessageDispatcher.RemoveObserver (ProcessTask, RSMessageType.SCENSE_UPGRADE);
				GameManager.GetSingleton ().SendNotification ("TaskComplete", taskId);
			}
			break;
		case MISSION_TYPE.GOLD_COLLECT:
				Increase (1); 
			break;
		case MISSION_TYPE.BOOST_USE:
			Increase (1); 
			break;
		}
	}

	/// <summary>
	/// Must run after Init. It sets status 1 so that Increase accepts progress. For reach-type
	/// goals that are already met, it completes at once without subscribing.
	/// </summary>
	public void CheckStartTask()
	{
		status = 1;
		switch (TaskType) {
		case MISSION_TYPE.LEVEL_REACH:
			if (ProxyManager.cottageProxy.Current >= targetval) {
				status = 2;
				GameManager.GetSingleton ().SendNotification ("TaskComplete", taskId);
			} else {
				MessageDispatcher.AddObserver (ProcessTask, RSMessageType.NEW_COTTAGE);
			}
			break;
		// Counter types always subscribe, because their progress comes only from later messages
		// routed through ProcessTask into Increase.
		case MISSION_TYPE.LEVEL_CHALLENGE:
			MessageDispatcher.AddObserver (ProcessTask, RSMessageType.NEW_COTTAGE);
			break;
		case MISSION_TYPE.SCENSE_UNLOCK_REACH:
			if (ProxyManager.cottageProxy.cottage.GetCountry (targetval) != null) {
				status = 2;
				GameManager.GetSingleton ().SendNotification ("TaskComplete", taskId);
			} else {
				MessageDispatcher.AddObserver (ProcessTask, RSMessageType.SCENSE_UNLOCK);
			}
			break;
		case MISSION_TYPE.SCENSE_UPGRADE_REACH:
			Country country = ProxyManager.cottageProxy.cottage.GetCountry (target);
			if (country != null && country.level + 1 >= targetval) {
				status = 2;
				GameManager.GetSingleton ().SendNotification ("TaskComplete", taskId);
			} else {
				MessageDispatcher.AddObserver (ProcessTask, RSMessageType.SCENSE_UPGRADE);
			}
			break;
		case MISSION_TYPE.GOLD_COLLECT:
			MessageDispatcher.AddObserver (ProcessTask, RSMessageType.GOLD_COLLECT);
			break;
		case MISSION_TYPE.BOOST_USE:
			MessageDispatcher.AddObserver (ProcessTask, RSMessageType.BOOST_USE);
			break;
		}
	}

    /// <summary>
    /// Ignores calls before CheckStartTask, while status is 0. Progress is clamped at targetval:
    /// with targetval 3 and current 2, Increase(2) gives current 3, status 2, a TaskComplete
    /// notification and removal of the counter type's observer.
    /// </summary>
    public void Increase(int val)
    {
        if (status < 1)
        {
            return;
        }
		current += val;
        if (current >= targetval)
        {
			current = targetval;
			status = 2;
			GameManager.GetSingleton ().SendNotification ("TaskComplete", taskId);
			if (TaskType == MISSION_TYPE.LEVEL_CHALLENGE) {
				MessageDispatcher.RemoveObserver (ProcessTask, RSMessageType.NEW_COTTAGE);
			}
			else if (TaskType == MISSION_TYPE.GOLD_COLLECT) {
				MessageDispatcher.RemoveObserver (ProcessTask, RSMessageType.GOLD_COLLECT);
			} else if (TaskType == MISSION_TYPE.BOOST_USE) {
				MessageDispatcher.RemoveObserver (ProcessTask, RSMessageType.BOOST_USE);
			}
        }
    }

	public void GetReward()
	{
		// The reward comes from the template looked up again by taskId, not from data stored on
		// this object.
		NewbieTaskTemplate template = ProxyManager.newbieTaskTemplateProxy.GetTemplateById(this.taskId);
		ProxyManager.playerProxy.GetReward(template.reward, false);
		status = 3;
		GameManager.GetSingleton ().SendNotification ("TaskRewardGet", taskId);
	}

    public bool IsComplete()
    {
		return status == 2;
    }

	public bool HasGetReward()
	{
		return status == 3;
	}

    /// <summary>
    /// The buffer is taken before Dispose, and the returned count is that buffer's length.
    /// </summary>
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
        bsw.WriteInt(taskId);
        bsw.WriteInt((int)TaskType);
        bsw.WriteInt(status);
        bsw.WriteInt(current);
        bsw.WriteInt(target);
		bsw.WriteInt(targetval);
    }

    /// <summary>
    /// Reads the ints in exactly the order ToDataSteamWriter writes them; changing either order
    /// breaks saved data.
    /// </summary>
    public void ToStructReader(ref ByteStreamReader bsr)
    {
        taskId = bsr.ReadInt();
        TaskType = (MISSION_TYPE)bsr.ReadInt();
        status = bsr.ReadInt();
        current = bsr.ReadInt();
        target = bsr.ReadInt();
		targetval = bsr.ReadInt();
    }
}
