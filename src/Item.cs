using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// A piece on the board. It has a colour (an index into items, 0 to colorLimit - 1) and a type:
// NONE is a plain piece, CROSS_STRIPPED and the PACKAGEs are bombs that go off when destroyed,
// RAINBOWBOMB clears a whole colour. An item stands on its square (square.item is the item);
// it is swapped with a neighbour (SwitchDirection), falls along the squares LevelManager gives
// it (AddSquarePath, FallingMultiSquare), and is destroyed by matches, bombs and tools.
// LevelManager keeps destroyed items in a pool and hands them out again through Square.GenItem.
public class Item : MonoBehaviour
{
    public Sprite[] items;
    public SpriteRenderer sprRenderer;
    public Animator anim;
    public int color;
    public ItemsTypes currentType = ItemsTypes.NONE;
    // The type the item turns into instead of being destroyed, or when ChangeType is called.
    public ItemsTypes NextType = ItemsTypes.NONE;
    public int iceLayer;

    public Square square { get; set; }
    public Item switchItem { get; set; }
    // The portal exit the item is moving to, while it falls through a portal.
    public Square targetExit { get; set; }

    [HideInInspector]
    public bool dragThis;
    [HideInInspector]
    public Vector3 mousePos;
    [HideInInspector]
    public Vector3 deltaPos;
    [HideInInspector]
    public Vector3 switchDirection;
    [HideInInspector]
    public bool falling;
    [HideInInspector]
    public bool multifalling;
    [HideInInspector]
    public bool destroying;
    [HideInInspector]
    public bool animationFinished;
    [HideInInspector]
    public bool appeared = true;
    [HideInInspector]
    public bool bombWait;
    // Made by this fall; RegenMatches may still change its colour.
    [HideInInspector]
    public bool justCreated;

    private const float SwitchTime = 0.2f;
    private const float FallSpeed = 10f;
    private const float DestroyTime = 0.2f;
    private const float AppearTime = 0.3f;

    private int flag;
    private List<Square> path = new List<Square>();
    private List<bool> pathJump = new List<bool>();
    private float pathDelay;

    void Update()
    {
        if (!dragThis)
        {
            return;
        }
        // A drag that has picked its direction ends with the button.
        if (switchDirection != Vector3.zero)
        {
            if (Input.GetMouseButtonUp(0))
            {
                dragThis = false;
            }
            return;
        }
        if (LevelManager.Instance.DragBlocked || LevelManager.Instance.gameStatus != GameState.Playing)
        {
            return;
        }
        deltaPos = mousePos - GetMousePosition();
        SwitchDirection(deltaPos);
    }

    // Sets the item up on sq, as a new plain piece of the given colour. A falling item starts
    // above sq, one square higher for each item sq has made in this fall.
    public void Init(Square sq, int newColor, bool isFalling)
    {
        square = sq;
        sq.item = this;
        currentType = ItemsTypes.NONE;
        NextType = ItemsTypes.NONE;
        iceLayer = 0;
        flag = 0;
        dragThis = false;
        switchDirection = Vector3.zero;
        switchItem = null;
        targetExit = null;
        falling = false;
        multifalling = false;
        destroying = false;
        animationFinished = false;
        appeared = true;
        bombWait = false;
        justCreated = isFalling;
        path.Clear();
        pathJump.Clear();
        SetColor(newColor);
        transform.position = GetItemPosition(sq);
        if (isFalling)
        {
            sq.dropDelay++;
            transform.position += Vector3.up * LevelManager.Instance.squareHeight * sq.dropDelay;
        }
    }

    static Vector3 GetItemPosition(Square sq)
    {
        return sq.transform.position + Vector3.back * 0.5f;
    }

    public void SetColor(int _color)
    {
        color = _color;
        if (color >= 0 && color < items.Length)
        {
            sprRenderer.sprite = items[color];
        }
    }

    // Plain pieces give their colour; the others come after the colours, from 7 on.
    public int GetItemIndex()
    {
        if (currentType == ItemsTypes.NONE)
        {
            return color;
        }
        return 6 + (int)currentType;
    }

    public static ItemsTypes GetTypes(ItemsIndex index)
    {
        switch (index)
        {
            case ItemsIndex.BOMB1:
                return ItemsTypes.CROSS_STRIPPED;
            case ItemsIndex.BOMB2:
                return ItemsTypes.PACKAGE;
            case ItemsIndex.BOMB3:
                return ItemsTypes.PACKAGE2;
            case ItemsIndex.BOMB4:
                return ItemsTypes.PACKAGE3;
            case ItemsIndex.BOMB5:
                return ItemsTypes.RAINBOWBOMB;
        }
        return ItemsTypes.NONE;
    }

    public bool IsBomb()
    {
        return currentType == ItemsTypes.CROSS_STRIPPED || currentType == ItemsTypes.PACKAGE ||
            currentType == ItemsTypes.PACKAGE2 || currentType == ItemsTypes.PACKAGE3;
    }

    // Pieces whose colour counts in a match.
    public bool IsCombinable()
    {
        return !destroying && (currentType == ItemsTypes.NONE || IsBomb() ||
            currentType == ItemsTypes.BUTTERFLY || currentType == ItemsTypes.BATTERY);
    }

    public bool CanMove()
    {
        return !destroying && !falling && iceLayer == 0 &&
            currentType != ItemsTypes.Worm && currentType != ItemsTypes.WormTarget;
    }

    public bool CanFall()
    {
        return !destroying && currentType != ItemsTypes.Worm && currentType != ItemsTypes.WormTarget && square.CanGoOut();
    }

    public bool CanButterflyDestroy(int _color)
    {
        return square != null && !square.HasFlag(SquareMask.ButterflyTarget) && IsCombinable() && color == _color;
    }

    public void SetFlag(int mask)
    {
        flag |= mask;
    }

    public void RemoveFlag(int mask)
    {
        flag &= ~mask;
    }

    public bool HasFlag(int mask)
    {
        return (flag & mask) > 0;
    }

    public Vector3 GetMousePosition()
    {
        return Camera.main.ScreenToWorldPoint(Input.mousePosition);
    }

    // delta points from the other item to this one (a drag gives start minus now), so the item
    // swaps with the neighbour on the other side: delta.x > 0 takes the left one.
    public void SwitchDirection(Vector3 delta)
    {
        deltaPos = delta;
        if (delta.magnitude <= 0.1f)
        {
            return;
        }
        if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y))
        {
            switchDirection = new Vector3(delta.x > 0 ? 1 : -1, 0, 0);
        }
        else
        {
            switchDirection = new Vector3(0, delta.y > 0 ? 1 : -1, 0);
        }
        Square neighbour = LevelManager.Instance.GetSquare(square.col - (int)switchDirection.x, square.row + (int)switchDirection.y);
        if (neighbour == null || !neighbour.CanSwitch() || (neighbour.item != null && !neighbour.item.CanMove()))
        {
            return;
        }
        switchItem = neighbour.item;
        StartCoroutine(Switching(neighbour));
    }

    // The swap stands when it makes a match or brings a rainbow or two bombs together; then it
    // costs a move and LevelManager clears the board. Otherwise the items go back.
    IEnumerator Switching(Square target)
    {
        LevelManager lm = LevelManager.Instance;
        lm.DragBlocked = true;
        Square from = square;
        Item other = switchItem;
        bool special = other != null && (currentType == ItemsTypes.RAINBOWBOMB || other.currentType == ItemsTypes.RAINBOWBOMB || (IsBomb() && other.IsBomb()));
        from.item = other;
        target.item = this;
        bool matched = special || lm.GetMatches(FindSeparating.NONE, 3).Count > 0;
        from.item = this;
        target.item = other;

        yield return StartCoroutine(SwitchMove(from, target, other));
        if (!matched)
        {
            AudioManager.Instance.PlayWavByName(SoundDefine.WRONG_MATCH);
            yield return StartCoroutine(SwitchMove(target, from, other));
            lm.DragBlocked = false;
        }
        else
        {
            square = target;
            target.item = this;
            from.item = other;
            if (other != null)
            {
                other.square = from;
            }
            lm.lastDraggedItem = this;
            lm.lastSwitchedItem = other;
            lm.CheckFirstMove();
            if (lm.limitType == LevelManager.LIMIT.MOVES)
            {
                lm.IncreaseLimit(-1);
            }
            if (special)
            {
                if (currentType == ItemsTypes.RAINBOWBOMB)
                {
                    CheckChocoBomb(this, other, false);
                }
                else if (other.currentType == ItemsTypes.RAINBOWBOMB)
                {
                    other.CheckChocoBomb(other, this, false);
                }
                else
                {
                    DestroyItem();
                    other.DestroyItem();
                }
            }
            TakeIngredient();
            if (other != null)
            {
                other.TakeIngredient();
            }
            lm.FindMatches(false);
        }
        switchItem = null;
        switchDirection = Vector3.zero;
        dragThis = false;
    }

    IEnumerator SwitchMove(Square from, Square to, Item other)
    {
        float t = 0;
        while (t < 1)
        {
            t = Mathf.Min(1, t + Time.deltaTime / SwitchTime);
            transform.position = Vector3.Lerp(GetItemPosition(from), GetItemPosition(to), t);
            if (other != null)
            {
                other.transform.position = Vector3.Lerp(GetItemPosition(to), GetItemPosition(from), t);
            }
            yield return null;
        }
    }

    // A second tap on a selected bomb sets it off, for one move.
    public void ClickBomb()
    {
        if (!IsBomb() && currentType != ItemsTypes.RAINBOWBOMB)
        {
            return;
        }
        if (!CanMove() || !square.CanGoOut())
        {
            return;
        }
        LevelManager lm = LevelManager.Instance;
        lm.DragBlocked = true;
        lm.CheckFirstMove();
        if (lm.limitType == LevelManager.LIMIT.MOVES)
        {
            lm.IncreaseLimit(-1);
        }
        if (currentType == ItemsTypes.RAINBOWBOMB)
        {
            List<Item> randoms = lm.GetRandomItems(1, 0);
            CheckChocoBomb(this, randoms.Count > 0 ? randoms[0] : null, false);
        }
        else
        {
            DestroyItem();
        }
        lm.FindMatches(false);
    }

    // The rainbow bomb clears every piece of target's colour; two rainbows clear the board.
    // With immediately the bomb leaves its square at once (a worm moves onto it).
    public void CheckChocoBomb(Item bomb, Item target, bool immediately)
    {
        LevelManager lm = LevelManager.Instance;
        lm.RemoveRainbow(bomb);
        ProxyManager.dailyMissionProxy.AddUseRainbow();
        if (target != null && target.currentType == ItemsTypes.RAINBOWBOMB)
        {
            lm.RemoveRainbow(target);
            ProxyManager.dailyMissionProxy.AddDoubleRainbow();
            lm.DoDoubleRainbow(bomb, target);
            return;
        }
        if (immediately)
        {
            bomb.QuickDestroy();
        }
        else
        {
            bomb.destroying = true;
            bomb.StartDestroy();
        }
        if (target != null)
        {
            lm.DestroyColor(target.color);
        }
    }

    // force: through ice and chains (a worm, a double rainbow). fromMatch: the piece goes in a
    // match, which also hits the boxes beside it. iceOnly: only breaks power layers of ice.
    // silent: no bomb sound. A piece with a NextType turns into it instead of going. An ingredient
    // goes only at its column's CupExit.
    public void DestroyItem(bool force = false, bool fromMatch = false, bool iceOnly = false, bool silent = false, int power = 1)
    {
        if (destroying || (currentType == ItemsTypes.INGREDIENT && !square.HasFlag(SquareMask.CupExit)))
        {
            return;
        }
        LevelManager lm = LevelManager.Instance;
        if (iceLayer > 0 && !force)
        {
            iceLayer = Mathf.Max(0, iceLayer - power);
            if (iceLayer == 0)
            {
                square.obstacleType = SquareTypes.NONE;
                lm.TargetIces--;
                if (lm.HasTarget(Target.ICE))
                {
                    GameManager.GetSingleton().SendNotification("UIGameBar_SetTarget", new TargetVO(Target.ICE, lm.GetTargetIndex(Target.ICE)));
                }
            }
            return;
        }
        if (iceOnly)
        {
            return;
        }
        if (!force && !square.CanGoOut())
        {
            square.DestroyBlock();
            return;
        }
        if (!force && NextType != ItemsTypes.NONE && currentType == ItemsTypes.NONE)
        {
            ChangeType();
            return;
        }
        destroying = true;
        if (fromMatch)
        {
            HitNeighbours();
        }
        if (!silent && IsBomb())
        {
            AudioManager.Instance.PlayWavByName(SoundDefine.PACKAGE_DESTROY);
        }
        lm.CheckCollectedTarget(gameObject);
        if (square.type == SquareTypes.BLOCK)
        {
            square.DestroyBlock();
        }
        Explode();
        StartDestroy();
    }

    public void DestroyAll()
    {
        DestroyItem(true);
    }

    void HitNeighbours()
    {
        LevelManager lm = LevelManager.Instance;
        Square[] neighbours = { lm.GetSquare(square.col - 1, square.row), lm.GetSquare(square.col + 1, square.row),
            lm.GetSquare(square.col, square.row - 1), lm.GetSquare(square.col, square.row + 1) };
        for (int i = 0; i < neighbours.Length; i++)
        {
            if (neighbours[i] != null && neighbours[i].IsHaveDestroybleObstacle())
            {
                neighbours[i].DestroyBlock();
            }
        }
    }

    // What a destroyed piece does by its type.
    void Explode()
    {
        LevelManager lm = LevelManager.Instance;
        if (IsBomb())
        {
            // The range is 1, 2 or 3 squares around for the packages (one more with pet flag 16);
            // the cross clears its row and column.
            int range = (int)currentType - 1 + (lm.HasFlag(16) ? 1 : 0);
            lm.RemoveBomb(this);
            lm.ProgressBombScore(square, currentType);
            ProxyManager.dailyMissionProxy.AddDestoryBomb(range);
            GameManager.GetSingleton().SendNotification("BombExplode");
            for (int i = 0; i < lm.squaresArray.Length; i++)
            {
                Square sq = lm.squaresArray[i];
                if (sq == square)
                {
                    continue;
                }
                bool hit = currentType == ItemsTypes.CROSS_STRIPPED ? (sq.row == square.row || sq.col == square.col) : sq.InBombRange(square, range);
                if (hit)
                {
                    sq.DestoryThisItem("", true, false, square);
                }
            }
        }
        else if (currentType == ItemsTypes.RAINBOWBOMB)
        {
            lm.RemoveRainbow(this);
            List<Item> randoms = lm.GetRandomItems(1, 0);
            if (randoms.Count > 0)
            {
                lm.DestroyColor(randoms[0].color);
            }
        }
        else if (currentType == ItemsTypes.BUTTERFLY)
        {
            lm.flyMgr.ButterFlyDestroy(this);
        }
        else if (currentType == ItemsTypes.BATTERY)
        {
            if (HasFlag(ItemMask.WORM_DESTROY))
            {
                Worm worm = lm.CurrentWorm;
                if (worm != null)
                {
                    worm.moveCount++;
                    worm.BatteryGot();
                }
            }
            else if (lm.flyMgr.NeedBatteryCreate())
            {
                lm.flyMgr.ButterFlyDestroy(this);
            }
        }
        else if (currentType == ItemsTypes.Worm)
        {
            GetComponent<Worm>().Destroy();
        }
    }

    void StartDestroy()
    {
        animationFinished = false;
        StartCoroutine(Destroying());
    }

    IEnumerator Destroying()
    {
        yield return new WaitForSeconds(DestroyTime);
        animationFinished = true;
        if (square.item == this)
        {
            square.item = null;
        }
        if (currentType != ItemsTypes.Worm)
        {
            gameObject.SetActive(false);
            LevelManager.Instance.InactiveItem(this, true);
        }
    }

    // Goes at once, without effects. The square stays known (DoubleRainbow reads it after).
    public void QuickDestroy()
    {
        destroying = true;
        animationFinished = true;
        LevelManager.Instance.RemoveBomb(this);
        LevelManager.Instance.RemoveRainbow(this);
        if (square != null && square.item == this)
        {
            square.item = null;
        }
        gameObject.SetActive(false);
        LevelManager.Instance.InactiveItem(this, true);
    }

    public void PushItemActive()
    {
        LevelManager.Instance.PushActiveItem(this);
    }

    public void ChangeType()
    {
        currentType = NextType;
        NextType = ItemsTypes.NONE;
        if (IsBomb())
        {
            LevelManager.Instance.AddBomb(this);
        }
        else if (currentType == ItemsTypes.RAINBOWBOMB)
        {
            LevelManager.Instance.AddRainbow(this);
        }
        if (currentType != ItemsTypes.NONE)
        {
            AudioManager.Instance.PlayWavByName(SoundDefine.BOMB_APPEAR);
        }
        appeared = false;
        StartCoroutine(Appearing());
    }

    IEnumerator Appearing()
    {
        yield return new WaitForSeconds(AppearTime);
        appeared = true;
    }

    public void StartIdleAnim()
    {
        anim.Play("idle");
    }

    // The item now stands on sq and has to fall there.
    public void CheckNeedToFall(Square sq)
    {
        if (square != null && square.item == this)
        {
            square.item = null;
        }
        square = sq;
        sq.item = this;
        falling = true;
    }

    // Moves the item to the square beside or below it that it can fall into, if there is one.
    public bool GetNearEmptySquares(bool isright)
    {
        if (!CanFall())
        {
            return false;
        }
        Square target = square.GetNearEmptySquare(isright, false);
        if (target == null)
        {
            return false;
        }
        CheckNeedToFall(target);
        AddSquarePath(target, false, 0f);
        return true;
    }

    // Adds sq to the way the item falls. jump puts it there at once (a portal exit, which
    // Square.AddTransfer marks). The fall starts after delay, with FallingMultiSquare, or at
    // once with immediate.
    public void AddSquarePath(Square sq, bool jump, float delay, bool immediate = false)
    {
        if (path.Count == 0)
        {
            pathDelay = delay;
        }
        path.Add(sq);
        pathJump.Add(jump || sq == targetExit);
        falling = true;
        if (immediate)
        {
            FallingMultiSquare();
        }
    }

    public void FallingMultiSquare()
    {
        if (path.Count == 0 || multifalling)
        {
            return;
        }
        multifalling = true;
        StartCoroutine(FallPath());
    }

    IEnumerator FallPath()
    {
        if (pathDelay > 0)
        {
            yield return new WaitForSeconds(pathDelay);
        }
        while (path.Count > 0)
        {
            Vector3 target = GetItemPosition(path[0]);
            bool jump = pathJump[0];
            path.RemoveAt(0);
            pathJump.RemoveAt(0);
            if (jump)
            {
                transform.position = target;
                continue;
            }
            Vector3 start = transform.position;
            float duration = Vector3.Distance(start, target) / FallSpeed;
            for (float t = 0; t < duration; t += Time.deltaTime)
            {
                transform.position = Vector3.Lerp(start, target, t / duration);
                yield return null;
            }
            transform.position = target;
        }
        transform.position = GetItemPosition(square);
        CleanTargetExit();
        falling = false;
        multifalling = false;
        justCreated = false;
        if (TakeIngredient())
        {
            LevelManager.Instance.FindMatches(false);
        }
    }

    // An ingredient on its column's CupExit leaves the board for the target and frees its square
    // at once (LevelManager does not wait for it to go), so the items above can fall.
    bool TakeIngredient()
    {
        if (currentType != ItemsTypes.INGREDIENT || !square.HasFlag(SquareMask.CupExit))
        {
            return false;
        }
        DestroyItem();
        square.item = null;
        return true;
    }

    public void CleanTargetExit()
    {
        targetExit = null;
    }

    // A track moves the item one square on (LevelManager.TrackMove sets the square).
    public void MoveFromTrack(Square target)
    {
        AddSquarePath(target, false, 0f, true);
    }

    public void MoveFromPortalTrack(Square exit, SquareTypes entryTrack, SquareTypes exitTrack)
    {
        AddSquarePath(exit, true, 0f, true);
    }
}
