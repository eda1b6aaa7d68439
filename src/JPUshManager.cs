/*
 * Sets up JPush local notifications. All scheduled ones are cleared at start and on resume, and a
 * single reminder is scheduled when the app is paused.
 */
using UnityEngine;

public class JPushManager : MonoBehaviour {
	// Use this for initialization
	void Start () {
        // The object is renamed before initJPush, so the name passed to the binding is the new
        // one.
        this.name = "Main Camera";

        JPush.JPushBinding.setDebug(true);
        JPush.JPushBinding.initJPush(this.name, "");
        JPush.JPushBinding.clearLocalNotifications();
	}

    void OnInit()
    {
        
    }

    public void ProcessApplicationPause()
    {
        // 8 hours later notifiy
        JPush.JPushBinding.addLocalNotification(0, "hello, you have leave for a while,there's something excellent for you", "Your planet is ready", (int)Utility.GetCurrentServerTime(), 28800, null);
    }

    public void ProcessApplicationResume()
    {
        JPush.JPushBinding.clearLocalNotifications();
    }


    void OnDestroy()
    {

    }
}
