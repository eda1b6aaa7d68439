/*
 * Looks up mission templates in the inherited mData list by id or by position, and reorders that
 * list in place to draw random missions. GetRandom, ReplaceWithRandom and RelpaceIndex swap
 * entries, so later index lookups see the new order.
 */
using UnityEngine;

public class MissionTemplateProxy : FrontTemplateProxy<UNetPkg.MissionTemplate>
{
    
    public MissionTemplateProxy() : base("MissionTemplateProxy")
    {
    
    }
    
    public UNetPkg.MissionTemplate GetTemplateById(int id)
    {
        for (int i=0; i< mData.Count; i++)
        {
            if (mData[i].id == id)
            {
                return mData[i];
            }
        }
        return null;
    }

    public int GetDataCount()
    {
        return mData.Count;
    }

    public UNetPkg.MissionTemplate GetTemplateByIndex(int index)
    {
        if (index < mData.Count)
        {
            return mData[index];
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// 从数据里随机挑出一个
    /// </summary>
    /// <param name="exceptionCount"> 例外的数量 </param>
    /// <returns></returns>
    public UNetPkg.MissionTemplate GetRandom(int exceptionCount)
    {
        // Random.Range with ints excludes its upper bound, so the pick comes from the first Count
        // - exceptionCount slots. Swapping the pick into slot Count-1-exceptionCount keeps it out
        // of later calls: with 10 entries, calls with 0, 1 and 2 draw from 0..9, 0..8 and 0..7 and
        // never repeat.
        int index = Random.Range(0, mData.Count - exceptionCount);
        UNetPkg.MissionTemplate selected = mData[index];
        mData[index] = mData[mData.Count - 1 - exceptionCount];
        mData[mData.Count - 1 - exceptionCount] = selected;
        return selected;
    }

    /// <summary>
    /// 从数据里随机挑出一个来替换
    /// </summary>
    public UNetPkg.MissionTemplate ReplaceWithRandom(int id)
    {
        int indexOfArray = mData.FindIndex(x => x.id == id);
        // Draws only from the slots before the last three; with 10 entries the index is 0..6, and
        // the template with the given id moves into that slot.
        int index = Random.Range(0, mData.Count - 3);
        UNetPkg.MissionTemplate selected = mData[index];
        mData[index] = mData[indexOfArray];
        mData[indexOfArray] = selected;
        return selected;
    }

    public void RelpaceIndex(int sourceId,int target)
    {
        int indexOfArray = mData.FindIndex(x => x.id == sourceId);
        UNetPkg.MissionTemplate selected = mData[indexOfArray];
        mData[indexOfArray] = mData[target];
        mData[target] = selected;
    }
}
