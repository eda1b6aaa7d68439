/*
 * Builds one cell of the game board at a given column and row from the flat level data array,
 * picking the base and background sprites, border, track sprite and block contents from that
 * cell's numeric ids. Every lookup uses the row-major index row * maxCols + col, and the finished
 * Square component is stored at that same index in squaresArray. Track cells look at their
 * neighbours in the level data to decide whether they form a corner. When the target is WORM,
 * track cells return before hidden objects and portals are created. Portal markers are added last
 * and their offsets depend on the cell's track direction.
 */
using UnityEngine;

public partial class LevelManager : MonoBehaviour
{
	/// <summary>
	/// Creates and configures the Square for (col, row). It reads only levelSquaresFile and the
	/// sprite and prefab fields, and fills squaresArray, hiddenObjsList (through
	/// CreateHiddenObject) and the Square's fields. chessColor is not read anywhere in the body.
	/// </summary>
	private void CreateSquare(int col, int row, bool chessColor = false)
	{
		GameObject newSquare = null;
		// The square is first spawned at a world offset from firstSquarePosition, with columns
		// going right and rows going down. For col 2 and row 3 the offset is (2 * squareWidth, -3
		// * squareHeight). Its position is set again after it is parented to GameField.
		newSquare = Instantiate(squarePrefab, firstSquarePosition + new Vector2(col * squareWidth, -row * squareHeight), Quaternion.identity);
		Square component = newSquare.GetComponent<Square>();
		
		// This starts true when either tile id is zero. Each tile block below overwrites it, so it
		// survives only when both ids are zero or negative. In that case the square is still
		// marked as a water tile further down.
		bool flag = false;
        // Row-major flat index. With maxCols 9, row 2 and col 4 read element 22.
        if((int)levelSquaresFile[(row * maxCols + col)].tileId1 == 0 || (int)levelSquaresFile[(row * maxCols + col)].tileId2 == 0)
        {
            flag = true;
        }
        // tileId1 chooses the base sprite from squareSprite. Any value from 11 to 59, or above 74,
        // keeps index 0.
        if (levelSquaresFile[(row * maxCols + col)].tileId1 > 0)
        {
            int index = 0;
            if (levelSquaresFile[(row * maxCols + col)].tileId1 <= 10)
            {
                // Ids 1 to 10 map to sprites 0 to 9.
                index = levelSquaresFile[(row * maxCols + col)].tileId1 - 1;

            }
            else if (levelSquaresFile[(row * maxCols + col)].tileId1 >= 60 && levelSquaresFile[(row * maxCols + col)].tileId1 <= 74)
            {
                // Ids 64 and 65 share sprite 14. Id 65 is mirrored further down.
                if (levelSquaresFile[(row * maxCols + col)].tileId1 == 64 || levelSquaresFile[(row * maxCols + col)].tileId1 == 65)
                {
                    index = 14;
                }
                else if( levelSquaresFile[(row * maxCols + col)].tileId1 < 64)
                {
                    // Ids 60 to 63 map to water_up_start + 0 to 3. For example, 62 gives
                    // water_up_start + 2.
                    index = water_up_start + levelSquaresFile[(row * maxCols + col)].tileId1 - 60;
                }
                else
                {
                    // Ids 66 to 74 skip one slot because 64 and 65 are taken out above. For
                    // example, 70 gives water_up_start + 9.
                    index = water_up_start + levelSquaresFile[(row * maxCols + col)].tileId1 - 61;
                }
                    
            }

            newSquare.GetComponent<SpriteRenderer>().sprite = squareSprite[index];
            // Id 65 is drawn as the mirror of 64. The square and its background are both turned
            // 180 degrees around Y.
            if (levelSquaresFile[(row * maxCols + col)].tileId1 == 65)
            {
                newSquare.gameObject.transform.Rotate(new Vector3(0, 180, 0));
                component.tileBG.gameObject.transform.Rotate(new Vector3(0, 180, 0));

            }

            // The water flag comes from where the chosen sprite index falls. When tileId2 is also
            // set, the block below replaces this result.
            flag = index >= water_up_start;
        }
        // tileId2 chooses the background sprite from squareSprite2. Ids 12 to 42 and 48 to 51 are
        // grouped so that several ids share one sprite and differ only by the rotation applied
        // below. Any id not matched keeps index 0.
        if (levelSquaresFile[(row * maxCols + col)].tileId2 > 0)
        {
            int index = 0;
			if (levelSquaresFile[(row * maxCols + col)].tileId2 == 12 || levelSquaresFile[(row * maxCols + col)].tileId2 == 13)
			{
				index = 1;
			}
			else if (levelSquaresFile[(row * maxCols + col)].tileId2 == 14 || levelSquaresFile[(row * maxCols + col)].tileId2 == 15)
			{
				index = 2;
			}
			else if (levelSquaresFile[(row * maxCols + col)].tileId2 == 16 || levelSquaresFile[(row * maxCols + col)].tileId2 == 17 || levelSquaresFile[(row * maxCols + col)].tileId2 == 18 || levelSquaresFile[(row * maxCols + col)].tileId2 == 19)
			{
				index = 3;
			}
			else if (levelSquaresFile[(row * maxCols + col)].tileId2 == 20 || levelSquaresFile[(row * maxCols + col)].tileId2 == 21 || levelSquaresFile[(row * maxCols + col)].tileId2 == 22 || levelSquaresFile[(row * maxCols + col)].tileId2 == 23)
			{
				index = 4;
			}
			else if (levelSquaresFile[(row * maxCols + col)].tileId2 == 24)
			{
				index = 5;
			}
			else if (levelSquaresFile[(row * maxCols + col)].tileId2 == 25)
			{
				index = 6;
			}
			else if (levelSquaresFile[(row * maxCols + col)].tileId2 == 26 || levelSquaresFile[(row * maxCols + col)].tileId2 == 27 || levelSquaresFile[(row * maxCols + col)].tileId2 == 28 || levelSquaresFile[(row * maxCols + col)].tileId2 == 29)
			{
				index = 7;
			}
			else if (levelSquaresFile[(row * maxCols + col)].tileId2 == 30 || levelSquaresFile[(row * maxCols + col)].tileId2 == 31 || levelSquaresFile[(row * maxCols + col)].tileId2 == 32 || levelSquaresFile[(row * maxCols + col)].tileId2 == 33)
			{
				index = 8;
			}
            else if (levelSquaresFile[(row * maxCols + col)].tileId2 == 34)
            {
                index = 9;
            }
            else if (levelSquaresFile[(row * maxCols + col)].tileId2 == 35 || levelSquaresFile[(row * maxCols + col)].tileId2 == 36 || levelSquaresFile[(row * maxCols + col)].tileId2 == 37 || levelSquaresFile[(row * maxCols + col)].tileId2 == 38 || levelSquaresFile[(row * maxCols + col)].tileId2 == 39 || levelSquaresFile[(row * maxCols + col)].tileId2 == 40 || levelSquaresFile[(row * maxCols + col)].tileId2 == 41 || levelSquaresFile[(row * maxCols + col)].tileId2 == 42)
            {
                index = 10;
            }
            else if (levelSquaresFile[(row * maxCols + col)].tileId2 > 42 && levelSquaresFile[(row * maxCols + col)].tileId2 < 48)
            {
                // Ids 43 to 47 map to water_bottom_start + 0 to 4.
                index = levelSquaresFile[(row * maxCols + col)].tileId2 - 43 + water_bottom_start;
            }
            else if (levelSquaresFile[(row * maxCols + col)].tileId2 == 48 || levelSquaresFile[(row * maxCols + col)].tileId2 == 49)
            {
                // Ids 48/49 and 50/51 take fixed sprites 16 and 17 instead of continuing the water
                // range.
                index = 16;
            }
            else if (levelSquaresFile[(row * maxCols + col)].tileId2 == 50 || levelSquaresFile[(row * maxCols + col)].tileId2 == 51)
            {
                index = 17;
            }
            else if (levelSquaresFile[(row * maxCols + col)].tileId2 > 51)
            {
                // Ids from 52 on are offset by 45, so 52 gives water_bottom_start + 7. The slots
                // water_bottom_start + 5 and + 6 are never produced by this mapping.
                index = levelSquaresFile[(row * maxCols + col)].tileId2 - 45 + water_bottom_start;
            }
            component.tileBG.sprite = squareSprite2[index];
            // Within each sprite group, the second and later ids reuse the group's sprite with a
            // different transform. A 180 degree turn around Y mirrors it left to right, a 180
            // degree turn around X mirrors it top to bottom, and turns around Z rotate it in the
            // board plane.
            if (levelSquaresFile[(row * maxCols + col)].tileId2 == 13 || levelSquaresFile[(row * maxCols + col)].tileId2 == 17 || levelSquaresFile[(row * maxCols + col)].tileId2 == 39)
            {
                component.tileBG.gameObject.transform.Rotate(new Vector3(0, 180, 0));
            }
            else if (levelSquaresFile[(row * maxCols + col)].tileId2 == 15 || levelSquaresFile[(row * maxCols + col)].tileId2 == 19)
            {
                component.tileBG.gameObject.transform.Rotate(new Vector3(180, 0, 0));
            }
            else if (levelSquaresFile[(row * maxCols + col)].tileId2 == 18 || levelSquaresFile[(row * maxCols + col)].tileId2 == 22 || levelSquaresFile[(row * maxCols + col)].tileId2 == 28 ||
                levelSquaresFile[(row * maxCols + col)].tileId2 == 32 || levelSquaresFile[(row * maxCols + col)].tileId2 == 37)
            {
                component.tileBG.gameObject.transform.Rotate(new Vector3(0, 0, 180));
            }
            else if (levelSquaresFile[(row * maxCols + col)].tileId2 == 21 || levelSquaresFile[(row * maxCols + col)].tileId2 == 27 || levelSquaresFile[(row * maxCols + col)].tileId2 == 31 || levelSquaresFile[(row * maxCols + col)].tileId2 == 36)
            {
                component.tileBG.gameObject.transform.Rotate(new Vector3(0, 0, -90));
            }
            else if (levelSquaresFile[(row * maxCols + col)].tileId2 == 23 || levelSquaresFile[(row * maxCols + col)].tileId2 == 29 || levelSquaresFile[(row * maxCols + col)].tileId2 == 33 || levelSquaresFile[(row * maxCols + col)].tileId2 == 38)
            {
                component.tileBG.gameObject.transform.Rotate(new Vector3(0, 0, 90));
            }
            else if (levelSquaresFile[(row * maxCols + col)].tileId2 == 40)
            {
                component.tileBG.gameObject.transform.Rotate(new Vector3(0, 180, 90));
            }
            else if (levelSquaresFile[(row * maxCols + col)].tileId2 == 41)
            {
                component.tileBG.gameObject.transform.Rotate(new Vector3(0, 180, 180));
            }
            else if (levelSquaresFile[(row * maxCols + col)].tileId2 == 42)
            {
                component.tileBG.gameObject.transform.Rotate(new Vector3(0, 180, -90));
            }
            else if (levelSquaresFile[(row * maxCols + col)].tileId2 == 49)
            {
                component.tileBG.gameObject.transform.Rotate(new Vector3(0, 180, 0));
            }
            else if (levelSquaresFile[(row * maxCols + col)].tileId2 == 51)
            {
                component.tileBG.gameObject.transform.Rotate(new Vector3(0, 180, 0));
            }
            // The background decides the water flag when tileId2 is present, overriding the result
            // from tileId1.
            flag = index >= water_bottom_start;
        }
        // Parenting to GameField comes first, so the next line's position is taken relative to the
        // field. Z is 1 for every square.
        newSquare.transform.SetParent(GameField);
        newSquare.transform.localPosition = new Vector3(firstSquarePosition.x, firstSquarePosition.y, 0) + new Vector3(col * squareWidth, -row * squareHeight, 1f);

        // The square is stored at the same flat index used to read its level data, which keeps the
        // board array and the level data aligned.
        this.squaresArray[row * maxCols + col] = component;
        component.row = row;
        component.col = col;
        // EMPTY is the default. The block branches below may change it to BLOCK or NONE.
        component.type = SquareTypes.EMPTY;
        component.obstacleType = levelSquaresFile[row * this.maxCols + col].obstacle;
        component.woodenboxType = levelSquaresFile[row * this.maxCols + col].woodenbox;
        component.portalID = levelSquaresFile[row * this.maxCols + col].portalID;
        component.isPortalEntry = levelSquaresFile[row * this.maxCols + col].PortalIsEntry;
        component.hasBar1 = levelSquaresFile[row * this.maxCols + col].HasBar1;
        component.hasBar2 = levelSquaresFile[row * this.maxCols + col].HasBar2;
        // Bar objects that the level does not use are destroyed and their references cleared. Code
        // that reads BarObj1 or BarObj2 can then test for null instead of holding a destroyed
        // object.
        if (levelSquaresFile[row * this.maxCols + col].HasBar1)
        {
            component.BarObj1.SetActive(true);
        }
        else
        {
            Destroy(component.BarObj1);
            component.BarObj1 = null;
        }

        if (levelSquaresFile[row * this.maxCols + col].HasBar2)
        {
            component.BarObj2.SetActive(true);
        }
        else
        {
            Destroy(component.BarObj2);
            component.BarObj2 = null;
        }
        // The mask is copied from the level data before the water flag is set through SetFlag.
        component.mask = levelSquaresFile[row * this.maxCols + col].mask;
        if (flag)
        {
            component.SetFlag(SquareMask.WaterTile);
        }
        // Border sprites come in groups of six per borderPalette, starting at borderPalette * 6. A
        // borderId of zero or less removes the border object and sets the reference to null.
        if (levelSquaresFile[(row * maxCols + col)].borderId > 0)
        {
            // Border 7 reuses the first sprite of the group, flipped horizontally, and its local x
            // is negated so the mirrored sprite sits on the opposite side.
            if (levelSquaresFile[(row * maxCols + col)].borderId == 7)
            {
                component.border.sprite = squareBorder[this.borderPalette * 6];
                component.border.flipX = true;
                Vector3 pos = component.border.transform.localPosition;
                component.border.transform.localPosition = new Vector3(-1 * pos.x, pos.y, pos.z);
            }else if (levelSquaresFile[(row * maxCols + col)].borderId == 8)
            {
                // Border 8 does the same with the group's second sprite.
                component.border.sprite = squareBorder[this.borderPalette*6 +1];
                component.border.flipX = true;
                Vector3 pos = component.border.transform.localPosition;
                component.border.transform.localPosition = new Vector3(-1 * pos.x, pos.y, pos.z);
            }
            else
            {
                // Borders 1 to 6 index straight into the group. With palette 2 and borderId 3 this
                // reads squareBorder[14].
                component.border.sprite = squareBorder[(this.borderPalette * 6) + levelSquaresFile[(row * maxCols + col)].borderId - 1];
            }
            component.border.gameObject.SetActive(true);
               
        }
        else
        {
            Destroy(component.border.gameObject);
            component.border = null;
        }
        // A track id replaces the base sprite chosen from tileId1. trackId 1 reads squareTrack[0].
        if (levelSquaresFile[(row * maxCols + col)].trackId > 0)
        {
            newSquare.GetComponent<SpriteRenderer>().sprite = squareTrack[levelSquaresFile[(row * maxCols + col)].trackId - 1];
        }
        // EMPTY cells get obstacles only. NULL cells become type NONE and get no obstacles.
        if (levelSquaresFile[(row * maxCols + col)].block == SquareTypes.EMPTY)
		{
			CreateObstacles(col, row, newSquare, SquareTypes.NONE);
		}
		else if (levelSquaresFile[(row * maxCols + col)].block == SquareTypes.NULL)
        {
			component.type = SquareTypes.NONE;
		}
		else if (levelSquaresFile[(row * maxCols + col)].block == SquareTypes.BLOCK)
		{
			// A single block is placed as a child of the square, slightly in front of it at z
			// -0.01, with sorting order 2.
			GameObject newBlock = Instantiate(blockPrefab, firstSquarePosition + new Vector2(col * squareWidth, -row * squareHeight), Quaternion.identity);
			newBlock.transform.SetParent(newSquare.transform);
			newBlock.transform.localPosition = new Vector3(0, 0, -0.01f);
			component.block.Add(newBlock);
			component.type = SquareTypes.BLOCK;
			newBlock.GetComponent<SpriteRenderer>().sortingOrder = 2;
			CreateObstacles(col, row, newSquare, SquareTypes.NONE);
		}
		else if (levelSquaresFile[(row * maxCols + col)].block == SquareTypes.DOUBLEBLOCK)
		{
			// A double block keeps two block objects in the block list. The first is hidden with
			// order 2, and the second shows the doubleBlock sprite at order 3, so it draws above
			// the first.
			GameObject newBlock = Instantiate(blockPrefab, firstSquarePosition + new Vector2(col * squareWidth, -row * squareHeight), Quaternion.identity);
			newBlock.transform.SetParent(newSquare.transform);
			newBlock.transform.localPosition = new Vector3(0, 0, -0.01f);
			component.block.Add(newBlock);
			newBlock.GetComponent<SpriteRenderer>().sortingOrder = 2;
			newBlock.SetActive(false);
			newBlock = Instantiate(blockPrefab, firstSquarePosition + new Vector2(col * squareWidth, -row * squareHeight), Quaternion.identity);
			newBlock.transform.SetParent(newSquare.transform);
			newBlock.transform.localPosition = new Vector3(0, 0, -0.01f);
			component.block.Add(newBlock);
			component.type = SquareTypes.BLOCK;
			newBlock.GetComponent<SpriteRenderer>().sprite = doubleBlock;
			newBlock.GetComponent<SpriteRenderer>().sortingOrder = 3;
			CreateObstacles(col, row, newSquare, SquareTypes.NONE);
		}
		else if (levelSquaresFile[(row * maxCols + col)].block == SquareTypes.TRACK_UP)
		{
			// A dir of 0 means a straight piece. A dir of 1 or 2 selects a rotated corner piece,
			// and corner is the value stored when the target is WORM.
			int dir = 0;
			int corner = 0;
			// A corner is checked only when this cell does not continue straight, which is the
			// case when it is on the last row or the cell below is not TRACK_UP.
			if (row == maxRows - 1 || levelSquaresFile[(row + 1) * maxCols + col].block != SquareTypes.TRACK_UP)
			{
				if (col > 0 && levelSquaresFile[row * maxCols + col - 1].block == SquareTypes.TRACK_RIGHT)
				{
					dir = 2;
					corner = 1;
				}
				// The right-neighbour check runs after the left one, so when both match, dir 1 and
				// corner 2 win.
				if (col < maxCols - 1 && levelSquaresFile[row * maxCols + col + 1].block == SquareTypes.TRACK_LEFT)
				{
					dir = 1;
					corner = 2;
				}
			}
			// For WORM targets, no track object is made and obstacles are created. The early
			// return also skips the hidden object and portal steps at the end of this method.
			if (target == Target.WORM)
			{
				component.corner = corner;
				CreateObstacles(col, row, newSquare, SquareTypes.NONE);
				return;
			}
			else
			{
				GameObject track = null;
				// For up tracks, a straight piece uses trackPrefabUp. Corner dir 1 uses
				// trackPrefab unrotated, and dir 2 turns it 90 degrees.
				switch (dir)
				{
					case 0:
						track = Instantiate(trackPrefabUp, firstSquarePosition + new Vector2(col * squareWidth, -row * squareHeight), Quaternion.identity);
						break;
					case 1:
						track = Instantiate(trackPrefab, firstSquarePosition + new Vector2(col * squareWidth, -row * squareHeight), Quaternion.identity);
						break;
					case 2:
						track = Instantiate(trackPrefab, firstSquarePosition + new Vector2(col * squareWidth, -row * squareHeight), Quaternion.identity);
						track.transform.Rotate(new Vector3(0, 0, 90));
						break;
				}
				track.transform.SetParent(newSquare.transform);
				track.transform.localPosition = new Vector3(0, 0, -0.01f);
				// Sorting order 0 puts the track below blocks, which use orders 2 and 3. Track
				// squares for non-WORM targets never call CreateObstacles.
				track.GetComponent<SpriteRenderer>().sortingOrder = 0;
                SetFlag(SquareMask.Track);
				component.obj_track = track.GetComponent<SpriteRenderer>();
			}
		}
		else if (levelSquaresFile[(row * maxCols + col)].block == SquareTypes.TRACK_DOWN)
		{
			int dir = 0;
			int corner = 0;
			// This mirrors the up case but looks at the cell above, and treats row 0 as the end of
			// the track. The corner piece turns 270 degrees for dir 1 and 180 degrees for dir 2.
			if (row == 0 || levelSquaresFile[(row - 1) * maxCols + col].block != SquareTypes.TRACK_DOWN)
			{
				if (col > 0 && levelSquaresFile[row * maxCols + col - 1].block == SquareTypes.TRACK_RIGHT)
				{
					dir = 2;
					corner = 1;
				}
				if (col < maxCols - 1 && levelSquaresFile[row * maxCols + col + 1].block == SquareTypes.TRACK_LEFT)
				{
					dir = 1;
					corner = 2;
				}
			}
			if (target == Target.WORM)
			{
				component.corner = corner;
				CreateObstacles(col, row, newSquare, SquareTypes.NONE);
				return;
			}
			else
			{
				GameObject track = null;
				switch (dir)
				{
					case 0:
						track = Instantiate(trackPrefabUp, firstSquarePosition + new Vector2(col * squareWidth, -row * squareHeight), Quaternion.identity);
						break;
					case 1:
						track = Instantiate(trackPrefab, firstSquarePosition + new Vector2(col * squareWidth, -row * squareHeight), Quaternion.identity);
						track.transform.Rotate(new Vector3(0, 0, 270));
						break;
					case 2:
						track = Instantiate(trackPrefab, firstSquarePosition + new Vector2(col * squareWidth, -row * squareHeight), Quaternion.identity);
						track.transform.Rotate(new Vector3(0, 0, 180));
						break;
				}
				track.transform.SetParent(newSquare.transform);
				track.transform.localPosition = new Vector3(0, 0, -0.01f);
				track.GetComponent<SpriteRenderer>().sortingOrder = 0;
                SetFlag(SquareMask.Track);
                component.obj_track = track.GetComponent<SpriteRenderer>();
			}
		}
		else if (levelSquaresFile[(row * maxCols + col)].block == SquareTypes.TRACK_LEFT)
		{
			int dir = 0;
			int corner = 0;
			// Horizontal tracks look at the cells above and below for the corner instead. For left
			// tracks, corner is 1 in both cases, and the piece turns 180 degrees for dir 1 and 90
			// degrees for dir 2.
			if (col == maxCols - 1 || levelSquaresFile[row * maxCols + col + 1].block != SquareTypes.TRACK_LEFT)
			{
				if (row > 0 && levelSquaresFile[(row - 1) * maxCols + col].block == SquareTypes.TRACK_DOWN)
				{
					dir = 2;
					corner = 1;
				}
				if (row < maxRows - 1 && levelSquaresFile[(row + 1) * maxCols + col].block == SquareTypes.TRACK_UP)
				{
					dir = 1;
					corner = 1;
				}
			}
			if (target == Target.WORM)
			{
				component.corner = corner;
				CreateObstacles(col, row, newSquare, SquareTypes.NONE);
				return;
			}
			else
			{
				GameObject track = null;
				switch (dir)
				{
					case 0:
						track = Instantiate(trackPrefabLeft, firstSquarePosition + new Vector2(col * squareWidth, -row * squareHeight), Quaternion.identity);
						break;
					case 1:
						track = Instantiate(trackPrefab, firstSquarePosition + new Vector2(col * squareWidth, -row * squareHeight), Quaternion.identity);
						track.transform.Rotate(new Vector3(0, 0, 180));
						break;
					case 2:
						track = Instantiate(trackPrefab, firstSquarePosition + new Vector2(col * squareWidth, -row * squareHeight), Quaternion.identity);
						track.transform.Rotate(new Vector3(0, 0, 90));
						break;
				}
				track.transform.SetParent(newSquare.transform);
				track.transform.localPosition = new Vector3(0, 0, -0.01f);
				track.GetComponent<SpriteRenderer>().sortingOrder = 0;
                SetFlag(SquareMask.Track);
                component.obj_track = track.GetComponent<SpriteRenderer>();
			}
		}
		else if (levelSquaresFile[(row * maxCols + col)].block == SquareTypes.TRACK_RIGHT)
		{
			int dir = 0;
			int corner = 0;
			// Right tracks use the cell to the left as the continuation and set corner to 2 in
			// both cases. The piece turns 270 degrees for dir 1 and is unrotated for dir 2.
			if (col == 0 || levelSquaresFile[row * maxCols + col - 1].block != SquareTypes.TRACK_RIGHT)
			{
				if (row > 0 && levelSquaresFile[(row - 1) * maxCols + col].block == SquareTypes.TRACK_DOWN)
				{
					dir = 2;
					corner = 2;
				}
				if (row < maxRows - 1 && levelSquaresFile[(row + 1) * maxCols + col].block == SquareTypes.TRACK_UP)
				{
					dir = 1;
					corner = 2;
				}
			}
			if (target == Target.WORM)
			{
				component.corner = corner;
				CreateObstacles(col, row, newSquare, SquareTypes.NONE);
				return;
			}
			else
			{
				GameObject track = null;
				switch (dir)
				{
					case 0:
						track = Instantiate(trackPrefabLeft, firstSquarePosition + new Vector2(col * squareWidth, -row * squareHeight), Quaternion.identity);
						break;
					case 1:
						track = Instantiate(trackPrefab, firstSquarePosition + new Vector2(col * squareWidth, -row * squareHeight), Quaternion.identity);
						track.transform.Rotate(new Vector3(0, 0, 270));
						break;
					case 2:
						track = Instantiate(trackPrefab, firstSquarePosition + new Vector2(col * squareWidth, -row * squareHeight), Quaternion.identity);
						break;
				}
				track.transform.SetParent(newSquare.transform);
				track.transform.localPosition = new Vector3(0, 0, -0.01f);
				track.GetComponent<SpriteRenderer>().sortingOrder = 0;
                SetFlag(SquareMask.Track);
                component.obj_track = track.GetComponent<SpriteRenderer>();
			}
		}
		// hideObjType is 1-based and zero means none. The value is passed on unchanged to
		// CreateHiddenObject.
		if (levelSquaresFile[(row * maxCols + col)].hideObjType > 0)
		{
			CreateHiddenObject(col, row, (int)levelSquaresFile[(row * maxCols + col)].hideObjType);
		}
		// Portals on vertical track cells use the Portal prefab, and portals on horizontal track
		// cells use PortalTrack. Cells without track get a particle effect instead, created in the
		// else branches below.
		if (levelSquaresFile[(row * maxCols + col)].portalID > 0)
		{
			GameObject newPortal = null;
			if (levelSquaresFile[(row * maxCols + col)].block == SquareTypes.TRACK_UP)
			{
                newPortal = Instantiate(Resources.Load("Prefabs/Portal")) as GameObject;
				newPortal.transform.SetParent(newSquare.transform);
            }
			else if (levelSquaresFile[(row * maxCols + col)].block == SquareTypes.TRACK_DOWN)
			{
                newPortal = Instantiate(Resources.Load("Prefabs/Portal")) as GameObject;
				newPortal.transform.SetParent(newSquare.transform);
            }
			else if (levelSquaresFile[(row * maxCols + col)].block == SquareTypes.TRACK_LEFT)
			{
                newPortal = Instantiate(Resources.Load("Prefabs/PortalTrack")) as GameObject;
				newPortal.transform.SetParent(newSquare.transform);
            }
			else if (levelSquaresFile[(row * maxCols + col)].block == SquareTypes.TRACK_RIGHT)
			{
                newPortal = Instantiate(Resources.Load("Prefabs/PortalTrack")) as GameObject;
				newPortal.transform.SetParent(newSquare.transform);
            }
            // Entry and exit markers on the same track direction use opposite offsets. For
            // example, an up-track entry sits at y 1.5 while an up-track exit sits at the origin.
            // The first child is turned 180 degrees on up and left tracks.
            if (levelSquaresFile[(row * maxCols + col)].PortalIsEntry)
            {
                if (levelSquaresFile[(row * maxCols + col)].block == SquareTypes.TRACK_UP)
                {
                    newPortal.transform.localPosition = new Vector3(0,1.5f,0);
                    newPortal.transform.GetChild(0).Rotate(new Vector3(0, 0, 180));
                }
                else if (levelSquaresFile[(row * maxCols + col)].block == SquareTypes.TRACK_DOWN)
                {
                    newPortal.transform.localPosition = new Vector3(0, 0, 0);
                }
                else if (levelSquaresFile[(row * maxCols + col)].block == SquareTypes.TRACK_LEFT)
                {
                    newPortal.transform.localPosition = new Vector3(0,0 , 0);
                    newPortal.transform.GetChild(0).Rotate(new Vector3(0, 0, 180));
                }
                else if (levelSquaresFile[(row * maxCols + col)].block == SquareTypes.TRACK_RIGHT)
                {
                    newPortal.transform.localPosition = new Vector3(1.5f,0,0);
                }
                else
                {
                    // When there is no track, the entry marker is a PORTAL_ENTRY particle effect
                    // on the square, placed 0.6 below its centre.
                    newPortal = Utility.CreateParticleEffect(ParticleDefine.PORTAL_ENTRY, component.transform, false);
                    newPortal.transform.localPosition = new Vector3(0,-0.6f, 0);
                }
            }
            else
            {
                if (levelSquaresFile[(row * maxCols + col)].block == SquareTypes.TRACK_UP)
                {
                    newPortal.transform.localPosition = new Vector3(0, 0, 0);
                    newPortal.transform.GetChild(0).Rotate(new Vector3(0, 0, 180));
                }
                else if (levelSquaresFile[(row * maxCols + col)].block == SquareTypes.TRACK_DOWN)
                {
                    newPortal.transform.localPosition = new Vector3(0, 1.5f, 0);
                }
                else if (levelSquaresFile[(row * maxCols + col)].block == SquareTypes.TRACK_LEFT)
                {
                    newPortal.transform.localPosition = new Vector3(1.5f,0,0);
                    newPortal.transform.GetChild(0).Rotate(new Vector3(0, 0, 180));
                }
                else if (levelSquaresFile[(row * maxCols + col)].block == SquareTypes.TRACK_RIGHT)
                {
                    newPortal.transform.localPosition = new Vector3(0, 0, 0);
                }
                else
                {
                    // The exit effect is placed 0.6 above the centre, the mirror of the entry.
                    newPortal = Utility.CreateParticleEffect(ParticleDefine.PORTAL_EXIT, component.transform, false);
                    newPortal.transform.localPosition = new Vector3(0,0.6f, 0);
                }
            }
			// obj_portal holds whichever object was created, either a portal prefab or a particle
			// effect.
			component.obj_portal = newPortal;
		}
	}

	/// <summary>
	/// Spawns hidden object number type, counting from 1, at the cell's world position. type 1 uses
	/// hiddenObjectPrefab[0].
	/// </summary>
	private void CreateHiddenObject(int col, int row, int type)
	{
		GameObject hiddenObject = Instantiate(hiddenObjectPrefab[type - 1], firstSquarePosition + new Vector2(col * squareWidth, -row * squareHeight), Quaternion.identity);
        // The object is parented to GameField, not to the square. Because SetParent keeps the
        // world position by default, it stays where Instantiate put it.
        hiddenObject.transform.SetParent(GameField);
		hiddenObject.GetComponent<HiddenObject>().SetCurrentType(type, row, col);
		// The object is told its type and cell and then added to hiddenObjsList, so every hidden
		// object created here can be found through that list.
		hiddenObjsList.Add(hiddenObject.GetComponent<HiddenObject>());
	}
}
