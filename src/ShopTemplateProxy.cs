/*
 * Looks up shop templates in the inherited list by id, store sku, icon or position. It also turns
 * templates whose level field holds a comma-separated pair into OnlineActivty ranges.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShopTemplateProxy : FrontTemplateProxy<UNetPkg.ShopTemplate>
{
    
    public ShopTemplateProxy() : base("ShopTemplateProxy")
    {
    
    }
    
    public UNetPkg.ShopTemplate GetTemplateById(int id)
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

    public UNetPkg.ShopTemplate GetTemplateBySku(string sku)
    {
        for (int i = 0; i < mData.Count; i++)
        {
            // Exact, case-sensitive match on sku; the first template found wins.
            if (mData[i].sku == sku)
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

    public UNetPkg.ShopTemplate GetTemplateByIndex(int index)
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

    public UNetPkg.ShopTemplate GetTemplateByIdentify(string identify)
    {
        for (int i=0; i< mData.Count; i++)
        {
            if (mData[i].icon == identify)
            {
                return mData[i];
            }
        }
        return null;
    }

    public List<OnlineActivty> GetTemplateOnline()
    {
        List<OnlineActivty> temp = new List<OnlineActivty>();
        for (int i = 0; i < mData.Count; i++)
        {
            // Templates whose level has no comma are skipped. "3,8" becomes min 3 and max 8;
            // everything after the first comma goes to int.Parse as one string, so a non-numeric
            // part throws FormatException.
            int sep = mData[i].level.IndexOf(",");
            if (sep > -1)
            {
                OnlineActivty add = new OnlineActivty();
                add.id = mData[i].id;
                add.min = int.Parse(mData[i].level.Substring(0, sep));
                add.max = int.Parse(mData[i].level.Substring(sep + 1));
                temp.Add(add);
            }
        }
        return temp;
    }
}
