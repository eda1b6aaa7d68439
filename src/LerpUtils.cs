/*
 * Runs a prize-box lottery by lighting the objects in objlist one at a time in a loop, with a tick
 * sound on each change. Each full loop halves the loop time until it reaches the 0.25-second
 * floor. Two seconds after that, the loops start doubling instead. Once the time is back to
 * starttime, Stop fires after a random delay, picks the prize from the lit index and opens the
 * result UI.
 */
using UnityEngine;
using System.Collections.Generic;

public class LerpUtils : MonoBehaviour {
    public List<GameObject> objlist;
    float time;
    public float factor = 0f;
    GameObject cur;

    public float interval;

    bool reverse = false;
    float starttime;
	void Start () {
        starttime = time;
        interval = time / objlist.Count;

        
	}
    void Update()
    {
        factor += Time.deltaTime;
        if (factor > time)
        {
            factor %= time;
            if (!reverse)
            {
                SetTime(time * .5f);
            }
            else
            {
                SetTime(time * 2);
            }
        }
        // With time 1 and four objects the interval is 0.25, so a factor of 0.6 lights objlist[2].
        int index = (int)(factor / interval) % objlist.Count;
        if (cur != null && cur != objlist[index])
        {
            AudioManager.Instance.PlayWavByName(SoundDefine.TREASUREBOXLOTTERY, false);
            cur.SetActive(false);
        }
        cur = objlist[index];
        cur.SetActive(true);
        
    }

    public void SetTime(float _time)
    {
        time = _time;
        if (time < 0.25f)
        {
            time = 0.25f;
            Invoke("Reverse", 2.0f);
        }
        else if(time >= starttime)
        {
            Invoke("Stop", Random.Range(0f, starttime));
        }
        interval = time / objlist.Count;
    }
    void Stop()
    {
        reverse = false;
        this.enabled = false;
        time = starttime;
        cur.SetActive(false);

        AudioManager.Instance.StopAllWav() ;
        AudioManager.Instance.PlayWavByName(SoundDefine.TREASUREBOXSTOP, false);

        int itemid = ProxyManager.bagProxy.GenerateLottery((int)(factor / interval));
        UIPanelManager.Instance.OpenUI("UISkillReady");
        GameManager.GetSingleton().SendNotification("UISkillReady_RefreshUI", itemid);
        factor = 0;
    }
    void Reverse()
    {
        reverse = true;
    }

    public void Reset()
    {
        CancelInvoke();
        reverse = false;
        this.enabled = true;
        starttime = 1f;
        time = starttime;
        factor = 0f;
        interval = time / objlist.Count;
    }

}
