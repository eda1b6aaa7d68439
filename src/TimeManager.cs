/*
 * Keeps a server clock and a countdown to the next day boundary, both in milliseconds, driven by a
 * list of callbacks. Update fires these callbacks in batches once at least one second of frame
 * time has built up. Awake registers UpdateDay, and SyncServer adds UpdateTime so that serverTime
 * advances after each sync. On resume from a pause, CheckTime replays the whole paused span
 * through the same callbacks. Crossing a day boundary posts DAY_PASS.
 */
using UnityEngine;
using System.Collections.Generic;

public class TimeManager : MonoBehaviour 
{
	private static TimeManager _instance = null;
	
	private long startTime;
	private long nextDayleft;
	private long serverTime;
	
	public long ServerTime
	{
		get{return serverTime;}
		set{serverTime = value;}
	}
	public static TimeManager Instance
	{
		get
		{
			return _instance;
		}
	}
	public delegate void UpdateFunc(long timeDelta);
	private List<UpdateFunc> updateTimeEvent;
	private int eventId;
	private long timeInterval;
	private long pauseTime;
	private long intervalTime;
	
	void Awake()
	{
		timeInterval = 0;
		_instance = this;
		updateTimeEvent = new List<UpdateFunc>();
		startTime = Utility.GetCurrentServerTime();
		// Milliseconds to the next multiple of 86400000 after startTime, plus a two-minute margin;
		// e.g. a remainder of 86,000,000 gives 400,000 + 120,000 = 520,000 ms.
		nextDayleft = 86400000L - startTime % 86400000L;
		nextDayleft += 2 * 60 * 1000;
		PushTimeEvent(UpdateDay);
		
		MessageDispatcher.AddObserver(ProcessApplicationPause, RSMessageType.APPLICATION_PAUSE);
		MessageDispatcher.AddObserver(ProcessApplicationResume, RSMessageType.APPLICATION_RESUME);
	}
	
	void OnDestroy()
	{
		_instance = null;
	}
	
	public void SyncServer(long servertime)
	{
		ServerTime = servertime;
		PushTimeEvent(UpdateTime);
	}
	public void SendSyncServer()
	{
		MsgSyncTimeUp msg = new MsgSyncTimeUp();

		NetManager.Instance.SendData(0, PROTO_CODE.SYNC_TIME, msg.ToByte());
	}
	public void PushTimeEvent(UpdateFunc _update)
	{
		if (updateTimeEvent.Contains(_update) == false)
		{
			updateTimeEvent.Add(_update);
		}
	}
	
	public void ClearTimeEvent()
	{
		updateTimeEvent.Clear();
	}
	
	public void RemoveTimeEvent(UpdateFunc _update)
	{
		if (updateTimeEvent.Contains(_update))
		{
			updateTimeEvent.Remove(_update);
		}
	}
	// Update is called once per frame
	void Update () 
	{
		long delta = (long)(Time.deltaTime * 1000);
		
		timeInterval += delta;
		
		if (timeInterval < 1000)
		{
			return;
		}
		
		// Iterating backwards lets a callback remove itself without skipping the next one. Each
		// callback receives the whole built-up interval, not one frame's delta.
		for (int i = updateTimeEvent.Count - 1;
		     i >= 0;
		     i --)
		{
			updateTimeEvent[i].Invoke(timeInterval);
		}
		
		timeInterval = 0;
	}
	
	public void UpdateDay(long timeDelta)
	{
		nextDayleft -= timeDelta;
		if (nextDayleft <= 0)
		{
			ResetDayPass();
			// An overshoot becomes the time left in the following day; e.g. -5,000 becomes 5,000
			// and then 86,395,000. The loop folds overshoots longer than a day, so only one
			// DAY_PASS is posted however many days passed.
			nextDayleft *= -1;
			while(nextDayleft > 86400000L)
				nextDayleft -= 86400000L;
			nextDayleft = 86400000L - nextDayleft;
		}
	}
	
	public void UpdateTime(long timeDelta)
	{
		serverTime += timeDelta;
	}
	
	private void ResetDayPass()
	{
		MessageDispatcher.PostMessage(RSMessageType.DAY_PASS);
	}
	
	public void CheckUpdate()
	{
	}
	
	private void CheckTime(long interval)
	{
		for (int i = updateTimeEvent.Count - 1;
		     i >= 0;
		     i--)
		{
			updateTimeEvent[i].Invoke(interval);
		}
		timeInterval = 0;
		if (updateTimeEvent.Contains(UpdateDay) == false)
			UpdateDay(interval);
	}
	
	private void ProcessApplicationPause()
	{
		pauseTime = Utility.GetCurrentServerTime();
	}
	
	private void ProcessApplicationResume()
	{
		intervalTime = Utility.GetCurrentServerTime() - pauseTime;
		CheckTime(intervalTime);
	}
	
	public void Reset()
	{
		ClearTimeEvent();
		PushTimeEvent(UpdateDay);
		PushTimeEvent(UpdateTime);
	}

	public void CheckDayPass()
	{
		if (ProxyManager.playerProxy.lastQuitDay != Utility.GetCurrentDay()) 
		{
			ResetDayPass();
		}
	}
}
