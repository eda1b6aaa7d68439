/*
 * Decides whether a share may be offered and applies its result. IsShareAvailable needs network
 * reachability, a ready share entry and, for "ShareMain", a cottage value of at least 19. Share
 * remembers the mark and hands off to FBManager, and ProcessShare later applies the result for
 * that remembered mark.
 */
using UnityEngine;


public class ShareManager : MonoBehaviour {
	
	private static ShareManager _instance = null;
	public static ShareManager Instance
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
	
	void Start()
	{

	}
	string curShare;
	public void ShowShareMenu()
	{
		Share("ShareMain");
	}

	public bool IsShareAvailable(string share_mark)
	{
		if(Application.internetReachability == NetworkReachability.NotReachable)
		{
			return false;
		}

		bool allow_share = true;
		switch (share_mark)
		{
		case "ShareMain":
			allow_share = ProxyManager.cottageProxy.Current >= 19;
			break;
		}

		return IsShareReady (share_mark) && allow_share;
	}

	bool IsShareReady(string share_mark)
	{
		return ProxyManager.shareProxy.GetShare(share_mark).IsAvaliable();
	}
	
	public void Share(string mark)
	{
		curShare = mark;
		FBManager.Instance.Share();
	}
	public void ProcessShare()
	{
		// The gold change runs only while isShare is false, and the next line sets it to true, so
		// it applies to the first share only.
		if (!ProxyManager.playerProxy.isShare)
			ProxyManager.playerProxy.GoldChange(-2000, false, false);
		ProxyManager.playerProxy.isShare = true;
		if (IsShareReady(curShare))
			ProxyManager.shareProxy.GetShare(curShare).ProcessPlay();
		GameManager.GetSingleton().SendNotification("ShareSuccess",curShare);
	}
}
