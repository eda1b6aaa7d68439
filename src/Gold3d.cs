using UnityEngine;

public class Gold3d : MonoBehaviour {
	

	// Use this for initialization
	void Start () {
	
	}
	
	void OnClick() {
	}
}
