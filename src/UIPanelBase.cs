/*
 * Runs every NGUI panel through a small life cycle: Wait, playing its open animation, Opened,
 * playing its close animation, and Closed. Awake registers the panel's PureMVC mediators with the
 * game manager, and OnDestroy removes them again. Open and Close start tweeners and Animation
 * clips, Update polls them each frame, and Opened or Closed runs once nothing is still playing.
 * Child panels are stacked above the panel's root UIPanel depth and move between an active and an
 * inactive linked list as they are closed and reopened. A static callback tells every live panel
 * when any panel starts or ends an open animation.
 */
using System;
using System.Collections.Generic;
using PureMVC.Interfaces;
using UnityEngine;

public enum UIType
{
    UI_MAIN,
    UI_POPUP,
    UI_DIALOG,
    UI_MODEL,
    Static,
}

public enum UIShowMode
{
    /// <summary>
    /// Used as a bit flag: Awake ORs mShowMode into mShowModeFlag and TestUIShowMode masks against
    /// it, so CloseOther must stay a distinct power of two.
    /// </summary>
    CloseOther = 1,
}

public enum UIPanelState
{
    Wait,
    PlayingOpenAnim,
    Opened,
    PlayingCloseAnim,
    Closed,
}

[Serializable]
public class AnimationBlock
{
    public Animation anim;
    public string clip;
    public int condition;
}

public abstract class UIPanelBase : MonoBehaviour
{
    /// <summary>
    /// Gap between the depths of stacked child panels; with the default 10 the first pushed child
    /// sits at root depth + 10 and the second at root depth + 20.
    /// </summary>
    public int mPanelDepthStep = 10;
    public UIType mUIType;
    public UIShowMode mShowMode;
    public bool mKeepTop;
    public bool mUpdateLayer;
    public bool mRemoveWhenClose;
    public bool UseReverseOpenAnimAsCloseAnims;
    public bool UseOriginCloseAnimation;
    public bool UseSampleOpenAnimation;
    public List<UITweener> OpenAnims;
    public List<UITweener> CloseAnims;
    public List<AnimationBlock> OpenAnimations;
    public List<AnimationBlock> CloseAnimations;
    public GameObject[] QuickHideList;
    public bool NeverFocusUI;
    /// <summary>
    /// Open children, most recent first: First is the top-most child returned by GetTopUI and gets
    /// the highest depth.
    /// </summary>
    protected LinkedList<UIPanelBase> mSubPanels;
    /// <summary>
    /// Children that were closed through this panel and are kept so OpenAllSubUI can reopen them.
    /// </summary>
    protected LinkedList<UIPanelBase> mSubInactivePanels;
    protected UIPanelBase mParentPanel;
    protected UIPanel mRootPanel;
    /// <summary>
    /// Every panel adds its handler in Awake and removes it in OnDestroy; Open raises it with true
    /// and Opened raises it with false.
    /// </summary>
    protected static Action<bool> ON_ANY_UI_PLAY_OPEN_ANIM;
    public bool mNeedCreatHide;
    public UIWidget widget_alpha;

    public UIPanel RootPanel
    {
        get { return mRootPanel; }
    }

    public UIPanelState State
    {
        get { return mState; }
    }
    private UIPanelState mState;
    private GameObject mGO;
    private List<IMediator> mUIMediator;
    /// <summary>
    /// Bit set of show modes taken from mShowMode in Awake.
    /// </summary>
    private int mShowModeFlag = 0;
    /// <summary>
    /// Depth of the root UIPanel as authored, captured in Awake so UpdatePanelDepthToOriginal can
    /// restore it after stacking changes it.
    /// </summary>
    private int mOriginalDepth;

    protected abstract void Init();
    public abstract String GetUIName();

    protected virtual void Awake()
    {
        if (!mGO)
        {
            mGO = gameObject;
        }
        // Mediators are created and registered first, so a subclass's Init runs before any
        // animation setup.
        InitMediators();
        mState = UIPanelState.Wait;
        // Open tweeners are disabled so they do not play on load; PlayOpenAnim restarts them.
        for (int i = 0; i < OpenAnims.Count; i++)
        {
            OpenAnims[i].enabled = false;
        }
        if (UseReverseOpenAnimAsCloseAnims)
        {
            // In reverse mode the open tweeners and clips themselves become the close list, and
            // PlayCloseAnim runs them backwards.
            CloseAnims.AddRange(OpenAnims.ToArray());
            CloseAnimations.AddRange(OpenAnimations.ToArray());
        }
        else
        {
            for (int i = 0; i < CloseAnims.Count; i++)
                CloseAnims[i].enabled = false;
        }
        // Without a UIPanel on this object, depth methods do nothing and GetPanelDepth returns 0.
        mRootPanel = gameObject.GetComponent<UIPanel>();
        if (mRootPanel != null)
        {
            mOriginalDepth = mRootPanel.depth;
        }
        mShowModeFlag |= (int)mShowMode;
        ON_ANY_UI_PLAY_OPEN_ANIM += OnAnyUIPlayOpenAnim;
    }

    protected virtual void OnDestroy()
    {
        if (mUIMediator != null)
        {
            for (int i = 0; i < mUIMediator.Count; i++)
            {
                GameManager.GetSingleton().RemoveMediator(mUIMediator[i].MediatorName);
            }
        }
        ON_ANY_UI_PLAY_OPEN_ANIM -= OnAnyUIPlayOpenAnim;
    }

    /// <summary>
    /// mUIMediator is created just before Init, so InitMediator is only valid from inside a
    /// subclass's Init. Everything Init adds is then registered with the game manager.
    /// </summary>
    protected void InitMediators()
    {
        mUIMediator = new List<IMediator>();
        Init();
        if (mUIMediator != null)
        {
            for (int i = 0; i < mUIMediator.Count; i++)
            {
                GameManager.GetSingleton().RegisterMediator(mUIMediator[i]);
            }
        }
    }

    protected void InitMediator(IMediator mediator)
    {
        mUIMediator.Add(mediator);
    }

    public void PushSubUI(UIPanelBase subUI)
    {
        if (mSubPanels == null)
        {
            mSubPanels = new LinkedList<UIPanelBase>();
        }
        if (mSubInactivePanels != null)
        {
            mSubInactivePanels.Remove(subUI);
        }
        // The new child goes to the front. Its depth is root depth + count × step, so with a root
        // of 5, a step of 10 and one child already open, the second child gets 25.
        mSubPanels.AddFirst(subUI);
        int newDepth = mSubPanels.Count * mPanelDepthStep;
        subUI.mParentPanel = this;
        // UpdatePanelDepth also restacks the child's own children above it.
        subUI.UpdatePanelDepth(mRootPanel.depth + newDepth);
    }

    public UIPanelBase GetTopUI()
    {
        if(mSubPanels != null && mSubPanels.First != null)
        {
            return mSubPanels.First.Value;
        }
        return this;
    }

    /// <summary>
    /// Walks the inactive list from its head, opening each child and pushing it onto the front of
    /// the active list. This reverses the order again, so the order CloseAllSubUI saved comes back:
    /// closing active [A,B] stores [B,A], and reopening rebuilds [A,B].
    /// </summary>
    protected virtual void OpenAllSubUI()
    {
        if (mSubInactivePanels != null)
        {
            LinkedListNode<UIPanelBase> node = mSubInactivePanels.First;
            while (node != null)
            {
                node.Value.Open();
                mSubPanels.AddFirst(node.Value);
                node = node.Next;
                // The current node is always the head, so removing the first entry after stepping
                // to Next empties the list one node at a time.
                mSubInactivePanels.RemoveFirst();
            }
        }
    }

    protected virtual void CloseAllSubUI()
    {
        if (mSubPanels != null)
        {
            LinkedListNode<UIPanelBase> node = mSubPanels.First;
            while (node != null)
            {
                // Passing false stops the child from calling back into this panel's lists while
                // this loop is walking them.
                node.Value.Close(false);
                if(mSubInactivePanels == null)
                {
                    mSubInactivePanels = new LinkedList<UIPanelBase>();
                }
                mSubInactivePanels.AddFirst(node.Value);
                node = node.Next;
                mSubPanels.RemoveFirst();
            }
        }
    }

    protected virtual void CloseSubUI(UIPanelBase subUI)
    {
        if (mSubPanels != null)
        {
            var node = mSubPanels.Find(subUI);
            if(node != null)
            {
                node.Value.Close(false);
                if (mSubInactivePanels == null)
                {
                    mSubInactivePanels = new LinkedList<UIPanelBase>();
                }
                mSubInactivePanels.AddFirst(node.Value);
                mSubPanels.Remove(node);
            }
        }
    }

    /// <summary>
    /// Destroys every child, open or closed, without notifying this panel, then empties both lists.
    /// The implicit Unity bool check skips children whose objects are already destroyed.
    /// </summary>
    protected virtual void RemoveAllSubUI()
    {
		if (mSubPanels != null)
			{
				LinkedListNode<UIPanelBase> node = mSubPanels.First;
				while(node != null)
				{
					if( node.Value ) {
						node.Value.Destroy( false );
					}
					node = node.Next;
				}
				mSubPanels.Clear();
			}
			
			if (mSubInactivePanels != null)
			{
				LinkedListNode<UIPanelBase> node = mSubInactivePanels.First;
				while(node != null)
				{
					if( node.Value ) {
						node.Value.Destroy( false );
					}
					node = node.Next;
				}
				mSubInactivePanels.Clear();
			}
    }

    protected void RemoveSubUI(UIPanelBase subUI)
    {
        if (mSubPanels != null)
        {
            var node = mSubPanels.Find(subUI);
            if(node != null)
            {
                node.Value.Destroy(false);
                mSubPanels.Remove(node);
            }
        }
        if (mSubInactivePanels != null)
        {
            mSubInactivePanels.Remove(subUI);
        }
    }

    public virtual void Open()
    {
        // Opening is ignored while the panel is open or animating; only the Wait and Closed states
        // go on.
        if (!IsUIClosed())
        {
            return;
        }
        SetActive(true);

        // Raised before the animation starts. If there is nothing to animate, PlayOpenAnim reaches
        // Opened at once, so listeners get true and then false in the same call.
        ON_ANY_UI_PLAY_OPEN_ANIM(true);
        PlayOpenAnim();
        if (mUIType != UIType.Static)
        {
            // Static panels open silently; an object named UIConfirmBox plays the tip sound
            // instead of the window sound.
            AudioManager.Instance.PlayWavByName((this.name != "UIConfirmBox") ? SoundDefine.OPEN_WINDOW : SoundDefine.TIP_POPUP, false);
        }
        MessageDispatcher.PostMessage(RSMessageType.ANY_UI_OPENED);
    }

    public virtual void Close()
    {
        Close(true);
    }

    /// <summary>
    /// Children close first. When bNotifyParent is true, the parent moves this panel into its
    /// inactive list. The close animation only starts if the panel is not already in Wait or
    /// Closed.
    /// </summary>
    protected void Close(bool bNotifyParent)
    {
        CloseAllSubUI();
        if (bNotifyParent && mParentPanel != null)
        {
            mParentPanel.CloseSubUI(this);
        }
        if (!IsUIClosed())
        {
            PlayCloseAnim();
        }
        MessageDispatcher.PostMessage(RSMessageType.ANY_UI_CLOSED);
    }

    public virtual void Destroy()
    {
        Destroy(true);
    }

    /// <summary>
    /// Children are destroyed before this panel's GameObject. DestroyImmediate removes it in the
    /// same frame, so OnDestroy unregisters the mediators before the call returns.
    /// </summary>
    protected void Destroy(bool bNotifyParent)
    {
        RemoveAllSubUI();
        if (bNotifyParent && mParentPanel != null)
        {
            mParentPanel.RemoveSubUI(this);
        }
        UnityEngine.Object.DestroyImmediate(mGO);
    }

    private void Opened()
    {
        // Stops the Animation components so finished clips do not keep sampling.
        for (int i = 0; i < OpenAnimations.Count; i++)
            OpenAnimations[i].anim.Stop();
        mState = UIPanelState.Opened;
        ON_ANY_UI_PLAY_OPEN_ANIM(false);
        OnPlayOpenAnimEnd();
    }

    private void Closed()
    {
        for (int i = 0; i < CloseAnimations.Count; i++)
            CloseAnimations[i].anim.Stop();
        mState = UIPanelState.Closed;
        OnPlayCloseAnimEnd();
        SetActive(false);

        // Panels flagged mRemoveWhenClose destroy themselves and their children once the close
        // finishes, instead of staying inactive.
        if (mRemoveWhenClose)
        {
            Destroy();
        }
    }

    private void SetActive(bool b)
    {
        if (mGO == null)
        {
            mGO = gameObject;
        }
        mGO.SetActive(b);
    }

    private void PlayOpenAnim()
    {
        OnPlayOpenAnimBegine();
        // With no open tweeners or clips the panel goes straight to Opened without waiting for
        // Update.
        if (OpenAnims.Count > 0 || OpenAnimations.Count > 0)
        {
            for (int i = 0; i < OpenAnims.Count; i++)
            {
                OpenAnims[i].ResetToBeginning();
                OpenAnims[i].PlayForward();
            }
            // In sample mode the clips run through ActiveAnimation and each finish callback bumps
            // OpenAnimPlayingCount. Update treats the open as done once the count reaches the clip
            // count. Otherwise Update polls isPlaying.
            if (UseSampleOpenAnimation)
            {
                OpenAnimPlayingCount = 0;
                for (int i = 0; i < OpenAnimations.Count; i++)
                {
                    ActiveAnimation activeAni = ActiveAnimation.Play(OpenAnimations[i].anim, OpenAnimations[i].clip, AnimationOrTween.Direction.Forward);
                    EventDelegate.Add(activeAni.onFinished, OpenCounter);
                }
            }
            else
            {
                for (int i = 0; i < OpenAnimations.Count; i++)
                {
                    OpenAnimations[i].anim.enabled = true;
                    OpenAnimations[i].anim.Play(OpenAnimations[i].clip);
                }
            }
            mState = UIPanelState.PlayingOpenAnim;
        }
        else
        {
            Opened();
        }
    }

    /// <summary>
    /// Number of open clips that have reported finishing in sample mode; reset to 0 each time the
    /// open animation starts.
    /// </summary>
    private int OpenAnimPlayingCount;

    void OpenCounter()
    {
        ++OpenAnimPlayingCount;
    }

    /// <summary>
    /// Number of close clips that have reported finishing; PlayCloseAnim resets it to 0 and Update
    /// compares it with the close clip count.
    /// </summary>
    private int CloseAnimPlayingCount;

    void CloseCounter()
    {
        ++CloseAnimPlayingCount;
    }

    private void PlayCloseAnim()
    {
        OnPlayCloseAnimBegin();
        if (CloseAnims.Count > 0 || CloseAnimations.Count > 0)
        {
            for (int i = 0; i < CloseAnims.Count; i++)
            {
                if (UseReverseOpenAnimAsCloseAnims)
                {
                    CloseAnims[i].ResetToEnd();
                    CloseAnims[i].PlayReverse();
                }
                else
                {
                    CloseAnims[i].PlayForward();
                    CloseAnims[i].ResetToBeginning();
                }
            }
            // Close clips always use the finish counter, whatever UseSampleOpenAnimation says. In
            // reverse mode each clip runs backwards.
            CloseAnimPlayingCount = 0;
            for (int i = 0; i < CloseAnimations.Count; i++)
            {
                ActiveAnimation activeAni = null;
                if (UseReverseOpenAnimAsCloseAnims)
                {
                    activeAni = ActiveAnimation.Play(CloseAnimations[i].anim, CloseAnimations[i].clip, AnimationOrTween.Direction.Reverse);
                }
                else
                {
                    activeAni = ActiveAnimation.Play(CloseAnimations[i].anim, CloseAnimations[i].clip, AnimationOrTween.Direction.Forward);
                }
                EventDelegate.Add(activeAni.onFinished, CloseCounter);
            }
            mState = UIPanelState.PlayingCloseAnim;
        }
        else
        {
            Closed();
        }
    }

    public bool IsUIClosed()
    {
        // Wait counts as closed, so a panel that has never opened can be opened.
        return (mState == UIPanelState.Wait || mState == UIPanelState.Closed);
    }

    public bool IsUIPlayingAnim()
    {
        return (mState == UIPanelState.PlayingOpenAnim || mState == UIPanelState.PlayingCloseAnim);
    }

    public bool TestUIShowMode(UIShowMode mode)
    {
        // For example, a panel authored with CloseOther has flag 1, so TestUIShowMode(CloseOther)
        // gives 1 & 1 = 1 and returns true. With mShowMode left at 0 it returns false.
        return (mShowModeFlag & (int)mode) != 0;
    }

    public virtual void RefreshUI()
    {
    }
    /// <summary>
    /// 获取当前UI的顶层面板的depth值
    /// </summary>
    /// <returns></returns>
    public int GetPanelDepth()
    {
        return mRootPanel != null ? mRootPanel.depth : 0;
    }
    /// <summary>
    /// 供UIPanelManager调用，更新UI中所有UIPanel的depth到UI记录下来的OriginalDepth，仅当当前UI的深度发生改变时才会执行
    /// </summary>
    public void UpdatePanelDepthToOriginal()
    {
        if (mRootPanel != null && mRootPanel.depth != mOriginalDepth)
        {
            this.UpdatePanelDepth(mOriginalDepth);
        }
    }

    /// <summary>
    /// Shifts every UIPanel under this object, the root included, by the same delta, then pins the
    /// root. With root 5 and new depth 20, a child panel at 7 moves to 22.
    /// </summary>
    public void UpdatePanelDepth(int new_depth)
    {
        if (mRootPanel == null)
        {
            return;
        }
        int old_depth = mRootPanel.depth;
        UIPanel[] panelList = gameObject.GetComponentsInChildren<UIPanel>();
        for (int i = 0; i < panelList.Length; i++)
        {
            panelList[i].depth += new_depth - old_depth;
        }
        mRootPanel.depth = new_depth;
        if (mSubPanels != null)
        {
            // The counter starts at count + 1 and drops before use, so the first (top) child gets
            // the largest offset. With 2 children, new depth 20 and step 10, the top child gets 40
            // and the other 30.
            int i = mSubPanels.Count + 1;
            var itor = mSubPanels.GetEnumerator();
            while (itor.MoveNext())
            {
                i--;
                itor.Current.UpdatePanelDepth(new_depth + i * mPanelDepthStep);
            }
        }
    }

    public virtual void OnFocusStateChange(bool gotFocus, UIPanelBase eventUI)
    {

    }

    public bool IsFocus { get; private set; }

    public void FocusStateChange(bool gotFocus, UIPanelBase eventUI)
    {
        // IsFocus is set before the virtual hook runs, so overrides already see the new value.
        IsFocus = gotFocus;
        OnFocusStateChange(gotFocus, eventUI);
    }

    void Update()
    {
        if (State == UIPanelState.PlayingOpenAnim)
        {
            bool b = false;
            for (int i = 0; i < OpenAnims.Count; i++)
            {
                // NGUI tweeners disable themselves when they finish, so a tweener counts as
                // running only while it is enabled and its object is active in the hierarchy.
                if (OpenAnims[i].cachedGameObject != null && OpenAnims[i].cachedGameObject.activeInHierarchy && OpenAnims[i].enabled)
                {
                    b = true;
                    break;
                }
            }
            if (UseSampleOpenAnimation)
            {
                if (OpenAnimations.Count > OpenAnimPlayingCount)
                {
                    b = true;
                }
            }
            else
            {
                for (int i = 0; i < OpenAnimations.Count; i++)
                {
                    if (OpenAnimations[i].anim.isPlaying)
                    {
                        b = true;
                        break;
                    }
                }
            }
            if (!b)
            {
                Opened();
            }
        }
        else if (State == UIPanelState.PlayingCloseAnim)
        {
            bool b = false;
            for (int i = 0; i < CloseAnims.Count; i++)
            {
                if (CloseAnims[i].cachedGameObject.activeInHierarchy && CloseAnims[i].enabled)
                {
                    b = true;
                    break;
                }
            }
            if (CloseAnimations.Count > CloseAnimPlayingCount)
            {
                b = true;
            }
            // Each check runs every frame while animating. The first frame with nothing running
            // calls Closed, which leaves the PlayingCloseAnim state, so the transition fires once.
            if (!b)
            {
                Closed();
            }
        }

        this.OnUpdate();
    }

    public void ChangeOpenAnim(int index, string clipname)
    {
        // Indexes at or past the list length are ignored; the new clip takes effect on the next
        // open.
        if (index < OpenAnimations.Count)
            OpenAnimations[index].clip = clipname;
    }

    public void ChangeCloseAnim(int index, string clipname)
    {
        if (index < CloseAnimations.Count)
            CloseAnimations[index].clip = clipname;
    }

    protected virtual void OnPlayOpenAnimBegine()
    {
        // Each open puts the panel back at its parent's origin.
        transform.localPosition = Vector3.zero;
		if (mNeedCreatHide)
		{
            widget_alpha.alpha = 0f;
		}
        // While a guide is running, the manager's mask is turned on for the open animation, and
        // OnPlayOpenAnimEnd turns it off.
        if (ProxyManager.guideDataProxy != null && ProxyManager.guideDataProxy.CurrentGuide > -1)
        {
            UIPanelManager.Instance.ActivateMask(true);
        }
    }

    protected virtual void OnPlayOpenAnimEnd()
    {
        UIPanelManager.Instance.ActivateMask(false);
    }

    protected virtual void OnPlayCloseAnimBegin()
    {
        UIPanelManager.Instance.ActivateMask(true);
        // These objects vanish as soon as closing starts instead of animating out.
        for (int i = 0; i < QuickHideList.Length; i++)
        {
            QuickHideList[i].SetActive(false);
        }
    }

    protected virtual void OnPlayCloseAnimEnd()
    {
        UIPanelManager.Instance.ActivateMask(false);
    }

    protected virtual void OnUpdate()
    {

    }

    protected virtual void OnAnyUIPlayOpenAnim(bool playstate)
    {
    }
}
