/*
 * Reads a level's byte asset into the level settings and a row-major SquareBlocks array, then
 * provides the in-level services that follow: starting boosters, restarts, paid continues, block
 * clearing and the magic tool. LoadDataFromLocal passes the asset to ProcessNewGameData, which
 * fills levelSquaresFile and the limit, target and drop settings that GenerateLevel and the
 * spawning code read later. UseTool puts the game into BlockedGame with the UseTool sub-state, so
 * Update's tap handler calls ShowMagic, whose animation callback returns to Playing and clears the
 * tapped item. StartMaskCanvas, EndMaskCanvas and ProcessMaskActive show and hide the tutorial
 * mask and pin a guide arrow to a fixed square for the active guide step.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public partial class LevelManager : MonoBehaviour
{
	/// <summary>
	/// Starts the idle animation on the item of each board square that has one, then yields once
	/// until the next fixed update.
	/// </summary>
	private IEnumerator StartIdleCor()
	{
		for (int x = 0; x < maxCols; ++x)
		{
			for (int y = 0; y < maxRows; ++y)
			{
				if (GetSquare(x, y, true).item != null)
				{
					GetSquare(x, y, true).item.StartIdleAnim();
				}
			}
		}
		yield return new WaitForFixedUpdate();
	}

	/// <summary>
	/// Spawns the stripe effect at the object's position. A vertical stripe is the same effect
	/// turned 90 degrees about Vector3.back. Each instance is destroyed after one second.
	/// </summary>
	public void StrippedShow(GameObject obj, bool horrizontal)
	{
		GameObject eff = Instantiate(stripesEffect, obj.transform.position, Quaternion.identity);
		if (!horrizontal)
		{
			eff.transform.Rotate(Vector3.back, 90);
		}
		Destroy(eff, 1);
	}

	/// <summary>
	/// The level number is the resource name under Levels, so level 12 reads the TextAsset at
	/// Levels/12. The asset is parsed at once, so it must exist and load as a TextAsset.
	/// </summary>
	public void LoadDataFromLocal(int currentLevel)
	{
		TextAsset levelAsset =
			Resources.Load("Levels/" + currentLevel) as TextAsset;
		if (levelAsset == null)
		{
			levelAsset =
				Resources.Load("Levels/" + currentLevel) as TextAsset;
		}
		ProcessNewGameData(levelAsset);
	}

	/// <summary>
	/// Parses the level bytes in a fixed order through one cursor, Ptr. Each byte is a value from 0
	/// to 255. The early header is required. Later sections are read only while Ptr is still below
	/// the length, so a shorter file leaves their defaults in place. Once a section starts, the
	/// file must hold all of it, because the section's own reads are not guarded.
	/// </summary>
	void ProcessNewGameData(TextAsset binFile)
	{
		int Ptr = 0;

		int length = binFile.bytes.Length;

		// The first four bytes are the two targets, then the column count and the row count.
		target = (Target)binFile.bytes[Ptr++];
		target2 = (Target)binFile.bytes[Ptr++];

		maxCols = binFile.bytes[Ptr++];
		maxRows = binFile.bytes[Ptr++];

		// Both arrays are sized from the header, and cells are addressed as y * maxCols + x. For
		// example, column 2 of row 3 on an 8-column board is index 26.
		squaresArray = new Square[maxCols * maxRows];

		levelSquaresFile = new SquareBlocks[maxRows * maxCols];

		// Each cell starts as an EMPTY block with no obstacle, no wooden box and portal 0, so
		// cells that a later section does not reach keep these values.
		for (int i = 0; i < levelSquaresFile.Length; i++)
		{
			SquareBlocks blocks = new SquareBlocks();

			blocks.block = SquareTypes.EMPTY;

			blocks.obstacle = SquareTypes.NONE;

			blocks.woodenbox = SquareTypes.NONE;
			blocks.portalID = 0;

			levelSquaresFile[i] = blocks;
		}

		// InitLimit keeps the starting limit after Limit begins to change through IncreaseLimit.
		limitType = (LIMIT)binFile.bytes[Ptr++];
		Limit = binFile.bytes[Ptr++];
		InitLimit = Limit;
		colorLimit = binFile.bytes[Ptr++];

		// This byte is present only when either target is INGREDIENT, and later fields shift by
		// one when it is.
		if (target == Target.INGREDIENT || target2 == Target.INGREDIENT)
		{


			ScreenMaxDropItems = binFile.bytes[Ptr++];
		}

		// The target 1 parameters depend on its type. INGREDIENT has a single count byte. COLLECT
		// has an item byte followed by a count byte. Other targets have no bytes here.
		if (target == Target.INGREDIENT)
		{
			ingrCountTarget[0] = binFile.bytes[Ptr++];
			target1val = ingrCountTarget[0];
		}
		else if (target == Target.COLLECT)
		{
			collectItems[0] = (CollectItems)binFile.bytes[Ptr++];
			ingrCountTarget[0] = binFile.bytes[Ptr++];
			target1val = ingrCountTarget[0];
		}

		if (target2 == Target.INGREDIENT)
		{
			ingrCountTarget[1] = binFile.bytes[Ptr++];
			target2val = ingrCountTarget[1];
		}
		else if (target2 == Target.COLLECT)
		{
			collectItems[1] = (CollectItems)binFile.bytes[Ptr++];
			ingrCountTarget[1] = binFile.bytes[Ptr++];
			target2val = ingrCountTarget[1];
		}


		// With an ingredient target, one byte per column follows, and only the value 1 marks the
		// column as able to drop cups. GenerateLevel reads these flags when it places CupExit
		// squares.
		if (target == Target.INGREDIENT || target2 == Target.INGREDIENT)
		{
			for (int i = 0; i < maxCols; i++)
			{
				CanDropCupCol[i] = binFile.bytes[Ptr++] == 1;
			}
		}

		// Each cell holds 4 bytes: block, obstacle, wooden box and type. A HIDDEN target adds
		// hideObjType in front, so a 9 by 9 hidden level uses 81 * 5 = 405 bytes here.
		for (int y = 0; y < maxRows; ++y)
		{
			for (int x = 0; x < maxCols; ++x)
			{
				if (target == Target.HIDDEN || target2 == Target.HIDDEN)
				{
					levelSquaresFile[y * maxCols + x].hideObjType = binFile.bytes[Ptr++];
				}
				levelSquaresFile[y * maxCols + x].block = (SquareTypes)binFile.bytes[Ptr++];
				levelSquaresFile[y * maxCols + x].obstacle = (SquareTypes)binFile.bytes[Ptr++];
				levelSquaresFile[y * maxCols + x].woodenbox = (SquareTypes)binFile.bytes[Ptr++];
				levelSquaresFile[y * maxCols + x].type = binFile.bytes[Ptr++];
			}
		}
		// The optional portal section has one byte per cell.
		if (Ptr < length)
		{
			for (int y = 0; y < maxRows; ++y)
			{
				for (int x = 0; x < maxCols; ++x)
				{
					int v = binFile.bytes[Ptr++];
					// Values of 64 and above mark a portal entry, and the rest is the portal ID. A
					// byte of 70 becomes an entry with portalID 6, and a byte of 6 becomes a
					// non-entry with portalID 6.
					if (v >= 64)
					{
						levelSquaresFile[y * maxCols + x].PortalIsEntry = true;
						v -= 64;
					}
					else
					{
						levelSquaresFile[y * maxCols + x].PortalIsEntry = false;
					}
					levelSquaresFile[y * maxCols + x].portalID = v;
				}
			}
		}

		NutsPercent = 0;
		// NutsPercent stays 0 unless one more byte follows.
		if (Ptr < length)
		{
			NutsPercent = binFile.bytes[Ptr++];
		}
		DropPercent = 0;
		// The drop percentage byte is read only for ingredient levels, so on other levels the next
		// byte belongs to the bar section.
		if (target == Target.INGREDIENT || target2 == Target.INGREDIENT)
		{
			if (Ptr < length)
			{
				DropPercent = binFile.bytes[Ptr++];
			}
		}

		int tmpCount = 0;
		// The bar section is a count followed by that many three-byte records: row, column and
		// type. Type 1 sets HasBar1, type 2 sets HasBar2 and type 3 sets both. For example, the
		// record 2, 5, 3 gives cell 2 * maxCols + 5 both bars.
		if (Ptr < length)
		{
			tmpCount = binFile.bytes[Ptr++];
			if (tmpCount > 0)
			{
				for (int i = 0; i < tmpCount; i++)
				{
					int row = binFile.bytes[Ptr++];
					int col = binFile.bytes[Ptr++];
					int type = binFile.bytes[Ptr++];

					if (type == 1 || type == 3)
					{
						levelSquaresFile[row * maxCols + col].HasBar1 = true;
					}
					if (type == 2 || type == 3)
					{
						levelSquaresFile[row * maxCols + col].HasBar2 = true;
					}


				}
			}
		}

		TreasurePercent = 0;
		// The minimum and maximum coin bytes follow only when TreasurePercent is above zero, so a
		// zero percentage takes up one byte here.
		if (Ptr < length)
		{
			TreasurePercent = binFile.bytes[Ptr++];
			if (TreasurePercent > 0)
			{
				TreasureMinCoins = binFile.bytes[Ptr++];
				TreasureMaxCoins = binFile.bytes[Ptr++];
			}
		}

		// One byte is skipped, and then each cell takes two tile ID bytes in row-major order.
		if (Ptr < length)
		{
			Ptr++;
			for (int y = 0; y < maxRows; ++y)
			{
				for (int x = 0; x < maxCols; ++x)
				{
					levelSquaresFile[y * maxCols + x].tileId1 = binFile.bytes[Ptr++];
					levelSquaresFile[y * maxCols + x].tileId2 = binFile.bytes[Ptr++];
				}
			}
		}

		// The mask is checked per cell, so a file that ends partway through leaves the remaining
		// cells at 0. A stored 255 is also read as 0.
		for (int y = 0; y < maxRows; ++y)
		{
			for (int x = 0; x < maxCols; ++x)
			{

				if (Ptr >= binFile.bytes.Length)
				{
					levelSquaresFile[y * maxCols + x].mask = 0;
				}
				else
				{
					levelSquaresFile[y * maxCols + x].mask = binFile.bytes[Ptr++];
					if (levelSquaresFile[y * maxCols + x].mask == (255))
					{
						levelSquaresFile[y * maxCols + x].mask = 0;
					}
				}

			}
		}
		// Border IDs follow the same rule as masks: one byte per cell, 255 read as 0, and 0 for
		// cells past the end of the data.
		for (int y = 0; y < maxRows; ++y)
		{
			for (int x = 0; x < maxCols; ++x)
			{

				if (Ptr >= binFile.bytes.Length)
				{
					levelSquaresFile[y * maxCols + x].borderId = 0;
				}
				else
				{
					levelSquaresFile[y * maxCols + x].borderId = binFile.bytes[Ptr++];
					if (levelSquaresFile[y * maxCols + x].borderId == (255))
					{
						levelSquaresFile[y * maxCols + x].borderId = 0;
					}
				}

			}
		}
		// The background ID defaults to 1, and a stored 0 is also changed to 1, so bgId is never 0
		// after parsing.
		if (Ptr >= binFile.bytes.Length)
		{
			bgId = 1;
		}
		else
		{
			bgId = binFile.bytes[Ptr++];
			if (bgId == 0)
			{
				bgId = 1;
			}
		}


		// borderPalette and hardlevel each default to 0 when the data has ended.
		if (Ptr >= binFile.bytes.Length)
		{
			borderPalette = 0;
		}
		else
		{
			borderPalette = binFile.bytes[Ptr++];
		}


		if (Ptr >= binFile.bytes.Length)
		{
			hardlevel = 0;
		}
		else
		{
			hardlevel = binFile.bytes[Ptr++];
		}

		// winGem defaults to 1, not 0, when its byte is missing.
		winGem = 1;
		if (Ptr >= binFile.bytes.Length)
		{
		}
		else
		{
			winGem = binFile.bytes[Ptr++];
		}


		// The butterfly percentage and drop maximum are two separate optional bytes, each
		// defaulting to 0.
		ButterflyPercent = 0;
		if (Ptr >= binFile.bytes.Length)
		{
		}
		else
		{
			ButterflyPercent = binFile.bytes[Ptr++];
		}


		ButterflyDropMax = 0;
		if (Ptr >= binFile.bytes.Length)
		{
		}
		else
		{
			ButterflyDropMax = binFile.bytes[Ptr++];
		}
		if (Ptr >= binFile.bytes.Length)
		{
		}
		else
		{
			// This byte is read only to move Ptr forward, so that BatteryDropMax and
			// BatteryPercent are read from the right positions.
			int DropBattery = binFile.bytes[Ptr++];
		}
		BatteryDropMax = 0;
		if (Ptr >= binFile.bytes.Length)
		{
		}
		else
		{
			BatteryDropMax = binFile.bytes[Ptr++];
		}
		BatteryPercent = 0;
		if (Ptr >= binFile.bytes.Length)
		{
		}
		else
		{
			BatteryPercent = binFile.bytes[Ptr++];
		}

		//Track Id
		for (int y = 0; y < maxRows; ++y)
		{
			// The last optional section has one track ID byte per cell, with 255 read as 0 and
			// cells past the end set to 0.
			for (int x = 0; x < maxCols; ++x)
			{
				if (Ptr >= binFile.bytes.Length)
				{
					levelSquaresFile[y * maxCols + x].trackId = 0;
				}
				else
				{
					levelSquaresFile[y * maxCols + x].trackId = binFile.bytes[Ptr++];
					if (levelSquaresFile[y * maxCols + x].trackId == (255))
						levelSquaresFile[y * maxCols + x].trackId = 0;
				}
			}
		}
	}

	/// <summary>
	/// Turns random board items into booster pieces at level start and returns whether any item was
	/// changed. A guide level takes its types from item templates 1 to 3 and then clears
	/// isGuideLevel, so this applies to a single start. GetRandomItems may return fewer items than
	/// requested, and each returned item i takes type indices[i].
	/// </summary>
	bool StartItemUse()
	{
		if (ProxyManager.cottageProxy.isGuideLevel)
		{
			List<ItemsIndex> indices = new List<ItemsIndex>();
			List<int> nT = new List<int>();
			for (int i = 1; i < 4; i++)
			{
				UNetPkg.ItemTemplate template = ProxyManager.itemTemplateProxy.GetTemplateById(i);
				Utility.ParseIntString(template.type, ref nT, ',', true);
				for (int j = 0; j < nT.Count; j++)
				{
					indices.Add((ItemsIndex)nT[j]);
				}
			}
			List<Item> randomItems = GetRandomItems(indices.Count, SquareMask.RainbowNotFly);
			for (int i = randomItems.Count - 1; i >= 0; --i)
			{
				randomItems[i].NextType = Item.GetTypes(indices[i]);
				randomItems[i].ChangeType();
			}
			ProxyManager.cottageProxy.isGuideLevel = false;
			return randomItems.Count > 0;
		}


		// In the normal path, each selected bag item adds its template's parsed types and has one
		// unit removed from the bag. The item held in freeUse is skipped in the loop and counted
		// once below, so no bag unit is taken for it. For example, two selected items plus a
		// freeUse item give startItemUse 3.
		startItemUse = 0;
		List<BagItem> items = ProxyManager.bagProxy.bag.items;
		List<ItemsIndex> indicies = new List<ItemsIndex>();
		List<int> nextTypes = new List<int>();
		for (int i = items.Count - 1; i >= 0; --i)
		{
			if (items[i].bIsSelected)
			{
				if (ProxyManager.bagProxy.freeUse == items[i].itemId)
				{
					items[i].bIsSelected = false;
					continue;
				}
				startItemUse++;
				UNetPkg.ItemTemplate template = ProxyManager.itemTemplateProxy.GetTemplateById(items[i].itemId);
				Utility.ParseIntString(template.type, ref nextTypes, ',', true);
				for (int j = 0; j < nextTypes.Count; j++)
				{
					indicies.Add((ItemsIndex)nextTypes[j]);
				}

				items[i].bIsSelected = false;
				ProxyManager.bagProxy.RemoveBagItem(items[i].itemId, 1);
			}
		}

		if (ProxyManager.bagProxy.freeUse > 0)
		{
			startItemUse++;
			UNetPkg.ItemTemplate template = ProxyManager.itemTemplateProxy.GetTemplateById(ProxyManager.bagProxy.freeUse);
			Utility.ParseIntString(template.type, ref nextTypes, ',', true);
			for (int j = 0; j < nextTypes.Count; j++)
			{
				indicies.Add((ItemsIndex)nextTypes[j]);
			}
			ProxyManager.bagProxy.freeUse = 0;
		}

		//generate random items
		List<Item> randoms = GetRandomItems(indicies.Count, SquareMask.RandomItemGenerate);
		for (int i = randoms.Count - 1; i >= 0; --i)
		{
			randoms[i].NextType = Item.GetTypes(indicies[i]);
			randoms[i].ChangeType();
		}

		// BOOST_USE is posted only when at least one booster was applied, so it is not posted on
		// the guide-level path, which returns earlier.
		if (startItemUse > 0)
		{
			MessageDispatcher.PostMessage(RSMessageType.BOOST_USE);
		}

		return randoms.Count > 0;
	}

	/// <summary>
	/// Logs a failed progression for the current cottage level and marks the run as restarted. When
	/// openStart is set, the start panel opens and is refreshed with levelRestart.
	/// </summary>
	public void RestartLevel(bool openStart)
	{
		AnalyticsManager.Instance.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Fail, "level", ProxyManager.cottageProxy.cottage.current);
		levelRestart = true;
		if (openStart)
		{
			UIPanelManager.Instance.OpenUI("UIStartGame");
			GameManager.GetSingleton().SendNotification("UIStartGame_RefreshUI", levelRestart);
		}
	}
	/// <summary>
	/// Adds the configured extra moves for a move limit, and the extra seconds for any other limit
	/// type.
	/// </summary>
	public void AddLimit()
	{
		if(limitType == LIMIT.MOVES)
		{
			IncreaseLimit(LevelManager.Instance.ExtraFailedMoves);
		}
		else
		{
			IncreaseLimit(LevelManager.Instance.ExtraFailedSecs);
		}
	}

	/// <summary>
	/// Random.Range(0, 100) returns 0 to 99, and only 51 to 99 pass, so the chance is 49 in 100
	/// when the flag is set.
	/// </summary>
	public bool CheckCommonBomb()
	{
		int rand = UnityEngine.Random.Range(0, 100);
		return HasFlag(1) && rand > 50;
	}

	/// <summary>
	/// Passes when flag 1024 is set and continueIndex has reached the equipped pet's skillValue.
	/// For example, with skillValue 3, continueIndex 3 or more passes.
	/// </summary>
	public bool CheckComboElimation()
	{
		return HasFlag(1024) && continueIndex >= ProxyManager.petProxy.FindEquipped().skillValue;
	}

	/// <summary>
	/// Uses the same 49 in 100 draw as CheckCommonBomb, tested against flag 32.
	/// </summary>
	public bool CheckCommonAddStep()
	{
		int rand = UnityEngine.Random.Range(0, 100);
		return HasFlag(32) && rand > 50;
	}

	/// <summary>
	/// Clears blocks across the board, and then FindMatches runs once for the changed board. With
	/// an ice type or NONE, each active item with ice is destroyed first. An ice type that found
	/// any ice returns before the square loop. NONE goes on to destroy the block on every square.
	/// </summary>
	public void DestroyALLBlock(SquareTypes type, bool isWooded, bool isObstacle)
	{
		bool check = false;
		if (type == SquareTypes.ICE_BLOCK1 || type == SquareTypes.ICE_BLOCK2 || type == SquareTypes.NONE)
		{
			foreach (var v in activeitems)
			{
				if (v.iceLayer > 0)
				{
					v.DestroyItem(false, true, true, false, 5);
					check = true;
				}
			}
			if (check && type != SquareTypes.NONE)
			{
				return;
			}
		}

		for (int i = 0; i < squaresArray.Length; ++i)
		{
			if (type == SquareTypes.NONE)
			{
				squaresArray[i].DestroyBlock(true);
			}
			else if (isWooded)
			{
				if (squaresArray[i].woodenboxType == type)
				{
					squaresArray[i].DestroyBlock(true);
				}
			}
			else if (isObstacle)
			{
				if (squaresArray[i].obstacleType == type)
				{
					squaresArray[i].DestroyBlock(true);
				}
			}
			else if (squaresArray[i].type == type)
			{
				squaresArray[i].DestroyBlock(true);
			}
		}
		FindMatches(false);
	}
	/// <summary>
	/// Resume restores GameStatusPrev, and this method does not set that value, so the state it
	/// returns to is whatever was stored elsewhere.
	/// </summary>
	public void Pause()
	{
		gameStatus = GameState.Pause;
	}

	public void Resume()
	{
		gameStatus = GameStatusPrev;
	}

	/// <summary>
	/// Grants a continue after failure. The reward index is taken before continueCount advances.
	/// With continue_cost 10,20,30, the first continue costs 10 and uses reward 0. From the third
	/// continue on, the count stays at 2 and each one costs 30. Bag item 13 pays instead of gold.
	/// Without it and with checkGold set, too little gold returns before any state changes.
	/// </summary>
	public void GoOnFailed(bool checkGold = true)
	{
		string gold_buyMove = ProxyManager.baseValue.continue_cost;
		List<int> goldCost = new List<int>();
		Utility.ParseIntString(gold_buyMove, ref goldCost, ',', true);
		int rewardIndex = continueCount;
		if (ProxyManager.bagProxy.HasBagItem(13))
		{
			ProxyManager.bagProxy.RemoveBagItem(13, 1);
			if (continueCount < goldCost.Count - 1)
			{
				continueCount++;
			}
		}
		else if (checkGold)
		{
			int cost = goldCost[continueCount];
			if (!ProxyManager.playerProxy.HasEnoughGold(cost, true))
			{
				return;
			}
			AnalyticsManager.Instance.NewResourceEvent(GameAnalyticsSDK.GAResourceFlowType.Sink, "gold", cost, "AddStep", "AddStep");
			ProxyManager.playerProxy.GoldChange(cost, true, false);
			if (continueCount < goldCost.Count - 1)
			{
				continueCount++;
			}
		}
		else
		{
			if (continueCount < goldCost.Count - 1)
			{
				continueCount++;
			}
		}

		AnalyticsManager.Instance.NewDesignEvent(string.Format("PayContinue:{0}",ProxyManager.cottageProxy.cottage.current));

		// continue_reward holds one entry per continue, separated by ';'. Each entry is a comma
		// list of item:count pairs, and an empty pair ends the list. For example, 5:2 calls Use
		// twice on a BagItem with ID 5.
		string[] continue_rewards = ProxyManager.baseValue.continue_reward.Split(';');
		string reward = continue_rewards[rewardIndex];
		string[] moves = reward.Split(',');
		foreach (string move in moves)
		{
			if (string.IsNullOrEmpty(move))
			{
				break;
			}
			int item = int.Parse(move.Substring(0, move.IndexOf(":")));
			int val = int.Parse(move.Substring(move.IndexOf(":")+1));
			BagItem bi = new BagItem();
			bi.itemId = item;
			while (val-- > 0)
			{
				bi.Use();
			}
		}
		// The limit is raised before play resumes, and BattleContinue is sent after the state is
		// Playing.
		AddLimit();
		gameStatus = GameState.Playing;
		GameManager.GetSingleton().SendNotification("BattleContinue");
	}

	/// <summary>
	/// Sets the states that make Update's BlockedGame branch pass the next square tap to ShowMagic.
	/// Advancing from BattleMagic Step1 here is what lets Update's Step1-passed check accept that
	/// tap.
	/// </summary>
	public void UseTool()
	{
		gameStatus = GameState.BlockedGame;
		subGameStatus = SubGameState.UseTool;

		if (ProxyManager.guideDataProxy.GuideAvaliable && ProxyManager.guideDataProxy.IsExecuteGuideInfo(GuideType.BattleMagic, GuideStep.Step1))
		{
			ProxyManager.guideDataProxy.GotoNext();
		}
	}

	public void CalculateSquareBestPath()
	{
	}

	/// <summary>
	/// Takes one unit of bag item 12 and plays the Magic prefab on the square. The board does not
	/// change until the prefab's AutoHide callback runs. The callback then blocks drag, returns to
	/// Playing, destroys the square's item and starts FindMatchDelay, matching the colour-clear
	/// path in Update.
	/// </summary>
	public void ShowMagic(Square sq)
	{
		if (ProxyManager.guideDataProxy.GuideAvaliable)
		{
			if (ProxyManager.guideDataProxy.GuideAvaliable && !ProxyManager.guideDataProxy.IsGuideTypePassed(GuideType.BattleMagic))
			{
				GuideChecker.GuideStepChecker(GuideType.BattleMagic, GuideStep.Step2, false);
			}
		}


		ProxyManager.bagProxy.RemoveBagItem(12, 1);
		GameObject magicObj = Instantiate(Resources.Load("Prefabs/Spine/Magic")) as GameObject;
		magicObj.transform.position = sq.transform.position;
		magicObj.transform.localScale = Vector3.one;

		AutoHide autoHide = magicObj.GetComponent<AutoHide>();
		GameManager.GetSingleton().SendNotification("UIGameBar_ShowBattleMask", false);

		autoHide.callback = delegate ()
		{
			DragBlocked = true;
			gameStatus = GameState.Playing;
			sq.DestoryThisItem();
			StartCoroutine(FindMatchDelay());
		};

	}

	/// <summary>
	/// Shows the mask at once. With withAnim, the follow-up waits for the forward animation to
	/// finish. It then either advances the guide when hasNext is set or sends the active
	/// notification.
	/// </summary>
	public void StartMaskCanvas(bool withAnim = false, bool hasNext = false)
	{
		maskCanvas.gameObject.SetActive(true);
		GameManager.GetSingleton().SendNotification("UIGameBar_MaskCanvasActiveStart", true);
		if (withAnim)
		{
			ActiveAnimation animation = ActiveAnimation.Play(anim_maskCanvas, AnimationOrTween.Direction.Forward);
			EventDelegate.Add(animation.onFinished, () =>
			{
				if (hasNext)
				{
					ProxyManager.guideDataProxy.GotoNext();
				}
				else
				{
					GameManager.GetSingleton().SendNotification("UIGameBar_MaskCanvasActive", true);
				}
			});
		}
		else
		{
			GameManager.GetSingleton().SendNotification("UIGameBar_MaskCanvasActive", true);
		}
	}

	/// <summary>
	/// Hides the mask, and with withAnim only after the reverse animation ends. On that path the
	/// mask image alpha is reset to 0.5 before hiding, and hasNext also advances the guide. The
	/// direct path only hides the mask and sends the notification.
	/// </summary>
	public void EndMaskCanvas(bool withAnim = false, bool hasNext = false)
	{
		if (withAnim)
		{
			ActiveAnimation animation = ActiveAnimation.Play(anim_maskCanvas, AnimationOrTween.Direction.Reverse);
			EventDelegate.Add(animation.onFinished, () =>
			{
				if (hasNext)
				{
					ProxyManager.guideDataProxy.GotoNext();
				}
				else
				{
				}

				image_mask.color = new Color(1, 1, 1, 0.5f);
				maskCanvas.gameObject.SetActive(false);
				GameManager.GetSingleton().SendNotification("UIGameBar_MaskCanvasActive", false);
			});
		}
		else
		{
			maskCanvas.gameObject.SetActive(false);
			GameManager.GetSingleton().SendNotification("UIGameBar_MaskCanvasActive", false);
		}
	}

	/// <summary>
	/// Checks guide steps in this order and acts only on the first one running. Most steps unblock
	/// drag and parent an arrow prefab to a fixed square given as column and row, storing it in
	/// guideObj. BattleTimeLimit and BattleTransportGate return with drag unchanged, and Worm Step1
	/// unblocks drag with no arrow. When no step matches, nothing changes.
	/// </summary>
	public void ProcessMaskActive()
	{
		if (ProxyManager.guideDataProxy.IsExecuteGuideInfo(GuideType.BasicElimation, GuideStep.Step0))
		{
			DragBlocked = false;
			GameObject obj_tip = Instantiate(Resources.Load("Prefabs/GuideArrowDown")) as GameObject;
			obj_tip.transform.SetParent(GetSquare(4, 1).transform);
			obj_tip.transform.localPosition = Vector3.zero;
			obj_tip.transform.localScale = Vector3.one;
			guideObj = obj_tip;
			return;
		}
		if (ProxyManager.guideDataProxy.IsExecuteGuideInfo(GuideType.BasicBomb, GuideStep.Step0))
		{
			DragBlocked = false;
			GameObject obj_tip = Instantiate(Resources.Load("Prefabs/GuideArrowDown")) as GameObject;
			obj_tip.transform.SetParent(GetSquare(5, 2).transform);
			obj_tip.transform.localPosition = Vector3.zero;
			obj_tip.transform.localScale = Vector3.one;
			guideObj = obj_tip;
			return;
		}


		if (ProxyManager.guideDataProxy.IsExecuteGuideInfo(GuideType.BasicBomb, GuideStep.Step1))
		{
			DragBlocked = false;
			GameObject obj_tip = Instantiate(Resources.Load("Prefabs/GuideArrowLeft")) as GameObject;
			obj_tip.transform.SetParent(GetSquare(7, 2).transform);
			obj_tip.transform.localPosition = Vector3.zero;
			obj_tip.transform.localScale = Vector3.one;
			guideObj = obj_tip;
			return;
		}

		if (ProxyManager.guideDataProxy.IsExecuteGuideInfo(GuideType.BattleRainbow, GuideStep.Step2))
		{
			DragBlocked = false;
			GameObject obj_tip = Instantiate(Resources.Load("Prefabs/GuideArrowRight")) as GameObject;
			obj_tip.transform.SetParent(GetSquare(1, 1).transform);
			obj_tip.transform.localPosition = Vector3.zero;
			obj_tip.transform.localScale = Vector3.one;
			guideObj = obj_tip;
			return;
		}

		if (ProxyManager.guideDataProxy.IsExecuteGuideInfo(GuideType.DoubleRainbow, GuideStep.Step0))
		{
			DragBlocked = false;
			GameObject obj_tip = Instantiate(Resources.Load("Prefabs/GuideArrowDown")) as GameObject;
			obj_tip.transform.SetParent(GetSquare(5, 4).transform);
			obj_tip.transform.localPosition = Vector3.zero;
			obj_tip.transform.localScale = Vector3.one;
			guideObj = obj_tip;
			return;
		}

		// The click arrow sits on column 4, row 4, the only square Update accepts for the magic
		// tool during this step.
		if (ProxyManager.guideDataProxy.IsExecuteGuideInfo(GuideType.BattleMagic, GuideStep.Step2))
		{
			DragBlocked = false;
			GameObject obj_tip = Instantiate(Resources.Load("Prefabs/GuideArrowClick")) as GameObject;
			obj_tip.transform.SetParent(GetSquare(4, 4).transform);
			obj_tip.transform.localPosition = Vector3.zero;
			obj_tip.transform.localScale = Vector3.one;
			guideObj = obj_tip;
			return;
		}

		if (ProxyManager.guideDataProxy.IsExecuteGuideInfo(GuideType.BattleBox, GuideStep.Step0))
		{
			DragBlocked = false;
			GameObject obj_tip = Instantiate(Resources.Load("Prefabs/GuideArrowLeft")) as GameObject;
			obj_tip.transform.SetParent(GetSquare(5, 4).transform);
			obj_tip.transform.localPosition = Vector3.zero;
			obj_tip.transform.localScale = Vector3.one;
			guideObj = obj_tip;
			return;
		}

		if (ProxyManager.guideDataProxy.IsExecuteGuideInfo(GuideType.BattleStatus, GuideStep.Step0))
		{
			DragBlocked = false;
			GameObject obj_tip = Instantiate(Resources.Load("Prefabs/GuideArrowUp")) as GameObject;
			obj_tip.transform.SetParent(GetSquare(4, 2).transform);
			obj_tip.transform.localPosition = Vector3.zero;
			obj_tip.transform.localScale = Vector3.one;
			guideObj = obj_tip;
			return;
		}

		if (ProxyManager.guideDataProxy.IsExecuteGuideInfo(GuideType.BattleStatus, GuideStep.Step1))
		{
			DragBlocked = false;
			GameObject obj_tip = Instantiate(Resources.Load("Prefabs/GuideArrowUp")) as GameObject;
			obj_tip.transform.SetParent(GetSquare(4, 3).transform);
			obj_tip.transform.localPosition = Vector3.zero;
			obj_tip.transform.localScale = Vector3.one;
			guideObj = obj_tip;
			return;
		}

		if (ProxyManager.guideDataProxy.IsExecuteGuideInfo(GuideType.BattleMagic, GuideStep.Step3))
		{
			DragBlocked = false;
			GameObject obj_tip = Instantiate(Resources.Load("Prefabs/GuideArrowDown")) as GameObject;
			obj_tip.transform.SetParent(GetSquare(4, 4).transform);
			obj_tip.transform.localPosition = Vector3.zero;
			obj_tip.transform.localScale = Vector3.one;
			guideObj = obj_tip;
			return;
		}

		if (ProxyManager.guideDataProxy.IsExecuteGuideInfo(GuideType.BattleIngredient, GuideStep.Step1))
		{
			DragBlocked = false;
			GameObject obj_tip = Instantiate(Resources.Load("Prefabs/GuideArrowLeft")) as GameObject;
			obj_tip.transform.SetParent(GetSquare(6, 6).transform);
			obj_tip.transform.localPosition = Vector3.zero;
			obj_tip.transform.localScale = Vector3.one;
			guideObj = obj_tip;
			return;
		}

		if (ProxyManager.guideDataProxy.IsExecuteGuideInfo(GuideType.BattleIce, GuideStep.Step0))
		{
			DragBlocked = false;
			GameObject obj_tip = Instantiate(Resources.Load("Prefabs/GuideArrowLeft")) as GameObject;
			obj_tip.transform.SetParent(GetSquare(5, 3).transform);
			obj_tip.transform.localPosition = Vector3.zero;
			obj_tip.transform.localScale = Vector3.one;
			guideObj = obj_tip;
			return;
		}

		if (ProxyManager.guideDataProxy.IsExecuteGuideInfo(GuideType.BattleNut, GuideStep.Step0))
		{
			DragBlocked = false;
			GameObject obj_tip = Instantiate(Resources.Load("Prefabs/GuideArrowDown")) as GameObject;
			obj_tip.transform.SetParent(GetSquare(5, 2).transform);
			obj_tip.transform.localPosition = Vector3.zero;
			obj_tip.transform.localScale = Vector3.one;
			guideObj = obj_tip;
			return;
		}

		if (ProxyManager.guideDataProxy.IsExecuteGuideInfo(GuideType.BattleGrass, GuideStep.Step0))
		{
			DragBlocked = false;
			GameObject obj_tip = Instantiate(Resources.Load("Prefabs/GuideArrowDown")) as GameObject;
			obj_tip.transform.SetParent(GetSquare(6, 1).transform);
			obj_tip.transform.localPosition = Vector3.zero;
			obj_tip.transform.localScale = Vector3.one;
			guideObj = obj_tip;
			return;
		}

		if (ProxyManager.guideDataProxy.IsExecuteGuideInfo(GuideType.BattleTimeLimit, GuideStep.Step0))
		{
			return;
		}

		if (ProxyManager.guideDataProxy.IsExecuteGuideInfo(GuideType.BattleChain, GuideStep.Step0))
		{
			DragBlocked = false;
			GameObject obj_tip = Instantiate(Resources.Load("Prefabs/GuideArrowLeft")) as GameObject;
			obj_tip.transform.SetParent(GetSquare(5, 3).transform);
			obj_tip.transform.localPosition = Vector3.zero;
			obj_tip.transform.localScale = Vector3.one;
			guideObj = obj_tip;
			return;
		}

		if (ProxyManager.guideDataProxy.IsExecuteGuideInfo(GuideType.BattleClay, GuideStep.Step0))
		{
			DragBlocked = false;
			GameObject obj_tip = Instantiate(Resources.Load("Prefabs/GuideArrowLeft")) as GameObject;
			obj_tip.transform.SetParent(GetSquare(5, 4).transform);
			obj_tip.transform.localPosition = Vector3.zero;
			obj_tip.transform.localScale = Vector3.one;
			guideObj = obj_tip;
			return;
		}

		if (ProxyManager.guideDataProxy.IsExecuteGuideInfo(GuideType.BattleClay, GuideStep.Step1))
		{
			DragBlocked = false;
			GameObject obj_tip = Instantiate(Resources.Load("Prefabs/GuideArrowUp")) as GameObject;
			obj_tip.transform.SetParent(GetSquare(4, 5).transform);
			obj_tip.transform.localPosition = Vector3.zero;
			obj_tip.transform.localScale = Vector3.one;
			guideObj = obj_tip;
			return;
		}

		if (ProxyManager.guideDataProxy.IsExecuteGuideInfo(GuideType.BattleTransportGate, GuideStep.Step0))
		{
			return;
		}

		if (ProxyManager.guideDataProxy.IsExecuteGuideInfo(GuideType.Worm, GuideStep.Step0))
		{
			DragBlocked = false;
			GameObject obj_tip = Instantiate(Resources.Load("Prefabs/GuideArrowUp")) as GameObject;
			obj_tip.transform.SetParent(GetSquare(5, 3).transform);
			obj_tip.transform.localPosition = Vector3.zero;
			obj_tip.transform.localScale = Vector3.one;
			guideObj = obj_tip;
			return;
		}

		if (ProxyManager.guideDataProxy.IsExecuteGuideInfo(GuideType.Worm, GuideStep.Step1))
		{
			DragBlocked = false;
			return;
		}

		if (ProxyManager.guideDataProxy.IsExecuteGuideInfo(GuideType.Lighting, GuideStep.Step0))
		{
			DragBlocked = false;
			GameObject obj_tip = Instantiate(Resources.Load("Prefabs/GuideArrowUp")) as GameObject;
			obj_tip.transform.SetParent(GetSquare(6, 3).transform);
			obj_tip.transform.localPosition = Vector3.zero;
			obj_tip.transform.localScale = Vector3.one;
			guideObj = obj_tip;
			return;
		}
	}

	/// <summary>
	/// Hides the mask with no animation and no guide advance.
	/// </summary>
	public void ProcessMaskInactive()
	{
		EndMaskCanvas(false);
	}
}
