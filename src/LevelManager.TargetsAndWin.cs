/*
 * Sets up a match-three level's goals, tracks progress toward them, plays the fly-to-bar effects
 * and decides between pre-fail and win. PrepareGame resets state, loads the level and tallies the
 * block, ice, hidden, gem and car goals from levelSquaresFile. CheckCollectedTarget and
 * StartAnimateIngredient count down the two collect slots and hand sprites to StartItemFly.
 * CheckWinLose reads all these counters to set gameStatus. PreWinAnimationsCor then waits on
 * rainbowRunCount, rainbowGatherCount and leftEffectCount, which the fly methods here only
 * increment, turns the remaining limit into package items and detonates them before setting Win.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public partial class LevelManager : MonoBehaviour
{
	void PrepareGame()
	{

		// Per-run counters are zeroed here so that a second run of PrepareGame starts from a clean
		// state.
		rainbowEffectCount = 0;
		leftEffectCount = 0;
		finishedSquareCount = 0;

		// Both goal slots start empty with a count of zero, so a slot the level does not fill
		// takes no part in collection checks.
		collectItems[0] = CollectItems.None;
		collectItems [1] = CollectItems.None;
		ingrTarget[0] = Ingredients.None;
		ingrTarget[1] = Ingredients.None;
		ingrCountTarget [0] = 0;
		ingrCountTarget [1] = 0;

		for(int i = 0; i < CanDropCupCol.Length; ++i)
		{
			CanDropCupCol[i] = true;
		}

		ScreenMaxDropItems = 2;
		TargetBlocks = 0;
		TargetIces = 0;
		TargetGems = 0;
		TargetHiddenObjs = 0;
		TargetCars = 0;
		hiddenObjsList.Clear();

		EnableMap(false);
		
		// The field is moved to the origin before firstSquarePosition is read, so the square
		// layout is based at the origin.
		GameField.transform.position = Vector3.zero;

		firstSquarePosition = GameField.transform.position;

		// Flat grid indexed as row * maxCols + col, the same layout the tally loop uses for
		// levelSquaresFile.
		squaresArray = new Square[maxCols * maxRows];

		LoadLevel();

		// The prefab path is "Prefabs/BattleBg/Background0" followed by bgId, so bgId 3 loads
		// Background03. It is parented to bgCanvas and reset to zero position and unit scale.
		GameObject background = Instantiate(Resources.Load("Prefabs/BattleBg/Background0" + bgId)) as GameObject;
		background.transform.SetParent(bgCanvas);
		background.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
		background.transform.localScale = Vector3.one;

		for (int row = 0; row < maxRows; row++)
		{
			for (int col = 0; col < maxCols; col++)
			{
				// Plain and double blocks each add exactly one, and only when the level has a
				// BLOCKS goal.
				if (HasTarget(Target.BLOCKS) && levelSquaresFile[row * maxCols + col].block == SquareTypes.BLOCK)
				{
					TargetBlocks ++;
				}
				else if (HasTarget(Target.BLOCKS) && levelSquaresFile[row * maxCols + col].block == SquareTypes.DOUBLEBLOCK)
				{
					TargetBlocks ++;
				}
		
				// Ice is counted only on squares that hold a block, and it is counted whether or
				// not ICE is a goal. The hidden, gem and car counts below likewise ignore
				// HasTarget.
				if(levelSquaresFile[row * maxCols + col].block != SquareTypes.NONE)
				{
					if (levelSquaresFile[row * maxCols + col].obstacle == SquareTypes.ICE_BLOCK1 || 
						levelSquaresFile[row * maxCols + col].obstacle == SquareTypes.ICE_BLOCK2)
					{
						TargetIces++;
					}
				}

				if (levelSquaresFile[row * maxCols + col].hideObjType > 0)
				{
					TargetHiddenObjs ++;
				}

				if(levelSquaresFile[row * maxCols + col].type == 25 ||
					levelSquaresFile[row * maxCols + col].type == 26)
				{
					TargetGems ++;
				}

				if(levelSquaresFile[row * maxCols + col].type == 39)
				{
					TargetCars ++;
				}
			}
		}

		// The *val fields keep the starting totals apart from the Target* fields that the win
		// check reads.
		targetBlocksval = TargetBlocks;
		targetIcesval = TargetIces;
		targetHiddenObjsval = TargetHiddenObjs;
		targetGemsval = TargetGems;
		targetCarsval = TargetCars;
		ProxyManager.activityProxy.battleCollect = 0;
        // On a restart the game bar is not opened again; only a fresh start opens it.
        if (levelRestart)
        {
        }
        else
        {
            UIPanelManager.Instance.OpenUI("UIGameBar");
        }
		
		AudioManager.Instance.ChangeBgMusic(BGMusicType.BGMusicType_Battle);

		// The list is created on first use and emptied on every later run.
		if (rainbowTail == null)
		{
			rainbowTail = new List<ITweenPosition>();
		}

		rainbowTail.Clear();

		PoolManager.Instance.PreStartGame();
	}

	/// <summary>
	/// Each of the two slots that still has a count above zero is matched against the item's type.
	/// Several branches can match, and each match calls StartAnimateIngredient once for that slot.
	/// </summary>
	public void CheckCollectedTarget (GameObject _item) {

		for (int i = 0; i < 2; i++)
		{
			if (ingrCountTarget[i] > 0)
			{
				if (_item.GetComponent<Item>() != null)
				{
					if (_item.GetComponent<Item>().currentType == ItemsTypes.NONE)
					{
						// CollectItems values are one above item colours, so an item of colour 2
						// matches a slot whose value is 3.
						if (_item.GetComponent<Item>().color == (int)collectItems[i] - 1)
						{
							StartAnimateIngredient(_item.GetComponent<Item>().items[_item.GetComponent<Item>().color], i, _item.transform, true, Target.COLLECT);
						}
					}
					else if(_item.GetComponent<Item>().currentType == ItemsTypes.NUT)
					{
						if (collectItems[i] == CollectItems.nut)
						{
							// Nuts pass bFly false, so the count drops and the bar is told at
							// once, with no flying sprite.
							StartAnimateIngredient(_item.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite, i, _item.transform, false, Target.COLLECT);
						}
					}
					else if(_item.GetComponent<Item>().currentType == ItemsTypes.INGREDIENT)
					{
						// Ingredients count only for the slot that GetTargetIndex returns for
						// INGREDIENT.
						if (GetTargetIndex(Target.INGREDIENT) == i)
						{
							AudioManager.Instance.PlayWavByName(SoundDefine.CupDrop);
							StartAnimateIngredient(_item.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite, i, _item.transform.GetChild(0).transform, true, Target.INGREDIENT);
						}
					}
					else if((int)_item.GetComponent<Item>().currentType >= 1 && (int)_item.GetComponent<Item>().currentType <= 4)
					{
						if (collectItems[i] == CollectItems.bomb)
						{
							// Item types 1 to 4 all feed a bomb slot. The null sprite makes
							// StartItemFly do nothing, so only the counter changes.
							StartAnimateIngredient(null, i, null, true, Target.COLLECT);
						}
					}

					// This check stands outside the chain above and runs whatever that chain
					// matched.
					if (_item.GetComponent<Item>().currentType == ItemsTypes.BUTTERFLY && (int)collectItems[i] > 8)
					{
						StartAnimateIngredient(_item.GetComponent<Item>().items[_item.GetComponent<Item>().color], i, _item.transform, true, Target.COLLECT);
					}
				}
			}
		}
	}

	public void StartRaibowFly(Item target = null)
	{
		float scale = CameraAdapter.mUIScale;

		// target is dereferenced at once, so callers must pass an item despite the null default.
		Vector3 viewPoint = Camera.main.WorldToScreenPoint(target.transform.position);

		UIGameBar uiGame = UIPanelManager.Instance.GetUI("UIGameBar") as UIGameBar;
		GameObject fly = GameObject.Instantiate(uiGame.rainbowFly) as GameObject;
		fly.transform.parent = uiGame.transform;
		// Screen point to UI local position: offset from screen centre times mUIScale. With a 1080
		// px wide screen, x 540 maps to 0.
		fly.transform.localPosition = new Vector3((viewPoint.x - Screen.width * 0.5f) * scale, (viewPoint.y - Screen.height * 0.5f) * scale, 0);
		fly.transform.localScale = Vector3.one * 150;

		ITweenPosition tween = fly.GetComponent<ITweenPosition>();
		tween.completeEvent = "OnRainbowMoveEnd";
		// The item's position becomes the tween goal, then the fly jumps to the rainbow sprite, so
		// it travels from the rainbow toward the item.
		tween.targetPosition = fly.transform.position;
		
		fly.transform.position = uiGame.sp_rainbow.cachedTransform.position;
		fly.SetActive(true);
		
		TweenEvent te = fly.GetComponent<TweenEvent>();
		te.objParam = target;
		te.effect = (GameObject)Utility.CreateParticleEffect(ParticleDefine.LIMIT_TAIL, fly.transform);
		te.effect.transform.localScale = UnityEngine.Vector3.one / 112f;
		
		// PreWinAnimationsCor waits until this counter is back to zero.
		rainbowRunCount ++;
		AudioManager.Instance.PlayWavByName(SoundDefine.GetRainbowFly);
	}

	public void StartPowerFly(Transform start = null, int val = 0)
	{
		// While the guide runs and BattleRainbow step 0 is not passed, nothing flies and
		// rainbowGatherCount stays unchanged.
		if (ProxyManager.guideDataProxy.GuideAvaliable)
		{
			if (ProxyManager.guideDataProxy.IsGuideTypePassed(GuideType.BattleRainbow, GuideStep.Step0) == false)
			{
				return;
			}
		}

		float scale = CameraAdapter.mUIScale;
		
		Vector3 viewPoint = Camera.main.WorldToScreenPoint(start.position);
		
		UIGameBar uiGame = UIPanelManager.Instance.GetUI("UIGameBar") as UIGameBar;
		// Pooled fly object; its sprite is cleared because the pool may hand back one used by
		// StartItemFly.
		GameObject fly = PoolManager.Instance.GetGameObjFromPool(uiGame.itemFly);
		fly.GetComponent<SpriteRenderer>().sprite = null;
		fly.transform.parent = uiGame.transform;
		fly.transform.localPosition = new Vector3((viewPoint.x - Screen.width * 0.5f) * scale, (viewPoint.y - Screen.height * 0.5f) * scale, 0);
		fly.transform.localScale = Vector3.one;

		ITweenScale ts = fly.GetComponent<ITweenScale>();
		ts.ProcessTweenWork();

		ITweenPosition tween = fly.GetComponent<ITweenPosition>();
		tween.completeEvent = "OnPowerMoveEnd";
		// Flies from the item toward the rainbow sprite, with val carried in te.param.
		tween.targetPosition = uiGame.sp_rainbow.cachedTransform.position;

		TweenEvent te = fly.GetComponent<TweenEvent>();
		te.param = val;
		te.effect = (GameObject)Utility.CreateParticleEffect(ParticleDefine.GOLD_FOLLOW, fly.transform);
		te.effect.GetComponent<UIParticles>().parentWiget = uiGame.sp_rainbow;
		
		fly.SetActive(true);
		
		rainbowGatherCount ++;
	}

	public void StartLeftLimitFly(Item target)
	{
		float scale = CameraAdapter.mUIScale;
		
		Vector3 viewPoint = Camera.main.WorldToScreenPoint(target.transform.position);
		
		UIGameBar uiGame = UIPanelManager.Instance.GetUI("UIGameBar") as UIGameBar;
		// The effect is created under lb_round and then reparented to the bar. The same position
		// swap as in StartRaibowFly makes it travel from lb_round to the item in 0.4 s.
		GameObject effect = Utility.CreateParticleEffect(ParticleDefine.LIMIT_TAIL, uiGame.lb_round.transform);
		effect.GetComponent<UIParticles>().parentWiget = uiGame.lb_coin;
		effect.transform.parent = uiGame.transform;
		effect.transform.localPosition = new Vector3((viewPoint.x - Screen.width * 0.5f) * scale, (viewPoint.y - Screen.height * 0.5f) * scale, 0);
		
		// New ITweenPosition and TweenEvent components are added to the fresh effect and
		// configured here.
		ITweenPosition tween = effect.AddComponent<ITweenPosition>();
		tween.completeEvent = "OnLeftTransfer";
		tween.targetPosition = effect.transform.position;
		tween.transform.position = uiGame.lb_round.transform.position;
		tween.time = 0.4F;
		tween.easeType = iTween.EaseType.easeOutSine;
		tween.ProcessTweenWork();

		TweenEvent te = effect.AddComponent<TweenEvent>();
		te.effect = effect;
		te.objParam = target;

		GameObject effect2 = Utility.CreateParticleEffect(ParticleDefine.LIMITFLY_SOURCE, uiGame.lb_round.cachedTransform);
		effect2.GetComponent<UIParticles>().parentWiget = uiGame.lb_round;

		// PreWinAnimationsCor waits on this counter after each batch of leftover-limit items.
		leftEffectCount ++;
	}

	public void StartItemFly(Sprite item, int i, Transform start = null, TargetVO _vo = null)
	{
		// A null sprite skips everything, including the ingredientFly count.
		if (item != null) {
			ingredientFly++;
			float scale = CameraAdapter.mUIScale;
			
			Vector3 viewPoint = Camera.main.WorldToScreenPoint(start.position);
			
			UIGameBar uiGame = UIPanelManager.Instance.GetUI ("UIGameBar") as UIGameBar;
			GameObject fly = PoolManager.Instance.GetGameObjFromPool (uiGame.itemFly);
			fly.GetComponent<SpriteRenderer> ().sprite = item;
			fly.transform.parent = uiGame.transform;
			fly.transform.localPosition = new Vector3 ((viewPoint.x - Screen.width * 0.5f) * scale, (viewPoint.y - Screen.height * 0.5f) * scale, 0);
			fly.transform.localScale = Vector3.one * 112;
			
			ITweenScale ts = fly.GetComponent<ITweenScale> ();
			ts.ProcessTweenWork ();
			
			ITweenPosition tween = fly.GetComponent<ITweenPosition> ();
			tween.completeEvent = "OnItemMoveEnd";
			// Slot 0 flies to TargetObj1, and any higher slot goes to TargetObj2.
			tween.targetPosition = i > 0 ? uiGame.TargetObj2[0].transform.position : uiGame.TargetObj1[0].transform.position;
			
			TweenEvent te = fly.GetComponent<TweenEvent> ();
			te.vo = _vo;

			// Only ingredient and hidden goals get a trail. Its 1/112 scale cancels the fly's
			// scale of 112.
			if (_vo != null)
			{
				if (_vo.target == Target.INGREDIENT)
				{
					te.effect = (GameObject)Utility.CreateParticleEffect(ParticleDefine.SHANZHU_TAIL, fly.transform);
					te.effect.GetComponent<UIParticles> ().parentWiget = uiGame.lb_coin;
					te.effect.transform.localScale = UnityEngine.Vector3.one / 112f;
				}
				else if (_vo.target == Target.HIDDEN)
				{
					te.effect = (GameObject)Utility.CreateParticleEffect(ParticleDefine.GOLD_FOLLOW, fly.transform);
					te.effect.GetComponent<UIParticles> ().parentWiget = uiGame.lb_coin;
					te.effect.transform.localScale = UnityEngine.Vector3.one / 112f;
				}
			}
			
			fly.SetActive (true);
		}
	}

	void StartAnimateIngredient(Sprite item, int i, Transform start = null, bool bFly = true, Target t = Target.COLLECT)
	{
		// The count drops only from 1 or more, so it never goes below zero.
		if (ingrCountTarget[i] >= 1)
		{
			// In cottage 3 with the guide active, the last unit stays at 1 until BattleRainbow
			// step 2 is passed. battleCollect still rises in that case.
			if (ProxyManager.guideDataProxy.GuideAvaliable && ProxyManager.cottageProxy.Current == 3)
			{
				if (ingrCountTarget[i] == 1 && !ProxyManager.guideDataProxy.IsGuideTypePassed(GuideType.BattleRainbow, GuideStep.Step2))
				{
					
				}
				else
				{
					ingrCountTarget[i]--;
				}
			}
			else
			{
				ingrCountTarget[i]--;
			}
			ProxyManager.activityProxy.battleCollect++;
			GameManager.GetSingleton().SendNotification("UIGameBar_Collect_Change");

			// Items that do not fly report to the bar at once; flying items send their TargetVO
			// through StartItemFly instead.
			if (!bFly)
			{
				GameManager.GetSingleton().SendNotification("UIGameBar_SetTarget", new TargetVO(t, i));
			}
		}
		
		// The fly still starts when the count was already zero.
		if (bFly)
		{
			StartItemFly(item, i, start, new TargetVO(t, i));
		}
	}

	public void CheckWinLose()
	{
		// Out of limit with any goal left leads to PreFailed and no win check. Blocks, ice, gems,
		// hidden objects and cars are checked through HasTarget, which can match either slot.
		if (Limit <= 0)
		{
			bool act = false;
			Limit = 0;

			if (Instance.HasTarget(Target.BLOCKS) && Instance.TargetBlocks > 0)
			{
				act = true;
			}
			else if ((Instance.target == Target.COLLECT && Instance.ingrCountTarget[0] > 0)
			         || (Instance.target2 == Target.COLLECT && Instance.ingrCountTarget[1] > 0))
			{
				act = true;
			}
			else if ((Instance.target == Target.INGREDIENT && Instance.ingrCountTarget[0] > 0)
			         || (Instance.target2 == Target.INGREDIENT && Instance.ingrCountTarget[1] > 0))
			{
				act = true;
			}
			else if (Instance.HasTarget(Target.ICE) && Instance.TargetIces > 0)
			{
				act = true;
			}
			else if (Instance.HasTarget(Target.GEM) && Instance.TargetGems > 0)
			{
				act = true;
			}
			else if (Instance.HasTarget(Target.HIDDEN) && Instance.TargetHiddenObjs > 0)
			{
				act = true;
			}
			else if (Instance.HasTarget(Target.WORM) && Instance.TargetCars > 0)
			{
				act = true;
			}

			if (act) 
			{
				gameStatus = GameState.PreFailed;
				return;
			}
		}

		// Only the primary target is checked here. A primary target outside these cases leaves
		// done false, so the level cannot win.
		bool done = false; // for multiple targets
		
		if (Instance.target == Target.BLOCKS && Instance.TargetBlocks <= 0)
		{
			done = true;
		} 
		else if (Instance.target == Target.COLLECT && Instance.ingrCountTarget[0] <= 0)
		{
			done = true;
		}
		else if (Instance.target == Target.INGREDIENT && Instance.ingrCountTarget[0] <= 0)
		{
			done = true;
		} 
		else if (Instance.target == Target.ICE && Instance.TargetIces <= 0)
		{
			done = true;
		}
		else if (Instance.target == Target.GEM && Instance.TargetGems <= 0)
		{
			done = true;
		} 
		else if (Instance.target == Target.HIDDEN && Instance.TargetHiddenObjs <= 0)
		{
			done = true;
		}
		else if (Instance.target == Target.WORM && Instance.TargetCars <= 0)
		{
			done = true;
		} 
		
		bool done2 = false; // for multiple targets
		
		// An empty second target counts as met.
		if (Instance.target2 == Target.NONE)
		{
			done2 = true;
		} 
		else if (Instance.target2 == Target.BLOCKS && Instance.TargetBlocks <= 0)
		{
			done2 = true;
		} 
		else if (Instance.target2 == Target.COLLECT && Instance.ingrCountTarget[1] <= 0)
		{
			done2 = true;
		}
		else if (Instance.target2 == Target.INGREDIENT && Instance.ingrCountTarget[1] <= 0)
		{
			done2 = true;
		} 
		else if (Instance.target2 == Target.ICE && Instance.TargetIces <= 0)
		{
			done2 = true;
		}
		else if (Instance.target2 == Target.GEM && Instance.TargetGems <= 0)
		{
			done2 = true;
		} 
		else if (Instance.target2 == Target.HIDDEN && Instance.TargetHiddenObjs <= 0)
		{
			done2 = true;
		}
		else if (Instance.target2 == Target.WORM && Instance.TargetCars <= 0)
		{
			done2 = true;
		} 
		
		// Both must hold. With Limit 0 and TargetBlocks 0 on a blocks-only level, the fail branch
		// is skipped and this line is reached.
		if (done && done2)
		{
			gameStatus = GameState.PreWinAnimations;
		}
	}

  	public void OnReachConfirm()
 	{
 		// Releases the one-second poll in PreWinAnimationsCor.
 		completeReward = true;
 	}

	IEnumerator PreWinAnimationsCor()
	{
		ProxyManager.petProxy.EndPetSkill();

		// Waits until rainbow flies have landed and RainbowEnergy is below 100.
		while(rainbowRunCount > 0 || rainbowGatherCount > 0 || RainbowEnergy >= 100)
		{
			yield return 1;
		}

		//Coin
		LevelWinCoins += 150;
		GameManager.GetSingleton().SendNotification("LevelCoinChange", 150);

		// Cottage 1 wins right after the coin bonus, with no leftover-limit phase.
		if (ProxyManager.cottageProxy.Current == 1)
		{
			gameStatus = GameState.Win;
			completeReward = false;
			yield break;
		}

		int retlevel = 0;
		string retleftstep = ProxyManager.baseValue.levelclear_step;
		// levelclear_step holds two comma-separated thresholds. With "5,2" and a move limit, 6
		// moves left give 2, 3 give 1 and 1 gives 0. A time limit compares against 15 and 6.
		string[] tempret = retleftstep.Split(',');
		if (limitType == LIMIT.MOVES)
		{
			if (Limit >= int.Parse(tempret[0]))
			{
				retlevel = 2;
			}
			else if (Limit >= int.Parse(tempret[1]))
			{
				retlevel = 1;
			}
			else
			{
				retlevel = 0;
			}
		}
		else if (Limit >= int.Parse(tempret[0]) * 3)
		{
			retlevel = 2;
		}
		else if (Limit >= int.Parse(tempret[1]) * 3)
		{
			retlevel = 1;
		}
		else
		{
			retlevel = 0;
		}

		GameManager.GetSingleton().SendNotification ("UIGameBar_MissionFinish", retlevel);

		// Polls once per second until OnReachConfirm sets completeReward.
		while (!completeReward)
		{
			yield return new WaitForSeconds(1);
		}

		bool remainMovesAdded = false;
		// The loop repeats until the limit is used up and no queued bombs or rainbows remain.
		while(Limit > 0 || bombSquares.Count > 0 || rainbowSquares.Count > 0)
		{
			while(rainbowRunCount > 0 || rainbowGatherCount > 0 || RainbowEnergy >= 100)
			{
				yield return 1;
			}

			// Leftover moves are reported once per run, before the first batch spends them.
			if (limitType == LIMIT.MOVES && !remainMovesAdded)
			{
				ProxyManager.dailyMissionProxy.AddRemainMoves(Limit);
				remainMovesAdded = true;
			}
		
			// Moves give one item per move. Time gives Limit / 5 + 1, so 12 gives 3 items, and
			// each takes 5: 12, 7, 2, then -3, which is clamped to 0.
			List<Item> items = GetRandomItems(limitType == LIMIT.MOVES ? Limit : Limit / 5 + 1, 0);
			for(int i = 0; i < items.Count; ++i)
			{
				Item item = items[i];

				if (limitType == LIMIT.MOVES)
				{
					IncreaseLimit(-1);
				}
				else
				{
					IncreaseLimit(-5);
					if(Limit < 0)
					{
						Limit = 0;
					}
				}

				// With retlevel 2 the first item becomes PACKAGE3, the second PACKAGE2, and the
				// rest PACKAGE.
				if (retlevel == 2)
				{
					item.NextType = ItemsTypes.PACKAGE3;
					retlevel--;
				}
				else if (retlevel == 1)
				{
					item.NextType = ItemsTypes.PACKAGE2;
					retlevel--;
				}
				else
				{
					item.NextType = ItemsTypes.PACKAGE;
				}

				StartLeftLimitFly(item);
				yield return new WaitForSeconds(0.25F);

			}

			while(leftEffectCount > 0)
			{
				yield return new WaitForFixedUpdate();
			}
			
			yield return new WaitForSeconds(0.25F);

			// Waits for ExtraChangeOver before the detonation pass.
			while(ExtraChangeOver() == false)
			{
				yield return new WaitForFixedUpdate();
			}

			continueIndex = 0;
			comboExplosion = 0;

			// Queued bombs go first, then rainbows, one per pass. Each pass waits for destruction
			// and rescans for matches, which can queue more bombs.
			while ((bombSquares.Count > 0 || rainbowSquares.Count > 0 || GetMatches(FindSeparating.NONE, 3).Count > 0) && gameStatus != GameState.Win)
			{
				if (bombSquares.Count > 0 || rainbowSquares.Count > 0)
				{
					Item bomb = bombSquares.Count > 0 ? bombSquares[0] : rainbowSquares[0];
					if (bombSquares.Count > 0)
					{
						bombSquares.RemoveAt(0);
					}
					else if (rainbowSquares.Count > 0)
					{
						rainbowSquares.RemoveAt(0);
					}

					if (bomb == null)
					{
						continue;
					}

					if (bomb.currentType == ItemsTypes.CROSS_STRIPPED || bomb.currentType == ItemsTypes.PACKAGE ||
						bomb.currentType == ItemsTypes.PACKAGE2 || bomb.currentType == ItemsTypes.PACKAGE3)
					{
						// Skips a package whose square now holds a different item.
						if (bomb.square.item != bomb)
						{
							Debug.Log("it's different");
							continue;
						}

						bomb.square.DestoryThisItem("destroy_package", true, false, null);
					}
					else if (bomb.currentType == ItemsTypes.RAINBOWBOMB && Instance.gameStatus == GameState.PreWinAnimations)
					{
						List<Item> randomItems = GetRandomItems(1, 0);
						if (randomItems != null && randomItems.Count > 0)
						{
							bomb.CheckChocoBomb(bomb, randomItems[0], false);
						}
					}
					else
					{
						Debug.Log(bomb.currentType);
					}
				}

				// Dragging is blocked while detonations play.
				dragBlocked = true;
				yield return new WaitForSeconds(0.1F);

				while (!IsAllDestoyFinished())
				{
					yield return 1;
				}

				yield return StartCoroutine(FindMatchesCro(false));
			}

		}

		// completeReward is cleared so the next level waits for confirmation again.
		gameStatus = GameState.Win;
		completeReward = false;

	}
}
