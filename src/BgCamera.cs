/*
 * Keeps a static reference to the live BgCamera, set in Awake and cleared on destroy, and lets
 * callers hide or destroy its game object.
 */
using UnityEngine;

public class BgCamera : MonoBehaviour {

    private static BgCamera _instance;
    public static BgCamera instance
    {
        get
        {
            return _instance;
        }
    }

	public Camera mCamera;
    void Awake()
    {
       _instance = this;
    }
	// Use this for initialization
	void Start () {
	
	}
    void OnDestroy()
    {
        _instance = null;
    }

    public void Hide(bool hide)
    {
        this.gameObject.SetActive(!hide);
    }
    public void Destroy()
    {
        this.gameObject.SetActive(false);
        GameObject.Destroy(this.gameObject);
    }
}
