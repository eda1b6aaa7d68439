/*
 * The board's play: FindMatches starts FallingDown (matches go, items fall, new ones drop in),
 * GetMatches and GetRandomItems look at the items on the board, ReGenLevel fills a new board
 * without matches, and the boosters, pet skills and tools clear rows, columns, colours and
 * bombs. When AI finds no move left, NoMatches shows "no more matches" and ProcessMatch
 * shuffles the colours.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class LevelManager : MonoBehaviour
{
    // The colour new items leave out (pet skill REDUCE_COLOR_DROP, lowered difficulty); -1 for none.
    public int ExceptColor
    {
        get { return exceptColor; }
        set { exceptColor = value; }
    }

    public void FindMatches(bool skipTrack)
    {
        if (isfallingdown)
        {
            AnyMatch = true;
            return;
        }
        StartCoroutine(FallingDown(skipTrack));
    }

    public IEnumerator FindMatchesCro(bool skipTrack)
    {
        yield return StartCoroutine(FallingDown(skipTrack));
    }

    public IEnumerator FindMatchDelay()
    {
        yield return new WaitForSeconds(0.3f);
        FindMatches(false);
    }

    public List<Item> GetMatches(FindSeparating separating = FindSeparating.NONE, int matches = 3)
    {
        List<Item> found = new List<Item>();
        foreach (List<Item> run in combineManager.GetRuns(separating, matches))
        {
            foreach (Item item in run)
            {
                if (!found.Contains(item))
                {
                    found.Add(item);
                }
            }
        }
        return found;
    }

    // Up to count different plain items, none on a square flagged with mask.
    public List<Item> GetRandomItems(int count, int mask = 0)
    {
        List<Item> candidates = new List<Item>();
        foreach (Item item in activeitems)
        {
            if (item.currentType == ItemsTypes.NONE && item.NextType == ItemsTypes.NONE && !item.destroying &&
                item.square != null && item.square.item == item && (mask == 0 || !item.square.HasFlag(mask)))
            {
                candidates.Add(item);
            }
        }
        List<Item> result = new List<Item>();
        while (result.Count < count && candidates.Count > 0)
        {
            int index = Random.Range(0, candidates.Count);
            result.Add(candidates[index]);
            candidates.RemoveAt(index);
        }
        return result;
    }

    // A booster bomb on a random item.
    public void AddBomb(ItemsTypes type)
    {
        List<Item> items = GetRandomItems(1, SquareMask.RandomItemGenerate);
        if (items.Count > 0)
        {
            items[0].NextType = type;
            items[0].ChangeType();
        }
    }

    // A full rainbow bar flies a rainbow bomb to a random item.
    public void AddRainbow()
    {
        List<Item> items = GetRandomItems(1, SquareMask.RainbowNotFly);
        if (items.Count > 0)
        {
            StartRaibowFly(items[0]);
        }
    }

    // Fills every square that can hold an item. The level file's type gives the item: 1 to 6 a
    // fixed colour (type - 1), 39 a worm, anything else a random colour. Ice squares ice it.
    public void ReGenLevel()
    {
        for (int i = 0; i < squaresArray.Length; i++)
        {
            Square square = squaresArray[i];
            if (square.IsNone() || square.IsHaveDestroybleObstacle() || square.item != null)
            {
                continue;
            }
            int type = levelSquaresFile[i].type;
            if (type == 39)
            {
                Item car = GenerateItem(39).GetComponent<Item>();
                car.transform.SetParent(GameField);
                car.Init(square, 0, false);
                car.currentType = ItemsTypes.Worm;
                worm.Add(car.GetComponent<Worm>());
                continue;
            }
            Item item = square.GenItem(false);
            if (type >= 1 && type <= 6)
            {
                item.SetColor(type - 1);
            }
            if (square.obstacleType == SquareTypes.ICE_BLOCK1)
            {
                item.iceLayer = 1;
            }
            else if (square.obstacleType == SquareTypes.ICE_BLOCK2)
            {
                item.iceLayer = 2;
            }
        }
        FixMatches(false);
    }

    IEnumerator RegenMatches(bool onlyFalling)
    {
        this.onlyFalling = onlyFalling;
        FixMatches(onlyFalling);
        this.onlyFalling = false;
        yield return new WaitForFixedUpdate();
    }

    // Gives a piece of each match a new colour until no match is left. With onlyNew only items
    // made by this fall change, so matches the fall brings together still count.
    void FixMatches(bool onlyNew)
    {
        for (int n = 0; n < 50; n++)
        {
            bool changed = false;
            foreach (List<Item> run in combineManager.GetRuns(FindSeparating.NONE, 3))
            {
                for (int i = 0; i < run.Count; i++)
                {
                    Item item = run[(i + run.Count / 2) % run.Count];
                    if (item.currentType == ItemsTypes.NONE && (!onlyNew || item.justCreated))
                    {
                        item.SetColor(GetOtherColor(item.color));
                        changed = true;
                        break;
                    }
                }
            }
            if (!changed)
            {
                return;
            }
        }
    }

    int GetOtherColor(int color)
    {
        if (colorLimit <= 1)
        {
            return color;
        }
        int newColor = Random.Range(0, colorLimit);
        while (newColor == color || (newColor == ExceptColor && colorLimit > 2))
        {
            newColor = Random.Range(0, colorLimit);
        }
        return newColor;
    }

    // Shuffles the colours of the plain items, then breaks the matches that made.
    void Shuffle()
    {
        List<Item> items = new List<Item>();
        foreach (Item item in activeitems)
        {
            if (item.currentType == ItemsTypes.NONE && !item.destroying && item.square != null)
            {
                items.Add(item);
            }
        }
        for (int i = 0; i < items.Count; i++)
        {
            int j = Random.Range(i, items.Count);
            int color = items[i].color;
            items[i].SetColor(items[j].color);
            items[j].SetColor(color);
        }
        FixMatches(false);
    }

    public void TreasureRearrange()
    {
        Shuffle();
    }

    public void StartWaitCheckCombines()
    {
        StopWaitCheckCombines();
        StartCoroutine("WaitForCheckPossibleCombine");
    }

    public void StopWaitCheckCombines()
    {
        StopCoroutine("WaitForCheckPossibleCombine");
    }

    public void NoMatches()
    {
        StartCoroutine(NoMatchesCor());
    }

    IEnumerator NoMatchesCor()
    {
        if (gameStatus != GameState.Playing)
        {
            yield break;
        }
        AudioManager.Instance.PlayWavByName(SoundDefine.NO_MATCH);
        GameManager.GetSingleton().SendNotification("UIGameBar_NomorematchStart");
        yield return new WaitForSeconds(1.5f);
        GameManager.GetSingleton().SendNotification("UIGameBar_Nomorematch");
    }

    // After "no more matches": a new arrangement, and play goes on.
    public void ProcessMatch()
    {
        Shuffle();
        gameStatus = GameState.Playing;
        GameManager.GetSingleton().SendNotification("UIGameBar_NomoreAnimEnd");
        StartWaitCheckCombines();
    }

    // While a guide arrow shows, only the item under it may be moved.
    public bool CheckItemMoveAvaliable(Item item)
    {
        if (guideObj == null || ProxyManager.guideDataProxy.ExecuteGuide == null)
        {
            return true;
        }
        return item.square.transform == guideObj.transform.parent;
    }

    public void ProcessGuideStart()
    {
        StartMaskCanvas();
    }

    public void ProcessGuidDialogOver()
    {
        DragBlocked = false;
    }

    public void ProcessGuideEnd()
    {
        if (guideObj != null)
        {
            Destroy(guideObj);
            guideObj = null;
        }
        EndMaskCanvas();
    }

    // Chains and boxes from the level file, or the given type when it is not NONE.
    public void CreateObstacles(int col, int row, GameObject square, SquareTypes type)
    {
        Square component = square.GetComponent<Square>();
        SquareTypes obstacle = type;
        SquareTypes woodenbox = type;
        if (type == SquareTypes.NONE)
        {
            obstacle = levelSquaresFile[row * maxCols + col].obstacle;
            woodenbox = levelSquaresFile[row * maxCols + col].woodenbox;
        }
        if (obstacle == SquareTypes.WIREBLOCK)
        {
            CreateObstacle(component, wireBlockPrefab, false);
        }
        else if (obstacle == SquareTypes.DOUBLEWIREBLOCK)
        {
            CreateObstacle(component, wire2BlockPrefab, false);
        }
        if (woodenbox == SquareTypes.SOLIDBLOCK)
        {
            CreateObstacle(component, solidBlockPrefab, true);
        }
    }

    void CreateObstacle(Square component, GameObject prefab, bool isBox)
    {
        GameObject obstacle = Instantiate(prefab, component.transform.position, Quaternion.identity);
        obstacle.transform.SetParent(component.transform);
        obstacle.transform.localPosition = new Vector3(0, 0, -0.6f);
        obstacle.GetComponent<SpriteRenderer>().sortingOrder = 3;
        component.SetObstacle(obstacle, isBox);
    }

    public void DestroyColor(int color)
    {
        for (int i = 0; i < squaresArray.Length; i++)
        {
            Item item = squaresArray[i].item;
            if (item != null && item.color == color && item.IsCombinable())
            {
                item.DestroyItem();
            }
        }
    }

    public void DestroyNut()
    {
        for (int i = 0; i < squaresArray.Length; i++)
        {
            Item item = squaresArray[i].item;
            if (item != null && item.currentType == ItemsTypes.NUT)
            {
                item.DestroyItem();
            }
        }
    }

    // Pet skill: the colour with the fewest pieces goes.
    public void DestroyLeast()
    {
        int[] counts = new int[colorLimit];
        foreach (Item item in activeitems)
        {
            if (item.currentType == ItemsTypes.NONE && item.color >= 0 && item.color < colorLimit)
            {
                counts[item.color]++;
            }
        }
        int least = -1;
        for (int i = 0; i < counts.Length; i++)
        {
            if (counts[i] > 0 && (least < 0 || counts[i] < counts[least]))
            {
                least = i;
            }
        }
        if (least >= 0)
        {
            DestroyColor(least);
            StartCoroutine(FindMatchDelay());
        }
    }

    // Pet skill: each bomb on the board becomes a plain piece and gives a move (5 seconds).
    public void ChangeBombToStep()
    {
        List<Item> bombs = new List<Item>(bombSquares);
        for (int i = 0; i < bombs.Count; i++)
        {
            RemoveBomb(bombs[i]);
            bombs[i].NextType = ItemsTypes.NONE;
            bombs[i].ChangeType();
            IncreaseLimit(limitType == LIMIT.MOVES ? 1 : 5);
        }
    }

    // Pet skill: each bomb on the board grows one size, up to package3.
    public void UpgradeBomb()
    {
        List<Item> bombs = new List<Item>(bombSquares);
        for (int i = 0; i < bombs.Count; i++)
        {
            if (bombs[i].currentType != ItemsTypes.PACKAGE3)
            {
                bombs[i].NextType = bombs[i].currentType + 1;
                bombs[i].ChangeType();
            }
        }
    }

    // The row and column boosters clear through a random item.
    Square GetRandomCenter()
    {
        List<Item> items = GetRandomItems(1, 0);
        return items.Count > 0 ? items[0].square : GetSquare(maxCols / 2, maxRows / 2);
    }

    void DestroyLine(int row, int col)
    {
        for (int i = 0; i < squaresArray.Length; i++)
        {
            if (squaresArray[i].row == row || squaresArray[i].col == col)
            {
                squaresArray[i].DestoryThisItem();
            }
        }
    }

    public void DestroyRow()
    {
        DestroyLine(GetRandomCenter().row, -1);
    }

    public void DestroyCol()
    {
        DestroyLine(-1, GetRandomCenter().col);
    }

    public void DestroyRowAndColSingle()
    {
        Square center = GetRandomCenter();
        DestroyLine(center.row, center.col);
    }

    public void DestroyRowAndCol()
    {
        Square center = GetRandomCenter();
        DestroyLine(center.row, center.col);
        DestroyLine(Mathf.Min(center.row + 1, maxRows - 1), Mathf.Min(center.col + 1, maxCols - 1));
    }
}
