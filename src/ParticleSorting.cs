/*
 * At start, puts this particle system's renderer on sorting layer 0 with the configured
 * sortingOrder; later changes to the field are not applied.
 */
using UnityEngine;

public class ParticleSorting : MonoBehaviour {

	public int sortingOrder=3;
	// Use this for initialization
	void Start () {
		GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerID = 0;
		GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingOrder = sortingOrder;
	}

}
