/*
 * Answers scene questions from the inherited scene template list: lookups by id or position, and
 * mapping a cottage id onto scenes through each template's unlock_level.
 */
using UnityEngine;

public class ScenesTemplateProxy : FrontTemplateProxy<UNetPkg.ScenesTemplate>
{
    
    public ScenesTemplateProxy() : base("ScenesTemplateProxy")
    {
    
    }

    public UNetPkg.ScenesTemplate GetTemplateById(int id)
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

    public UNetPkg.ScenesTemplate GetTemplateByIndex(int index)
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

    public int CheckUnlockScense(int cottageid)
    {
        for (int i=0; i<mData.Count;i++)
        {
            if (mData[i].unlock_level == cottageid)
            {
                return mData[i].id;
            }
        }
        return -1;
    }

    /// <summary>
    /// Returns the id just below that of the first scene whose unlock_level exceeds cottageid, or
    /// the last scene's id if none does. With unlock_level 0, 5, 10 on ids 1, 2, 3, cottageid 7
    /// gives 2.
    /// </summary>
    public int FindScenseBelong(int cottageid)
    {
        for (int i=0;i<mData.Count;i++)
        {
            if (mData[i].unlock_level > cottageid)
            {
                return mData[i].id - 1;
            }
        }
        return mData[mData.Count-1].id;
    }
}
