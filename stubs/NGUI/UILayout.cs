// Stand-in for NGUI's layout and scrolling (NGUI is not available here): UIGrid and UITable lay their
// children out in order (on Start and when repositionNow is set), UIScrollView moves with OnPress/OnDrag
// touches and reports drag start and end, UICenterOnChild holds its finish callback.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : UIWidgetContainer
{
    public enum Arrangement { Horizontal, Vertical }

    public Arrangement arrangement = Arrangement.Horizontal;
    public int maxPerLine;
    public float cellWidth = 200f, cellHeight = 200f;
    public bool hideInactive = true, repositionNow;

    protected void Start() { Reposition(); }
    protected void Update() { if (repositionNow) { repositionNow = false; Reposition(); } }

    public void Reposition()
    {
        int x = 0, y = 0;
        foreach (Transform t in transform)
        {
            if (hideInactive && !t.gameObject.activeSelf) continue;
            float z = t.localPosition.z;
            t.localPosition = arrangement == Arrangement.Horizontal
                ? new Vector3(cellWidth * x, -cellHeight * y, z) : new Vector3(cellWidth * y, -cellHeight * x, z);
            if (++x >= maxPerLine && maxPerLine > 0) { x = 0; ++y; }
        }
    }
}

// Rows of `columns` cells (0: one row), each cell as large as the child's widget plus padding.
public class UITable : UIWidgetContainer
{
    public int columns;
    public Vector2 padding;
    public bool hideInactive = true, repositionNow;

    protected void Start() { Reposition(); }
    protected void Update() { if (repositionNow) { repositionNow = false; Reposition(); } }

    public void Reposition()
    {
        float x = 0f, y = 0f, rowHeight = 0f;
        int col = 0;
        foreach (Transform t in transform)
        {
            if (hideInactive && !t.gameObject.activeSelf) continue;
            // Only a UIWidget on the child itself is measured; NGUI's UITable measures every
            // widget under the child and gives each column its widest cell's width.
            UIWidget w = t.GetComponent<UIWidget>();
            t.localPosition = new Vector3(x + padding.x, -(y + padding.y), t.localPosition.z);
            x += (w != null ? w.width : 0) + padding.x * 2f;
            rowHeight = Math.Max(rowHeight, (w != null ? w.height : 0) + padding.y * 2f);
            if (++col >= columns && columns > 0) { col = 0; x = 0f; y += rowHeight; rowHeight = 0f; }
        }
    }
}

public class UIScrollView : MonoBehaviour
{
    public enum Movement { Horizontal, Vertical, Unrestricted }
    public delegate void OnDragNotification();

    public Movement movement = Movement.Horizontal;
    public OnDragNotification onDragStarted, onDragFinished;
    Vector3 mStartPos;
    bool mPressed, mDragging;

    protected void Awake() { mStartPos = transform.localPosition; }

    // Back to where the content started.
    public void ResetPosition()
    {
        StopSpring();
        transform.localPosition = mStartPos;
    }

    public void OnPress(bool pressed)
    {
        mPressed = pressed;
        if (pressed) { StopSpring(); mDragging = false; }
        else if (mDragging) { mDragging = false; if (onDragFinished != null) onDragFinished(); }
    }

    public void OnDrag(Vector2 delta)
    {
        if (!mPressed) return;
        if (!mDragging) { mDragging = true; if (onDragStarted != null) onDragStarted(); }
        // The raw touch delta moves only the transform, with no momentum or limit to bounds;
        // NGUI's UIScrollView also shifts its panel's clip offset and keeps momentum.
        Vector3 p = transform.localPosition;
        if (movement != Movement.Vertical) p.x += delta.x;
        if (movement != Movement.Horizontal) p.y += delta.y;
        transform.localPosition = p;
    }

    void StopSpring()
    {
        SpringPanel sp = GetComponent<SpringPanel>();
        if (sp != null) sp.enabled = false;
    }
}

public class UICenterOnChild : MonoBehaviour
{
    public SpringPanel.OnFinished onFinished;
}
