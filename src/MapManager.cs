/*
 * Drives the 3D country map. Each MapData in maps holds a list of stage objects, in which index 0
 * is the locked look and index level+1 shows a country at that level, plus matching lightmaps, an
 * anchor for a placed 3D item and a gold pile. CheckScenseData hides everything and then applies
 * each country's state from the cottage proxy. CheckCountry and CheckCountryLock switch the active
 * stage and swap the lightmap in the map's lightMapIndex slot. Upgrade and unlock effects play an
 * animation, refresh the country when it finishes, and after upgrade_delay seconds send finish
 * notifications and open the result UI. Gold and gem fly effects convert world positions into
 * centred UI coordinates.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MapManager : MonoBehaviour
{
    private static MapManager instance;
	
	public static MapManager Instance
	{
		get
		{
			return instance;
		}
	}
	
	public List<MapData> maps;
	public ScenseCamera scenseCamera;
	
	public Shader shader_diff;
	public Shader shader_gray;
	
	/// <summary>
	/// Delay in seconds between an effect animation ending and the finish notifications, applied
	/// through Invoke.
	/// </summary>
	public float upgrade_delay;
	
	void Awake()
	{
		instance = this;
	}
	
	// Use this for initialization
	void Start () 
	{
		CheckScenseData();
	}
	
	void OnDestroy()
	{
		instance = null;
	}
	
	public void CheckScenseData()
	{
		// Every map is hidden first so that each one is then shown in exactly one state.
		for (int i = 0; i < maps.Count; i++)
		{
			maps[i].HideObj();
		}
		
		List<Country> countries = ProxyManager.cottageProxy.cottage.GetCountries();
		
		for (int i = 0; i < maps.Count; i++)
		{
			// Owned countries are applied by their own countryId, while remaining maps are locked
			// by 1-based position. With 4 maps and 2 countries, the two countries are applied and
			// maps 3 and 4 are locked.
			if (i < countries.Count)
			{
				CheckCountry(countries[i],true);
			}
			else
			{
				CheckCountryLock(i+1);
			}
		}
	}
	
	private bool isCountryUIOpen;
	
	/// <summary>
	/// Expects a map whose scenseId equals countryId. At level 0 only upgradeObj[1] is active, and
	/// at level 2 indices 1 through 3 are active.
	/// </summary>
	public void CheckCountry(Country country, bool refreshLighting)
	{
		MapData map = maps.Find(x => x.scenseId == country.countryId);
		
		map.upgradeObj[0].SetActive(false);
		
		for (int i = 1; i < map.upgradeObj.Count; i++)
		{
			map.upgradeObj[i].SetActive(i <= country.level + 1);
		}
		
		// At quality level 0 or 1 all lightmaps are cleared instead of swapped.
		if (StateManager.Instance.qualityLevel <= 1)
		{
			LightmapSettings.lightmaps = null;
		}
		else
		{
			// The array is rebuilt entry by entry and then assigned back, because the assignment
			// is what applies the change. Only the country's slot gets
			// upgradeLightingMap[level+1].
			LightmapData[] data = LightmapSettings.lightmaps;
			for (int i = 0; i < data.Length; i++)
			{
				LightmapData d = new LightmapData();
				if (i == map.lightMapIndex)
				{
					d.lightmapLight = map.upgradeLightingMap[country.level+1];
				}
				else
				{
					d.lightmapLight = data[i].lightmapLight;
				}
				data[i] = d;
			}
			LightmapSettings.lightmaps = data;
		}
		
		// An item3dId of 0 or less means no placed item, and the current one is left alone.
		if (country.item3dId > 0)
		{
			ChangeCountryItem3d(country);
		}

		if (country.GoldCollectAvaliable)
			ShowGold(country.countryId, true);
	}
	
	public void HideItem3D(int countryId, bool isHidden)
	{
		MapData map = maps.Find(x => x.scenseId == countryId);
		if (map.obj_item3d != null)
		{
			map.obj_item3d.SetActive(!isHidden);
		}
	}
	
	/// <summary>
	/// Replaces any placed item with the template's model, stores it in obj_item3d so the next
	/// replacement can destroy it, and tells the country which item is active.
	/// </summary>
	public void ChangeCountryItem3d(Country country)
	{
		MapData map = maps.Find(x => x.scenseId == country.countryId);
		
		if (map.obj_item3d != null)
		{
			GameObject.Destroy(map.obj_item3d);
		}
		
		UNetPkg.Item3DTemplate t = ProxyManager.item3DTemplateProxy.GetTemplateById(country.item3dId);
		
		GameObject prefab = Instantiate(Resources.Load("Prefabs/Item3d/"+t.model)) as GameObject;
		
		PutItem3Dpoint(prefab, country.countryId);
		
		map.obj_item3d = prefab;

        country.UpdateItemFunction(country.item3dId);
	}
	
	/// <summary>
	/// The sound and placement particle play even when the item is already placed. In that case the
	/// method returns null and changes nothing else. Otherwise it returns the new object and logs
	/// "Item3dPut:&lt;id&gt;", so id 12 gives "Item3dPut:12".
	/// </summary>
	public GameObject ChangeCountryItem3d(int countryId, int item3d)
	{
		Country country = ProxyManager.cottageProxy.cottage.GetCountry(countryId);
		
		AudioManager.Instance.PlayWavByName(SoundDefine.ScenseUnlock, false);
		
		MapData map = maps.Find(x => x.scenseId == country.countryId);
		
		Utility.CreateParticleEffect(ParticleDefine.DECORATION_SET, map.item3Dpoint, false);
		
		if (country.item3dId == item3d)
		{
			return null;
		}
		
		if (map.obj_item3d != null)
		{
			GameObject.Destroy(map.obj_item3d);
		}
		
		UNetPkg.Item3DTemplate t = ProxyManager.item3DTemplateProxy.GetTemplateById(item3d);
		
		GameObject prefab = Instantiate(Resources.Load("Prefabs/Item3d/"+t.model)) as GameObject;
		
		PutItem3Dpoint(prefab, country.countryId);
		
		map.obj_item3d = prefab;


        country.UpdateItemFunction(item3d);
		
		AnalyticsManager.Instance.NewDesignEvent(string.Format("Item3dPut:{0}", item3d));

		return prefab;
	}
	
	/// <summary>
	/// Hides the placed item and shows a preview that is not stored in obj_item3d, so the caller
	/// owns the returned object and must destroy it.
	/// </summary>
	public GameObject ShowItem3D(int countryId, int item3d = -1)
	{
		Country country = ProxyManager.cottageProxy.cottage.GetCountry(countryId);
		
		
		HideItem3D(countryId, true);
		
		UNetPkg.Item3DTemplate t = ProxyManager.item3DTemplateProxy.GetTemplateById(item3d);
		
		GameObject prefab = Instantiate(Resources.Load("Prefabs/Item3d/"+t.model)) as GameObject;
		PutItem3Dpoint(prefab, country.countryId);

		return prefab;
	}
	
	/// <summary>
	/// Ids with no matching map are ignored. Only stage 0 stays active, and the lightmap slot gets
	/// upgradeLightingMap[0].
	/// </summary>
	private void CheckCountryLock(int id)
	{
		MapData map = maps.Find(x => x.scenseId == id);
		
		if (map == null)
			return;
		
		for (int i = 0; i < map.upgradeObj.Count; i++)
		{
			map.upgradeObj[i].SetActive(i==0);
		}
		
		if (StateManager.Instance.qualityLevel <= 1)
		{
			LightmapSettings.lightmaps = null;
		}
		else
		{
			LightmapData[] data = LightmapSettings.lightmaps;
			for (int i = 0; i < data.Length; i++)
			{
				LightmapData d = new LightmapData();
				if (i == map.lightMapIndex)
				{
					d.lightmapLight = map.upgradeLightingMap[0];
				}
				else
				{
					d.lightmapLight = data[i].lightmapLight;
				}
				data[i] = d;
			}
			LightmapSettings.lightmaps = data;
		}
	}
	
	/// <summary>
	/// A null country means the map has not been unlocked, so it is shown locked.
	/// </summary>
	public void CheckCountry(int countryId)
	{
		Country country = ProxyManager.cottageProxy.cottage.GetCountry(countryId);
		
		if (country != null)
		{
			CheckCountry(country,true);
		}
		else
		{
			CheckCountryLock(countryId);
		}
	}
	
	public void MoveToDefaultCamera(int countryId)
	{
		scenseCamera.MoveToCountry(countryId);
	}
	
	public void MoveBack()
	{
		scenseCamera.MoveBack();
	}
	
	/// <summary>
	/// Resetting the local transform makes the item sit exactly on the anchor at the anchor's
	/// scale. Without a map or anchor the object stays where it was instantiated.
	/// </summary>
	public void PutItem3Dpoint(GameObject o, int countryid)
	{
		MapData map = maps.Find(x => x.scenseId == countryid);
		if (map != null && map.item3Dpoint != null)
		{
			o.transform.parent = map.item3Dpoint.transform;
			o.transform.localPosition = Vector3.zero;
			o.transform.localEulerAngles = Vector3.zero;
			o.transform.localScale = Vector3.one;
		}
	}
	
	/// <summary>
	/// Finds the country that owns a ground object by exact name match, and returns -1 when no map
	/// matches.
	/// </summary>
	public int FindMapdataId(string name)
	{
		for (int i = 0; i < maps.Count; i++)
		{
			if (string.Compare(maps[i].obj_ground.name,name) == 0)
			{
				return maps[i].scenseId;
			}
		}
		return -1;
	}
	
	public void ShowBuildings(bool show = true)
	{
		if (show)
		{
			// Only the bit for LayerDefine.LAYER_default is set or cleared, so every other layer
			// keeps its visibility.
			scenseCamera.mCamera.cullingMask |= 1 << LayerDefine.LAYER_default;
		}
		else
		{
			scenseCamera.mCamera.cullingMask &= ~(1 << LayerDefine.LAYER_default);
		}
	}
	
	public void ShowGold(int mapId, bool show)
	{
		MapData map = maps.Find(x => x.scenseId == mapId);
		map.ShowGold(show);
	}
	
	public void ShowGoldCollect(int mapid)
	{
	}
	
	
	public void MoveToNearCountry(int countryid, bool isdecoration)
	{
		scenseCamera.MoveToNearCountry(countryid, isdecoration);
	}
	
	public void ChangeCameraHeight(int h)
	{
		scenseCamera.ChangeCameraHeight(h);
	}
	
	public void StartGemFly()
	{
		int tartgetid = ProxyManager.cottageProxy.curScense;
		
		MapData targetMap = maps.Find(x => x.scenseId == tartgetid);
		
		float scale = CameraAdapter.mUIScale;
		// The screen point is moved to a centre origin and scaled into UI units. On a 1280-wide
		// screen, x = 960 becomes (960 - 640) * scale = 320 * scale.
		Vector3 p2 = scenseCamera.mCamera.WorldToScreenPoint(targetMap.trans_unlock_effect.position);
		
		UIMain main = (UIMain)UIPanelManager.Instance.GetUI("UIMain");
		GameObject itemFly = main.obj_gemfly;
		
		itemFly.transform.parent = main.transform;
		itemFly.transform.localPosition = new Vector3((p2.x-Screen.width*0.5f)*scale, (p2.y-Screen.height*0.5f)*scale, 0);
		
		ITweenScale its = itemFly.GetComponent<ITweenScale>();
		its.ProcessTweenWork();
		
		ITweenPosition it = itemFly.GetComponent<ITweenPosition>();
		// When the tween ends, OnGemMoveEnd is called by name.
		it.completeEvent = "OnGemMoveEnd";
		// Positions are swapped: the map-derived position becomes the target and the object starts
		// at the gem counter, so the tween flies from the counter to the map point.
		Vector3 v3 = itemFly.transform.position;
		it.transform.position = main.obj_gem.transform.position;
		it.targetPosition = v3;
		
		TweenEvent te = itemFly.GetComponent<TweenEvent>();
		te.effect = Utility.CreateParticleEffect(ParticleDefine.GOLD_FOLLOW, itemFly.transform, false);
		
		itemFly.SetActive(true);
	}
	
	public void StartGoldFly(int scenseid)
	{
		MapData targetMap = maps.Find(x => x.scenseId == scenseid);
		// The gold pile is taken to be the first child of trans_gold.
		GameObject itemFly = targetMap.trans_gold.GetChild(0).gameObject;
		
		float scale = CameraAdapter.mUIScale;
		Vector3 p2 = scenseCamera.mCamera.WorldToScreenPoint(itemFly.transform.position);
		
		UIMain main = (UIMain)UIPanelManager.Instance.GetUI("UIMain");
		
		main.itemFlyGold.transform.localPosition = new Vector3((p2.x-Screen.width*0.5f)*scale, (p2.y-Screen.height*0.5f)*scale, 0);
	
		GameManager.GetSingleton().SendNotification("UIMain_MapGoldCollect");
		
		// Hides the 3D pile once the UI fly has been started from its screen position.
		itemFly.SetActive(false);
	}
	
	public void StartGoldFly(GameObject o)
	{
		Country country = null;
		
		// Finds the owning country by checking which map's trans_gold is the direct parent of o.
		// If no map matches, nothing is collected but the fly still runs.
		for (int i = 0; i < maps.Count; i++)
		{
			if (o.transform.parent == maps[i].trans_gold)
			{
				country = ProxyManager.cottageProxy.cottage.GetCountry(maps[i].scenseId);
				break;
			}
		}
		
		if (country != null)
			country.TryCollect();
		
		Gold3d gold = o.GetComponent<Gold3d>();
		
		float scale = CameraAdapter.mUIScale;
		Vector3 p2 = scenseCamera.mCamera.WorldToScreenPoint(o.transform.position);
		
		UIMain main = (UIMain)UIPanelManager.Instance.GetUI("UIMain");
		
		main.itemFlyGold.transform.localPosition = new Vector3((p2.x-Screen.width*0.5f)*scale, (p2.y-Screen.height*0.5f)*scale, 0);
	
		GameManager.GetSingleton().SendNotification("UIMain_MapGoldCollect");
		
		o.SetActive(false);
	}
	
	/// <summary>
	/// Destroys stage objects no longer needed. A country at level 2 keeps indices 0 to 3 and loses
	/// index 4 onward, and a locked map keeps only index 0. Destroyed entries stay in the lists.
	/// </summary>
	public void ReleaseUnuseResource()
	{
		for(int i = 0; i < maps.Count; i++)
		{
			Country country = ProxyManager.cottageProxy.cottage.GetCountry(maps[i].scenseId);
			
			if(country != null)
			{
				for(int j = country.level+2; j < maps[i].upgradeObj.Count; j++)
				{
					GameObject.Destroy(maps[i].upgradeObj[j]);
				}
			}
			else
			{
				for(int j = 1; j < maps[i].upgradeObj.Count; j++)
				{
					GameObject.Destroy(maps[i].upgradeObj[j]);
				}
			}
		}
	}
	
	/// <summary>
	/// Holds the running upgrade or unlock effect until its animation finishes.
	/// </summary>
	private GameObject upgradeEffect;

	public void ShowUpgradeEffect(bool bIsCountryOpen)
	{
		AudioManager.Instance.PlayWavByName(SoundDefine.ScenseUnlock, false);
		
		isCountryUIOpen = bIsCountryOpen;
		
		MapData map = maps.Find(x => x.scenseId == ProxyManager.cottageProxy.curScense);

        Country c = ProxyManager.cottageProxy.cottage.GetCountry(ProxyManager.cottageProxy.curScense);
		// The effect prefab is loaded by the name of the stage object for the country's current
		// level, from "Prefabs/Scense/Upgrade/".
		upgradeEffect = Instantiate(Resources.Load("Prefabs/Scense/Upgrade/"+map.upgradeObj[c.level+1].name)) as GameObject;
		
		upgradeEffect.transform.localPosition = Vector3.zero;
		upgradeEffect.transform.localScale = Vector3.one;
		
		ActiveAnimation a = ActiveAnimation.Play(upgradeEffect.GetComponent<Animation>(), AnimationOrTween.Direction.Forward);
		// DelayUpgradeFinish runs when the forward animation completes.
		EventDelegate.Add(a.onFinished, DelayUpgradeFinish);
	}
	
	private void DelayUpgradeFinish()
	{
		upgradeEffect.SetActive(false);
		Destroy(upgradeEffect);
		upgradeEffect = null;
		
		// Refreshes the current country, which applies its new stage and lightmap.
		Instance.CheckCountry(ProxyManager.cottageProxy.curScense);
		
		// Invoke looks the method up by name, so renaming SendUpgradeFinish silently stops the
		// notifications.
		Invoke("SendUpgradeFinish",upgrade_delay);
	}
	
	
	public void ShowUnlockEffect(bool bIsCountryOpen)
	{
		AudioManager.Instance.PlayWavByName(SoundDefine.ScenseUnlock, false);
		
		isCountryUIOpen = bIsCountryOpen;
		
		MapData map = maps.Find(x => x.scenseId == ProxyManager.cottageProxy.curScense);

        Country c = ProxyManager.cottageProxy.cottage.GetCountry(ProxyManager.cottageProxy.curScense);

		// Before the effect plays, the locked stage is hidden and the country's lightmap slot is
		// set to map.empty.
		map.upgradeObj[0].SetActive(false);

		if (StateManager.Instance.qualityLevel <= 1)
		{
			LightmapSettings.lightmaps = null;
		}
		else
		{
			LightmapData[] data = LightmapSettings.lightmaps;
			for (int i = 0; i < data.Length; i++)
			{
				LightmapData d = new LightmapData();
				if (i == map.lightMapIndex)
				{
					d.lightmapLight = map.empty;
				}
				else
				{
					d.lightmapLight = data[i].lightmapLight;
				}
				data[i] = d;
			}
			LightmapSettings.lightmaps = data;
		}
		
		upgradeEffect = Instantiate(Resources.Load("Prefabs/Scense/Upgrade/"+map.upgradeObj[c.level+1].name)) as GameObject;
		
		upgradeEffect.transform.localPosition = Vector3.zero;
		upgradeEffect.transform.localScale = Vector3.one;
		
		ActiveAnimation a = ActiveAnimation.Play(upgradeEffect.GetComponent<Animation>(), AnimationOrTween.Direction.Forward);
		EventDelegate.Add(a.onFinished, DelayUnlockFinish);
	}
	
	private void DelayUnlockFinish()
	{
		upgradeEffect.SetActive(false);
		Destroy(upgradeEffect);
		upgradeEffect = null;
		
		Instance.CheckCountry(ProxyManager.cottageProxy.curScense);
		
		Invoke("SendUnlockFinish",upgrade_delay);
	}
	
	private void SendUpgradeFinish()
	{
		GameManager.GetSingleton().SendNotification("CountryUpgradeFinish");
		
			UIPanelManager.Instance.OpenUI("UICountryUpgradeFinish");
			
			GameManager.GetSingleton().SendNotification("UICountryUpgradeFinish_RefreshUI",ProxyManager.cottageProxy.curScense);
	}

	/// <summary>
	/// Same as SendUpgradeFinish except for the first notification name.
	/// </summary>
	private void SendUnlockFinish()
	{
		GameManager.GetSingleton().SendNotification("CountryUnlockFinish");
		
		UIPanelManager.Instance.OpenUI("UICountryUpgradeFinish");
		
		GameManager.GetSingleton().SendNotification("UICountryUpgradeFinish_RefreshUI",ProxyManager.cottageProxy.curScense);
	}
}
