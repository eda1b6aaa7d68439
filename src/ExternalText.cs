/*
 * Loads one localized string table from an XML text resource under Xml/. For each element it takes
 * the attribute named after the current language and keeps the text in a list, plus a map from
 * each element's index attribute to its list position. Lookups can go by list position or by that
 * key.
 */
using System;
using UnityEngine;
using System.IO;
using System.Xml;
using System.Collections.Generic;

public class TEXTSET
{
    /// <summary>
    /// Language codes map to XML attribute names in GetAtributesByLanguage, and the file names are
    /// listed by ExternalTextManager.
    /// </summary>
    public const int TEXTSET_TEXT = 0;
    public const string TEXTSET_FILE_TEXT = "TextIndex.xml";
    public const string TEXTSET_INIT_TEXT = "TextIndex_Init.xml";

    public const int Language_English = 0;
    public const int Language_German = 1;
    public const int Language_Spain = 2;
    public const int Language_Portugal = 3;
    public const int Language_France = 4;
    public const int Language_Chinese = 5;
}

public class ExternalText
{
    int mCurrentLanguage;
    string tablename;
    private Dictionary<string, int> contentIndexMapping;
    private List<string> contents;

    public ExternalText()
    {
        contentIndexMapping = new Dictionary<string, int>();
        contents = new List<string>();
    }

    public string GetAtributesByLanguage(int lang)
    {
	    // Any code without a case falls back to the english attribute.
	    switch(lang)
	    {
		    case TEXTSET.Language_Chinese: return "chinese";
		    case TEXTSET.Language_English: return "english";
            case TEXTSET.Language_France: return "france";
            case TEXTSET.Language_German: return "german";
            case TEXTSET.Language_Portugal: return "portugal";
            case TEXTSET.Language_Spain: return "spain";
	    }

	    return "english";
    }

    public void LoadStringIndex(string filename)
    {
        string xmlPath = "Xml/" + System.IO.Path.GetFileNameWithoutExtension(filename);

        XmlDocument doc = new XmlDocument();
        doc.XmlResolver = null;
        // Reads the text of the loaded resource; a missing resource gives null here and a
        // NullReferenceException.
        doc.LoadXml(Resources.Load(xmlPath).ToString());
        
        XmlNodeList nodes = doc.SelectSingleNode("stringindex").ChildNodes;

        // Keeps the part before the first dot; a name with no dot makes Substring throw.
        tablename = filename.Substring(0, filename.IndexOf("."));
        string index, content;

        string language = GetAtributesByLanguage(LocalizationManager.Instance.currnetLanguage);

        for (int i = 0; i < nodes.Count; i++)
        {
            // Elements lacking the current language's attribute are skipped, so list positions
            // count only the kept elements in document order.
            if (nodes[i].Attributes == null || nodes[i].Attributes[language] == null)
            {
            }
            else
            {
                // An element with the language attribute but no index attribute throws here, and a
                // repeated index makes Dictionary.Add throw.
                index = nodes[i].Attributes["index"].Value;
                content = nodes[i].Attributes[language].Value;

                if (string.IsNullOrEmpty(content))
                {
                    // Empty text becomes the literal 'NULL', so lookups never return an empty
                    // string for a kept entry.
                    content = "'NULL'";
                }
                else
                {
                }
                contentIndexMapping.Add(index, contents.Count);
                contents.Add(content);
            }
        }
    }

    public string GetStringByArrayIndex(int index)
    {
        // A negative index is not caught here and makes the list indexer throw.
        if (index < contents.Count)
        {
            return contents[index];
        }
        return null;
    }

    /// <summary>
    /// Returns null for an unknown key, which ExternalTextManager turns into a placeholder.
    /// </summary>
    public string GetStringByKey(string key)
    {
        if (contentIndexMapping.ContainsKey(key))
        {
            return contents[contentIndexMapping[key]];
        }
        return null;
    }

    public void SetCurrentLanguage(int language)
    {
        mCurrentLanguage = language;
    }

    public int GetCurrentLanguage()
    {
        return 0;
    }
}
