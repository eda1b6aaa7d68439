/*
 * Base for screen-flow states: optional Create, per-frame Update and Destroy hooks, required
 * StartState and EndState, and a GAME_STATE id.
 */
using UnityEngine;

// 状态的基类
public abstract class BasicState
{

	// Use this for initialization
	public virtual void Create()
	{
	}

	public virtual void Update () {
	}

	// 当销毁的时候的会调用的方法
	public virtual void Destroy()
	{
	}

	// 开始当前状态
	public abstract void StartState();

	// 完成当前状态
	public abstract void EndState();

	// 状态id
	public abstract GAME_STATE State {
		get;
	}
}
