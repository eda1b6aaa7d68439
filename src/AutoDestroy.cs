/*
 * Counts frame time in Update; once it reaches time, the object is deactivated, which stops
 * further Update calls, and DestroyParticle destroys it 0.1 s later, first posting
 * PARTICLE_DESTROY for names containing "Reveal_location".
 */
using UnityEngine;

public class AutoDestroy : MonoBehaviour {
    public float time;
    private float timeCounter;
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
        timeCounter += Time.deltaTime;
	    if(timeCounter >= time){
            gameObject.SetActive(false);
            Invoke("DestroyParticle",0.1f);
        }
	}
    void DestroyParticle() {
        // 判断是否是粒子动画
        if(name.IndexOf("Reveal_location") >= 0) {
            MessageDispatcher.PostMessage(RSMessageType.PARTICLE_DESTROY);
        }
        Destroy(gameObject);
    }
}
