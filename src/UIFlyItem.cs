/*
 * Flies an icon from a source transform toward a target. Init places it at the source, optionally
 * swaps the atlas, and starts a scale tween plus a position tween delayed by delaytime. Endfly
 * runs the stored callback and then destroys the object, so the callback should not rely on this
 * item afterward.
 */
using System;
using UnityEngine;

public class UIFlyItem : MonoBehaviour
{
    [HideInInspector]
    public int index;
    public int type;

    public UISprite sp_icon;
    
    public TweenScale scaleUtil;
    public TweenPosition posUtil;

    public float delay=0;

    public System.Action callback;


    UIAtlas oriAtlas;

    void Awake()
    {
        if (sp_icon != null)
            oriAtlas = sp_icon.atlas;
    }

    void Update()
    {
        if (delay <= 0)
            return;
        delay -= Time.deltaTime;
    }

    public void Init(Transform source, Transform target, string icon, float delaytime, Action _callback)
    {
        delay = delaytime;
        //坐标
        transform.position = source.position;
        //设置图标
        if (!string.IsNullOrEmpty(icon))
        {
            // The icon name "unlimited" is drawn from the localized atlas; any other name goes
            // back to the atlas captured in Awake.
            if (string.Compare(icon, "unlimited") == 0)
            {
                sp_icon.atlas = LocalizationManager.Instance.curAtlas;     
            }
            else
            {
                sp_icon.atlas = oriAtlas;               
            }
            sp_icon.spriteName = icon;
            sp_icon.MakePixelPerfect();
        }
        //回调
        callback = _callback;

        //开始移动
        scaleUtil.Play();
        // from is read after the world position is set, so the tween starts at the source.
        posUtil.from = transform.localPosition;
        posUtil.to = UIPopCenter.Instance.TransferWorldPos(target);
        posUtil.delay=delaytime;
        posUtil.Play();
    }

    /// <summary>
    /// 飞行完成
    /// </summary>
    public void Endfly()
    {
        //执行回调
        if (callback != null)
            callback();
        this.gameObject.SetActive(false);
        GameObject.Destroy(gameObject);
    }
}
