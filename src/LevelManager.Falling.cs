/*
 * Runs the board settle after a move as one coroutine, FallingDown: it repeatedly destroys the
 * combines found by combineManager, waits for destruction effects, simulates the drop on
 * virtualItem indices, then moves real items and spawns new ones along the same walk, and waits
 * for falling to end, looping until no match remains. Afterwards it drains butterflies, track
 * shifts and worm moves, each followed by a nested FallingDown(true), then waits on rainbow
 * counters before the outer call finishes the turn with win or lose checks, combo reward, round
 * callback and tutorial steps. isfallingdown and AnyMatch are shared with the rest of the class;
 * the other methods are lookups and board effects this flow uses.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Scripts.cloud.protocol;
using UnityEngine;
using System.Linq;
using Diadiem.Telcos;

#pragma warning disable
public partial class LevelManager : MonoBehaviour
{
	#region Private Functions
	
	/// <summary>
	/// skipTrack is true only for the nested calls this method makes: they do not stop the combine
	/// check, skip the track loop and skip the end-of-turn block, so only the outer call finishes a
	/// turn. Each nested call clears isfallingdown as it ends, which is why the caller sets it back
	/// to true after each one.
	/// </summary>
	private IEnumerator FallingDown(bool skipTrack)
	{
		isfallingdown = true;
		AI.THIS.allowShowTip = false;
		AnyMatch = false;
		if (!skipTrack)
		{
			StopWaitCheckCombines();
		}
		AI.THIS.StopCheckPossibleCombines();
		// dropDelay is cleared on every square; the spawn pass below staggers each new item by
		// (dropDelay-1)*0.15 seconds, so a value of 3 starts it 0.3 s late.
		for (int t = 0; t < maxCols; t++)
		{
			for (int j = 0; j < maxRows; j++)
			{
				GetSquare(t, j).dropDelay = 0;
			}
		}
		while (true)
		{
			// AnyMatch is cleared on each pass; when it turns true while this coroutine waits, the
			// waits below break and the loop starts over with a fresh combine search.
			AnyMatch = false;
			yield return new WaitForFixedUpdate ();
			combinedItems.Clear();
			combinedItems = combineManager.GetCombine();
			foreach (var combine in combinedItems)
			{
				if(continueIndex>0)
				{
					AudioManager.Instance.PlayWavByName (SoundDefine.Continue +Mathf.Clamp(continueIndex,1,8),false);
				}
				else
				{
					AudioManager.Instance.PlayWavByName(SoundDefine.Remove,false);
				}
				// Pet power starts from the third chained combine onward (continueIndex above 2),
				// never during pre-win animations, flying from the combine's second item.
				if(HasFlag(ItemMask.PET_RAINBOWFLY) && gameStatus!=GameState.PreWinAnimations && continueIndex>2)
				{
					StartPowerFly(combine[1].transform,ProxyManager.petProxy.FindEquipped().skillValue);
				}
				foreach (var item in combine)
				{
					// Pauses 0.1 s before each ordinary item so a run breaks one piece at a time;
					// NONE, BUTTERFLY and BATTERY items go without a pause.
					if(item.currentType!=ItemsTypes.NONE && item.currentType!=ItemsTypes.BUTTERFLY && item.currentType!=ItemsTypes.BATTERY)
					{
						yield return new WaitForSeconds (0.1f);    
					}
					item.DestroyItem (false,true);   
				}  
				// One step per combine, so the next combine's sound and the pet check see a longer
				// chain.
				continueIndex++;
			}
			// A dragged item that is about to change type gets 0.5 s before falling starts; the
			// reference is then dropped so later passes skip this wait.
			if(lastDraggedItem!=null)
			{
				if(lastDraggedItem.NextType!=ItemsTypes.NONE)
				{
					yield return new WaitForSeconds (0.5f);
				}                    
				lastDraggedItem = null;
			}
			// Waits until every destruction effect has ended, leaving early when a new match is
			// flagged.
			while (!IsAllDestoyFinished ())
			{
				if(AnyMatch)
				{
					break;
				}
				yield return new WaitForFixedUpdate ();
			}

			comboExplosion = 0;
			if (AnyMatch)
			{
				continue;
			}
			
			//重置棋盤狀態
			yield return new WaitForFixedUpdate ();
			//掉落計算 上至下 左至右
			Square sq;
			// Resets the drop simulation: a square holding an item gets its own SquareIndex, an
			// empty playable square gets -1, and an absent or obstacle-covered square gets -99;
			// only values of 0 or more are moved by the simulation.
			for (int c = 0; c < maxCols; c++)
			{
				for (int r = maxRows - 1; r >= 0; r--)
				{
					sq = GetSquare (c, r);
					if (sq != null)
					{
						if (!sq.IsNone() && !sq.IsHaveDestroybleObstacle())
						{
							if (sq.item != null)
							{
								sq.virtualItem = sq.SquareIndex;
							}
							else
							{
								sq.virtualItem = -1;
							}

						}
						else
						{
							sq.virtualItem = -99;
						}
					}
				}
			}
			
			// Simulation pass over virtualItem, column by column from the left, rows in increasing
			// index. getEmpty records that the current square released an item or was refilled;
			// the row then does not advance, so the same square is examined again, and isright
			// flips for that next look, alternating left and right diagonal drops.
			bool getEmpty = false;
			bool isright = true;
			int _row = 0;
			int _col = 0;
			while(_col<maxCols)
			{
				while(_row<maxRows)
				{
					sq = LevelManager.Instance.GetSquare(_col,_row);
					if(getEmpty)
					{
						isright = !isright;
					}
					getEmpty = false;
                    
					if(sq!=null && !sq.IsNone() && !sq.IsHaveDestroybleObstacle())
					{
						if(sq.virtualItem>=0)
						{
							var _sq = sq;
							var _tempsq = sq.GetNearEmptySquaresDrop (isright);
							// Chains the simulated item downward: to the empty neighbour
							// GetNearEmptySquaresDrop picks, then to the square below that,
							// jumping through a transport entry when its linked square is free and
							// can drop, repeating until no empty neighbour is left.
							while (_tempsq!=null)
							{
								_tempsq.virtualItem = _sq.virtualItem;
								_sq.virtualItem =-1;
								
								
								_sq = _tempsq.GetSquareBottomDrop ();
								if(_sq!=null)
								{
									if(_sq.IsTransportEntry() && _sq.link_to.virtualAvaliable () && _sq.link_to.CanDrop())
									{
										_sq = _sq.link_to;
									}
									
									if(_sq != _tempsq)
									{
										_sq.virtualItem = _tempsq.virtualItem;
										_tempsq.virtualItem  = -1;
									}
									
									_tempsq = _sq.GetNearEmptySquaresDrop (isright);
									
								}
								getEmpty = true;
							}
							
							// After this square released its item: a spawner refills itself;
							// otherwise the scan jumps to the nearest square above that can drop,
							// or, for a portal exit whose entry lies in an earlier column,
							// restarts at that column from row 0. Failing both, it steps back one
							// row, also past Through squares above, and one column clamped at 0,
							// so items that can now slide diagonally into the gap are found.
							if(getEmpty )
							{
								if(sq.HasFlag(SquareMask.CanDrop))
								{
									//If yes, instantiate a gem randomly
									sq.virtualItem =sq.SquareIndex;
								}
								else if(sq.AnyUpSquareCanDrop()!=null)
								{
									_row = sq.AnyUpSquareCanDrop().row;
								}
								else if(sq.IsTransportExit())
								{
									var go = Instance.GetPotralEntry(sq.portalID);
									if(go.col<_col)
									{
										_col = go.col;
										_row = 0;
									}
								}
								else
								{
									// Example: a gap at column 3, row 5 with no source above moves
									// the scan to column 2, row 4.
									if(_row>0)
									{
										_row--;
										//传送带
										while (sq.realUp.HasFlag(SquareMask.Through))
										{
											_row--;
											sq = sq.realUp;
										}
									}
									_col--;
					                if(_col<0)
					                {
						                _col = 0;
					                }
								}
							}
						}
						else if(sq.HasFlag(SquareMask.CanDrop))
						{
							//If yes, instantiate a gem randomly
							sq.virtualItem =sq.SquareIndex;
							getEmpty = true;
						}
					}

					if(!getEmpty)
					{
						_row++;
					}

				}
				_col++;
				_row = 0;
				
			}
            
			
			// Real pass: the same walk as the simulation, but real items get paths through
			// AddSquarePath, transport entries register the transfer, and spawners create items
			// with GenItem instead of writing indices.
			getEmpty = false;
			isright = true;
			_row = 0;
			_col = 0;
			while(_col<maxCols)
			{
				while(_row<maxRows)
				{
					sq = LevelManager.Instance.GetSquare(_col,_row);
					if(getEmpty)
					{
						isright = !isright;
					}
					getEmpty = false;
                    
					if(sq!=null && !sq.IsNone() && !sq.IsHaveDestroybleObstacle())
					{
						if(sq.item!=null)
						{
							var _item = sq.item;
							while(_item.GetNearEmptySquares(isright))
							{
								var _sq = _item.square.GetSquareBottom();
								if(_sq!=null)
								{					
									// Tests the linked square's actual item here, where the
									// simulation used virtualAvaliable.
									if(_sq.IsTransportEntry() && _sq.link_to.item==null && _sq.link_to.CanDrop())
									{
										_sq= _sq.link_to;
										_sq.AddTransfer(_item);
									}
									
									if(_sq!=_item.square)
									{
										_item.CheckNeedToFall(_sq);
										_item.AddSquarePath(_sq, false, 0, false);
									}
								}
								
								getEmpty = true;
							}
							if(getEmpty )
							{
								if(sq.HasFlag(SquareMask.CanDrop))
								{
									//If yes, instantiate a gem randomly
									var _i = sq.GenItem (true);
									_i.AddSquarePath (sq,false,(sq.dropDelay-1)*0.15f);
									
								}
								else if(sq.AnyUpItemCanDrop()!=null)
								{
									_row = sq.AnyUpItemCanDrop().row;
								}
								else if(sq.IsTransportExit())
								{
									var go = Instance.GetPotralEntry(sq.portalID);
									if(go.col<_col)
									{
										_col = go.col;
										_row = 0;
									}
								}
								else
								{
									if(_row>0)
									{
										_row--;
										//传送带
										while (sq.realUp.HasFlag(SquareMask.Through))
										{
											_row--;
											sq = sq.realUp;
										}
									}
									_col--;
									if(_col<0)
									{
										_col = 0;
									}
								}
							}
						}
						else if(sq.HasFlag(SquareMask.CanDrop))
						{
							//If yes, instantiate a gem randomly
							var _i = sq.GenItem (true);
							_i.AddSquarePath (sq,false,(sq.dropDelay-1)*0.15f);

							getEmpty = true;
						}
					}
                    
					if(!getEmpty)
					{
						_row++;
					}
				}
				_col++;
				_row = 0;
			}            
			yield return new WaitForFixedUpdate ();
			yield return StartCoroutine(RegenMatches(true));
			//check multifalling
			for(int r=maxRows-1;r>=0;r--)
			{
				for(int c=0;c<maxCols;c++)
				{
					sq = GetSquare (c, r);
					if (sq != null)
					{
						if(!sq.IsNone() && !sq.IsHaveDestroybleObstacle())
						{
							if(sq.item!=null)
							{
								sq.item.FallingMultiSquare();
							}
						}
					}
				}
			}
			//判斷是否全部下落結束
			while (!IsAllItemsFallDown () && !AnyMatch)
			{            
				yield return new WaitForFixedUpdate ();
			}

			// The settle loop ends only when no match was flagged and GetMatches finds none on the
			// settled board.
			if(!AnyMatch && GetMatches (FindSeparating.NONE).Count<=0)
			{
				break;
			}
		}
        
		// Whether any butterfly existed is taken before waiting, because the list is cleared below
		// and this value later decides both a nested settle and, on worm levels, the worm index
		// step.
		bool checkButterfly = flyMgr.butterflies.Count > 0;
		while (flyMgr.butterflyCount>0)
		{
			yield return new WaitForFixedUpdate ();
		}
		if (checkButterfly)
		{
			// Works on a copy after clearing the manager's list, so changes to that list during
			// ReleaseFly do not affect this loop; Battery flies are destroyed, others released.
			List<Fly> allbutterflies = new List<Fly> (flyMgr.butterflies);
			flyMgr.butterflies.Clear();
			for (int i = 0; i < allbutterflies.Count; i++)
			{
				
				if(allbutterflies[i] is Battery)
				{
					GameObject.Destroy(allbutterflies[i].gameObject);
				}
				else
				{
					allbutterflies[i].ReleaseFly();
				}
				
			}
			allbutterflies.Clear();
			allbutterflies = null;
		}

		while (flyMgr.butterflyCount>0)
		{
			yield return new WaitForFixedUpdate ();
		}
		if (checkButterfly)
		{
			yield return StartCoroutine(FallingDown(true));
			isfallingdown = true;
		}
		// Outer call only: each TrackMove shifts track items one square and lowers trackMoveCount,
		// followed by a nested settle and a 0.5 s pause.
		while(trackMoveCount>0 && !skipTrack)
		{
			TrackMove();
			yield return StartCoroutine(FallingDown(true));
			isfallingdown = true;
			yield return new WaitForSeconds (0.5f);
		}

		bool updatecar = false;
		// Worm phase: while any worm can run, waits for rainbow effects, then moves each worm that
		// CanMove one square along the track direction stored for its current square, 0.1 s
		// between rounds. updatecar records whether any worm moved, which triggers one more nested
		// settle afterward.
		while(HasCarCanRun())
		{
			while (rainbowEffectCount > 0)
			{
				yield return 1;
			}
			for (int c = 0; c < worm.Count; c++)
			{
				var curWorm = worm [c];
				if(!curWorm.CanMove ())
				{
					continue;
				}
				updatecar = true;
				Item caritem = curWorm.GetComponent<Item>();
				int row = caritem.square.row;
				int col = caritem.square.col;
				Square target = null;
				if (levelSquaresFile [row*maxCols+col].block == SquareTypes.TRACK_UP)
				{
					target = GetSquare (col, row - 1);
				}
				else if (levelSquaresFile [row*maxCols+col].block == SquareTypes.TRACK_DOWN)
				{
					target = GetSquare (col, row + 1);							
				}
				else if (levelSquaresFile [row*maxCols+col].block == SquareTypes.TRACK_LEFT)
				{
					target = GetSquare (col - 1, row);							
				}
				else if (levelSquaresFile [row*maxCols+col].block == SquareTypes.TRACK_RIGHT)
				{
					target = GetSquare (col + 1, row);							
				}
				if (target == null)
				{
				  continue;
				}
				// On corner squares the worm's skeleton is mirrored.
				if(caritem.square.HasFlag(SquareMask.IsCorner))
				{
					curWorm.controller.mAnimation.Skeleton.FlipX = !curWorm.controller.mAnimation.Skeleton.FlipX;
				}
				// Runs when the move completes: a battery is marked for worm destruction unless
				// the worm's battery is full, a rainbow bomb fires at one random item, a
				// WormTarget removes the worm, lowers TargetCars and updates the target bar, and
				// any other item is destroyed. Apart from the target case the worm then falls into
				// the square, which is marked UnDropable; the item's square as seen at callback
				// time has that flag removed first.
				curWorm.MoveTo(target, () =>
				    {
					    caritem.square.RemoveFlag (SquareMask.UnDropable);
					    if (target.item != null)
					    {
						    if(target.item.currentType==ItemsTypes.BATTERY && !curWorm.HasFullBattery())
						    {
							    target.item.SetFlag(ItemMask.WORM_DESTROY);
						    }
						    if (target.item.currentType == ItemsTypes.RAINBOWBOMB)
						    {
							    var list = GetRandomItems (1);
							    if (list != null && list.Count > 0)
							    {
								    target.item.CheckChocoBomb (target.item, list [0],true);
							    }
							    caritem.CheckNeedToFall(target);
							    target.SetFlag (SquareMask.UnDropable);
						    }
						    else if (target.item.currentType == ItemsTypes.WormTarget)
						    {
							    curWorm.needDestroy = true;
							    worm.Remove (curWorm);
							    caritem.DestroyItem (true, false);
							    curWorm.moveCount = 0;
							    curWorm.TargetDistance = 0;
							    TargetCars--;						    
							    GameManager.GetSingleton().SendNotification ("UIGameBar_SetTarget",new TargetVO(Target.WORM,0));
							    target.item.DestroyAll ();
							    target.RemoveFlag (SquareMask.UnDropable);
						    }
						    else
						    {
							    target.item.DestroyAll ();
							    caritem.CheckNeedToFall(target);
							    target.SetFlag (SquareMask.UnDropable);
						    }
					    }
					    else
					    {
						    caritem.CheckNeedToFall(target);
						    target.SetFlag (SquareMask.UnDropable);
					    }

				    });
			}
			yield return new WaitForSeconds (0.1f);
		}
		if (updatecar)
		{
			yield return StartCoroutine(FallingDown(true));
			isfallingdown = true;
		}
		yield return new WaitForFixedUpdate ();
		// Waits for rainbows still travelling to the gauge; at 100 energy the game bar is told to
		// generate a rainbow, and the coroutine waits until energy drops below 100 and no rainbow
		// is running (RainbowGenerate lowers rainbowRunCount).
		while (rainbowGatherCount > 0)
		{
			yield return new WaitForFixedUpdate ();
		}
		if (RainbowEnergy >= 100)
		{
			GameManager.GetSingleton().SendNotification ("UIGameBar_GenerateRaibow");
		}
		while(RainbowEnergy>=100 || rainbowRunCount>0)
		{
			yield return new WaitForFixedUpdate ();
		}
		// End of turn, reached only by the outer call once all track moves are done: dragging is
		// unblocked and, while playing, the turn's results are applied.
		if (trackMoveCount == 0 && !skipTrack)
		{
			DragBlocked =false;
			
			if (gameStatus == GameState.Playing)
			{
				// A combo reward turns one random item, chosen outside RainbowNotFly squares, into
				// a PACKAGE.
				if(CheckComboElimation())
				{
					 var list = GetRandomItems (1, SquareMask.RainbowNotFly);
					if (list != null && list.Count > 0)
					{
						var tmpItem = list [0];
						tmpItem.NextType = ItemsTypes.PACKAGE;
						tmpItem.ChangeType ();
					}
				}
				// While hidden objects are still flying (ingredientFly above 0), the win or lose
				// check is deferred by setting INGREDIENT_FLY instead.
				if(ingredientFly<=0)
				{
					Instance.CheckWinLose ();
				}
				else
				{
					SetFlag (ItemMask.INGREDIENT_FLY);
				}

				// Worm levels check win or lose once no worm is left; otherwise CurWormIndex
				// advances only when butterflies were handled in this settle.
				if (this.target == Target.WORM)
				{
					if (worm.Count <= 0)
					{
						Instance.CheckWinLose ();
					}
					else
					{
						if(checkButterfly)
						{
							CurWormIndex++;
						}
					}
				}
				GameManager.GetSingleton ().SendNotification ("UIGameBar_ComboGet", continueIndex);
				ClearBombGenerated ();
				StartWaitCheckCombines ();
				// roundOver fires after every turn except on time-limited levels that carry the
				// TIMECHANGE flag.
				if (limitType != LIMIT.TIME || !HasFlag(SquareMask.TIMECHANGE))
				{
					if (roundOver != null)
						roundOver ();
				}
			}
            
			//强制引导
			if (ProxyManager.guideDataProxy.GuideAvaliable)
			{
				// Tutorial steps are tried in a fixed order and only the first unpassed one is
				// started; the Worm step is checked on its own after that chain.
				if (!ProxyManager.guideDataProxy.IsGuideTypePassed (GuideType.BasicElimation, GuideStep.Step1))
				{
					GuideChecker.GuideStepChecker (GuideType.BasicElimation, GuideStep.Step1);
				}
				else if (!ProxyManager.guideDataProxy.IsGuideTypePassed (GuideType.BasicBomb, GuideStep.Step1))
				{
					GuideChecker.GuideStepChecker (GuideType.BasicBomb, GuideStep.Step1);
				}
				else if (!ProxyManager.guideDataProxy.IsGuideTypePassed (GuideType.BasicBomb, GuideStep.Step2))
				{
					GuideChecker.GuideStepChecker (GuideType.BasicBomb, GuideStep.Step2);
				}
				else if (!ProxyManager.guideDataProxy.IsGuideTypePassed (GuideType.BasicElimation, GuideStep.Step2))
				{
					// While the second basic-elimination step is still pending, dragging stays
					// blocked.
					DragBlocked = true;
				}
				else if (ProxyManager.guideDataProxy.CheckExtraCondition (GuideType.BattleMagic))
				{
					if (!ProxyManager.guideDataProxy.IsGuideTypePassed (GuideType.BattleMagic, GuideStep.Step3))
					{
						GuideChecker.GuideStepChecker (GuideType.BattleMagic, GuideStep.Step3);
					}
					else if (!ProxyManager.guideDataProxy.IsGuideTypePassed (GuideType.BattleMagic, GuideStep.Step4))
					{
						GuideChecker.GuideStepChecker (GuideType.BattleMagic, GuideStep.Step4);
					}
				}
				else if (ProxyManager.guideDataProxy.IsExecuteGuideInfo (GuideType.BattleStatus, GuideStep.Step0))
				{
					ProxyManager.guideDataProxy.GotoNext ();
				}
				else if (ProxyManager.guideDataProxy.IsExecuteGuideInfo (GuideType.BattleClay, GuideStep.Step0))
				{
					ProxyManager.guideDataProxy.GotoNext ();
				}
				else if (ProxyManager.guideDataProxy.CheckExtraCondition (GuideType.DoubleRainbow))
				{
					GuideChecker.GuideStepChecker (GuideType.DoubleRainbow, GuideStep.Step1);
				}
				if (!ProxyManager.guideDataProxy.IsGuideTypePassed (GuideType.Worm, GuideStep.Step1))
				{
					GuideChecker.GuideStepChecker (GuideType.Worm, GuideStep.Step1);
				}
			}
			
		}
		isfallingdown = false;
	}

	/// <summary>
	/// Starts the possible-combine check and ends at once.
	/// </summary>
	private IEnumerator WaitForCheckPossibleCombine()
	{
		AI.THIS.StartCheckPossibleCombines(false, true);
		yield break;
	}
	
	#endregion
	

	
	#region Public Functions

	//获取目标格子根据ID
	public Square GetPotralExit(int id)
	{
		// First non-entry square carrying this portal ID, found by a linear scan; null when there
		// is none.
		for (int i = 0; i < squaresArray.Length; i++)
		{
			if (squaresArray[i].portalID == id && !squaresArray[i].isPortalEntry)
			{
				return squaresArray[i];
			}
		}

		return null;
	}
	//获取目标格子根据ID
	public Square GetPotralEntry(int id)
	{
		// First entry square carrying this portal ID; null when there is none.
		for (int i = 0; i < squaresArray.Length; i++)
		{
			if (squaresArray[i].portalID == id && squaresArray[i].isPortalEntry)
			{
				return squaresArray[i];
			}
		}
		
		return null;
	}
	
	//彩虹过来减少计数
	public void RainbowReach()
	{
		// Balances rainbowGatherCount, which FallingDown waits on before reading RainbowEnergy.
		rainbowGatherCount--;
	}
	//彩虹开始移动计数
	public void RainbowGenerate()
	{
		// Lowers rainbowRunCount; once it reaches 0 or less the rainbow fly sound stops.
		rainbowRunCount--;
		if(rainbowRunCount <= 0)
		{
			AudioManager.Instance.StopWavByName(SoundDefine.GetRainbowFly,false);
		}
	}

	private int SortButterfly(Square a, Square b)
	{
		// Descending by DestroySortValue, so higher values come first.
		return b.DestroySortValue - a.DestroySortValue;
	}

	public List<Square> GetRandomButterfly(int count, int color)
	{
		// Candidates are empty SOLIDBLOCK box squares not yet targeted, plus the squares of active
		// items that CanButterflyDestroy for this colour. count is capped at the number of active
		// items; with fewer candidates than count, all candidates come back unsorted. Otherwise
		// the highest DestroySortValue squares are taken: with values 5, 9, 2, 7 and count 3 the
		// result is 9, 7, 5.
		List<Square> candidates = new List<Square>();
		List<Square> result = new List<Square>();
		for (int i = 0; i < squaresArray.Length; i++)
		{
			if (squaresArray[i].woodenboxType == SquareTypes.SOLIDBLOCK && squaresArray[i].item == null && !squaresArray[i].HasFlag(SquareMask.ButterflyTarget))
			{
				candidates.Add(squaresArray[i]);
			}
		}
		if (activeitems.Count < count)
		{
			count = activeitems.Count;
		}
		foreach (var item in activeitems)
		{
			if (item.CanButterflyDestroy(color))
			{
				candidates.Add(item.square);
			}
		}
		if (candidates.Count < count)
		{
			return candidates;
		}
		candidates.Sort(SortButterfly);
		while (result.Count < count)
		{
			var square = candidates[0];
			if (result.IndexOf(square) < 0)
			{
				result.Add(square);
				candidates.Remove(square);
			}
		}
		return result;
	}
	
	public void ResetTrackMove()
	{
		// Track shifts per turn: none on levels without tracks or on worm levels, otherwise 2 when
		// Track_Double is set, else 1.
		if (!HasFlag(SquareMask.Track) || Instance.target == Target.WORM)
		{
			trackMoveCount = 0;
		}
		else
		{
			trackMoveCount = HasFlag(SquareMask.Track_Double)?2:1;
		}
	}
	
	//Track移动
	public void TrackMove()
	{
		// Moves every item on a track square one step along the square's direction, or to the
		// matching portal exit from a portal-entry track square; the range test relies on the
		// TRACK_ values lying between TRACK_RIGHT and TRACK_UP. The three passes stay apart: start
		// the animations, record each item and point it at its destination, then write items into
		// their destinations. Writing only after every item is recorded keeps an item moved into a
		// later-scanned square from being moved twice.
		AudioManager.Instance.PlayWavByName(SoundDefine.Track_move,false);
		Square sq;
		for (int r = 0; r < maxRows; r++)
		{
			for (int c = 0; c < maxCols; c++)
			{
				sq = GetSquare (c, r);
				if (sq.item != null &&
				    levelSquaresFile [r * maxCols + c].block >= SquareTypes.TRACK_RIGHT
				    && levelSquaresFile [r * maxCols + c].block <= SquareTypes.TRACK_UP)
				{
					if (levelSquaresFile [r * maxCols + c].portalID > 0 && levelSquaresFile[r * maxCols + c].PortalIsEntry)
					{
						var fortarget = GetPotralExit (levelSquaresFile [r * maxCols + c].portalID);
						sq.item.MoveFromPortalTrack (fortarget, levelSquaresFile [r * maxCols + c].block, levelSquaresFile[fortarget.row*maxCols+fortarget.col].block);
					}
					else if (levelSquaresFile [r * maxCols + c].block == SquareTypes.TRACK_UP)
					{
						sq.item.MoveFromTrack (GetSquare (c, r - 1));
					}
					else if (levelSquaresFile [r * maxCols + c].block == SquareTypes.TRACK_DOWN)
					{
						sq.item.MoveFromTrack (GetSquare (c, r + 1));							
					}
					else if (levelSquaresFile [r * maxCols + c].block == SquareTypes.TRACK_LEFT)
					{
						sq.item.MoveFromTrack (GetSquare (c - 1, r));							
					}
					else if (levelSquaresFile [r * maxCols + c].block == SquareTypes.TRACK_RIGHT)
					{
						sq.item.MoveFromTrack (GetSquare (c + 1, r));							
					}
				}
			}
		}
		
		// tItem snapshots track items by board index before any destination square is overwritten.
		Item[] tItem = new Item[maxRows * maxCols];
		for (int r = 0; r < maxRows; r++)
		{
			for (int c = 0; c < maxCols; c++)
			{
				sq = GetSquare (c, r);
				
				// to find the targets
				if (levelSquaresFile [r * maxCols + c].block >= SquareTypes.TRACK_RIGHT
				    && levelSquaresFile [r * maxCols + c].block <= SquareTypes.TRACK_UP)
				{
					tItem [r * maxCols + c] = sq.item;
					if (sq.item != null)
					{
						if (levelSquaresFile [r * maxCols + c].portalID > 0 && levelSquaresFile [r * maxCols + c].PortalIsEntry)
						{
							// 如果跳跃到传送带入口
							sq.item.square = GetPotralExit (levelSquaresFile [r * maxCols + c].portalID);
						}
						else if (levelSquaresFile [r * maxCols + c].block == SquareTypes.TRACK_UP)
						{
							sq.item.square = GetSquare (c, r - 1);
						}
						else if (levelSquaresFile [r * maxCols + c].block == SquareTypes.TRACK_DOWN)
						{
							sq.item.square = GetSquare (c, r + 1);							
						}
						else if (levelSquaresFile [r * maxCols + c].block == SquareTypes.TRACK_LEFT)
						{
							sq.item.square = GetSquare (c - 1, r);							
						}
						else if (levelSquaresFile [r * maxCols + c].block == SquareTypes.TRACK_RIGHT)
						{
							sq.item.square = GetSquare (c + 1, r);							
						}
					}
				}
			}
		}
		
		// set the targets
		for (int r = 0; r < maxRows; r++)
			for (int c = 0; c < maxCols; c++)
			{
				if (levelSquaresFile [r * maxCols + c].block >= SquareTypes.TRACK_RIGHT
				    && levelSquaresFile [r * maxCols + c].block <= SquareTypes.TRACK_UP)
				{
					if (levelSquaresFile [r * maxCols + c].portalID > 0 && levelSquaresFile [r * maxCols + c].PortalIsEntry)
					{
						GetPotralExit (levelSquaresFile [r * maxCols + c].portalID).item = tItem [r * maxCols + c];
					}
					else if(levelSquaresFile [r * maxCols + c].block == SquareTypes.TRACK_UP)
					{
						GetSquare (c, r - 1).item = tItem [r * maxCols + c];                        
					}
					else if (levelSquaresFile [r * maxCols + c].block == SquareTypes.TRACK_DOWN)
					{
						GetSquare (c, r + 1).item = tItem [r * maxCols + c];                        
					}
					else if (levelSquaresFile [r * maxCols + c].block == SquareTypes.TRACK_LEFT)
					{
						GetSquare (c - 1, r).item = tItem [r * maxCols + c];
					}
					else if (levelSquaresFile [r * maxCols + c].block == SquareTypes.TRACK_RIGHT)
					{
						GetSquare (c + 1, r).item = tItem [r * maxCols + c];                        
					}
				}
			}
	
		// One shift used; FallingDown keeps calling TrackMove while this stays above 0.
		trackMoveCount--;
	}
	/// <summary>
	/// DESTROY_ALL_DRAG stays set for the whole clear and is removed when DestroyScreen ends.
	/// </summary>
	public void DestroyDoubleBomb(Square sq)
	{
		//提示用
		SetFlag(ItemMask.DESTROY_ALL_DRAG);
		StartCoroutine(DestroyScreen(sq));
	}

	/// <summary>
	/// Clears the board in diamond rings around sq: the centre first, then every square at
	/// Manhattan distance 1, 2 and so on, with doublerainbow_interval between rings. Example:
	/// around (3,3), ring 1 is (3,2), (2,3), (4,3), (3,4). The loop stops after a ring holding no
	/// board square, then looks for new matches.
	/// </summary>
	IEnumerator DestroyScreen(Square sq)
	{
		int centercol = sq.col;
		int centerrow = sq.row;
		int range = 1;
		var isget = true;
		Square square = null;
		var distance = 0;
		//中间一格
		sq.DestoryThisItem("", false, true, null);
		while (isget)
		{
			isget = false;
			for (int i = 0; i < maxCols; i++)
			{
				// Squares outside the ring's bounding box are skipped before the distance test.
				if (i < centercol - range || i > centercol + range)
				{
					continue;
				}
				for (int j = 0; j < maxRows; j++)
				{
					if (j < centerrow - range || j > centerrow + range)
					{
						continue;
					}
					distance = Math.Abs(i - centercol) + Math.Abs(j - centerrow);
					if (distance == range)
					{
						square = GetSquare(i, j);
						if (square != null)
						{
							square.DestoryThisItem("", false, true, sq);
							isget = true;
						}
						else
						{
							continue;
						}
					}
				}
			}
			range++;
			yield return new WaitForSeconds(Instance.doublerainbow_interval);
		}
		FindMatches(false);
		RemoveFlag(ItemMask.DESTROY_ALL_DRAG);
	}

	/// <summary>
	/// Sweeps columns from col rightward, 0.3 s apart. Of this and the backward sweep, FindMatches
	/// runs here only when this sweep covers strictly more columns: with 9 columns and col 2 it
	/// covers 7 and 2 &lt;= 6 holds, while the backward sweep covers 2.
	/// </summary>
	IEnumerator DestroyDoubleBombCor(int col)
	{
		for (int i = col; i < maxCols; i++)
		{
			for (int j = 0; j < maxRows; j++)
			{
				Square square = GetSquare(i, j);
				if (square != null)
				{
					square.DestoryThisItem("", false,false,null);
				}
			}
			yield return new WaitForSeconds(0.3f);
		}
		if (col <= (maxCols - col - 1))
		{
			FindMatches(false);
		}
	}

	/// <summary>
	/// Sweeps columns col-1 down to 0; runs FindMatches when col &gt; maxCols-col-1, the case where
	/// this sweep covers at least as many columns as the forward one.
	/// </summary>
	IEnumerator DestroyDoubleBombCorBack(int col)
	{
		for (int i = col - 1; i >= 0; i--)
		{
			for (int j = 0; j < maxRows; j++)
			{
				Square square = GetSquare(i, j);
				if (square != null)
				{
					square.DestoryThisItem("", false,false,null);
				}
            
			}
			yield return new WaitForSeconds(0.3f);
		}
		if (col > (maxCols - col - 1))
		{
			FindMatches(false);
		}
	}
	
	/// <summary>
	/// With the third argument false, out-of-range coordinates return null. When it is true they
	/// are clamped to the nearest edge, so (-1, 10) on a 9 by 9 board returns column 0, row 8.
	/// </summary>
	public Square GetSquare(int col, int row, bool safe = false)
	{
		if (!safe)
		{
			if (row >= maxRows || col >= maxCols || col < 0 || row < 0)
			{
				return null;
			}
			return squaresArray [row * maxCols + col];
		}
		row = Mathf.Clamp (row, 0, maxRows-1);
		col = Mathf.Clamp (col, 0, maxCols-1);
		return squaresArray [row * maxCols + col];
	}
	
	#endregion

	#region Getter Functions
	/// <summary>
	/// False while a rainbow effect runs or any active item is null, waiting as a bomb, still
	/// playing its destroy animation (ingredients excepted) or not yet appeared. The running-car
	/// test sits inside the loop, so with no active items the result is true whatever the cars do.
	/// </summary>
	private  bool IsAllDestoyFinished()
	{
		if (rainbowEffectCount > 0)
		{
			return false;
		}
	
		
		foreach(var item in activeitems)
		{
			if(item==null)
			{
				return false;
			}
			if(item.bombWait)
			{
				return false;
			}
			if(item.destroying && !item.animationFinished && item.currentType!=ItemsTypes.INGREDIENT)
			{
				return false;
			}
			
			if(!item.appeared)
			{
				return false;
			}
			if(HasCarRunning())
			{
				return false;
			}
		}
		return true;
	}
	
	/// <summary>
	/// True when no active item is null or falling, multi-square falls included.
	/// </summary>
	private  bool IsAllItemsFallDown()
	{
		foreach (var item in activeitems)
		{
			if (item == null)
			{
				return false;
			}
			if (item.falling || item.multifalling)
			{
				return false;
			}
		}
		return true;
	}

	
	//获取行
	
	public List<Item> GetRow(int row)
	{
		// Row items left to right; the clamped lookup turns an out-of-range row into the nearest
		// edge row, and empty squares add null entries.
		List<Item> list = new List<Item>();
		for (int c = 0; c < maxCols; c++)
		{
			list.Add(GetSquare (c, row,true).item);
		}
		return list;
	}
	
	//获取列
	public List<Item> GetColumn(int col)
	{
		// Column items by row index, with the same clamping and null entries as GetRow.
		List<Item> list = new List<Item>();
		for (int r = 0; r < maxRows; r++)
		{
			list.Add(GetSquare (col, r,true).item);
		}
		return list;
	}

	//获取列中障碍物
	public List<Square> GetColumnSquaresObstacles(int col)
	{
		// Squares of the column holding a destroyable obstacle, in row order.
		List<Square> list = new List<Square>();
		for (int r = 0; r < maxRows; r++)
		{
			if (GetSquare (col, r, true).IsHaveDestroybleObstacle())
			{
				list.Add(GetSquare (col, r,true));
			}
		}
		return list;
	}
	
	//获取行中障碍物
	public List<Square> GetRowSquaresObstacles(int row)
	{
		List<Square> list = new List<Square>();
		for (int c = 0; c < maxCols; c++)
		{
			if (GetSquare (c, row, true).IsHaveDestroybleObstacle())
			{
				list.Add(GetSquare (c, row,true));
			}
		}
		return list;
	}
	//获取一个正在跳动的物件
	public Item GetJumpItem(Item except)
	{
		// First active item other than except whose animator, on layer 0, is in the
		// Base.package_idle state; null when none is.
		for (int i = 0; i < activeitems.Count; i++)
		{
			if (activeitems[i] != null && activeitems[i] != except)
			{
				if (activeitems [i].anim.GetCurrentAnimatorStateInfo (0).IsName ("Base.package_idle"))
				{
					return activeitems [i];
				}
			}
		}
		return null;
	}
	
	public void CheckHiddenObject()
	{
		// Reveals each hidden object whose footprint no longer has a BLOCK square. hideObjType is
		// then cleared so the same anchor is not counted again, TargetHiddenObjs drops by one and
		// ingredientFly rises, which makes FallingDown defer its win or lose check.
		for (int r = 0; r < maxRows; r++)
		{
			for (int c = 0; c < maxCols; c++)
			{
				int unlock = levelSquaresFile[r * maxCols + c].hideObjType;
				if (unlock > 0 && CheckClearBlock(r, c, unlock))
				{
					for (int i = 0; i < hiddenObjsList.Count; i++)
					{
						if (hiddenObjsList[i].Row == r && hiddenObjsList[i].Col == c)
						{
							hiddenObjsList[i].FindObject();
							hiddenObjsList.RemoveAt(i);
							break;
						}
					}
					TargetHiddenObjs--;
					levelSquaresFile[r * maxCols + c].hideObjType = 0;
					ingredientFly++;
				}
			}
		}
	}

	public void GotoHiddenReminder()
	{
		// Switches to the CheckHidden state only while hidden objects remain.
		if (hiddenObjsList.Count > 0)
		{
			gameStatus = GameState.CheckHidden;
		}
	}
	
	
	/// <summary>
	/// type selects the footprint anchored at (col,row), width by height: 1 is 1x2, 2 is 2x1, 3 is
	/// 2x4, 4 is 4x2, 5 is 3x6, 6 is 6x3. It counts as clear when no covered square is BLOCK;
	/// clamped lookups make cells past the edge re-test edge squares, and other types count as
	/// clear.
	/// </summary>
	private  bool CheckClearBlock(int row, int col, int type)
	{
		switch (type)
		{
			case 1:
			{
				if (GetSquare(col, row, true).type == SquareTypes.BLOCK 
				    || GetSquare(col, row + 1, true).type == SquareTypes.BLOCK)
				{
					return false;
				}
				break;
			}

			case 2:
			{
				if (GetSquare(col, row, true).type == SquareTypes.BLOCK 
				    || GetSquare(col + 1, row, true).type == SquareTypes.BLOCK)
				{
					return false;
				}
				break;
			}
			case 3:
			{
				for (int i = row; i < row + 4; i++)
				{
					for (int j = col; j < col + 2; j++)
					{
						if (GetSquare(j, i, true).type == SquareTypes.BLOCK)
						{
							return false;
						}
					}
				}
				break;
			}
			case 4:
			{
				for (int i = row; i < row + 2 ; i++)
				{
					for (int j = col; j < col + 4; j++)
					{
						if (GetSquare(j, i, true).type == SquareTypes.BLOCK)
						{
							return false;
						}
					}
				}
				break;
			}
			case 5:
			{
				for (int i = row; i < row + 6; i++)
				{
					for (int j = col; j < col + 3; j++)
					{
						if (GetSquare(j, i, true).type == SquareTypes.BLOCK)
						{
							return false;
						}
					}
				}
				break;
			}
			case 6:
			{
				for (int i = row; i < row + 3; i++)
				{
					for (int j = col; j < col + 6; j++)
					{
						if (GetSquare(j, i, true).type == SquareTypes.BLOCK)
						{
							return false;
						}
					}
				}
				break;
			}
		}
		return true;
	}
	public List<Square> GetCanDropBottomRow()
	{
		// For each column whose CanDropCupCol entry is set, the lowest square that is not None;
		// other columns add nothing.
		var list = new List<Square>();
		for (int c = 0; c < maxCols; c++)
		{
			for (int r = maxRows - 1; r >= 0; r--)
			{
				var square = GetSquare(c, r,true);
				if (!square.IsNone() && CanDropCupCol[c])
				{
					list.Add(square);
					break;
				}
			}
		}

		return list;
	}
	#endregion
}
