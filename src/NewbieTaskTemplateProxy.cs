/*
 * Read-only lookups over the inherited newbie task template list, by id, by list position or by
 * the icon field; each returns the first match or null.
 */
using UnityEngine;

public class NewbieTaskTemplateProxy : FrontTemplateProxy<UNetPkg.NewbieTaskTemplate>
{
    
    public NewbieTaskTemplateProxy() : base("NewbieTaskTemplateProxy")
    {
    
    }
    
    public UNetPkg.NewbieTaskTemplate GetTemplateById(int id)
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

    public UNetPkg.NewbieTaskTemplate GetTemplateByIndex(int index)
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

    public UNetPkg.NewbieTaskTemplate GetTemplateByIdentify(string identify)
    {
        for (int i=0; i< mData.Count; i++)
        {
            // Compares identify with icon by exact string equality; when several templates share
            // an icon, the earliest in the list wins.
            if (mData[i].icon == identify)
            {
                return mData[i];
            }
        }
        return null;
    }

}
