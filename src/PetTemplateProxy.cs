/*
 * Read-only lookups over the inherited pet template list by id or by position, returning null when
 * no id matches or the index is at or past the end.
 */
using UnityEngine;

public class PetTemplateProxy : FrontTemplateProxy<UNetPkg.PetTemplate>
{
    
    public PetTemplateProxy() : base("PetTemplateProxy")
    {
    
    }
    
    public UNetPkg.PetTemplate GetTemplateById(int id)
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

    public UNetPkg.PetTemplate GetTemplateByIndex(int index)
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
}
