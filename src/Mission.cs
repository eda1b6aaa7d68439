/*
 * Tracks one mission's progress toward a target. Reset fills the type and target from a
 * MissionTemplate and clears progress. Increase adds progress; on reaching the target it clamps
 * it, sets status 1 and sends the completion notice, popup and analytics event. The stream methods
 * save and restore all five ints in order.
 */
#define RELEASE
using System;
using UnityEngine;
using FairyGUI;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;
using UNetPkg;
using LanraRel;

[Serializable]
public class Mission
{
    public int missionId;
    public MISSION_TYPE missionType;
    public int status;
    public int current;
    public int target;

    public Mission()
    {

    }

    /// <summary>
    /// A templateid below zero, the default, reloads the template of the current missionId.
    /// </summary>
    public void Reset(int templateid = -1)
    {
        MissionTemplate template = ProxyManager.missionTmeplateProxy.GetTemplateById(templateid<0?missionId:templateid);
        missionId = template.id;
        missionType = (MISSION_TYPE)template.mission_type;
        status = 0;
        current = 0;
        target = template.request;
    }

    public void Reset(MissionTemplate template)
    {
        missionType = (MISSION_TYPE)template.mission_type;
        missionId = template.id; 
        status = 0;
        current = 0;
        target = template.request;
    }

    /// <summary>
    /// Once status is 1 further calls return early, so the completion events fire once per Reset.
    /// With target 5, current 3 and val 4, current is clamped to 5 and status becomes 1.
    /// </summary>
    public void Increase(int val)
    {
        if (status == 1)
        {
            return;
        }
        current += val;
        if (current >= target)
        {
            current = target;
            status = 1;
            GameManager.GetSingleton().SendNotification("MissionComplete", missionId);
            UIPopCenter.Instance.PushMission(missionId);
            AnalyticsManager.Instance.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Complete, "dailymission", missionId);
        }
        else
        {
            // Progress that stays below the target only sends MissionProcessed.
            GameManager.GetSingleton().SendNotification("MissionProcessed");
        }
    }

    public bool IsComplete()
    {
        return status == 1;
    }

    /// <summary>
    /// Returns the byte count of the written buffer.
    /// </summary>
    public int ToDataSteam(out byte[] result)
    {
        ByteStreamWriter bs = new ByteStreamWriter();
        ToDataSteamWriter(ref bs);
        result = bs.GetBuffer();
        bs.Dispose();
        return result.Length;
    }

    public void ToStruct(byte[] data)
    {
        ByteStreamReader bs = new ByteStreamReader(data);
        ToStructReader(ref bs);
        bs.Dispose();
    }

    public void ToDataSteamWriter(ref ByteStreamWriter bsw)
    {
        bsw.WriteInt(missionId);
        bsw.WriteInt((int)missionType);
        bsw.WriteInt(status);
        bsw.WriteInt(current);
        bsw.WriteInt(target);
    }

    /// <summary>
    /// The field order must match ToDataSteamWriter.
    /// </summary>
    public void ToStructReader(ref ByteStreamReader bsr)
    {
        missionId = bsr.ReadInt();
        missionType = (MISSION_TYPE)bsr.ReadInt();
        status = bsr.ReadInt();
        current = bsr.ReadInt();
        target = bsr.ReadInt();
    }
}
