using System.Collections.Generic;

// Finds the matches on the board: lines of three or more pieces of one colour in a row or a
// column. GetCombine joins lines that share a piece (L and T shapes) and marks the piece that
// turns into a bomb: 4 pieces give a cross, 5 a package, 6 a package2, 7 or more a package3.
public class CombineManager
{
    public List<List<Item>> GetCombine()
    {
        List<List<Item>> combines = new List<List<Item>>();
        foreach (List<Item> run in GetRuns(FindSeparating.NONE, 3))
        {
            List<Item> combine = new List<Item>(run);
            for (int i = combines.Count - 1; i >= 0; i--)
            {
                if (combines[i].Exists(x => combine.Contains(x)))
                {
                    foreach (Item item in combines[i])
                    {
                        if (!combine.Contains(item))
                        {
                            combine.Add(item);
                        }
                    }
                    combines.RemoveAt(i);
                }
            }
            combines.Add(combine);
        }
        foreach (List<Item> combine in combines)
        {
            SetBombType(combine);
        }
        return combines;
    }

    // The lines of at least matches pieces; HORIZONTAL or VERTICAL looks in one direction only.
    public List<List<Item>> GetRuns(FindSeparating separating, int matches)
    {
        LevelManager lm = LevelManager.Instance;
        List<List<Item>> runs = new List<List<Item>>();
        if (separating != FindSeparating.VERTICAL)
        {
            for (int row = 0; row < lm.maxRows; row++)
            {
                List<Item> run = new List<Item>();
                for (int col = 0; col < lm.maxCols; col++)
                {
                    run = AddToRun(runs, run, lm.GetSquare(col, row), matches);
                }
                AddRun(runs, run, matches);
            }
        }
        if (separating != FindSeparating.HORIZONTAL)
        {
            for (int col = 0; col < lm.maxCols; col++)
            {
                List<Item> run = new List<Item>();
                for (int row = 0; row < lm.maxRows; row++)
                {
                    run = AddToRun(runs, run, lm.GetSquare(col, row), matches);
                }
                AddRun(runs, run, matches);
            }
        }
        return runs;
    }

    List<Item> AddToRun(List<List<Item>> runs, List<Item> run, Square square, int matches)
    {
        Item item = null;
        if (square != null && !square.IsNone() && square.item != null && square.item.IsCombinable())
        {
            item = square.item;
        }
        if (item != null && run.Count > 0 && run[0].color == item.color)
        {
            run.Add(item);
            return run;
        }
        AddRun(runs, run, matches);
        run = new List<Item>();
        if (item != null)
        {
            run.Add(item);
        }
        return run;
    }

    void AddRun(List<List<Item>> runs, List<Item> run, int matches)
    {
        if (run.Count >= matches)
        {
            runs.Add(run);
        }
    }

    // The dragged or switched piece becomes the bomb when it is in the match, else the middle
    // plain piece. Pet flag 1 may give a cross for three, pet flag 256 a bomb one size bigger.
    void SetBombType(List<Item> combine)
    {
        LevelManager lm = LevelManager.Instance;
        ItemsTypes bomb = ItemsTypes.NONE;
        if (combine.Count >= 7)
        {
            bomb = ItemsTypes.PACKAGE3;
        }
        else if (combine.Count == 6)
        {
            bomb = ItemsTypes.PACKAGE2;
        }
        else if (combine.Count == 5)
        {
            bomb = ItemsTypes.PACKAGE;
        }
        else if (combine.Count == 4 || lm.CheckCommonBomb())
        {
            bomb = ItemsTypes.CROSS_STRIPPED;
        }
        if (bomb == ItemsTypes.NONE)
        {
            return;
        }
        if (lm.HasFlag(256) && bomb != ItemsTypes.PACKAGE3)
        {
            bomb++;
        }
        Item target = null;
        if (lm.lastDraggedItem != null && combine.Contains(lm.lastDraggedItem) && lm.lastDraggedItem.currentType == ItemsTypes.NONE)
        {
            target = lm.lastDraggedItem;
        }
        else if (lm.lastSwitchedItem != null && combine.Contains(lm.lastSwitchedItem) && lm.lastSwitchedItem.currentType == ItemsTypes.NONE)
        {
            target = lm.lastSwitchedItem;
        }
        for (int i = 0; target == null && i < combine.Count; i++)
        {
            Item item = combine[(i + combine.Count / 2) % combine.Count];
            if (item.currentType == ItemsTypes.NONE)
            {
                target = item;
            }
        }
        if (target != null)
        {
            target.NextType = bomb;
        }
    }
}
