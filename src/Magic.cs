using UnityEngine;

public class Magic : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
}
