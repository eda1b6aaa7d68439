/*
 * A Fly that plays two roles. Born from a destroyed item, it shows an icon until released, then
 * FlyDie sends bullets toward same-colored squares and drops itself from the manager's list. As a
 * bullet, SetTarget flags its square, and on arrival it destroys the item (or the block when
 * empty), plays an effect and sound, clears the flag and removes itself after delay seconds.
 */
using UnityEngine;
using System.Collections;

public class Lighting : Fly {

    public GameObject particle;
    public LineRenderer trail;
    public float delay;
    [HideInInspector]
    public Square sq;

	// Use this for initialization
	void Start () {
        if (trail != null)
            trail.sortingOrder = 25;
	}

    public void SetTarget(Square _target) {
        base.SetTarget(_target);
        // The flag stays on the square until the bullet arrives and clears it.
        target.SetFlag(SquareMask.ButterflyTarget);
    }
	
	public void OnTargetReach() {
		// Undoes the list entry and counter increment that Butterfly added for this bullet.
		LevelManager.Instance.flyMgr.ReduceLighting(this);
        
        if (target.item == null) target.DestroyBlock();
        else target.item.DestroyItem();

        Utility.CreateParticleEffect(ParticleDefine.LIGHTING_DESTROY,
			target.transform);
		AudioManager.Instance.PlayWavByName(SoundDefine.LightingHit);
        // Waiting delay seconds before destroying keeps the object alive while the hit effect and
        // sound start.
        StartCoroutine(TargetDestroy());
		target.RemoveFlag(SquareMask.ButterflyTarget);
	}

    IEnumerator TargetDestroy() {
        yield return new WaitForSeconds(delay);
        Destroy(gameObject);
    }

    public override void Born(Item _source) {
        sq = _source.square;
        base.Born(_source);
        AudioManager.Instance.PlayWavByName(SoundDefine.LightingIcon);
        // Icons lower on the board draw on top: base order 10 on row 3 becomes 13.
        icon.sortingOrder = icon.sortingOrder + sq.row;
    }
    void FlyBorn() {
        base.FlyBorn();
        particle.SetActive(true);
    }

    public override void ReleaseFly() {
        base.ReleaseFly();
        particle.SetActive(false);
    }

    public override void ProcessReleaseFinish() {
        Destroy(gameObject);
    }

    public override void FlyDie() {
        // target is still the source square from Born, so bullets launch from there; the counter
        // was already lowered by FlyBorn, so only the list entry is removed.
        LevelManager.Instance.flyMgr.Butterfly(target, color);
        LevelManager.Instance.flyMgr.ReduceLighting(this, true, false);
        AudioManager.Instance.PlayWavByName(SoundDefine.LightingFly);
    }
}
