/*
 * Counts the number on an NGUI label from a start value to an end value over time seconds while
 * its tweeners play. SetValue starts a run, and FixedUpdate writes the interpolated value on every
 * physics step. At the end it runs the callback once and tells the tweeners to call StopTween on
 * their backward ping-pong, which resets and disables them.
 */
using UnityEngine;

public class NumberScroll : MonoBehaviour {
    public bool needFormat = false;
    private UILabel lb_target;
    private int start = 0;
    private int end = 0;
    public float time = 0.0f;
    private float counter = 0;
    private bool isStart = false;
    public bool setStartValue = false;
    public UITweener[] tw_effect;
    public System.Action callback;
    public void SetValue(int _s, int _e, System.Action _c = null)
    {
        counter = 0.0f;
        start = _s;
        end = _e;
        callback = _c;
        isStart = true;
        for (int i = 0; i < tw_effect.Length; i++)
        {
            tw_effect[i].eventReceiver = this.gameObject;
            tw_effect[i].callWhenPingpongForwardget = null;
            tw_effect[i].callWhenPingpongBackwardget = null;
            tw_effect[i].PlayForward();
        }
    }
    public void SetValue(int factor, System.Action _c = null)
    {
        int targetvalue = 0;
        if (needFormat)
        {
            // With needFormat set, the label's first character is dropped before parsing. The
            // label is only found in Start, so this overload needs Start to have run.
            targetvalue = int.Parse(lb_target.text.Substring(1));
        }
        else
        {
            targetvalue = int.Parse(lb_target.text);
        }
        counter = 0.0f;
        start = targetvalue;
        // For example, a label of 120 with factor 3 counts from 120 to 360.
        end = factor * targetvalue;
        callback = _c;
        isStart = true;
        for (int i = 0; i < tw_effect.Length; i++)
        {
            tw_effect[i].PlayForward();
        }
    }
    // Use this for initialization
    void Start()
    {
        if (lb_target == null)
        {
            lb_target = this.GetComponent<UILabel>();
        }
        counter = 0.0f;
        isStart = false;
    }

    void FixedUpdate()
    {
        if (!isStart)
        {
            return;
        }
        counter += Time.fixedDeltaTime;
        if (counter > time)
        {
            isStart = false;
            counter = time;
            if (callback != null)
            {
                callback();
            }
            for (int i = 0; i < tw_effect.Length; i++)
            {
                tw_effect[i].callWhenPingpongBackwardget = "StopTween";
            }
        }
        if (needFormat)
        {
            // With time 0.5, after 0.1 seconds the ratio is 0.2, so a count from 120 to 360 shows
            // 168; the cast to int truncates toward zero.
            lb_target.formatText((int)Mathf.Lerp((float)start, (float)end, counter / time));
        }
        else
        {
            lb_target.text = ((int)Mathf.Lerp((float)start, (float)end, counter / time)).ToString();
        }
    }

    void StopTween()
    {
        for (int i = 0; i < tw_effect.Length; i++)
        {
            tw_effect[i].ResetToDefault();
            tw_effect[i].enabled = false;
        }
    }
    public void SendMessage(string msg)
    {
     
    }
}
