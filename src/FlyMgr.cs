/*
 * Keeps a list of live flying pieces and a separate butterflyCount of pieces still in motion,
 * which do not always match. A destroyed BUTTERFLY or BATTERY item spawns a matching fly (list and
 * counter +1), whose FlyBorn then lowers only the counter. Releasing a Lighting calls Butterfly,
 * which spawns one bullet per returned target square (list and counter +1 each) and then drops the
 * parent from the list only. Each bullet calls ReduceLighting on arrival to undo both.
 */
using UnityEngine;
using System.Collections.Generic;

public class FlyMgr : MonoBehaviour {
	public int butterflyCount;
	public List<Fly> butterflies;
	
	void Start() {
		butterflies = new List<Fly>();
	}
	
	public T GenerateLighting<T>(int color,Square sq,string prefabPath) {
		// Loads the prefab at the resource path, clones it at the square's position and returns
		// its component of type T.
		GameObject l = Object.Instantiate(Resources.Load(prefabPath)) as GameObject;
		T lc = l.GetComponent<T>();
		l.transform.position = sq.transform.position;
		return lc;
	}
    //Join a butterfly from semi product.
    public void BattertFly(Battery b) {
        butterflies.Add(b);
        ++butterflyCount;
    }
    //Join a Lighting to LevelManager, moving toward a normal square. 
	public void Butterfly(Square sq,int _color) {
        // Two targets are requested; one bullet spawns per square returned, so an empty list
        // spawns nothing.
        List<Square> targets = LevelManager.Instance.GetRandomButterfly(2,_color);
        for (int t = 0 ; t < targets.Count ; t++) {
            Lighting lc = GenerateLighting<Lighting>(_color, sq, "Prefabs/Battle/bullet");
            // The bullet's line is anchored to the source square so it draws from there to the
            // bullet.
            lc.GetComponent<LightingGo>().start = sq.transform;
            lc.SetColor(_color);
            lc.SetTarget(targets[t]);
            butterflies.Add(lc);
            ++butterflyCount;
        }
    }
	//When destroy any src item normaly, invoke this function Prepare for generation of butterfly, when butterfly released move toward a square.
	public void ButterFlyDestroy(Item source) {
        ++butterflyCount;
		Fly generateFly = null;
		if (source.currentType == ItemsTypes.BUTTERFLY) {
			generateFly = GenerateLighting<Lighting>(source.color,source.square,"Prefabs/Battle/Lighting");
		}
        else if (source.currentType == ItemsTypes.BATTERY) {
            generateFly = GenerateLighting<Battery>(source.color, source.square, "Prefabs/Battle/Battery");
        }
        if (generateFly == null) return;
        generateFly.transform.localScale = Vector3.one * 2;
		generateFly.Born(source);
		butterflies.Add(generateFly);
	}
	/// <summary>
	/// Walks forward through worms, advancing CurWormIndex past each one whose battery is full;
	/// true once a worm still needs batteries, false when none is left.
	/// </summary>
	public bool NeedBatteryCreate() {
		Worm worm = LevelManager.Instance.CurrentWorm;
        if (worm == null) {
            return false;
        }
        while (worm.HasFullBattery()) {
            // The index change is kept, so skipped worms are not checked again.
            ++LevelManager.Instance.CurWormIndex;
            worm = LevelManager.Instance.CurrentWorm;
            if (worm == null) {
                return false;
            }
        }
		return true;
	}
    //Reduce a certain fly from LevelManager
	public void ReduceLighting(Fly fly,bool reducefly = true,bool reduceCounter = true) {
        if (reducefly) {
            butterflies.Remove(fly);
        }
        if (reduceCounter) {
            --butterflyCount;
        }
	}
	public void Clear() {
		butterflies = new List<Fly> ();
		butterflies.Clear ();
		butterflyCount = 0;
	}
	void OnDestroy() {
		butterflies.Clear();
		butterflies = null;
	}
}
