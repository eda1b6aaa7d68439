/*
 * Each frame, Update first applies keyboard shortcuts that change level state directly, then
 * handles mouse input according to gameStatus. In BlockedGame, a tap applies a pending colour
 * clear or magic tool to the square under the pointer. In Playing, a press marks an item for
 * dragging, and the release then clicks a bomb, swaps with a selected neighbour or selects the
 * item. CheckFirstMove starts the TimeTick coroutine once, and TimeTick lowers Limit every second
 * through IncreaseLimit and calls CheckWinLose when it runs out and the board has settled.
 * GenerateLevel builds the squares row by row with an alternating shift flag, marks one CupExit
 * per column, then AnimateField places the field and shows it a frame later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public partial class LevelManager : MonoBehaviour {

    void Update() {
        if (Input.GetKeyDown (KeyCode.Space))
        {
            NoMatches();
        }
        if (Input.GetKeyDown(KeyCode.W))
        {
            gameStatus = GameState.PreWinAnimations;
        }
        if (Input.GetKeyDown(KeyCode.L))
        {
            Limit = 1;
        }
        if (Input.GetKeyDown(KeyCode.M))
        {
            IncreaseLimit(5);
        }
        if (Input.GetKeyDown(KeyCode.B))
        {
            // A random eligible item is picked in two passes. The first counts items that are not
            // wire-blocked, not solid-boxed, not iced and have an item index below 7. A draw r in
            // [0, sum) is then matched by walking the same order; with sum 12 and r 5, the sixth
            // eligible item becomes PACKAGE2.
            int sum = 0;
            for (int i = 0; i < maxRows; i++)
            {
                for (int j = 0; j < maxCols; j++)
                {
                    Square square = GetSquare(j, i);
                    if (square && square.obstacleType != SquareTypes.WIREBLOCK && square.woodenboxType != SquareTypes.SOLIDBLOCK && square.item && square.item.iceLayer == 0 && (int)square.item.GetItemIndex() < 7)
                    {
                        sum++;
                    }
                }
            }
            // When nothing is eligible, Random.Range(0, 0) returns 0 and the second pass finds no
            // square to convert.
            int r = Random.Range(0, sum);
            sum = 0;
            for (int i = 0; i < maxRows; i++)
            {
                for (int j = 0; j < maxCols; j++)
                {
                    Square square = GetSquare(j, i);
                    if (square && square.obstacleType != SquareTypes.WIREBLOCK && square.woodenboxType != SquareTypes.SOLIDBLOCK && square.item && square.item.iceLayer == 0 && (int)square.item.GetItemIndex() < 7)
                    {
                        if (sum == r)
                        {
                            square.item.NextType = ItemsTypes.PACKAGE2;
                            square.item.ChangeType();
                            sum++;
                            // The break leaves only the column loop, but sum is now r + 1 and only
                            // grows, so no later square can match r.
                            break;
                        }
                        else
                        {
                            sum++;
                        }
                    }
                }
            }
            ClearBombGenerated();
        }
        if (Input.GetKeyDown(KeyCode.Keypad2))
        {
            print("Saving items...");
            // The board is stored flat in row-major order at i * maxCols + j, so row 2, column 3
            // of a 9-column board is slot 21. Squares without an item keep 0 and missing squares
            // get -1.
            int[] _items = new int[99];
            for (int i = 0; i < maxRows; ++i)
            {
                for (int j = 0; j < maxCols; ++j)
                {
                    Square square = GetSquare(j, i);
                    if (square)
                    {
                        if (square.item)
                        {
                            _items[i * maxCols + j] = square.item.color;
                        }
                    }
                    else
                    {
                        _items[i * maxCols + j] = -1;
                    }
                }
            }
            LevelDebugger.SaveMap(_items, maxCols, maxRows);
        }
        if (Input.GetKeyDown(KeyCode.Keypad3))
        {
            print("load items...");
            int[] _items = new int[99];
            _items = LevelDebugger.LoadMap(maxCols, maxRows);
            for (int i = 0; i < maxRows; ++i)
            {
                for (int j = 0; j < maxCols; ++j)
                {
                    // Slots holding -1 and squares without an item are skipped, so only existing
                    // pieces are recoloured.
                    if (_items[i * maxCols + j] > -1 && GetSquare(j, i).item != null)
                    {
                        GetSquare(j, i).item.SetColor(_items[i * maxCols + j]);
                    }
                }
            }
        }

        if (gameStatus == GameState.BlockedGame)
        {
            if (Input.GetMouseButtonDown(0))
            {
                selectObject.SetActive(false);
                // Every collider under the pointer is checked, and only those carrying a Square
                // are used.
                foreach (Collider2D hit in Physics2D.OverlapPointAll(Camera.main.ScreenToWorldPoint(Input.mousePosition)))
                {
                    if (hit != null)
                    {
                        Square square = hit.gameObject.GetComponent<Square>();
                        if (square == null)
                        {
                            continue;
                        }
                        switch (subGameStatus)
                        {
                            case SubGameState.DestroyColor:
                                // A normal piece clears every piece of its colour and a nut clears
                                // nuts. Drag is blocked and the state goes back to Playing before
                                // FindMatchDelay runs the follow-up match pass.
                                if (square.item != null && square.item.currentType == ItemsTypes.NONE) {
                                    DragBlocked = true;
                                    gameStatus = GameState.Playing;
                                    DestroyColor(square.item.color);
                                    StartCoroutine(FindMatchDelay());
                                }
                                if (square.item != null && square.item.currentType == ItemsTypes.NUT) {
                                    DragBlocked = true;
                                    gameStatus = GameState.Playing;
                                    DestroyNut();
                                    StartCoroutine(FindMatchDelay());
                                }
                                break;
                            case SubGameState.UseTool:
                                // Returning leaves the state at BlockedGame, so a refused tap lets
                                // the player try another square.
                                if (!square.CanMagic()) return;
                                if (DragBlocked) return;
                                // During the BattleMagic tutorial, the tool is refused until Step1
                                // has passed. While Step2 runs, only the square at column 4, row 4
                                // is accepted.
                                if (ProxyManager.guideDataProxy.GuideAvaliable)
                                {
                                    if (!ProxyManager.guideDataProxy.IsGuideTypePassed(GuideType.BattleMagic, GuideStep.Step1))
                                    {
                                        return;
                                    }
                                    if (ProxyManager.guideDataProxy.IsExecuteGuideInfo(GuideType.BattleMagic, GuideStep.Step2))
                                    {
                                        if (square.col != 4 || square.row != 4)
                                        {
                                            return;
                                        }
                                    }
                                }
                                ShowMagic(square);
                                // ToolUsing has no case in this switch, so further taps do nothing
                                // until something else changes subGameStatus.
                                subGameStatus = SubGameState.ToolUsing;
                                break;
                        }
                    }
                }
            }
        }

        if (Instance.gameStatus == GameState.Playing) {
            if (Input.GetMouseButtonDown(0)) {
                if (UICamera.isOverUI)
                {
                    return;
                }
                if (DragBlocked) {
                    return;
                }
                selectObject.SetActive(false);
                // The press records the drag start here, and the release branch below reads those
                // values to tell a tap from a drag.
                Collider2D hit = Physics2D.OverlapPoint(Camera.main.ScreenToWorldPoint(Input.mousePosition));
                if (hit != null) {
                    Item item = hit.gameObject.GetComponent<Item>();
                    Square square = null;
                    // The tap may hit the square's collider instead of the item's, so the square's
                    // item is used as a fallback.
                    if (item == null) {
                        square = hit.gameObject.GetComponent<Square>();
                        if (square != null) {
                            item = square.item;
                        }
                    }
                    if (item == null || !CheckItemMoveAvaliable(item)) return;
                    // dragThis, mousePos and deltaPos are set here on press and read on release.
                    if (!Instance.DragBlocked && Instance.gameStatus == GameState.Playing && item != null && item.CanMove() && item.square.CanGoOut()) {
                        item.dragThis = true;
                        item.mousePos = item.GetMousePosition();
                        item.deltaPos = Vector3.zero;
                    }
                }
            } else if (Input.GetMouseButtonUp (0)) {
                if (UICamera.isOverUI)
                {
                    return;
                }
                if (DragBlocked) {
                    return;
                }
                selectObject.SetActive(false);
                Collider2D hit = Physics2D.OverlapPoint(Camera.main.ScreenToWorldPoint(Input.mousePosition));
                if (hit != null) {
                    Item item = hit.gameObject.GetComponent<Item>();
                    Square square = null;
                    if (item == null) {
                        square = hit.gameObject.GetComponent<Square>();
                        if (square != null) {
                            item = square.item;
                        }
                    }
                    if (item != null) {
                        Item _item = null;
                        if (SelectItem) {
                            _item = SelectItem.GetComponent<Item>();
                        }
                        // Tapping the already selected item again sets off its bomb click and
                        // clears the selection.
                        if (SelectItem && item.square.row == _item.square.row && item.square.col == _item.square.col) {
                            item.ClickBomb();
                            SelectItem = null;
                        } else {
                            // Because && binds tighter than ||, this tests for the same row with
                            // columns one apart, or the same column with rows one apart, so it
                            // means an orthogonal neighbour of the selection.
                            if (SelectItem && (item.square.row == _item.square.row && Math.Abs(item.square.col - _item.square.col) == 1 || item.square.col == _item.square.col && Math.Abs(item.square.row - _item.square.row) == 1)) {
                                // The swap direction comes from the vector between this release
                                // point and the selected item's press position.
                                item.deltaPos = item.GetMousePosition() - _item.mousePos;
                                if (item.switchDirection == Vector3.zero && item.CanMove() && item.square.CanSwitch() && item.square.CanGoOut()) {
                                    item.SwitchDirection(item.deltaPos);
                                }
                                SelectItem = null;
                            } else if (item.dragThis && item.switchItem == null && item.deltaPos.magnitude < 0.1f) {
                                SelectItem = item.gameObject;
                                selectObject.transform.position = SelectItem.transform.position;
                                selectObject.SetActive(true);
                            } else {
                                SelectItem = null;
                            }

                        }
                        // Drag state is reset so the next press starts clean.
                        item.dragThis = false;
                        item.switchDirection = Vector3.zero;
                    } else if (square != null && !square.HasFlag(SquareMask.WaterTile)) {
                        Item _item = null;
                        if (SelectItem) {
                            _item = SelectItem.GetComponent<Item>();
                        }
                        if (SelectItem) {
                            if (square.row == _item.square.row && System.Math.Abs(square.col - _item.square.col) == 1 || square.col == _item.square.col && System.Math.Abs(square.row - _item.square.row) == 1) {
                                _item.deltaPos = _item.mousePos - Camera.main.ScreenToWorldPoint(Input.mousePosition);
                                if (_item.switchDirection == Vector3.zero && _item.CanMove() && square.CanSwitch() && square.CanGoOut()) {
                                    _item.SwitchDirection(_item.deltaPos);
                                }
                            }
                        }
                        SelectItem = null;
                    }
                }
            }
        }
    }


    public void CheckFirstMove() {
        // firstMoveGet makes this run only once, so a time limit starts counting only after the
        // player's first move.
        if (!firstMoveGet){
            firstMoveGet = true;
            if (limitType == LIMIT.TIME) {
                StartCoroutine("TimeTick");
            }
            ProxyManager.dailyMissionProxy.AddEnterLevel();

        }
    }


    public void IncreaseLimit (int val) {
        // Under flag 4096, negative changes leave Limit unchanged. With a time limit they raise
        // roundOver instead, unless the win animations have started. For example, val -1 with the
        // flag set leaves Limit as it was and invokes roundOver.
        if (!(val < 0 && HasFlag(SquareMask.TIMECHANGE)))
        {
            Limit += val;
        }
        if (limitType == LIMIT.TIME && HasFlag(SquareMask.TIMECHANGE) && val < 0 && gameStatus != GameState.PreWinAnimations) {
            roundOver?.Invoke();
        }
    }
    IEnumerator TimeTick() {
        while (true) {
            // A tick counts only while playing, after the first move, with no UI open and a time
            // limit set. Otherwise the loop simply waits another second.
            if (gameStatus == GameState.Playing && firstMoveGet && !bUIOpend && Instance.limitType == LIMIT.TIME) {
                if (Limit >= 1) {
                    Instance.IncreaseLimit(-1);
                }
                // The end check fires once Limit has fallen to 1 or below. It waits until no
                // destruction or falling is in progress, and if the board is busy it is tried
                // again on the next tick.
                if (Limit <= 1 && IsAllDestoyFinished() && IsAllItemsFallDown()) {
                    CheckWinLose();
                }
            }
            yield return new WaitForSeconds(1);
        }
    }

    void GenerateLevel() {
        bool shift = false;
        // This offset centres the columns: 8 columns give x = -3.5. The field also sits maxRows /
        // 2 up and at z -10.
        Vector3 gridOffset = new Vector3(-maxCols / 2.0f + 0.5f, maxRows / 2.0f, -10);
        for (int i = 0; i < maxRows; i++) {
            // An even column count leaves the flag where the row started, so it is flipped here.
            // With two columns the rows go true,false and then false,true, a checkerboard that odd
            // counts already get from the per-cell toggle.
            if (maxCols % 2 == 0) {
                shift = !shift;
            }
            for (int j = 0; j < maxCols; j++) {
                CreateSquare(j, i, shift);
                shift = !shift;
            }
        }

        for (int i = 0; i < maxCols; ++i) {
            // Each column is scanned from the last row toward row 0. The first square that is not
            // None becomes the CupExit when the column allows cup drops, and break keeps it to one
            // exit per column.
            for (int j = maxRows - 1; j >= 0; --j) {
                Square square = GetSquare(i, j, true);
                if (!square.IsNone() && CanDropCupCol[i]) {
                    square.SetFlag(SquareMask.CupExit);
                    break;
                }
            }
        }

        StartCoroutine(AnimateField(gridOffset));

    }

    IEnumerator AnimateField(Vector3 pos) {
        float yOffset = 0;
        // With an ingredient target, the field is raised by 0.3 units.
        if (target == Target.INGREDIENT || target2 == Target.INGREDIENT) {
            yOffset = 0.3f;
        }
        GameField.transform.position = new Vector2(pos.x, pos.y + yOffset);
        // The field is activated one frame later, only after its position has been set.
        yield return 1;

        GameField.gameObject.SetActive(true);
    }
}
