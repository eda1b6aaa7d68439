// Stand-in for NGUI's widgets and panels (NGUI is not available here): UIRect, UIWidget, UIBasicSprite,
// UISprite, UI2DSprite, UITexture, UILabel, UIPanel, UIRoot, UIDrawCall, UIAtlas, UISpriteData, UIFont.
// Nothing is drawn: each widget keeps its state (text, sprite names, colour, depth, size).
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public class UIRect : MonoBehaviour
{
    public class AnchorPoint { public int absolute; }

    public AnchorPoint leftAnchor = new AnchorPoint(), rightAnchor = new AnchorPoint(),
        bottomAnchor = new AnchorPoint(), topAnchor = new AnchorPoint();
    float mAlpha = 1f;

    public virtual float alpha { get { return mAlpha; } set { mAlpha = value; } }
    public Transform cachedTransform { get { return transform; } }
}

public class UIDrawCall
{
    public int finalRenderQueue;
}

public class UIWidget : UIRect
{
    public Color color = Color.white;
    public int depth;
    public int width = 100, height = 100;

    public override float alpha { get { return color.a; } set { color.a = value; } }

    // A widget under a panel has a draw call; panels are queued from 3000 up by depth.
    public UIDrawCall drawCall
    {
        get
        {
            UIPanel p = GetComponentInParent<UIPanel>();
            return p == null ? null : new UIDrawCall { finalRenderQueue = 3000 + p.depth };
        }
    }

    public virtual void MakePixelPerfect()
    {
        Vector3 p = transform.localPosition;
        transform.localPosition = new Vector3((float)Math.Round(p.x), (float)Math.Round(p.y), p.z);
    }

    public void MarkAsChanged() { }
}

public class UIBasicSprite : UIWidget
{
    float mFill = 1f;
    public float fillAmount { get { return mFill; } set { mFill = Math.Clamp(value, 0f, 1f); } }
}

public class UISprite : UIBasicSprite
{
    public string spriteName;
    public int red;
    public UIAtlas atlas { get; set; }
}

public class UI2DSprite : UIBasicSprite
{
    public Sprite sprite2D { get; set; }
}

public class UITexture : UIBasicSprite { }

public class UILabel : UIWidget
{
    // An inline picture written in the text as [#NNN] (e.g. ConstDefine.DYNAMIC_GOLD "[#004]").
    public class Emotion { public UISprite sprite; }

    string mText = "", mTemplate = "";

    // Setting the text also makes it the template that formatText fills.
    public string text { get { return mText; } set { mText = value ?? ""; mTemplate = mText; } }

    // Fills the template's {0}, {1}... with the arguments; a template without placeholders (or one
    // the arguments do not fit) gives the arguments joined by a space.
    public void formatText(params object[] args)
    {
        if (args == null) args = new object[] { null };
        if (mTemplate.Contains("{0"))
        {
            try { mText = string.Format(mTemplate, args); return; }
            catch (FormatException) { }
        }
        mText = string.Join(" ", args);
    }

    // One sprite (a child object "emotion<i>") per inline picture in the current text, in order.
    public List<Emotion> emotions
    {
        get
        {
            List<Emotion> list = new List<Emotion>();
            foreach (Match m in Regex.Matches(mText, @"\[#\d+\]"))
            {
                string name = "emotion" + list.Count;
                Transform t = transform.Find(name);
                if (t == null)
                {
                    t = new GameObject(name).transform;
                    t.parent = transform;
                }
                UISprite sp = t.GetComponent<UISprite>();
                if (sp == null) sp = t.gameObject.AddComponent<UISprite>();
                sp.spriteName = m.Value;
                list.Add(new Emotion { sprite = sp });
            }
            return list;
        }
    }
}

public class UIPanel : UIRect
{
    public int depth;

    // Corners (bottom-left, top-left, top-right, bottom-right) of the screen in the panel's units.
    public Vector3[] localCorners
    {
        get
        {
            UIRoot root = GetComponentInParent<UIRoot>();
            float s = root != null ? root.pixelSizeAdjustment : 1f, w = Screen.width * s / 2f, h = Screen.height * s / 2f;
            return new[] { new Vector3(-w, -h, 0f), new Vector3(-w, h, 0f), new Vector3(w, h, 0f), new Vector3(w, -h, 0f) };
        }
    }
}

public class UIRoot : MonoBehaviour
{
    public int manualHeight = 720;
    public float pixelSizeAdjustment { get { return (float)manualHeight / Screen.height; } }
}

public class UISpriteData
{
    public string name;
}

public class UIAtlas : MonoBehaviour
{
    public List<UISpriteData> spriteList = new List<UISpriteData>();
}

public class UIFont : MonoBehaviour { }
