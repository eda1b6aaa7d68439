/*
 * Worm that steps toward squares by spending batteries. BatteryGot stores one, and CanMove
 * requires remaining moves, a battery and no move in progress. MoveTo spends a battery and tweens
 * to the square; on arrival MoveEnd runs the caller's callback, lowers moveCount and
 * targetDistance, then sets Stop, which becomes Idle once no moves remain. HasFullBattery tells
 * the manager when moveCount covers the distance to the target. Overlapping worms reorder their
 * sprites by target row.
 */
using UnityEngine;

public class Worm : MonoBehaviour {
    public int moveCount;
    public ITweenPosition tw_pos;
    private System.Action cb;
    public Worm_State state;
    public bool needDestroy;
    private int targetDistance;


    public int TargetDistance
    {
        get
        {
            return this.targetDistance;
        }
        set
        {
            this.targetDistance = value;
        }
    }

	public AnimationController controller;

	public Animation anim;

	public string[] wormSfx;

	[HideInInspector]
	public Square targetSq;

	private int originalOrder;

	private int batteryCount;
        
    public void BatteryGot() {
        ++batteryCount;
		// wormSfx needs three entries: battery pickup, move and destroy sounds at 0, 1 and 2.
		AudioManager.Instance.PlayWavByName(wormSfx[0]);

		if (!IsState(Worm_State.Moving))
        {
			controller.SetAnimation("eat", false, false);
			// on moving don't need to change
		}

    }
    public UISpineAlpha sa;
    public void SetState(Worm_State _state) {
        state = _state;
        switch (state) {
            case Worm_State.Stop:
                // With moves left the worm stays in Stop; at zero it falls through to Idle.
                if (moveCount == 0) {
                    SetState(Worm_State.Idle);
                }
                 break;
        }
    }
    public bool IsState(Worm_State _state) {
        return state == _state;
    }
	// Use this for initialization
	void Start () {
		controller.SetDefaultAnimation ("idle", true);
		// Saved so OnTriggerExit2D can restore the order after an overlap.
		originalOrder = controller.render.sortingOrder;
	}

	public void Destroy() {
		controller.SetAnimation("butterfly",true,false);
		controller.SetDefaultAnimation("butterfly_idle" , true);
		
		// When the animation finishes, Disappear deactivates the worm rather than destroying it.
		ActiveAnimation aa=ActiveAnimation.Play(anim, AnimationOrTween.Direction.Forward);
		EventDelegate.Add(aa.onFinished, Disappear);


        AudioManager.Instance.PlayWavByName(wormSfx[2]);
    }
    void Disappear() {
        gameObject.SetActive(false);
    }
	public bool CanMove() {
		return moveCount > 0 && batteryCount > 0 && !IsState(Worm_State.Moving);
    }
	public void MoveTo(Square sq,System.Action _cb) {
		targetSq = sq;
		// The battery is spent when the move starts, not when it ends.
		batteryCount --;
        tw_pos.targetPosition = sq.transform.position;
        tw_pos.completeEvent = "MoveEnd";
        tw_pos.ProcessTweenWork();
        SetState(Worm_State.Moving);

		controller.SetAnimation("walk",false,false);
        cb = _cb;

		AudioManager.Instance.PlayWavByName(wormSfx[1]);
    }
    void MoveEnd() {
        if (cb != null) {
            cb();   
        }
        // The callback runs before the counters drop, so it sees the pre-move values. Without the
        // SetState below the worm would stay Moving and CanMove would stay false.
        --moveCount;
        --targetDistance;
		//THIS IS IMPORTENT!!!FORGET TO PUT HERE ALL TIME
        SetState(Worm_State.Stop);
    }
    //Call this only when produce a worm item.
    public void UpdateTargetDis() {
        targetDistance = LevelManager.Instance.GetWormTargetDistance(GetComponent<Item>());
    }
	public bool HasFullBattery() {
		// With moveCount 3 and targetDistance 3 this is true, and NeedBatteryCreate skips to the
		// next worm.
		return moveCount >= targetDistance;
	}

	void OnTriggerEnter2D(Collider2D col)
	{
		if (!col.CompareTag ("worm")) {
			return ;
		}

		Worm other = col.GetComponent<Worm> ();

		// The worm heading to the higher row draws one above the other: if the other's order is 5
		// this one becomes 6. Both worms need a targetSq.
		if (targetSq.row > other.targetSq.row) {
			controller.render.sortingOrder = other.controller.render.sortingOrder + 1;
		}
	}

	void OnTriggerExit2D(Collider2D col) {
		if (!col.CompareTag ("worm")) {
			return ;
		}

		controller.render.sortingOrder = originalOrder;
	}
}
