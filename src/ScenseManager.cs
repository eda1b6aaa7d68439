/*
 * Wraps Unity's asynchronous scene loading and unloading in a singleton that Awake sets and
 * OnDestroy clears. LoadLevel stores the scene name and operation in shared fields. UpdateScense
 * polls them each fixed step, runs the callback, and then either posts "CheckOver" after 0.2 s or,
 * for the "loading" scene, waits for UILoading and starts it. UnloadLevel waits for the unload,
 * releases resources and, unless given GAME_STATE_MAX, passes the next state to StateManager.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

public class ScenseManager : MonoBehaviour {

	private static ScenseManager _instance = null;

	public AsyncOperation curAsyOperation;
	public string curLoadingScense;

	GAME_STATE nextState;

	public static ScenseManager Instance
	{
		get
		{
			return _instance;
		}
	}
	
	void Awake()
	{
		_instance = this;
	}
	void OnDestroy()
	{
		_instance = null;
	}

	public void LoadLevel(string name, LoadSceneMode mode = LoadSceneMode.Single, System.Action _callback = null)
	{
		curLoadingScense = name;
		// Each call overwrites both fields, so a second load started before the first finishes
		// makes the earlier coroutine follow the newer operation.
		curAsyOperation = SceneManager.LoadSceneAsync (name,mode);
		StartCoroutine (UpdateScense (_callback));
	}
	
	public IEnumerator UnloadLevel(string name, GAME_STATE _nextState)
	{
		AsyncOperation asp = SceneManager.UnloadSceneAsync(name);
		
		while (asp != null && !asp.isDone && asp.progress < 1f)
			yield return true;
		
		yield return new WaitForFixedUpdate();
		
		yield return StartCoroutine(UnityUtil.ReleaseResource(true, true));

		if (_nextState != GAME_STATE.GAME_STATE_MAX)
		{
			StateManager.Instance.SetNextState(_nextState);
		}
		
	}
	
	IEnumerator UpdateScense(System.Action _callback = null)
	{
		while(curAsyOperation == null)
		{
			yield return new WaitForFixedUpdate();
		}

		while (curAsyOperation != null &&
		       !curAsyOperation.isDone && curAsyOperation.progress < 1f) 
		{
			yield return new WaitForFixedUpdate();
		}
		
		if (_callback != null)
			_callback();
		
		if(curLoadingScense != "loading")
		{
			yield return new WaitForSeconds(0.2f);
			GameManager.GetSingleton().SendNotification("CheckOver");
		}
		else
		{
			while(!UILoading.IsInitialized())
			{
				yield return new WaitForFixedUpdate();
			}
			UILoading.GetSingleton().PlayLoading();	
		}
	}
	
	public void  UnloadLoading()
	{
		StartCoroutine(UnloadLevel("loading", GAME_STATE.GAME_STATE_MAX));
	}
	
}
