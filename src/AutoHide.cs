/*
 * Hides and then destroys its game object a set number of seconds after it starts updating, and
 * can run a one-shot callback after cbdelay seconds. DestroyParticle does the teardown, first
 * posting a message picked by the object's name.
 */
using UnityEngine;

public class AutoHide : MonoBehaviour
{
    public float time = 0f;
    private float timeCounter = 0f;
    public bool bDestroy = false;
    public bool bActivate = false;
    public bool bLoop = false;
    
    public float cbdelay = 0f;
    public System.Action callback;
    private float delayCounter = 0f;

    // Use this for initialization
    void Start ()
    {
        delayCounter = cbdelay;
    }

    // Update is called once per frame
    void Update ()
    {
        if (bLoop)
        {
            return;
        }
        timeCounter += Time.deltaTime;
        // Deactivating the object stops Update, so this branch runs once, and Destroy follows 0.1
        // seconds later.
        if (timeCounter >= time)
        {
            gameObject.SetActive(false);
            Invoke("Destroy", 0.1f);
        }

        if (timeCounter > cbdelay && callback != null)
        {
            callback();
            callback = null;
        }
    }
    void OnEnable()
    {
        bActivate = true;
    }
    void Destroy()
    {
        DestroyParticle();
    }

    public void DestroyParticle(bool sendmsg = true)
    {
        bActivate = false;
        gameObject.SetActive(false);
        
        // Passing sendmsg as false only suppresses the ITEMCOUNTADD notification; the object is
        // destroyed either way.
        if (name.IndexOf("Reveal_location")>=0)
        {
			MessageDispatcher.PostMessage(RSMessageType.PARTICLE_DESTROY);
        }
        else if(name.IndexOf(ParticleDefine.ITEMCOUNTADD)>=0 && sendmsg)
        {
            GameManager.GetSingleton().SendNotification("UIStartGame_ParticleDestroy", gameObject);
        }
        Object.Destroy(gameObject);
    }
    public void SendMessage(string msg)
    {
    }
}
