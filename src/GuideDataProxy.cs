/*
 * Tracks progress through tutorial guides as a PureMVC proxy: mActiveGuids holds the step strings
 * that may run next, and mPassedGuideType holds guide types already finished. InitServerData or
 * RecoverFromNet fills both lists, either with guides at Step0 or by decoding saved text in Load.
 * StartGuideStep and CompleteGuideStep then move a guide from one step to its NextInfo, record
 * passes, send start and end notifications and analytics events, and re-encode state through Save.
 * Save only rewrites savedData; SaveData writes that string to PlayerPrefs and NetSaveData returns
 * it, so Save must run first for either to see the latest state. Most checks return early when
 * GuideDefine.OpenGuide is false, and level checks compare against cottageProxy.Current.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GuideDataProxy : PureMVC.Patterns.Proxy
{
	public new const string NAME = "GuideDataProxy";

	/// <summary>
	/// Entries are strings from GuideInfo.ToStringData; other methods read the text before the
	/// first ':' as the integer guide type, and InActivateGuid and recheckGuideData depend on that
	/// prefix. Several steps of one type may be active together.
	/// </summary>
	private List<string> mActiveGuids;

	/// <summary>
	/// Order matters to IsPrevGuiType, which looks only at the last type added. SetGuidePass adds
	/// without checking, so a type can appear more than once.
	/// </summary>
	private List<GuideType> mPassedGuideType;

	/// <summary>
	/// Set by StartGuideStep; CompleteGuideStep, SetGuidePass(info), SetGuideFail(info) and
	/// ResetExecuteGuide set it back to null.
	/// </summary>
	private GuideInfo mExecuteGuideInfo;

	/// <summary>
	/// Encoded snapshot that changes only when Save or Load runs, not on every list change.
	/// </summary>
	public string savedData;

	/// <summary>
	/// Numeric type of the guide being run, or -1 when none; StartGuideStep sets it, and it returns
	/// to -1 at the end of a chain in CompleteGuideStep or through the GuideInfo overloads of
	/// SetGuidePass and SetGuideFail.
	/// </summary>
	public int CurrentGuide = -1;

	// Constructor.
	public GuideDataProxy() : base(NAME)
	{
		// Both lists start empty; InitServerData or RecoverFromNet fills them.
		mActiveGuids = new List<string>();
		mPassedGuideType = new List<GuideType>();
		InitLocalData();
	}

	public void InitLocalData()
	{

	}

	public void SaveData()
	{
		// Writes savedData as it stands, so call Save or Load first or an older snapshot is
		// stored.
		PlayerPrefs.SetString("GuideData", savedData);
	}

	public void InitServerData(string data)
	{
		// Null or empty data means no saved progress, and each listed guide becomes active at
		// Step0. The lists are not cleared first; entries are appended to whatever they already
		// hold.
		if(string.IsNullOrEmpty(data))
		{
			mActiveGuids.Add(GuideDefine.GetGuideInfo(GuideType.GameIntroduce, GuideStep.Step0).ToStringData());
			mActiveGuids.Add(GuideDefine.GetGuideInfo(GuideType.BasicElimation, GuideStep.Step0).ToStringData());
			mActiveGuids.Add(GuideDefine.GetGuideInfo(GuideType.GameIntroduce2, GuideStep.Step0).ToStringData());
			mActiveGuids.Add(GuideDefine.GetGuideInfo(GuideType.BasicBomb, GuideStep.Step0).ToStringData());
			mActiveGuids.Add(GuideDefine.GetGuideInfo(GuideType.FlashPlane, GuideStep.Step0).ToStringData());
			mActiveGuids.Add(GuideDefine.GetGuideInfo(GuideType.BattleRainbow, GuideStep.Step0).ToStringData());
			mActiveGuids.Add(GuideDefine.GetGuideInfo(GuideType.ScenseUpgrade, GuideStep.Step0).ToStringData());
			mActiveGuids.Add(GuideDefine.GetGuideInfo(GuideType.BattleMagic, GuideStep.Step0).ToStringData());
			mActiveGuids.Add(GuideDefine.GetGuideInfo(GuideType.SignReward, GuideStep.Step0).ToStringData());
			mActiveGuids.Add(GuideDefine.GetGuideInfo(GuideType.ItemUnlock, GuideStep.Step0).ToStringData());
			mActiveGuids.Add(GuideDefine.GetGuideInfo(GuideType.GemUnlock, GuideStep.Step0).ToStringData());
			mActiveGuids.Add(GuideDefine.GetGuideInfo(GuideType.BattleBox, GuideStep.Step0).ToStringData());
			mActiveGuids.Add(GuideDefine.GetGuideInfo(GuideType.BattleStatus, GuideStep.Step0).ToStringData());
			mActiveGuids.Add(GuideDefine.GetGuideInfo(GuideType.BattleIngredient, GuideStep.Step0).ToStringData());
			mActiveGuids.Add(GuideDefine.GetGuideInfo(GuideType.BattleIce, GuideStep.Step0).ToStringData());
			mActiveGuids.Add(GuideDefine.GetGuideInfo(GuideType.BattleNut, GuideStep.Step0).ToStringData());
			mActiveGuids.Add(GuideDefine.GetGuideInfo(GuideType.BattleGrass, GuideStep.Step0).ToStringData());
			mActiveGuids.Add(GuideDefine.GetGuideInfo(GuideType.BattleTimeLimit, GuideStep.Step0).ToStringData());
			mActiveGuids.Add(GuideDefine.GetGuideInfo(GuideType.BattleChain, GuideStep.Step0).ToStringData());
			mActiveGuids.Add(GuideDefine.GetGuideInfo(GuideType.BattleTransport, GuideStep.Step0).ToStringData());
			mActiveGuids.Add(GuideDefine.GetGuideInfo(GuideType.BattleBar, GuideStep.Step0).ToStringData());
			mActiveGuids.Add(GuideDefine.GetGuideInfo(GuideType.BattleClay, GuideStep.Step0).ToStringData());
			mActiveGuids.Add(GuideDefine.GetGuideInfo(GuideType.BattleTransportGate, GuideStep.Step0).ToStringData());
			mActiveGuids.Add(GuideDefine.GetGuideInfo(GuideType.HardLevel, GuideStep.Step0).ToStringData());
			mActiveGuids.Add(GuideDefine.GetGuideInfo(GuideType.NewbiwTask, GuideStep.Step0).ToStringData());
			mActiveGuids.Add(GuideDefine.GetGuideInfo(GuideType.DoubleRainbow, GuideStep.Step0).ToStringData());
			mActiveGuids.Add(GuideDefine.GetGuideInfo(GuideType.DailyMission, GuideStep.Step0).ToStringData());
			mActiveGuids.Add(GuideDefine.GetGuideInfo(GuideType.Worm, GuideStep.Step0).ToStringData());
			mActiveGuids.Add(GuideDefine.GetGuideInfo(GuideType.Lighting, GuideStep.Step0).ToStringData());
		}
		else
		{
			// Load resets both lists and also stores data in savedData.
			Load(data);
		}
	}

	public override void Reset()
	{
		// Only the two lists are cleared; mExecuteGuideInfo, CurrentGuide and savedData keep their
		// values.
		mActiveGuids.Clear();
		mPassedGuideType.Clear();
	}

	public bool HasGuide(GuideInfo info)
	{
		if (GuideDefine.OpenGuide == false)
		{
			return false;
		}

		// True only when this exact type and step is active; another step of the same type does
		// not count.
		string infoData = info.ToStringData();

		return mActiveGuids.Contains(infoData);
	}

	public bool StartGuideStep(GuideInfo info)
	{
		if (GuideDefine.OpenGuide == false)
		{
			return false;
		}

		string infoData = info.ToStringData();

		if (mActiveGuids.Contains(infoData))
		{
			// 开始引导步骤
			int startGuide = (int)info.guideType* 100 + (int)info.guideStep;
			// Progress is packed as type*100+step, so type 7 step 2 gives 702, and dividing the
			// stored value by 100 recovers its type. A Start event goes out when the type differs
			// from the stored one or, for the same type, when this step is further along, so
			// repeating a step does not report it again.
			if(ProxyManager.playerProxy.player.startGuide / 100 != (int)info.guideType)
			{
				ProxyManager.playerProxy.player.startGuide = startGuide;
				AnalyticsManager.Instance.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Start,"guide",startGuide);
			}
			else if(ProxyManager.playerProxy.player.startGuide < startGuide)
			{
				ProxyManager.playerProxy.player.startGuide = startGuide;
				AnalyticsManager.Instance.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Start,"guide",startGuide);
			}
			
			// The step data decides whether starting alone finishes this step (IsCompleteNecessary
			// false) or whether CompleteGuideStep must be called later.
			GuideData data = GuideDefine.GetGuideData(info);
			mExecuteGuideInfo = info;
			CurrentGuide = (int)mExecuteGuideInfo.guideType;
			if (data.StartMessage)
			{
				GameManager.GetSingleton().SendNotification("GudieStart", data.Info);
			}

			// Steps that need no completion advance at once: this entry is dropped and NextInfo
			// activated. With no NextInfo, or one already active, the type is recorded passed once
			// and a Complete event carries the plain type number rather than the type*100+step
			// code. CurrentGuide is not reset on this path.
			if (data.IsCompleteNecessary == false)
			{
				mActiveGuids.Remove(infoData);
				if (data.NextInfo != null && mActiveGuids.Contains(data.NextInfo.ToStringData()) == false)
				{
					mActiveGuids.Add(data.NextInfo.ToStringData());
				}
				else if(!mPassedGuideType.Contains(info.guideType))
				{
					AnalyticsManager.Instance.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Complete,"guide",(int)info.guideType);
					mPassedGuideType.Add(info.guideType);
				}
				// Save rebuilds savedData only when this step's saveStep is set.
				if(info.saveStep)
				{
					Save(info);
				}
			}

			if (GuideDefine.DebugLog)
			{
				Debug.Log("Start Guide : " + info.ToString());
			}

			// True whenever the step was active, whether or not it advanced.
			return true;
		}

		return false;
	}

	public bool CompleteGuideStep(GuideInfo info)
	{
		if (GuideDefine.OpenGuide == false)
		{
			return false;
		}


		string infoData = info.ToStringData();

		// Only steps flagged IsCompleteNecessary advance here; for other active steps the call
		// still sends the end message if configured, clears mExecuteGuideInfo and returns true,
		// but the entry stays in mActiveGuids.
		if (mActiveGuids.Contains(infoData))
		{
			GuideData data = GuideDefine.GetGuideData(info);

			if (data.IsCompleteNecessary)
			{
				mActiveGuids.Remove(infoData);
				if (data.NextInfo != null && mActiveGuids.Contains(data.NextInfo.ToStringData()) == false)
				{
					mActiveGuids.Add(data.NextInfo.ToStringData());
				}
				else
				{
					if(!mPassedGuideType.Contains(info.guideType))
					{
						AnalyticsManager.Instance.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Complete,"guide",(int)info.guideType);
						mPassedGuideType.Add(info.guideType);
					}
					// CurrentGuide drops to -1 only when the chain ends, so IsGuideProcessing
					// stays true between steps of one guide.
					CurrentGuide = -1;
				}
				if(info.saveStep)
				{
					Save(info);
				}
			}
			if (data.EndMessage)
			{
				GameManager.GetSingleton().SendNotification("GuideEnd", data.Info);
			}

			mExecuteGuideInfo = null;

			if (GuideDefine.DebugLog)
			{
				Debug.Log("Complete Guide : " + info.ToString());
			}

			return true;
		}

		return false;
	}

	private void Load(string data)
	{
		// When StateManager's startGuide is not None it overrides the data entirely, though data
		// is still kept as savedData.
		savedData = data;
		this.Reset();
		if(StateManager.GetSingleton().startGuide != GuideType.None)
		{

			mActiveGuids.Clear();
			mPassedGuideType.Clear();
			// Types numerically below startGuide become passed and types from it up to 28 become
			// active at Step0; startGuide 5 gives types 0–4 passed and 5–28 active.
			int lastGiudeType = (int)StateManager.GetSingleton().startGuide;
			for(int i = 0;i < lastGiudeType;i++)
			{
				mPassedGuideType.Add((GuideType)i);
			}
			for(int i = lastGiudeType;i < 29;i++)
			{
				mActiveGuids.Add(GuideDefine.GetGuideInfo((GuideType)i, GuideStep.Step0).ToStringData());
			}
		}
		else
		{
			byte[] binaryDatas = System.Text.Encoding.UTF8.GetBytes(data);

			int index = 0;
			// Decoding walks the string's characters. A character starts an entry only if bit 128
			// is clear and bit 64 is set; any other character is skipped on its own.
			while (index < data.Length)
			{
				if ((data[index] & 128) != 0 || ((data[index] & 64) == 0))
				{ // 16[0xxx xxxx] = 64, 32[0x0x xxxx] = 16, 31[0000 0xxx]
					index++;
				}
				else
				{
					bool step_step = false;
					// An optional next character with bit 32 set carries the step. Passed entries
					// written by Save are 64 plus a type under 32, so their bit 32 is clear and
					// they are never read as a step: passed type 3 is saved as 67, read back as
					// type 67 & 31 = 3 with no step, and so maps to Passed.
					if (index+1 < data.Length){
						step_step = ((data[index+1] & 32) != 0);
					}
					// The type is the low five bits, so only 0–31 can be encoded, and the next
					// check narrows it to 0–28.
					GuideType guideType = (GuideType)(data[index++] & 31);
					GuideStep guideStep = GuideStep.Passed;
					if(step_step)
					{
						guideStep = (GuideStep)(data[index++] & 31);
					}

					if ((int)guideType > -1 && (int)guideType < 29)
					{
						// Steps are normalised before use, so a guide resumes at a restart point
						// rather than at the exact saved step.
						guideStep = SelectCurrentGuid(guideType, guideStep);
						// Depends on Passed comparing above every real step: anything below it
						// becomes an active entry, otherwise the type joins the passed list.
						if ((int)guideStep < (int)GuideStep.Passed)
						{
							string guideData = GuideDefine.GetGuideInfo(guideType, guideStep).ToStringData();
							if (mActiveGuids.Contains(guideData) == false)
							{
								mActiveGuids.Add(guideData);
								if (GuideDefine.DebugLog)
								{
									Debug.Log("LoadGuide / Active Guide : " + GuideDefine.GetGuideInfo(guideType, guideStep).ToString());
								}
							}
						}
						else
						{
							if (mPassedGuideType.Contains(guideType) == false)
							{
								mPassedGuideType.Add(guideType);
								if (GuideDefine.DebugLog)
								{
									Debug.Log("LoadGuide / Passed Guide : " + guideType.ToString());
								}
							}
						}
					}
				}
			}
		}
	}

	private GuideStep SelectCurrentGuid(GuideType gt, GuideStep gs)
	{
		// GemUnlock keeps restart points: Passed stays Passed, numeric steps 11 and up restart at
		// Step12, steps from Step6 restart at Step6, earlier ones at Step0. Every other type
		// restarts at Step0 if saved at Step0 and otherwise counts as passed, so BasicBomb saved
		// past Step0 loads as Passed.
		switch (gt)
		{
		case GuideType.GemUnlock:

			if(gs >= GuideStep.Passed)
			{
				return GuideStep.Passed;
			}
			else if ((int)gs >= 11)
			{
				return GuideStep.Step12;
			}
			else if (gs >= GuideStep.Step6)
			{
				return GuideStep.Step6;
			}
			else
			{
				return GuideStep.Step0;
			}
		}

		return gs > GuideStep.Step0 ? GuideStep.Passed : GuideStep.Step0;
	}
	public  GuideInfo GetCurrentGuide(GuideType gt)
	{
		// Returns the first active entry of this type, parsed back through
		// GuideDefine.GetGuideInfo, or null when none is active.
		for (int i = 0; i < mActiveGuids.Count; i++)
		{
			GuideInfo info = GuideDefine.GetGuideInfo(mActiveGuids[i]);
			if (info.guideType == gt)
			{
				return info;
			}
		}
		return null;
	}

	private void Save(GuideInfo info,bool forceSave = false)
	{
		// Encodes the active entries through ToServerData, then one byte per passed type as (type
		// & 31) + 64, and turns the bytes into a string through UTF-8 for Load to read character
		// by character.
		List<byte> datas = new List<byte>();

		for (int i = 0; i < mActiveGuids.Count; i++)
		{
			GuideInfo guideInfo = GuideDefine.GetGuideInfo(mActiveGuids[i]);
			if (guideInfo == null) continue;

			byte[] data = guideInfo.ToServerData();
			datas.AddRange(data);
		}
		for (int i = 0; i < mPassedGuideType.Count; i++)
		{
			byte value = (byte)(((int)mPassedGuideType[i] & 31) + 64);
			datas.Add(value);
		}

		// This local hides the field; only the assignment through this updates the stored
		// snapshot.
		string savedData = System.Text.Encoding.UTF8.GetString(datas.ToArray());

		// The result is kept only when info.saveStep or forceSave is set; otherwise savedData is
		// left unchanged.
		if(info.saveStep || forceSave)
		{
			this.savedData = savedData;
			
			if(GuideDefine.DebugLog && info != null)
			{
				Debug.Log("Save Guide : " + info.ToString());
			}
		}
	}

	private void Save()
	{
		// Same encoding as the overload above, but savedData is always replaced.
		List<byte> datas = new List<byte>();

		for (int i = 0; i < mActiveGuids.Count; i++)
		{
			GuideInfo guideInfo = GuideDefine.GetGuideInfo(mActiveGuids[i]);
			if (guideInfo == null) continue;

			byte[] data = guideInfo.ToServerData();
			datas.AddRange(data);
		}
		for (int i = 0; i < mPassedGuideType.Count; i++)
		{
			byte value = (byte)(((int)mPassedGuideType[i] & 31) + 64);
			datas.Add(value);
		}

		string savedData = System.Text.Encoding.UTF8.GetString(datas.ToArray());
		this.savedData = savedData;
	}

	public void ActivateGuid(GuideType gt, GuideStep gs)
	{
		// Adds the step only when that exact string is absent, so repeated calls do not duplicate
		// it.
		if (mActiveGuids.Contains(GuideDefine.GetGuideInfo(gt, gs).ToStringData()) == false)
		{
			mActiveGuids.Add(GuideDefine.GetGuideInfo(gt, gs).ToStringData());
			if (GuideDefine.DebugLog)
			{
				Debug.Log("Activate Guide : " + GuideDefine.GetGuideInfo(gt, gs).ToString());
			}
		}
	}

	public void InActivateGuid(GuideType gt, GuideStep gs)
	{
		// Removes one exact step; other steps of the same type stay active.
		if (IsActiveGuideInfo(gt, gs))
		{
			mActiveGuids.Remove(GuideDefine.GetGuideInfo(gt, gs).ToStringData());
			if (GuideDefine.DebugLog)
			{
				Debug.Log("Inactivate Guide : " + GuideDefine.GetGuideInfo(gt, gs).ToString());
			}
		}
	}


	public void InActivateGuid(GuideType gt)
	{
		// The trailing colon and the match at position 0 keep type 1 ("1:") from matching entries
		// of type 12 ("12:"). Walking backward stops RemoveAt from shifting entries not yet
		// checked.
		string header = (int)gt + ":";
		for (int i = mActiveGuids.Count - 1; i >= 0; i--)
		{
			if (mActiveGuids[i].IndexOf(header) == 0)
			{
				if (GuideDefine.DebugLog)
				{
					Debug.Log("Activate Guide : " + mActiveGuids[i]);
				}
				mActiveGuids.RemoveAt(i);
			}
		}
	}
	public void SetGuidePass(GuideInfo info)
	{
		// Ends the guide entirely: every step of the type is dropped, the type is recorded passed,
		// a Complete event is sent, and savedData is forced to update even when saveStep is false.
		InActivateGuid(info.guideType);
		mPassedGuideType.Add(info.guideType);
		AnalyticsManager.Instance.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Complete,"guide",(int)info.guideType);
		Save(info, true);
		mExecuteGuideInfo = null;
		CurrentGuide = -1;
	}

	public void SetGuideFail(GuideInfo info)
	{
		// Restarts the guide at Step0 and forces a save; the type is not added to the passed list.
		InActivateGuid(info.guideType);
		ActivateGuid(info.guideType, GuideStep.Step0);
		Save(info, true);
		mExecuteGuideInfo = null;
		CurrentGuide = -1;
	}

	/// <summary>
	/// 指定Type完成了 
	/// </summary>
	/// <param name="type">Type.</param>
	public void SetGuidePass(GuideType type)
	{
		// Unlike the GuideInfo overload, this sends no analytics, does not save, and leaves
		// mExecuteGuideInfo and CurrentGuide as they are.
		InActivateGuid(type);
		mPassedGuideType.Add(type);
	}

	public void SetGuideFail(GuideType type)
	{
		// Resets to Step0 without saving and without clearing mExecuteGuideInfo or CurrentGuide.
		InActivateGuid(type);
		ActivateGuid(type, GuideStep.Step0);
	}

	public GuideInfo ExecuteGuide
	{
		get { return mExecuteGuideInfo; }
	}

	public void ResetExecuteGuide()
	{
		mExecuteGuideInfo = null;
	}

	public bool IsExecuteGuideInfo(GuideType gt, GuideStep gs)
	{
		if (GuideDefine.OpenGuide == false)
		{
			return false;
		}

		if (mExecuteGuideInfo == null)
		{
			return false;
		}

		// True only while the given step is the one last started and not yet completed or reset.
		if (mExecuteGuideInfo.guideType == gt && mExecuteGuideInfo.guideStep == gs)
		{
			return true;
		}

		return false;
	}

	public bool IsActiveGuideInfo(GuideType gt, GuideStep gs)
	{
		// Ignores OpenGuide, unlike HasGuide.
		return mActiveGuids.Contains(GuideDefine.GetGuideInfo(gt, gs).ToStringData());
	}

	public bool GuideAvaliable
	{
		// False when guides are off or BattleTransportGate is passed; the setter changes the
		// shared GuideDefine.OpenGuide flag that nearly every check here reads.
		get { return GuideDefine.OpenGuide && !IsGuideFinished(); }
		set { GuideDefine.OpenGuide = value; }
	}
	/// <summary> 是否完成了所有新手引导 </summary>
	public bool IsGuideFinished()
	{
		// Only BattleTransportGate is consulted; other types may still be unpassed.
		return IsGuideTypePassed(GuideType.BattleTransportGate);
	}
	public bool IsGuideTypePassed(GuideType gt)
	{
		// With guides off every type counts as passed, so callers skip guides.
		if (GuideDefine.OpenGuide == false)
		{
			return true;
		}

		if (mPassedGuideType.Contains(gt))
		{
			return true;
		}

		return false;
	}

	public bool IsGuideTypePassed(GuideType gt, GuideStep gs)
	{
		if (GuideDefine.OpenGuide == false)
		{
			return true;
		}

		if (mPassedGuideType.Contains(gt))
		{
			return true;
		}

		// Only the first active entry of the type is compared: gs at or after that active step
		// gives false, gs before it gives true, so active step 3 gives true for 2 and false for 3
		// or 4. A type neither passed nor active gives false.
		for (int i = 0; i < mActiveGuids.Count; i++)
		{
			GuideInfo gi = GuideDefine.GetGuideInfo(mActiveGuids[i]);
			if (gi == null) continue;

			if (gt == gi.guideType)
			{
				if ((int)gs >= (int)gi.guideStep)
				{
					return false;
				}
				else
				{
					return true;
				}
			}
		}

		return false;
	}

	public bool IsFirstTimeEnterGame()
	{
		// True unless guides are off, GameIntroduce is passed, or its active step is numerically
		// above Step0.
		return !IsGuideTypePassed(GuideType.GameIntroduce, GuideStep.Step0);
	}

	public void GotoNext()
	{
		GameManager.GetSingleton().SendNotification("GuideNext");
	}

	public bool IsPrevGuiType(GuideType guide)
	{
		// An empty passed list gives false.
		if (mPassedGuideType.Count <= 0)
		{
			return false;
		}

		return mPassedGuideType[mPassedGuideType.Count - 1] == guide;
	}

	public void SkipGuide()
	{
		// Checked before Reset, because once the list below is written NewbiwTask counts as
		// passed; players who had not passed it get the SevenDayTask activity started here.
		if(!IsGuideTypePassed(GuideType.NewbiwTask))
		{
			ProxyManager.activityProxy.GetActivity(Activity_Type.SevenDayTask).Start();
		}
		Reset();
		mPassedGuideType.Add(GuideType.GameIntroduce);
		mPassedGuideType.Add(GuideType.GameIntroduce2);
		mPassedGuideType.Add(GuideType.BasicElimation);
		mPassedGuideType.Add(GuideType.BasicBomb);
		mPassedGuideType.Add(GuideType.FlashPlane);
		mPassedGuideType.Add(GuideType.BattleRainbow);
		mPassedGuideType.Add(GuideType.ScenseUpgrade);
		mPassedGuideType.Add(GuideType.BattleMagic);
		mPassedGuideType.Add(GuideType.SignReward);
		mPassedGuideType.Add(GuideType.ItemUnlock);
		mPassedGuideType.Add(GuideType.GemUnlock);
		mPassedGuideType.Add(GuideType.DailyMission);
		mPassedGuideType.Add(GuideType.BattleBox);
		mPassedGuideType.Add(GuideType.BattleStatus);
		mPassedGuideType.Add(GuideType.BattleIngredient);
		mPassedGuideType.Add(GuideType.BattleIce);
		mPassedGuideType.Add(GuideType.BattleNut);
		mPassedGuideType.Add(GuideType.DoubleRainbow);
		mPassedGuideType.Add(GuideType.BattleGrass);
		mPassedGuideType.Add(GuideType.BattleTimeLimit);
		mPassedGuideType.Add(GuideType.BattleChain);
		mPassedGuideType.Add(GuideType.BattleTransport);
		mPassedGuideType.Add(GuideType.BattleBar);
		mPassedGuideType.Add(GuideType.BattleClay);
		mPassedGuideType.Add(GuideType.HardLevel);
		mPassedGuideType.Add(GuideType.NewbiwTask);
		mPassedGuideType.Add(GuideType.BattleTransportGate);
		mPassedGuideType.Add(GuideType.Worm);
		mPassedGuideType.Add(GuideType.Lighting);
		// Only savedData is updated; mExecuteGuideInfo and CurrentGuide keep their values.
		Save();
	}

	public bool CheckExtraCondition(GuideType guideType)
	{
		// True when the type is not yet passed and the current level equals its trigger level;
		// types with no case here, such as HardLevel, give false.
		bool passed = ProxyManager.guideDataProxy.IsGuideTypePassed(guideType);
		bool value = false;
		switch(guideType)
		{
		case GuideType.GameIntroduce:
			value = (ProxyManager.cottageProxy.Current == 1);
			break;
		case GuideType.GameIntroduce2:
			value = !(ProxyManager.cottageProxy.Current > 7); // 前七关生效
			// For GameIntroduce2 any level up to 7 qualifies, the passed result is ignored and
			// Step0 is activated again, so it can run on each of those levels even after being
			// passed.
			if(value)
			{
				passed = false;
				ActivateGuid(GuideType.GameIntroduce2, GuideStep.Step0);
			}
			break;
		case GuideType.BasicElimation:
			value = (ProxyManager.cottageProxy.Current == 1);
			break;
		case GuideType.BasicBomb:
			value = (ProxyManager.cottageProxy.Current == 2);
			break;
		case GuideType.BattleRainbow:
			value = (ProxyManager.cottageProxy.Current == 3);
			break;
			
		case GuideType.BattleBox:
			value = (ProxyManager.cottageProxy.Current == 5);
			break;
		case GuideType.BattleStatus:
			value = (ProxyManager.cottageProxy.Current == 7);
			break;
		case GuideType.BattleIngredient:
			value = (ProxyManager.cottageProxy.Current == 9);
			break;
		case GuideType.ItemUnlock:
			value = (ProxyManager.cottageProxy.Current == 10);
			break;
		case GuideType.SignReward:
			value = (ProxyManager.cottageProxy.Current == 11);
			break;
		case GuideType.BattleIce:
			value = (ProxyManager.cottageProxy.Current == 13);
			break;
		case GuideType.NewbiwTask:
			value = (ProxyManager.cottageProxy.Current == 16);
			break;
		case GuideType.BattleNut:
			value = (ProxyManager.cottageProxy.Current == 17);
			break;
		case GuideType.DoubleRainbow:
			value = (ProxyManager.cottageProxy.Current == 20);
			break;
		case GuideType.BattleGrass:
			value = (ProxyManager.cottageProxy.Current == 21);
			break;
		case GuideType.Worm:
			value = (ProxyManager.cottageProxy.Current == 23);
			break;
		case GuideType.BattleTimeLimit:
			value = (ProxyManager.cottageProxy.Current == 25);
			break;
		case GuideType.GemUnlock:
			value = (ProxyManager.cottageProxy.Current == 27);
			break;
		case GuideType.ScenseUpgrade:
			value = (ProxyManager.cottageProxy.Current == 27);
			break;
		case GuideType.BattleChain:
			value = (ProxyManager.cottageProxy.Current == 32);
			break;
		// FlashPlane and BattleMagic share level 8, as GemUnlock and ScenseUpgrade share 27.
		case GuideType.FlashPlane:
		case GuideType.BattleMagic:
			value = (ProxyManager.cottageProxy.Current == 8);
			break;
		case GuideType.DailyMission:
			value = (ProxyManager.cottageProxy.Current == 28);
			break;
		case GuideType.BattleTransport:
			value = (ProxyManager.cottageProxy.Current == 45);
			break;
		case GuideType.BattleBar:
			value = (ProxyManager.cottageProxy.Current == 70);
			break;
		case GuideType.BattleClay:
			value = (ProxyManager.cottageProxy.Current == 61);
			break;
		case GuideType.BattleTransportGate:
			value = (ProxyManager.cottageProxy.Current == 86);
			break;
		case GuideType.Lighting:
			value = (ProxyManager.cottageProxy.Current == 34);
			break;
		}
		return !passed && value;
	}
	public string NetSaveData()
	{
		return savedData;
	}

	public void RecoverFromNet(string data)
	{
		// Replaces both lists and savedData with the received data, subject to the StateManager
		// override in Load.
		Load(data);
	}

	public bool IsGuideProcessing(GuideType _type)
	{
		// -1 matches no type, so this is false between guides.
		return CurrentGuide == (int)_type;
	}

	//在进入关卡时再次验证引导数据，是否异常
	public void recheckGuideData()
	{
		// The integer before the first ':' names each entry's type; an entry with no colon or a
		// non-numeric prefix makes Substring or int.Parse throw. Going backward means removing the
		// current entry leaves lower indices in place.
		for (int i = mActiveGuids.Count - 1; i >= 0; i--)
		{
			int firstIndex = mActiveGuids[i].IndexOf(":");
			int iType 	   = int.Parse( mActiveGuids[i].Substring(0,firstIndex) );

			GuideType gt   = (GuideType)iType;
			if( !CheckActiveGuideLevel(gt) )
			{
				// The GuideType overload drops every step of the type and records it passed,
				// without analytics or saving.
				SetGuidePass(gt);
			}
		}
	}

	private bool CheckActiveGuideLevel(GuideType _type)
	{
		// True while the current level is at or below the guide's trigger level, using the same
		// levels as CheckExtraCondition; types with no case, such as HardLevel, stay active.
		// BattleBox at level 6 gives false, so recheckGuideData passes it.
		bool ref_active = true;
		switch (_type)
		{
		case GuideType.GameIntroduce:
			ref_active = ProxyManager.cottageProxy.Current <= 1;
			break;
		case GuideType.GameIntroduce2:
			ref_active = ProxyManager.cottageProxy.Current <= 7;
			break;
		case GuideType.BasicElimation:
			ref_active = ProxyManager.cottageProxy.Current <= 1;
			break;
		case GuideType.BasicBomb:
			ref_active = ProxyManager.cottageProxy.Current <= 2;
			break;
		case GuideType.BattleRainbow:
			ref_active = ProxyManager.cottageProxy.Current <= 3;
			break;

		case GuideType.BattleBox:
			ref_active = ProxyManager.cottageProxy.Current <= 5;
			break;
		case GuideType.BattleStatus:
			ref_active = ProxyManager.cottageProxy.Current <= 7;
			break;
		case GuideType.BattleIngredient:
			ref_active = ProxyManager.cottageProxy.Current <= 9;
			break;
		case GuideType.ItemUnlock:
			ref_active = ProxyManager.cottageProxy.Current <= 10;
			break;
		case GuideType.SignReward:
			ref_active = ProxyManager.cottageProxy.Current <= 11;
			break;
		case GuideType.BattleIce:
			ref_active = ProxyManager.cottageProxy.Current <= 13;
			break;
		case GuideType.NewbiwTask:
			ref_active = ProxyManager.cottageProxy.Current <= 16;
			break;
		case GuideType.BattleNut:
			ref_active = ProxyManager.cottageProxy.Current <= 17;
			break;
		case GuideType.DoubleRainbow:
			ref_active = ProxyManager.cottageProxy.Current <= 20;
			break;
		case GuideType.BattleGrass:
			ref_active = ProxyManager.cottageProxy.Current <= 21;
			break;
		case GuideType.Worm:
			ref_active = ProxyManager.cottageProxy.Current <= 23;
			break;
		case GuideType.BattleTimeLimit:
			ref_active = ProxyManager.cottageProxy.Current <= 25;
			break;
		case GuideType.GemUnlock:
			ref_active = ProxyManager.cottageProxy.Current <= 27;
			break;
		case GuideType.ScenseUpgrade:
			ref_active = ProxyManager.cottageProxy.Current <= 27;
			break;
		case GuideType.BattleChain:
			ref_active = ProxyManager.cottageProxy.Current <= 32;
			break;
		case GuideType.FlashPlane:
		case GuideType.BattleMagic:
			ref_active = ProxyManager.cottageProxy.Current <= 8;
			break;
		case GuideType.DailyMission:
			ref_active = ProxyManager.cottageProxy.Current <= 28;
			break;
		case GuideType.BattleTransport:
			ref_active = ProxyManager.cottageProxy.Current <= 45;
			break;
		case GuideType.BattleBar:
			ref_active = ProxyManager.cottageProxy.Current <= 70;
			break;
		case GuideType.BattleClay:
			ref_active = ProxyManager.cottageProxy.Current <= 61;
			break;
		case GuideType.BattleTransportGate:
			ref_active = ProxyManager.cottageProxy.Current <= 86;
			break;
		case GuideType.Lighting:
			ref_active = ProxyManager.cottageProxy.Current <= 34;
			break;
		}

		return ref_active;
	}
}
