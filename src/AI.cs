/*
 * Hints the player's next move on the match board. StartCheckPossibleCombines cancels any running
 * check, then starts one coroutine that waits for the next fixed step and scans the board row by
 * row. It stops at the first movable item that is a bomb, or that makes a match when swapped with
 * its neighbour in the next column or row. With nothing found, it calls LevelManager.NoMatches
 * when asked to. Otherwise the found items are recorded with their scales, pulsed while the game
 * is playing, and restored by StopCheckPossibleCombines, which every new check calls first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// Looks for a move the player can still make once the board has settled. With none left it
// asks LevelManager for a new board (NoMatches). Otherwise, after tipDelay seconds without a
// move, the items of one possible match pulse as a hint until the next check stops them.
public class AI : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it is null while no AI object exists.
    /// </summary>
    public static AI THIS;
    public bool allowShowTip;
    public float tipDelay = 5f;
    /// <summary>
    /// tipItems and tipScales are parallel lists: index i holds an item and the scale it had before
    /// pulsing.
    /// </summary>
    private List<Item> tipItems = new List<Item>();
    private List<Vector3> tipScales = new List<Vector3>();

    void Awake()
    {
        THIS = this;
    }

    void OnDestroy()
    {
        THIS = null;
    }

    public void StartCheckPossibleCombines(bool showTipNow, bool checkNoMatches)
    {
        StopCheckPossibleCombines();
        allowShowTip = true;
        StartCoroutine(CheckPossibleCombines(showTipNow, checkNoMatches));
    }

    public void StopCheckPossibleCombines()
    {
        StopAllCoroutines();
        // Puts each pulsed item back to its saved scale before the lists are emptied, so stopping
        // mid-pulse leaves no item enlarged.
        for (int i = 0; i < tipItems.Count; i++)
        {
            tipItems[i].transform.localScale = tipScales[i];
        }
        tipItems.Clear();
        tipScales.Clear();
    }

    IEnumerator CheckPossibleCombines(bool showTipNow, bool checkNoMatches)
    {
        yield return new WaitForFixedUpdate();
        List<Item> combine = FindPossibleCombine();
        if (combine.Count == 0)
        {
            if (checkNoMatches)
            {
                LevelManager.Instance.NoMatches();
            }
            yield break;
        }
        if (!showTipNow)
        {
            yield return new WaitForSeconds(tipDelay);
        }
        // Checks once a second and waits while tips are not allowed, play is not on, or the
        // drag-destroy flag is set.
        while (!allowShowTip || LevelManager.Instance.gameStatus != GameState.Playing || LevelManager.Instance.HasFlag(ItemMask.DESTROY_ALL_DRAG))
        {
            yield return new WaitForSeconds(1);
        }
        for (int i = 0; i < combine.Count; i++)
        {
            tipItems.Add(combine[i]);
            tipScales.Add(combine[i].transform.localScale);
        }
        float time = 0;
        while (LevelManager.Instance.gameStatus == GameState.Playing)
        {
            time += Time.deltaTime;
            // The factor runs from 1 to 1.1 and repeats every π/4 s, about 0.79 s; at time 0.39,
            // sin(1.56) is about 1, giving 1.1.
            float pulse = 1 + 0.1f * Mathf.Abs(Mathf.Sin(time * 4));
            for (int i = 0; i < tipItems.Count; i++)
            {
                tipItems[i].transform.localScale = tipScales[i] * pulse;
            }
            yield return null;
        }
        StopCheckPossibleCombines();
    }

    // A bomb can always be fired by a tap, so it counts as a move of its own.
    List<Item> FindPossibleCombine()
    {
        LevelManager lm = LevelManager.Instance;
        for (int row = 0; row < lm.maxRows; row++)
        {
            for (int col = 0; col < lm.maxCols; col++)
            {
                Square square = lm.GetSquare(col, row);
                if (square == null || square.item == null || !square.item.CanMove() || !square.CanSwitch())
                {
                    continue;
                }
                if (square.item.IsBomb() || square.item.currentType == ItemsTypes.RAINBOWBOMB)
                {
                    return new List<Item> { square.item };
                }
                // Only the right and next-row neighbours are tried, and as the scan moves on this
                // covers every adjacent pair once.
                List<Item> found = TrySwitch(square, lm.GetSquare(col + 1, row));
                if (found.Count == 0)
                {
                    found = TrySwitch(square, lm.GetSquare(col, row + 1));
                }
                if (found.Count > 0)
                {
                    return found;
                }
            }
        }
        return new List<Item>();
    }

    List<Item> TrySwitch(Square a, Square b)
    {
        if (b == null || b.item == null || !b.item.CanMove() || !b.CanSwitch())
        {
            return new List<Item>();
        }
        Item itemA = a.item;
        Item itemB = b.item;
        // The swap is temporary: both squares get their own items back before returning, so the
        // board is unchanged whatever GetMatches finds.
        a.item = itemB;
        b.item = itemA;
        List<Item> matches = LevelManager.Instance.GetMatches(FindSeparating.NONE, 3);
        a.item = itemA;
        b.item = itemB;
        return matches;
    }
}
