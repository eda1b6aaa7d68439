using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// One cell of the board, at (col, row) with row 0 at the top. type is EMPTY, BLOCK (grass
// layers in block, a BLOCKS target) or NONE (no cell). On top of it can be a wooden box
// (woodenboxType, no item can stand there), a chain (obstacleType WIREBLOCK or DOUBLEWIREBLOCK,
// its item cannot move) or ice (obstacleType ICE_BLOCK1/2, the item's iceLayer). mask holds the
// SquareMask flags from the level file: CanDrop squares make new items, Through cells let items
// fall through them. LevelManager.FallingDown moves the items down with the methods here; the
// "Drop" ones work on virtualItem, a dry run of the fall.
public class Square : MonoBehaviour
{
    public SpriteRenderer tileBG;
    public SpriteRenderer border;
    public SpriteRenderer obj_track;
    public GameObject obj_portal;
    public GameObject BarObj1;
    public GameObject BarObj2;
    public List<GameObject> block = new List<GameObject>();

    public int row;
    public int col;
    public SquareTypes type;
    public SquareTypes obstacleType;
    public SquareTypes woodenboxType;
    public int mask;
    public int corner;
    public int portalID;
    public bool isPortalEntry;
    public bool hasBar1;
    public bool hasBar2;
    [HideInInspector]
    public int dropDelay;
    [HideInInspector]
    public int virtualItem;

    public Item item { get; set; }

    private GameObject obstacleObj;
    private GameObject boxObj;

    public int SquareIndex
    {
        get { return row * LevelManager.Instance.maxCols + col; }
    }

    public Square realUp
    {
        get { return LevelManager.Instance.GetSquare(col, row - 1); }
    }

    // The other end of a portal.
    public Square link_to
    {
        get { return isPortalEntry ? LevelManager.Instance.GetPotralExit(portalID) : LevelManager.Instance.GetPotralEntry(portalID); }
    }

    // Lightings go first for boxes, then grass, then ice.
    public int DestroySortValue
    {
        get
        {
            if (IsHaveDestroybleObstacle())
            {
                return 3;
            }
            if (type == SquareTypes.BLOCK)
            {
                return 2;
            }
            return obstacleType != SquareTypes.NONE ? 1 : 0;
        }
    }

    public void SetFlag(int flag)
    {
        mask |= flag;
    }

    public void RemoveFlag(int flag)
    {
        mask &= ~flag;
    }

    public bool HasFlag(int flag)
    {
        return (mask & flag) > 0;
    }

    public bool IsNone()
    {
        return type == SquareTypes.NONE;
    }

    public bool IsHaveDestroybleObstacle()
    {
        return woodenboxType != SquareTypes.NONE;
    }

    // The item here may leave: no chain and no ice.
    public bool CanGoOut()
    {
        return obstacleType == SquareTypes.NONE;
    }

    public bool CanSwitch()
    {
        return !IsNone() && !IsHaveDestroybleObstacle() && CanGoOut();
    }

    public bool CanMagic()
    {
        return !IsNone() && (item != null || IsHaveDestroybleObstacle() || type == SquareTypes.BLOCK);
    }

    // An item may fall into this square.
    public bool CanDrop()
    {
        return !IsNone() && !IsHaveDestroybleObstacle() && !HasFlag(SquareMask.UnDropable);
    }

    public bool virtualAvaliable()
    {
        return virtualItem == -1;
    }

    public bool IsTransportEntry()
    {
        return portalID > 0 && isPortalEntry;
    }

    public bool IsTransportExit()
    {
        return portalID > 0 && !isPortalEntry;
    }

    public bool InBombRange(Square sq, int range)
    {
        return Mathf.Abs(sq.col - col) <= range && Mathf.Abs(sq.row - row) <= range;
    }

    Square GetDownSquare()
    {
        Square down = LevelManager.Instance.GetSquare(col, row + 1);
        while (down != null && down.IsNone() && down.HasFlag(SquareMask.Through))
        {
            down = LevelManager.Instance.GetSquare(col, down.row + 1);
        }
        return down;
    }

    bool IsFree(Square sq, bool isVirtual)
    {
        return sq != null && sq.CanDrop() && (isVirtual ? sq.virtualItem == -1 : sq.item == null);
    }

    // New items reach this square from above, so nothing has to slide into it sideways.
    bool IsFedFromUp()
    {
        if (HasFlag(SquareMask.CanDrop))
        {
            return true;
        }
        Square up = realUp;
        while (up != null && up.IsNone() && up.HasFlag(SquareMask.Through))
        {
            up = up.realUp;
        }
        if (up == null || up.IsNone() || up.IsHaveDestroybleObstacle() || !up.CanGoOut())
        {
            return false;
        }
        return up.item != null || up.IsFedFromUp();
    }

    // The square the item here falls into next: straight down, or else down to one side
    // (isright tries the right first) when that square gets nothing from above.
    public Square GetNearEmptySquare(bool isright, bool isVirtual)
    {
        Square down = GetDownSquare();
        if (IsFree(down, isVirtual))
        {
            return down;
        }
        int side = isright ? 1 : -1;
        for (int i = 0; i < 2; i++, side = -side)
        {
            Square diagonal = LevelManager.Instance.GetSquare(col + side, row + 1);
            if (IsFree(diagonal, isVirtual) && !diagonal.IsFedFromUp())
            {
                return diagonal;
            }
        }
        return null;
    }

    public Square GetNearEmptySquaresDrop(bool isright)
    {
        // virtualItem is the index of the square the item comes from.
        if (virtualItem >= 0)
        {
            Item source = LevelManager.Instance.squaresArray[virtualItem].item;
            if (source != null && !source.CanFall())
            {
                return null;
            }
        }
        return GetNearEmptySquare(isright, true);
    }

    // The lowest square straight below that the item here falls to, or this square.
    Square GetBottom(bool isVirtual)
    {
        Square bottom = this;
        Square down = GetDownSquare();
        while (IsFree(down, isVirtual))
        {
            bottom = down;
            down = bottom.GetDownSquare();
        }
        return bottom;
    }

    public Square GetSquareBottom()
    {
        return GetBottom(false);
    }

    public Square GetSquareBottomDrop()
    {
        return GetBottom(true);
    }

    // The first square above that can send an item down into this one.
    Square GetUpSource(bool isVirtual)
    {
        Square up = realUp;
        while (up != null)
        {
            if (up.IsNone() && up.HasFlag(SquareMask.Through))
            {
                up = up.realUp;
                continue;
            }
            if (up.IsNone() || up.IsHaveDestroybleObstacle() || !up.CanGoOut())
            {
                return null;
            }
            if ((isVirtual ? up.virtualItem >= 0 : up.item != null) || up.HasFlag(SquareMask.CanDrop))
            {
                return up;
            }
            up = up.realUp;
        }
        return null;
    }

    public Square AnyUpSquareCanDrop()
    {
        return GetUpSource(true);
    }

    public Square AnyUpItemCanDrop()
    {
        return GetUpSource(false);
    }

    // The item comes out of this portal exit: it falls to the entry first and jumps here.
    public void AddTransfer(Item _item)
    {
        _item.AddSquarePath(link_to, false, 0f);
        _item.targetExit = this;
    }

    // A new plain item of a random colour on this square (ExceptColor left out). A falling
    // one starts above the square.
    public Item GenItem(bool falling)
    {
        LevelManager lm = LevelManager.Instance;
        int newColor = Random.Range(0, lm.colorLimit);
        while (newColor == lm.ExceptColor && lm.colorLimit > 1)
        {
            newColor = Random.Range(0, lm.colorLimit);
        }
        Item newItem = lm.GenerateItem(0).GetComponent<Item>();
        newItem.transform.SetParent(lm.GameField);
        newItem.Init(this, newColor, falling);
        // A falling item comes as a butterfly or a battery by the level's drop percent, while
        // fewer than the level's most of that kind are on the board; in a column with a CupExit, as
        // an ingredient by DropPercent, while fewer than ScreenMaxDropItems and than the
        // ingredients still to bring down are on the board.
        if (falling)
        {
            if (Random.Range(0, 100) < lm.ButterflyPercent && CountOnBoard(ItemsTypes.BUTTERFLY) < lm.ButterflyDropMax)
            {
                newItem.NextType = ItemsTypes.BUTTERFLY;
            }
            else if (Random.Range(0, 100) < lm.BatteryPercent && CountOnBoard(ItemsTypes.BATTERY) < lm.BatteryDropMax)
            {
                newItem.NextType = ItemsTypes.BATTERY;
            }
            else if (lm.HasTarget(Target.INGREDIENT) && lm.CanDropCupCol[col] && Random.Range(0, 100) < lm.DropPercent
                && CountOnBoard(ItemsTypes.INGREDIENT) < Mathf.Min(lm.ScreenMaxDropItems, lm.ingrCountTarget[lm.GetTargetIndex(Target.INGREDIENT)]))
            {
                newItem.NextType = ItemsTypes.INGREDIENT;
            }
            if (newItem.NextType != ItemsTypes.NONE)
            {
                newItem.ChangeType();
            }
        }
        return newItem;
    }

    static int CountOnBoard(ItemsTypes type)
    {
        int count = 0;
        foreach (Square sq in LevelManager.Instance.squaresArray)
        {
            if (sq != null && sq.item != null && sq.item.currentType == type && !sq.item.destroying)
            {
                count++;
            }
        }
        return count;
    }

    // Keeps the chain or box object LevelManager.CreateObstacles made for this square.
    public void SetObstacle(GameObject obj, bool isBox)
    {
        if (isBox)
        {
            boxObj = obj;
        }
        else
        {
            obstacleObj = obj;
        }
    }

    // animName: the effect of the hit; explode: the hit comes from a bomb; throughRainbow: a
    // double rainbow, which takes ice and chains with the item; source: where the hit comes from.
    public void DestoryThisItem(string animName = "", bool explode = false, bool throughRainbow = false, Square source = null)
    {
        if (item == null)
        {
            DestroyBlock();
            return;
        }
        item.DestroyItem(throughRainbow);
    }

    // Takes the top layer off the square: the box, else one chain, else one grass layer (all of
    // them with allLayers). A square whose grass is gone counts for the BLOCKS target and may
    // uncover a hidden object.
    public void DestroyBlock(bool allLayers = false)
    {
        LevelManager lm = LevelManager.Instance;
        if (IsHaveDestroybleObstacle())
        {
            woodenboxType = SquareTypes.NONE;
            Destroy(boxObj);
            boxObj = null;
            return;
        }
        if (obstacleType == SquareTypes.WIREBLOCK || obstacleType == SquareTypes.DOUBLEWIREBLOCK)
        {
            Destroy(obstacleObj);
            obstacleObj = null;
            if (obstacleType == SquareTypes.DOUBLEWIREBLOCK && !allLayers)
            {
                obstacleType = SquareTypes.WIREBLOCK;
                lm.CreateObstacles(col, row, gameObject, SquareTypes.WIREBLOCK);
            }
            else
            {
                obstacleType = SquareTypes.NONE;
            }
            return;
        }
        if (type == SquareTypes.BLOCK && block.Count > 0)
        {
            do
            {
                Destroy(block[block.Count - 1]);
                block.RemoveAt(block.Count - 1);
            }
            while (allLayers && block.Count > 0);
            if (block.Count > 0)
            {
                block[block.Count - 1].SetActive(true);
                return;
            }
            type = SquareTypes.EMPTY;
            lm.TargetBlocks--;
            if (lm.HasTarget(Target.BLOCKS))
            {
                GameManager.GetSingleton().SendNotification("UIGameBar_SetTarget", new TargetVO(Target.BLOCKS, lm.GetTargetIndex(Target.BLOCKS)));
            }
            lm.CheckHiddenObject();
        }
    }

    // At the end of a level each square finishes after delay steps, then tells LevelManager.
    public void StartCottageFinish(int delay)
    {
        StartCoroutine(CottageFinish(delay));
    }

    IEnumerator CottageFinish(int delay)
    {
        yield return new WaitForSeconds(delay * 0.05f);
        LevelManager.Instance.IncreaseFinishCount();
    }
}
