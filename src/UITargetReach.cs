/*
 * Plays the ConditionReached sound each time this object becomes enabled.
 */
using UnityEngine;

public class UITargetReach : MonoBehaviour {

	// Use this for initialization
	void Start()
    {
	}

    void OnEnable()
    {
        AudioManager.Instance.PlayWavByName(SoundDefine.ConditionReached);
    }

    void OnDestroy()
    {
    }
}
