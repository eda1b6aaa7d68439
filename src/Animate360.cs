/*
 * Start scales the speed vectors once, then every frame Update turns elapsed time into an absolute
 * offset for each of five maps and writes it to this renderer's material.
 */
using System;
using UnityEngine;

[Serializable]
public partial class Animate360 : MonoBehaviour {
	public Vector2 texture1Speed, texture2Speed, bumpMap1Speed, bumpMap2Speed, distortSpeed;
	
	// Use this for initialization
	public virtual void Start () {
		// Runs once, so the speeds stay stored as tenths; speed (1, 0) becomes (0.1, 0).
		texture1Speed /= 10;
		texture2Speed /= 10;
		bumpMap1Speed /= 10;
		bumpMap2Speed /= 10;
		distortSpeed /= 10;
	}
	
	// Update is called once per frame
	public virtual void Update () {
		// Offsets come from total elapsed time rather than adding per frame, so frame rate doesn't
		// change them; speed 0.1 at time 25 gives 2.5, which looks like 0.5 on a repeating
		// texture.
		var texture1Offset = new Vector2();
		texture1Offset.x = Time.time * texture1Speed.x;
		texture1Offset.y = Time.time * texture1Speed.y;
		
		var texture2Offset = new Vector2();
		texture2Offset.x = Time.time * texture2Speed.x;
		texture2Offset.y = Time.time * texture2Speed.y;
		
		var bump1Offset = new Vector2();
		bump1Offset.x = Time.time * bumpMap1Speed.x;
		bump1Offset.y = Time.time * bumpMap1Speed.y;
		
		var bump2Offset = new Vector2();
		bump2Offset.x = Time.time * bumpMap2Speed.x;
		bump2Offset.y = Time.time * bumpMap2Speed.y;
		
		var distortOffset = new Vector2();
		distortOffset.x = Time.time * distortSpeed.x;
		distortOffset.y = Time.time * distortSpeed.y;
		
		// Renderer.material gives this object its own material instance, so only this surface
		// moves, and only shader properties with these names take the offsets.
		GetComponent<Renderer>().material.SetTextureOffset("_Texture1", texture1Offset);
		GetComponent<Renderer>().material.SetTextureOffset("_Texture2", texture2Offset);
		GetComponent<Renderer>().material.SetTextureOffset("_BumpMap1", bump1Offset);
		GetComponent<Renderer>().material.SetTextureOffset("_BumpMap2", bump2Offset);
		GetComponent<Renderer>().material.SetTextureOffset("_DistortionMap", distortOffset);
	}
}
