/*
 * Holds tables of records read from XML text assets and offers lookups over them.
 * FrontTemplateProxy<T> parses one resource file into a List<T>. It creates a T for each element
 * under the root and lets T fill its own fields through a public InitAttributes method found by
 * reflection. The subclasses add linear searches by id, index or type over that list. Lookups see
 * only what the last Init call loaded, so Init has to run before any Get method returns data.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

using UNetPkg;

/// <summary>
/// Load state of a proxy. A new proxy starts at Unload, the enum's zero value, and Init sets Loaded
/// only after every record has been added.
/// </summary>
public enum FrontTemplateState
{
    Unload,
    Loaded,
}

public class BaseValueProxy : FrontTemplateProxy<BaseValue>
{
    public BaseValueProxy() : base("BaseValueProxy")
    {

    }

    /// <summary>
    /// Returns the first parsed record, so the base value file is read as a one-record table; an
    /// empty list makes the indexer throw.
    /// </summary>
    public BaseValue GetBaseValue()
    {
        return this.mData[0];
    }
}

public class ActivityTemplateProxy : FrontTemplateProxy<ActivityTemplate>
{
    public ActivityTemplateProxy() : base("ActivityTemplateProxy")
    {
    }

    /// <summary>
    /// Linear scan that returns the first record whose id matches, or null when none does; with
    /// duplicate ids, later records are never returned.
    /// </summary>
    public ActivityTemplate GetTemplateById(int id)
    {
        for (int i = 0; i < this.mData.Count; i++)
        {
            if (this.mData[i].id == id)
            {
                return this.mData[i];
            }
        }
        return null;
    }

    public int GetDataCount()
    {
        return this.mData.Count;
    }

    /// <summary>
    /// Only the upper bound is checked, so an index at or past Count gives null instead of an
    /// exception.
    /// </summary>
    public ActivityTemplate GetTemplateByIndex(int index)
    {
        if (index < this.mData.Count)
        {
            return this.mData[index];
        }
        return null;
    }
}

public class CollectTemplateProxy : FrontTemplateProxy<CollectTemplate>
{
    public CollectTemplateProxy() : base("CollectTemplateProxy")
    {
    }

    public CollectTemplate GetTemplateById(int id)
    {
        for (int i = 0; i < this.mData.Count; i++)
        {
            if (this.mData[i].id == id)
            {
                return this.mData[i];
            }
        }
        return null;
    }

    public int GetDataCount()
    {
        return this.mData.Count;
    }

    public CollectTemplate GetTemplateByIndex(int index)
    {
        if (index < this.mData.Count)
        {
            return this.mData[index];
        }
        return null;
    }
}

public class DungeonTemplateProxy : FrontTemplateProxy<DungeonTemplate>
{
    public DungeonTemplateProxy() : base("DungeonTemplateProxy")
    {
    }

    public DungeonTemplate GetTemplateById(int id)
    {
        for (int i = 0; i < this.mData.Count; i++)
        {
            if (this.mData[i].id == id)
            {
                return this.mData[i];
            }
        }
        return null;
    }

    public int GetDataCount()
    {
        return this.mData.Count;
    }

    public DungeonTemplate GetTemplateByIndex(int index)
    {
        if (index < this.mData.Count)
        {
            return this.mData[index];
        }
        return null;
    }
}

/// <summary>
/// mData is public and shared with the subclasses, which only read from it; Init is the one place
/// that refills it.
/// </summary>
public class FrontTemplateProxy<T>
{
    public string mName;
    public List<T> mData;
	public FrontTemplateState mResState;

    public FrontTemplateProxy(string _name)
    {
        this.mName = _name;
        this.mData = new List<T>();
    }

    public void AddElement(T temp)
    {
        this.mData.Add(temp);
    }

    // Reads Resources/Xml/<file>: every element under the root is one record, whose child
    // elements the record class reads itself with InitAttributes.
    public void Init(string filename)
    {
        // Clearing first makes a repeated Init replace the records rather than append to them.
        this.mData.Clear();
        XmlDocument doc = new XmlDocument();
        // With no resolver, XmlDocument does not fetch external DTDs or entities that the file
        // refers to.
        doc.XmlResolver = null;
        // The extension is stripped because Resources.Load takes a path without one, so "mail.xml"
        // is read from Resources/Xml/mail.
        doc.LoadXml((Resources.Load("Xml/" + System.IO.Path.GetFileNameWithoutExtension(filename)) as TextAsset).text);
        // Looked up once per file. T must expose a public instance InitAttributes that takes an
        // XmlNodeList, and Activator.CreateInstance<T> needs a public parameterless constructor.
        System.Reflection.MethodInfo initAttributes = typeof(T).GetMethod("InitAttributes");
        XmlNodeList nodes = doc.DocumentElement.ChildNodes;
        for (int i = 0; i < nodes.Count; i++)
        {
            // Comments and whitespace text between records are skipped, so each created T comes
            // from a real element.
            if (nodes[i].NodeType != XmlNodeType.Element)
            {
                continue;
            }
            T temp = Activator.CreateInstance<T>();
            initAttributes.Invoke(temp, new object[] { nodes[i].ChildNodes });
            AddElement(temp);
        }
        this.mResState = FrontTemplateState.Loaded;
    }
}

public class Item3DTemplateProxy : FrontTemplateProxy<Item3DTemplate>
{
    public Item3DTemplateProxy() : base("Item3DTemplateProxy")
    {

    }

    public Item3DTemplate GetTemplateById(int id)
    {
        for (int i = 0; i < this.mData.Count; i++)
        {
            if (this.mData[i].id == id)
            {
                return this.mData[i];
            }
        }
        return null;
    }

    public int GetDataCount()
    {
        return this.mData.Count;
    }

    public Item3DTemplate GetTemplateByIndex(int index)
    {
        if (index < this.mData.Count)
        {
            return this.mData[index];
        }
        return null;
    }
}

public class ItemTemplateProxy : FrontTemplateProxy<ItemTemplate>
{
    public ItemTemplateProxy() : base("ItemTemplateProxy")
    {
    }

    public ItemTemplate GetTemplateById(int id)
    {
        for (int i = 0; i < this.mData.Count; i++)
        {
            if (this.mData[i].id == id)
            {
                return this.mData[i];
            }
        }
        return null;
    }

    public int GetDataCount()
    {
        return this.mData.Count;
    }

    public ItemTemplate GetTemplateByIndex(int index)
    {
        if (index < this.mData.Count)
        {
            return this.mData[index];
        }
        return null;
    }
}

public class MailTemplateProxy : FrontTemplateProxy<MailTemplate>
{
    public MailTemplateProxy() : base("MailTemplateProxy")
    {

    }

    public MailTemplate GetTemplateById(int id)
    {
        for (int i = 0; i < this.mData.Count; i++)
        {
            if(this.mData[i].id == id)
            {
                return this.mData[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Compares the stored int type with the enum's underlying value and returns the first match,
    /// or null.
    /// </summary>
    public MailTemplate GetTemplateByType(Mail_Type type)
    {
        for(int i = 0; i < this.mData.Count; i++)
        {
            if(this.mData[i].type == (int)type)
            {
                return this.mData[i];
            }
        }
        return null;
    }

    public int GetDataCount()
    {
        return this.mData.Count;
    }

    public MailTemplate GetTemplateByIndex(int index)
    {
        if(index < this.mData.Count)
        {
            return this.mData[index];
        }
        return null;
    }
}
