/*
 * Drives the seven-day newbie task panel. It listens for task and reward notifications, rebuilds
 * the task rows and reward icons from the SevenDayTask activity, and claims the final reward. Rows
 * and reward icons are pooled in two lists that only grow. Each refresh hides every pooled entry
 * and then shows only as many as the data needs. RefreshUI and OnGetReward both compare the
 * completed count with the pooled row count, so the claim button and the claim check depend on a
 * refresh having built the rows.
 */
using System.Collections.Generic;
using UnityEngine;
using UNetPkg;

public class UINewbieTaskMediator : BaseCommMediator<UINewbieTask>
{
	#region CONST

	public const string NAME = "UINewbieTaskMediator";
	public class Notify
	{
		public const string Notify_RefreshUI = "UINewbieTask_RefreshUI";
		public const string Notify_RewardReady = "UINewbieTask_RewardReady";
	}

	#endregion

	#region Private event variable

	/// <summary>
	/// Pooled task rows, in the same order as the activity's task list; rows past the current task
	/// count stay hidden.
	/// </summary>
	List<UINewbieTaskItem>	tasks;
	List<UIItem>			itemrewards;

	#endregion

	#region Constructor

	public UINewbieTaskMediator(UINewbieTask ui)
		: base(NAME, ui)
	{
		EventDelegate.Add(ui.btn_close.onClick, OnClose);
		EventDelegate.Add(ui.btn_getReward.onClick, OnGetReward);
		tasks = new List<UINewbieTaskItem>();
		itemrewards = new List<UIItem>();
	}

	#endregion

	#region Override Base function

	protected override void AddNotifies()
	{
		this.AddNotifies<Notify>();
		AddNotify("TaskComplete");
		AddNotify("TaskRewardGet");
		AddNotify("TaskRewardGetSeven");
	}

	public override void HandleNotification(PureMVC.Interfaces.INotification notification)
	{
		switch (notification.Name)
		{
			case Notify.Notify_RefreshUI:
				RefreshUI();
				break;
			case "TaskComplete":
				RefreshUI();
				break;
			case "TaskRewardGet":
				// The body must be a boxed int task id. Only the first row with that id is
				// updated, and an unknown id changes nothing.
				int id = (int)notification.Body;
				for (int i=0;i<tasks.Count;i++)
				{
					if (tasks[i].mtaskId == id)
					{
						tasks[i].FinishGetReward();
						break;
					}
				}
				break;
			case "TaskRewardGetSeven":
				RefreshUI();
				break;
		}
	}

	#endregion

	#region Private functions

	private void RefreshUI()
	{
		SevenDayTask task = ProxyManager.activityProxy.GetActivityT<SevenDayTask>(Activity_Type.SevenDayTask);

		// Number of completed tasks.
		int completed = task.GetTaskCompleted();

		// Hide all tasks first.
		for (int i=0;i<tasks.Count;i++)
		{
			tasks[i].gameObject.SetActive(false);
		}

		// Init and show tasks.
		for (int i=0;i<task.task.Count;i++)
		{
			if (i < tasks.Count)
			{
				tasks[i].init(task.task[i]);
				tasks[i].gameObject.SetActive(true);
			}
			else
			{
				// A new row is cloned from the obj_task template under table_mission only when the
				// pool is shorter than the task list.
				UINewbieTaskItem item = UnityUtil.CreateObject<UINewbieTaskItem>(getUI.obj_task, getUI.table_mission.transform, true);
				item.gameObject.SetActive(true);
				item.init(task.task[i]);
				tasks.Add(item);
			}
		}
		getUI.table_mission.repositionNow = true;

		// Hide or show progress.
		getUI.lb_progress.gameObject.SetActive(completed < tasks.Count || task.rewardHasGet);

		// Hide or show get button.
		getUI.btn_getReward.gameObject.SetActive(completed >= tasks.Count && !task.rewardHasGet);
		// The progress label and the claim button never show together. Progress shows until the
		// completed count reaches the pooled row count, and again once the reward is taken; the
		// button shows only in between.
		getUI.lb_progress.formatText(task.GetTaskCompleted(), tasks.Count);

		// Show rewards.
		string strRewards = ProxyManager.baseValue.newbie_task_reward;
		// The reward config is a comma-separated list of id:count pairs; for example "12:3,7:1"
		// yields two icons, id 12 with 3 and id 7 with 1. An entry without a colon throws in the
		// parsing below.
		string[] rewards = strRewards.Split(new char[]{','});
		// QuickHideList is replaced each refresh with one slot per reward, filled with each icon's
		// obj_show object.
		getUI.QuickHideList = new GameObject[rewards.Length];

		for (int i=0;i<itemrewards.Count;i++)
		{
			itemrewards[i].gameObject.SetActive(false);
		}
		for (int i=0;i<rewards.Length;i++)
		{	
			string reward = rewards[i];
			int itemId = int.Parse(reward.Substring(0, reward.IndexOf(":")));
			int itemNum = int.Parse(reward.Substring(reward.IndexOf(":") + 1));
			if (i < itemrewards.Count)
			{
				itemrewards[i].InitBagItemplate(itemId, itemNum, true);
				itemrewards[i].gameObject.SetActive(true);
				itemrewards[i].obj_get.SetActive(task.rewardHasGet);
				itemrewards[i].obj_show.SetActive(!task.rewardHasGet);
				getUI.QuickHideList[i] = itemrewards[i].obj_show;
			}
			else
			{
				UIItem item = UnityUtil.CreateObject<UIItem>(getUI.obj_reward, getUI.table_reward.transform, true);
				item.gameObject.SetActive(true);
				item.InitBagItemplate(itemId, itemNum, true);
				item.obj_get.SetActive(task.rewardHasGet);
				item.obj_show.SetActive(!task.rewardHasGet);
				getUI.QuickHideList[i] = item.obj_show;
				itemrewards.Add(item);
			}
		}

		getUI.table_reward.repositionNow = true;
	}

	private void OnClose()
	{
		UIPanelManager.Instance.CloseUI(getUI.GetUIName());
	}
	
	private void OnGetReward()
	{
		SevenDayTask task = ProxyManager.activityProxy.GetActivityT<SevenDayTask>(Activity_Type.SevenDayTask);

		// Number of completed tasks.
		int completed = task.GetTaskCompleted();

		// Claiming requires the completed count to equal the pooled row count exactly; otherwise a
		// message pops up and GetReward is not called.
		if (completed != tasks.Count)
		{
			Utility.PopConfirm("No reward available!", string.Empty, false, null, null);
			return;
		}

		AudioManager.Instance.PlayWavByName(SoundDefine.GETREWARD);

		task.GetReward();

		getUI.btn_getReward.gameObject.SetActive(false);
		// The whole reward icon pool is handed over, including any icons hidden by the last
		// refresh.
		UIPopCenter.Instance.CollectPopItem(itemrewards);
	}

	#endregion
}
