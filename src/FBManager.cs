/*
 * Posts a share link through the Facebook SDK and reports the outcome. Instance is set in Awake,
 * so it is available before other components' Start.
 */
using UnityEngine;
using Facebook.Unity;
using System.Collections.Generic;
using System;

public class FBManager : MonoBehaviour
{
    static FBManager _instance = null;
    public static FBManager Instance
    {
        get
        {
            return _instance;
        }
    }

    void Awake()
    {
        _instance = this;
    }

    void OnDestroy()
    {
        _instance = null;
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnInitComplete()
    {
    }

    public void Share()
    {
        AnalyticsManager.Instance.NewDesignEvent(GA_DesignEvent.ShareStart);
        Uri contentURL = new Uri("http://share.game.example:8080/game/action/share/share_android.png");
        Uri photoURL = new Uri("http://share.game.example:8080/game/action/share/share_android.png");
        FB.ShareLink(contentURL, "ClashOfFruits", "an interesting match game", photoURL, this.ProcessShare);
    }

    /// <summary>
    /// Scans every result pair and acts on the key "posted" with the value "true", comparing both
    /// case-insensitively. Only such a pair notifies ShareManager and logs ShareSuccess; a
    /// cancelled or failed share changes nothing.
    /// </summary>
    void ProcessShare(IShareResult ret)
    {
        foreach (KeyValuePair<string, object> p in ret.ResultDictionary)
        {
            Debug.Log("key is " + p.Key + ",value is " + p.Value);
            if (string.Compare(p.Key.ToLower(),"posted") == 0 && string.Compare(p.Value.ToString().ToLower(), "true") == 0)
            {
                ShareManager.Instance.ProcessShare();
                AnalyticsManager.Instance.NewDesignEvent(GA_DesignEvent.ShareSuccess);
            }
        }
    }
}
