/*
 * Base for a colored flying piece that an ITweenPosition moves toward a Square or an Item, naming
 * OnTargetReach as the method to call when the tween completes. Born points the piece at its
 * source item's square, takes the item's color, and plays an appear animation whose finish calls
 * FlyBorn. ReleaseFly starts a disappear animation, runs FlyDie at once, and runs
 * ProcessReleaseFinish when the animation ends; subclasses override these hooks.
 */
using UnityEngine;


public class Fly:MonoBehaviour {
	protected Square target;
    protected Item targetItem;
	public int color;
	public ITweenPosition tw_pos;
    [HideInInspector]
    public int state;
    public SpriteRenderer icon;
	public Sprite[] texs;
	public Animation anim;
	
	public Fly() {
	}
	
	public void StartFly() {
		tw_pos.ProcessTweenWork();
	}
	public void SetColor(int _color) {
		// The color is stored even without an icon; with one, texs needs an entry at every color
		// index passed in.
		color = _color;
		if (icon != null)
        icon.sprite = texs[color];
	}
	
	public void SetTarget(Square _target) {
		target = _target;
		// The tween is given the method name to call on arrival, so a subclass must define
		// OnTargetReach.
		tw_pos.completeEvent = "OnTargetReach";
		tw_pos.targetPosition=target.transform.position;
		tw_pos.ProcessTweenWork();
	}

    public virtual void SetTarget(Item _target) {
        targetItem = _target;
        tw_pos.completeEvent = "OnTargetReach";
        tw_pos.targetPosition = targetItem.transform.position;
        tw_pos.ProcessTweenWork();
    }

	
	public virtual void Born(Item _source) {
		state = 0;
		// The source's own square becomes the target, so FlyDie later has a position to launch
		// from.
		target = _source.square;
        SetColor(_source.color);
        ActiveAnimation aa=ActiveAnimation.Play(anim, "lightingAppear", AnimationOrTween.Direction.Forward);
        EventDelegate.Add(aa.onFinished, FlyBorn);
    }
    public virtual void  FlyBorn() {
        state = 1;
        // The manager's counter drops but the fly stays in its list until it is released.
        LevelManager.Instance.flyMgr.ReduceLighting(this, false, true);
    }

    public virtual void  ReleaseFly() {
        ActiveAnimation aa = ActiveAnimation.Play(anim, "lightingDisappear", AnimationOrTween.Direction.Forward);
        EventDelegate.Add(aa.onFinished, ()=> { ProcessReleaseFinish(); });
        // FlyDie runs before the disappear animation finishes; ProcessReleaseFinish runs only
        // after it.
        FlyDie();
    }
    public virtual void ProcessReleaseFinish() {
        
    }
    public virtual void  FlyDie() {
    }

}
