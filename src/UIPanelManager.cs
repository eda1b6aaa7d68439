/*
 * Loads UI panel prefabs from Resources by name and caches them in mUIList. Open main, popup and
 * dialog panels are kept on a stack that sets their depth, layer and focus. OpenUI creates and
 * opens a panel and pushes it through PushUI, first clearing the stack for a main panel set to
 * CloseOther. CloseUI and RemoveUI go through PopUI, which closes the panel and unwinds closed
 * entries off the top. OpenMultiUI makes separate copies named uiname_key, reusing the keys of
 * closed copies through MultiInfo. Awake must run before any call because it creates the
 * collections.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIPanelManager : MonoBehaviour {
	public Camera uicamera;

	#region UI NAMES
	public UIPanelBase ui_start;
	#endregion 

	private static UIPanelManager _instance = null;
	/// <summary>
	/// 同类型的面板通过key区分，传入不同的key得到不同的UI实例，名称为uiname+"_"+key，
	/// 所以不传入key即正常的UI名称。
	/// </summary>
	private Dictionary<string, MultiInfo> mMultiUI = new Dictionary<string, MultiInfo>();

	public const int PANEL_DEPTH_STEP = 100;

	public static bool IsInitialized()
	{
		return _instance!=null;
	}
	public static UIPanelManager Instance
	{
		get
		{
			return _instance;
		}
	}

	public void SetCameraDepth(int depth)
	{
		uicamera.depth = depth;
	}


	private Transform mTrans;
	private Dictionary<string, UIPanelBase> mUIList;

	private Stack<UIPanelBase> mUIStack;

	private string		mPreMainUIName = null;
	private UIPanelBase mCurMainUI = null;
	public UIPanelBase returntown;
	public Camera camera3d;
	
	public GameObject testo;
	public GameObject backMask; 
	public Transform UIRootTrans
	{
		get
		{
			if(mTrans == null)
            {
                mTrans = this.transform;
            }
            
            return mTrans;
		}
	}
	
	void Awake()
	{
		_instance = this;
		mTrans = transform;
		mUIList = new Dictionary<string, UIPanelBase> ();
		mUIStack = new Stack<UIPanelBase>();
		DontDestroyOnLoad (gameObject);
	}
	
	void Start()
	{
		CameraAdapter.AdjustUIPanelSize(GetComponent<UIPanel>());
	}
	
	void OnDestroy()
	{
		_instance = null;
	}

	public void PushStart()
	{
		if(ui_start.gameObject.activeSelf == false)
		{
			ui_start.gameObject.SetActive(true);
		}

		// Registers the scene-placed start panel under "UIEntry" instead of loading a prefab;
		// Dictionary.Add throws if this runs again with the key still cached.
		mUIList.Add ("UIEntry",ui_start.GetComponent<UIPanelBase>());
		PushUI (ui_start);
		GameManager.GetSingleton().SendNotification("UIEntry_RefreshUI");
	}

	private bool CreateUI(string uiname, string key)
	{
		// Returns true without loading if the real name is already cached, so each name is
		// instantiated at most once. The prefab path uses uiname without the key, so all keyed
		// copies share one prefab.
		string name = GetRealName(uiname, key);

		//加载过的界面 直接 返回
		if(mUIList.ContainsKey(name))
		{
			return true;
		}
		
		Object ui = Resources.Load("Prefabs/UI/" + uiname);

        if (ui == null)
        {
            return false;
        }
		
		GameObject go = Instantiate(ui) as GameObject;
		
		if(!go)
		{
            return false;
		}
		
		go.name = name;
		
		UIPanelBase panel = go.GetComponent<UIPanelBase>();
		
		if(!panel)
		{
			Destroy(go);
            return false;
		}
		
		// Model panels go to the scene root and all others under this UI root; scale is reset to
		// one after reparenting.
		if(panel.mUIType == UIType.UI_MODEL)
			go.transform.parent = null;
		else
			go.transform.parent = mTrans;
		go.transform.localScale = Vector3.one;
		
		mUIList.Add(name, panel);

		return true;
	}


	private bool DisplayUI(string uiname, bool openNow)
	{               
		// Looks up mUIList by uiname alone, so it serves unkeyed names. OpenMultiUI reaches it
		// with an already keyed real name, which CreateUI then finds in the cache.
		if(CreateUI(uiname, null))
		{
			if(openNow)
			{
				mUIList[uiname].Open();
			}
			else
			{
				mUIList[uiname].Close();
			}
			
			return true;
		}

		return false;
	}

	public void PreloadUI(string uiname)
	{
		if (CreateUI(uiname, null))
		{
			GetUI(uiname).gameObject.SetActive(false);
		}
	}

	public bool OpenUI(string uiname)
	{
		//检查功能是否开启
		if( !CheckFunctionLock( uiname ) )
		{
			return false;
		}
		
		UIPanelBase ui = GetUI(uiname);
		// A main panel that is already open is only refreshed, so reopening it does not push it a
		// second time.
		if(ui != null && ui.mUIType == UIType.UI_MAIN && !ui.IsUIClosed())
		{
			ui.RefreshUI();
			return true;
		}

		if(!DisplayUI(uiname, true))
			return false;

		ui = GetUI(uiname);

		UIType uiType = ui.mUIType;
		if(uiType == UIType.UI_MAIN || uiType == UIType.UI_POPUP || uiType == UIType.UI_DIALOG)
		{
			if(uiType == UIType.UI_MAIN)
			{
				if(mCurMainUI != null)
				{
					mPreMainUIName = mCurMainUI.GetUIName();
				}
				mCurMainUI = ui;
				
				// With CloseOther, every stacked panel other than this one is removed or closed,
				// depending on its mRemoveWhenClose flag, until the stack is empty.
				if(ui.TestUIShowMode(UIShowMode.CloseOther))
				{
					while(mUIStack.Count > 0)
					{
						UIPanelBase panel = PopStack();

						if(panel != null && ui != panel)
						{
							if( panel.mRemoveWhenClose )				
								RemoveUI(panel.GetUIName());
							else
								CloseUI(panel.GetUIName(), false);
						}
					}
				}
				// With nothing beneath it, the panel's depth goes back to its original value
				// instead of being stacked above another panel.
				if(mUIStack.Count == 0)
					ui.UpdatePanelDepthToOriginal();
				PushUI(ui);
			}
			else
				PushUI(ui);
		}
		// Panels of other types are opened and refreshed but never stacked.
		ui.RefreshUI();
		return true;
	}

	private void PushUI(UIPanelBase ui)
	{
		bool forcePushStack = false;
		if(mUIStack.Count > 0)
		{
			UIPanelBase lastPeek = mUIStack.Peek().GetTopUI();
			UIPanel top = lastPeek.RootPanel;

			if (ui != null && ui.mUpdateLayer)
			{
				UnityUtil.UpdateLayer(ui.gameObject, lastPeek.gameObject.layer, true);
			}
			
			// A keep-top panel stays above a newcomer: with top depth 200 and a step of 100, the
			// new panel gets 200, the kept panel 300, and the stack is reordered with the kept
			// panel last. Otherwise the newcomer gets 300 above the top.
			if(lastPeek.mKeepTop && !ui.mKeepTop)
			{
				ui.UpdatePanelDepth(top.depth);
				lastPeek.UpdatePanelDepth(top.depth + ui.mPanelDepthStep);
				PopStack();
				PushStack(ui);
				PushStack(lastPeek);
				ui.FocusStateChange(false, ui);
				forcePushStack = true;
			}
			else
			{
				if(top != null)
					ui.UpdatePanelDepth(top.depth + ui.mPanelDepthStep);
				if (!ui.NeverFocusUI)
					lastPeek.FocusStateChange(false, ui);
			}
		}

		if(!forcePushStack)
		{
			PushStack(ui);
		}

		// Focus goes to whatever ends on top, which after the keep-top reorder is the kept panel,
		// not the new one.
		mUIStack.Peek().FocusStateChange(true, ui);
	}

	protected bool PopUI(string uiname, bool bRemove)
	{

		UIPanelBase ui = GetUI(uiname);
		if(ui == null)
			return false;
			
		// A panel that was already closed is still removed when asked, but the stack and
		// main-panel bookkeeping are skipped.
		bool alreadyClosed = ui.IsUIClosed();

		if(!alreadyClosed)
		{
			ui.FocusStateChange(false, ui);
			_CloseUI(uiname);
		}

		if( bRemove || ui.mRemoveWhenClose )
			_RemoveUI(uiname, true);
		
		if(alreadyClosed)
			return true;
		
		UIType uiType = ui.mUIType;
		if(uiType == UIType.UI_MAIN || uiType == UIType.UI_DIALOG || uiType == UIType.UI_POPUP)
		{
            if (uiType == UIType.UI_MAIN && ui == mCurMainUI)
			{
				if(mCurMainUI != null)
				{
					mPreMainUIName = mCurMainUI.GetUIName();
					mCurMainUI = null;
				}
				else
				{
					mPreMainUIName = null;
				}
			}

			// Pops every top entry that is null, closed or named uiname, stops at the first open
			// one, then gives focus back to the new top.
			while(mUIStack.Count > 0)
			{
				UIPanelBase peek = mUIStack.Peek();
				if(peek == null || peek.IsUIClosed() || peek.GetUIName().Equals(uiname))
				{
					PopStack();
				}
				else
					break;
			}
			
			if(mUIStack.Count > 0)
				mUIStack.Peek().FocusStateChange(true, ui);
		}
		return true;
	}

	public bool CloseUI(string uiname, bool playsound = false)
	{
		if( playsound )
		{
			AudioManager.Instance.PlayBack();
		}

		// For names registered through OpenMultiUI, every copy is closed instead of a single
		// panel.
		if (IsMultiUI(uiname))
		{
			mMultiUI[uiname].CloseAll();
			return true;
		}
		else
		{
			return PopUI(uiname, false);
		}
	}

	protected bool _CloseUI(string uiname)
	{
		if(mUIList.ContainsKey(uiname))
		{
			mUIList[uiname].Close();
			return true;
		}
		
		return false;
	}

	public bool RemoveUI(string uiname)
	{
		if (IsMultiUI(uiname))
		{
			mMultiUI[uiname].RemoveAll();
			return true;
		}
		else
		{
			return PopUI(uiname, true);
		}
	}

	/// <summary>
	/// Destroys and forgets every cached panel and clears the stack and copy registries without
	/// starting a resource release; RemoveAllUI does the same and then releases.
	/// </summary>
	public void RemoveAnyUI()
	{
		mUIStack.Clear();
		mMultiUI.Clear();
		// Keys are copied first because _RemoveUI removes entries from mUIList inside the loop.
		List<string> panelNames = new List<string>(mUIList.Keys);
		for (int i = 0; i < panelNames.Count; i++)
		{
			_RemoveUI(panelNames[i], false);
		}
	}

	public void RemoveAllUI()
	{
		mUIStack.Clear();
		mMultiUI.Clear();
		List<string> panelNames = new List<string>(mUIList.Keys);
		for (int i = 0; i < panelNames.Count; i++)
		{
			_RemoveUI(panelNames[i], false);
		}
		
		StartCoroutine(UnityUtil.ReleaseResource(true, true)); 
	}

	protected bool _RemoveUI(string uiname, bool release)
	{
		if(mUIList.ContainsKey(uiname))
		{
			// With release set, the panel is only dropped from the cache and a resource release is
			// started; without it, the panel's Destroy is called.
			if (!release)
				mUIList[uiname].Destroy();
			mUIList.Remove(uiname);
			if (release)
			{
				StartCoroutine(UnityUtil.ReleaseResource(true, true));
			}
			return true;
		}
		
		return false;
	}

	public UIPanelBase GetUI(string uiname)
	{
		if(mUIList.ContainsKey(uiname))
		{
			return mUIList[uiname];
		}
		return null;
	}

	public bool IsUIOpened(string uiname)
	{
		return !IsUIClosed(uiname);
	}

	public bool IsUIClosed(string uiname)
	{
		if(mUIList.ContainsKey(uiname))
		{
			return mUIList[uiname].IsUIClosed();
		}

		return true;
	}

	public string GetPreMainUIName()
	{
		return mPreMainUIName;
	}

	public string GetCurMainUIName()
	{
		return mCurMainUI != null ? mCurMainUI.GetUIName() : null;
	}

	public string GetCurTopUIName()
	{
		if(mUIStack.Count > 0)
			return mUIStack.Peek().GetTopUI().GetUIName();
		else
			return null;
	}

	#region UI Function Lock
	private bool CheckFunctionLock( string uiname )
	{
		return true;
	}
	#endregion

	private void PushStack(UIPanelBase item)
	{
		mUIStack.Push(item);
	}
	
	private UIPanelBase PopStack()
	{
		return mUIStack.Pop();
	}

	public string GetRealName(string uiname, string key)
	{
		return string.IsNullOrEmpty(key) ? uiname : string.Format("{0}_{1}", uiname, key); 
	}

	/// multi ui
	private class MultiInfo
	{
		private int m_keyIndex;
		/// <summary>
		/// Maps each copy to its key; m_inactiveUI holds closed copies whose keys can be handed out
		/// again.
		/// </summary>
		private Dictionary<UIPanelBase, int> m_allUI = new Dictionary<UIPanelBase,int>();
		private List<UIPanelBase> m_inactiveUI = new List<UIPanelBase>();
		
		public int NewKey()
		{
			// Reuses the key of the most recently closed copy. For example, closing copy 1 and
			// then opening gives key 1 again, and CreateUI returns its cached panel instead of
			// loading a new one.
			if (m_inactiveUI.Count > 0)
			{
				int key = m_allUI[m_inactiveUI[m_inactiveUI.Count - 1]];
				m_inactiveUI.RemoveAt(m_inactiveUI.Count - 1);
				return key;
			}
			else
			{
				return m_keyIndex++;
			}
		}
		
		public int GetKey(UIPanelBase ui)
		{
			return m_allUI[ui];
		}
		
		public void Add(UIPanelBase ui, int key)
		{
			if (!m_allUI.ContainsKey(ui))
			{
				m_allUI.Add(ui, key);
			}
		}
		
		public void Remove(UIPanelBase ui)
		{
			m_allUI.Remove(ui);
			m_inactiveUI.Remove(ui);
		}
		
		public void Active(UIPanelBase ui)
		{
			m_inactiveUI.Remove(ui);
		}
		
		public void Inactive(UIPanelBase ui)
		{
			if (!m_inactiveUI.Contains(ui))
				m_inactiveUI.Add(ui);
		}
		
		public bool IsActive(UIPanelBase ui)
		{
			return !m_inactiveUI.Contains(ui);
		}
		
		public void CloseAll()
		{
			List<UIPanelBase> tmpList = new List<UIPanelBase>(m_allUI.Keys);
			for (int i = 0; i < tmpList.Count; ++i)
			{
				UIPanelManager.Instance.CloseMultiUI(tmpList[i]);
			}
		}
		
		public void RemoveAll()
		{
			List<UIPanelBase> tmpList = new List<UIPanelBase>(m_allUI.Keys);
			for (int i = 0; i < tmpList.Count; ++i)
			{
				UIPanelManager.Instance.RemoveMultiUI(tmpList[i]);
			}
		}
	}
	
	private bool IsMultiUI(string uiname)
	{
		return mMultiUI.ContainsKey(uiname);
	}
	
	public UIPanelBase OpenMultiUI(string uiname)
	{
		if (!mMultiUI.ContainsKey(uiname))
		{
			// After the first copy of a name creates this registry, CloseUI and RemoveUI on the
			// plain name act on all of its copies.
			mMultiUI.Add(uiname, new MultiInfo());
		}
		
		int key = mMultiUI[uiname].NewKey();

		if (CreateUI(uiname, key.ToString()))
		{
			string realname = GetRealName(uiname, key.ToString());
			UIPanelBase ui = GetUI(realname);
			mMultiUI[uiname].Add(ui, key);
			if (OpenUI(realname))
			{
				mMultiUI[uiname].Active(ui);
				return ui;
			}
		}
		
		return null;
	}
	
	public void CloseMultiUI(UIPanelBase ui)
	{
		string uiname = ui.GetUIName();
		if (mMultiUI.ContainsKey(uiname))
		{
			// Only active copies are closed. The copy is marked inactive before CloseUI so that
			// the next NewKey can reuse its key.
			if (mMultiUI[uiname].IsActive(ui))
			{
				int key = mMultiUI[uiname].GetKey(ui);
				string name = GetRealName(uiname, key.ToString());
				mMultiUI[uiname].Inactive(ui);
				CloseUI(name, false);
			}
		}
		else
		{
			CloseUI(uiname, false);
		}
	}
	
	public void RemoveMultiUI(UIPanelBase ui)
	{
		string uiname = ui.GetUIName();
		if (mMultiUI.ContainsKey(uiname))
		{
			if (mMultiUI[uiname].IsActive(ui))
			{
				int key = mMultiUI[uiname].GetKey(ui);
				string name = GetRealName(uiname, key.ToString());
				mMultiUI[uiname].Remove(ui);
				RemoveUI(name);
			}
		}
		else
		{
			RemoveUI(uiname);
		}
	}

	public void MoveRootAway()
	{	
		transform.localPosition = new Vector3(20,0,0);
	}

	public void MoveBack()
	{
		transform.localPosition = Vector3.zero;
	}
	public bool OverUI()
	{
		// True when two or more panels are stacked, or when one is stacked while "UIMain" is not
		// open.
		return (mUIStack.Count > 1 || (mUIStack.Count == 1 && !UIPanelManager.Instance.IsUIOpened("UIMain")));
	}

	public void ActivateMask(bool active)
	{
		backMask.SetActive(active);
	}
}
