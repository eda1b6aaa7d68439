/*
 * Keeps the level's bookkeeping for special items: a list of pending bombs, a list of rainbow
 * items, a wait list of bombs caught in another bomb's range, and a stack of reusable item
 * objects. Items go from GenerateItem into activeitems, leave it through InactiveItem, and return
 * to the inactiveItems stack through PushActiveItem; worm items never enter activeitems or the
 * stack. It also picks a colour to leave out of the board, plays a double-rainbow clear that hands
 * off to DestroyDoubleBomb, and adds rank score for exploding specials. GetWormTargetDistance
 * walks the track layout from a worm to its target.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class LevelManager:MonoBehaviour
{
    public delegate void GameStateEvents ();

    /// <summary>
    /// Chooses a colour index in [0, colorLimit) that differs from any COLLECT target colour and
    /// stores it in ExceptColor; with four or fewer colours ExceptColor is left as it is.
    /// collectItems values are one higher than colour indices, hence the -1: with colorLimit 6 and
    /// collectItems[0] equal to 3, index 2 is redrawn until another value comes up.
    /// </summary>
    public void SetExceptColor()
    {
        if (colorLimit <= 4)
        {
            return;
        }
        int inter = Random.Range(0, colorLimit);
        // -1 marks no collect target; Random.Range never returns it here, so it never forces a
        // redraw.
        int firstCollectColor = -1;
        int secondCollectColor = -1;

        if (target == Target.COLLECT)
        {
            firstCollectColor = (int)collectItems[0] - 1;
        }
        if (target2 == Target.COLLECT)
        {
            secondCollectColor = (int)collectItems[1] - 1;
        }
        while (inter == firstCollectColor || inter == secondCollectColor)
        {
            inter = Random.Range(0, colorLimit);
        }
        ExceptColor = inter;
    }
    /// <summary>
    /// Sets ExceptColor to -1, a value outside the range SetExceptColor draws from.
    /// </summary>
    public void RemoveExceptColor()
    {
        ExceptColor = -1;
    }
        
    /// <summary>
    /// Clears the new-bomb flag on every listed bomb but keeps the bombs in bombSquares;
    /// FallingDown calls this at the end of a turn.
    /// </summary>
    void ClearBombGenerated()
    {
        for (int i = 0; i < bombSquares.Count; i++)
        {
            bombSquares[i].RemoveFlag(ItemMask.NEW_BOMB_GENERATE);
        }
    }
        
    /// <summary>
    /// True only when every bomb and every rainbow item has appeared; with both lists empty it
    /// returns true.
    /// </summary>
    bool ExtraChangeOver()
    {
        for (int i = 0; i < bombSquares.Count; i++)
        {
            if (!bombSquares[i].appeared)
            {
                return false;
            }
        }

        for (int i = 0; i < rainbowSquares.Count; i++)
        {
            if (!rainbowSquares[i].appeared)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// waitSquare holds each item once; the Contains checks make repeated adds and removes
    /// harmless.
    /// </summary>
    void AddWait(Item it)
    {
        if (!waitSquare.Contains(it))
        {
            waitSquare.Add(it);
        }   
    }

    public  void RemoveWait(Item it)
    {
        if (waitSquare.Contains(it))
        {
            waitSquare.Remove(it);
        }   
    }

    /// <summary>
    /// Registers a pending bomb unless the item sits on a square that cannot be switched; an item
    /// with no square is accepted. NEW_BOMB_GENERATE is set on every accepted call, while the list
    /// keeps one entry per item.
    /// </summary>
    public void AddBomb(Item sq)
    {
        if (sq.square != null && !sq.square.CanSwitch())
        {
            return;
        }
        sq.SetFlag(ItemMask.NEW_BOMB_GENERATE);
        if (!bombSquares.Contains(sq))
        {
            bombSquares.Add(sq);

        }

    }
    /// <summary>
    /// Undoes AddBomb; with bremoveWait left true the item also leaves the wait list, so pass false
    /// to keep a bomb that is still queued.
    /// </summary>
    public void RemoveBomb(Item sq, bool bremoveWait = true)
    {
        if (bombSquares.Contains(sq))
        {
            bombSquares.Remove(sq);
        }
        if (sq.HasFlag(ItemMask.NEW_BOMB_GENERATE))
        {
            sq.RemoveFlag(ItemMask.NEW_BOMB_GENERATE);
        }
        if (bremoveWait)
        {
            RemoveWait(sq);
        }

    }
    public bool IsWaitEmpty()
    {

        return waitSquare.Count == 0;
    }
    /// <summary>
    /// Takes the exploding item off the wait list, then queues every other listed bomb whose square
    /// lies within range b of the item's square, as InBombRange decides. The return value is false
    /// on every path; queued bombs show up through IsWaitEmpty.
    /// </summary>
    public bool CheckBombInRange(Item item, int b)
    {
        
        Instance.RemoveWait(item);
        for (int i = 0; i < bombSquares.Count; i++)
        {
            if (item == bombSquares[i])
            {
                continue;
            }
            if (item.square.InBombRange(bombSquares[i].square, b))
            {
                AddWait(bombSquares[i]);
            }
        }
        return false;
    }
    /// <summary>
    /// Same square rule as AddBomb, but no flag is set.
    /// </summary>
    public void AddRainbow(Item item)
    {
        if (item.square != null && !item.square.CanSwitch())
        {
            return;
        }
        if (!rainbowSquares.Contains(item))
        {
            rainbowSquares.Add(item);
        }
    }
    public void RemoveRainbow(Item item)
    {
        if (rainbowSquares.Contains(item))
        {
            rainbowSquares.Remove(item);
        }
    }

    public void DoDoubleRainbow(Item item1, Item item2)
    {   
        StartCoroutine(DoubleRainbow(item1, item2));
    }
    /// <summary>
    /// Hides both items, plays a line animation centred between them, vertical when they share a
    /// column and horizontal otherwise, and polls every fixed update until it stops. Only then are
    /// the items destroyed and the ring clear started from item1's square, so the clear never
    /// begins mid-animation.
    /// </summary>
    IEnumerator DoubleRainbow(Item item1, Item item2)
    {
        item1.gameObject.SetActive(false);
        item2.gameObject.SetActive(false);
        GameObject entityParicle = Utility.CreateParticleEffect(ParticleDefine.DOUBLE_RAINBOW_EXPLODE, item1.transform.parent);
        GameObject line = GameObject.Instantiate(doubleRainbow) as GameObject;
        // Midpoint of the two items, e.g. x positions 2 and 4 give 3; the particle is moved to the
        // same point.
        line.transform.position = (item1.transform.position + item2.transform.position) * 0.5f;
        entityParicle.transform.position = line.transform.position;
        Animation anim = line.GetComponent<Animation>();
        if (item1.square.col == item2.square.col)
        {
            anim.Play("DoubleRainbowVertical");
        }
        else
        {
            anim.Play("DoubleRainbowHorizinal");
        }

        while (anim.isPlaying)
        {
            yield return new WaitForFixedUpdate();
        }
        line.SetActive(false);
        GameObject.Destroy(line);
        item1.QuickDestroy();
        item2.QuickDestroy();
        Instance.DestroyDoubleBomb(item1.square);
    }

    /// <summary>
    /// Type 39 gets a fresh worm prefab from Resources, returned without pooling or tracking. Any
    /// other type reuses the most recently pushed stacked item when there is one, else instantiates
    /// itemPrefab; either way the object is reactivated and tracked in activeitems.
    /// </summary>
    public GameObject GenerateItem(int _type)
    {
        GameObject go = null;

        if (_type == 39)
        {
            go = Instantiate(Resources.Load("Prefabs/Worm")) as GameObject;
            return go;
        }
        if (inactiveItems.Count > 0)
        {
            go = inactiveItems.Pop().gameObject;

        }
        else
        {
            go = GameObject.Instantiate(Instance.itemPrefab);
        }

        go.SetActive(true);
        ActivateItem(go.GetComponent<Item>());
        return go;
    }

    /// <summary>
    /// Worms are never tracked in activeitems; other items are added once.
    /// </summary>
    public void ActivateItem(Item item)
    {
        if (item.currentType == ItemsTypes.Worm)
        {
            return;
        }
        if (!activeitems.Contains(item))
        {
            activeitems.Add(item);
        }
    }

    /// <summary>
    /// Takes the item out of active tracking, stops its coroutines, moves it to x 1000 and detaches
    /// its exit target; with pushActivateNow true it also calls PushItemActive right away.
    /// </summary>
    public void InactiveItem(Item item, bool pushActivateNow = false)
    {
        if (item.currentType == ItemsTypes.Worm)
        {
            return;
        }
        activeitems.Remove(item);
        item.StopAllCoroutines();
        item.transform.position = new Vector3(1000, 0, 0);
        if (item.targetExit != null)
        {
            item.CleanTargetExit();
        }
        if (pushActivateNow)
        {
            item.PushItemActive();
        }
    }
    /// <summary>
    /// Returns an item to the stack GenerateItem pops from; the Contains check keeps an item from
    /// being pushed twice, which would let two GenerateItem calls hand out the same object.
    /// </summary>
    public void PushActiveItem(Item item)
    {
        if (item.currentType == ItemsTypes.Worm)
        {
            return;
        }
        if (!inactiveItems.Contains(item))
        {
            inactiveItems.Push(item);
        }

    }

    /// <summary>
    /// Returns true when the stack holds at least one item, i.e. when GenerateItem will reuse
    /// rather than instantiate.
    /// </summary>
    public bool PopEmpty()
    {
        return inactiveItems.Count > 0;
    }


    /// <summary>
    /// Destroys every combine from combineManager at once, without the per-item pauses FallingDown
    /// uses. Each run plays the remove sound, or while continueIndex is positive the Continue sound
    /// name with the index clamped to 1..8 appended, so 11 selects the eighth; continueIndex is not
    /// advanced here.
    /// </summary>
    public void MatchDestroy()
    {
        combinedItems.Clear();
        combinedItems = combineManager.GetCombine();
        foreach (List<Item> runList in combinedItems)
        {
            if (continueIndex > 0)
            {
                AudioManager.Instance.PlayWavByName(SoundDefine.Continue + Mathf.Clamp(continueIndex, 1, 8), false);

            }
            else
            {
                AudioManager.Instance.PlayWavByName(SoundDefine.Remove, false);

            }
            foreach (Item item in runList)
            {
                item.DestroyItem(false);
            }
        }
        
    }

    /// <summary>
    /// Linear search for the hidden object anchored at this column and row; null when none is.
    /// </summary>
    HiddenObject FindHiddenObj(int col, int row)
    {               
        for (int i = 0; i < hiddenObjsList.Count; i++)
        {
            if (hiddenObjsList[i].Col == col && hiddenObjsList[i].Row == row)
            {
                return hiddenObjsList[i];
            }
        }

        return null;
    }

    void CheckBattleRandomExcept()
    {
      
    }

    /// <summary>
    /// Adds a per-type value to winRankScore and shows it in a particle on the square: 1 for cross
    /// stripes, 2, 3 and 4 for the three package types, 0 for anything else. Nothing happens unless
    /// flag 32768 is set, nor during pre-win animations. The particle receives the value minus one.
    /// </summary>
    public void ProgressBombScore(Square _sq, ItemsTypes _type)
    {
        if (!HasFlag(32768))
        {
            return;
        }
        
        if (gameStatus == GameState.PreWinAnimations)
        {
            return;
        }
        int number = 0;
        switch (_type)
        {
            case ItemsTypes.CROSS_STRIPPED:
                number = 1;
                break;
            case ItemsTypes.PACKAGE:
                number = 2;
                break;
            case ItemsTypes.PACKAGE2:
                number = 3;
                break;
            case ItemsTypes.PACKAGE3:
                number = 4;
                break;
        }
        GameObject entityParicle = Utility.CreateParticleEffect(ParticleDefine.SCORE_DESTROY, _sq.transform);
        entityParicle.GetComponent<CandyNumber>().SetNumber(number - 1);
        winRankScore += number;

    }


    /// <summary>
    /// Counts track steps from the worm to its target by following each square's TRACK_ direction
    /// in levelSquaresFile, indexed row*maxCols+col. The walk stops on a square holding a
    /// WormTarget, off the board, or on a non-track square, and that last step is counted. Example:
    /// worm at (2,5) on TRACK_UP, (2,4) TRACK_UP, target at (2,3) gives 2; a worm on a non-track
    /// square gives 0.
    /// </summary>
    public int GetWormTargetDistance(Item item)
    {
        int c = item.square.col;
        int r = item.square.row;
        Square nextSquare=null;
        if (levelSquaresFile[r * maxCols + c].block == SquareTypes.TRACK_UP)
        {
            nextSquare = GetSquare(c,r-1);
        }
        else if (levelSquaresFile[r * maxCols + c].block == SquareTypes.TRACK_DOWN)
        {
            nextSquare = GetSquare(c, r + 1);
        }
        else if(levelSquaresFile[r * maxCols + c].block == SquareTypes.TRACK_LEFT) 
        {
            nextSquare = GetSquare(c - 1, r);
        }
        else if (levelSquaresFile[r * maxCols + c].block == SquareTypes.TRACK_RIGHT)
        {
            nextSquare = GetSquare(c + 1, r );
        }
        int depth = 0;
        while (nextSquare!=null)
        {
            depth++;
            if (nextSquare.item != null && nextSquare.item.currentType == ItemsTypes.WormTarget)
            {
                break;
            }
            c = nextSquare.col;
            r = nextSquare.row; 
            if (levelSquaresFile[r * maxCols + c].block == SquareTypes.TRACK_UP)
            {
                nextSquare = GetSquare(c, r - 1);
            }
            else if (levelSquaresFile[r * maxCols + c].block == SquareTypes.TRACK_DOWN)
            {
                nextSquare = GetSquare(c, r + 1);
            }
            else if (levelSquaresFile[r * maxCols + c].block == SquareTypes.TRACK_LEFT)
            {
                nextSquare = GetSquare(c - 1, r);
            }
            else if (levelSquaresFile[r * maxCols + c].block == SquareTypes.TRACK_RIGHT)
            {
                nextSquare = GetSquare(c + 1, r);
            }
            else
            {
                nextSquare = null;
            }
        }
        return depth;
    }
}
