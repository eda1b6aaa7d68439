/*
 * Per-map MonoBehaviour that hides or shows the map's upgrade objects and switches the ground and
 * first upgrade object between MapManager's gray and normal shaders. It also spawns or removes a
 * single gold prefab under trans_gold. All of these work on scene references assigned in the
 * inspector.
 */
using UnityEngine;
using System.Collections.Generic;

public class MapData : MonoBehaviour {
	public int scenseId;
	public int lightMapIndex =0;
	public List<GameObject> upgradeObj;
	public List<Texture2D> upgradeLightingMap;
	public Texture2D empty;
	public Transform item3Dpoint;
	/// <summary>
	/// Holds the one spawned gold instance; null means none exists, which ShowGold checks before
	/// spawning.
	/// </summary>
	GameObject obj_gold;
	public GameObject obj_item3d;
	public GameObject obj_ground;
	public Transform trans_gold;
	public Transform trans_near_axis;
	public Transform trans_unlock_effect;

	public void HideObj(){
		for(int i=0;i<upgradeObj.Count;i++){
			upgradeObj[i].SetActive(false);
		}
	}
	public void ShowObj(){
		for(int i=0;i<upgradeObj.Count;i++){
			upgradeObj[i].SetActive(true);
		}
	}

	public void SetGray(bool bgray){
			Renderer renderer = obj_ground.GetComponent<Renderer> ();
			// Requires upgradeObj to hold at least one object with a Renderer, and only its first
			// entry is recolored.
			Renderer inrenderer = upgradeObj [0].GetComponent<Renderer> ();
			if (bgray) {
				for (int j = 0; j < renderer.materials.Length; j++) {
					renderer.materials [j].shader = MapManager.Instance.shader_gray;
				}
				for(int k=0;k<inrenderer.materials.Length;k++){
					inrenderer.materials[k].shader = MapManager.Instance.shader_gray;
				}
				} else {
				for (int j = 0; j < renderer.materials.Length; j++) {
					renderer.materials [j].shader = MapManager.Instance.shader_diff;
				}
				for(int k=0;k<inrenderer.materials.Length;k++){
					inrenderer.materials[k].shader = MapManager.Instance.shader_diff;
				}
			}

	}

	public void ShowGold(bool show){
		if (show) {
			// Gold is already shown, so repeated calls keep the existing instance.
			if (obj_gold != null) {
				return ;
			}
			GameObject obj = Instantiate(Resources.Load ("Prefabs/Item3d/jingbi")) as GameObject;
			// Parent first, then reset the local transform so the prefab sits exactly on
			// trans_gold's origin at unit scale.
			obj.transform.SetParent (trans_gold);
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localScale = Vector3.one;
			obj.transform.localEulerAngles = Vector3.zero;
			obj_gold = obj;
		} else {
			if(obj_gold !=null){
				obj_gold.SetActive(false);
				Destroy (obj_gold);
				// Clearing the reference lets the next ShowGold(true) create a fresh instance.
				obj_gold = null;
			}
		}
	}
}
