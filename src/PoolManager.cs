/*
 * Pools GameObjects and particle effects so that inactive instances are reused instead of
 * instantiated again. Object requests return the first inactive pooled object, and particle
 * requests return the first inactive AutoHide whose name starts with the requested name; a new
 * instance is created and registered only when none is free. Looping particles are synchronised to
 * an already playing instance of the same effect. The lists are created in Start, so calls made
 * before then find no pool.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PoolManager : MonoBehaviour
{
    private static PoolManager _instance;
	
	public static PoolManager Instance
	{
		get
		{
			return _instance;
		}
	}

	private List<GameObject> gameObjectPool;
	private List<AutoHide> autoHideParticles;
	// Use this for initialization
	void Start()
	{
		_instance = this;
		
		gameObjectPool = new List<GameObject>();
		autoHideParticles = new List<AutoHide>();
	}

    /// <summary>
    /// Destroys only the plain object pool. Particles are left to their own lifetime.
    /// </summary>
    void OnDestroy()
    {
        _instance = null;
        for (int i = gameObjectPool.Count - 1; i >= 0; i--)
		{
			GameObject.Destroy(gameObjectPool[i]);
		}
		gameObjectPool.Clear();
    }
	
	public void Clear()
	{
		for (int i = gameObjectPool.Count - 1; i >= 0; i--)
		{
			GameObject.Destroy(gameObjectPool[i]);
		}
		gameObjectPool.Clear();
		
		for (int i = autoHideParticles.Count - 1; i >= 0; i--)
		{
			if (autoHideParticles[i] != null) GameObject.Destroy(autoHideParticles[i].gameObject);
		}
		autoHideParticles.Clear();
	}
	
	/// <summary>
	/// The pool is not keyed by source: any inactive object is returned whatever o is, and o is
	/// used only when none is free. The caller must activate the result.
	/// </summary>
	public GameObject GetGameObjFromPool(GameObject o)
	{
		for (int i = 0; i < gameObjectPool.Count; i++)
		{
			if (!gameObjectPool[i].activeInHierarchy)
			{
				return gameObjectPool[i];
			}
		}
		
		return CreateNewGameObject(o);
	}
	
	public GameObject CreateNewGameObject(GameObject source)
	{
		GameObject prefab = Instantiate<GameObject>(source);
		gameObjectPool.Add(prefab);
		
		return prefab;
	}
	
	public GameObject GetParticleFromPool(string name, Transform parent)
	{
		for (int i = 0; i < autoHideParticles.Count; i++)
		{
			// Matching is by name prefix, so a request for "Hit" also reuses a pooled object named
			// "HitBig".
			if (!autoHideParticles[i].bActivate && autoHideParticles[i].name.IndexOf(name) == 0)
			{
				autoHideParticles[i].transform.parent = parent;
				return autoHideParticles[i].gameObject;
			}
		}

		return CreateNewParticle(name, parent);
	}
	
	public GameObject CreateNewParticle(string name, Transform parent)
	{
		GameObject parti = Utility.CreateParticleEffect(name, parent, false);
		autoHideParticles.Add(parti.GetComponent<AutoHide>());
		
		return parti;
	}
	
	public GameObject CreateParticle(string name, Transform parent)
	{
		GameObject g = GetParticleFromPool(name, parent);
		AutoHide h = g.GetComponent<AutoHide>();
		// Looping effects copy each particle system's playback time from an active instance with
		// the same name, so both loops play in phase. If several are active, the last one checked
		// wins.
		if (h.bLoop)
		{
			for (int i = 0; i < autoHideParticles.Count; i++)
			{
				if (h == autoHideParticles[i]) continue;
				
				if (!autoHideParticles[i].bActivate) continue;
				
				if (autoHideParticles[i].name.IndexOf(name) == 0)
				{
					ParticleAdjust a = h.GetComponent<ParticleAdjust>();
					ParticleAdjust b = autoHideParticles[i].GetComponent<ParticleAdjust>();
					for (int j = 0; j < b.particles.Length; j++)
					{
						a.particles[j].Play();
						a.particles[j].time = b.particles[j].time;
					}
				}
			}
		}
		
		g.SetActive(true);

		return g;
	}
	
	public GameObject CreateParticle(string name, Transform parent, float scale)
	{
		GameObject g = CreateParticle(name,parent);
		g.GetComponent<ParticleAdjust>().SetPariticleSize(scale);
		return g;
	}
	
	/// <summary>
	/// Only unregisters the particle and does not destroy it.
	/// </summary>
	public void RemoveParticleFromPool(AutoHide hide)
	{
		autoHideParticles.Remove(hide);
	}
	
	public void PreStartGame()
	{
		UIGameBar bar = (UIGameBar)UIPanelManager.Instance.GetUI("UIGameBar");
		// Prewarms five clones of the game bar's fly item before a game starts.
		for (int i = 0; i < 5; i++)
		{
			GameObject o = CreateNewGameObject(bar.itemFly);
		}
	}
}
