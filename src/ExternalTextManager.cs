/*
 * Lazily created singleton that holds one loaded ExternalText and serves its strings. Before
 * returning a string, it fills %P or %p markers from a queue of parameters set through
 * SetTextPrams. It also strips a leading %Align marker and saves that marker's flag for
 * GetTextSetting. Parameters must be queued before the GetString call that uses them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public enum ExternalSetting
{
    ExternalSetting_Align,          //0
}

public class ExternalTextManager
{
    List<ExternalText> allTextSet;

    List<string> allTextSetName;

    static ExternalTextManager _manager = null;

    int mLanguage;

    /// <summary>
    /// Starts at -1, so LoadBaseTextSet must first be called with a set id of 0 or more, or the
    /// name lookup throws.
    /// </summary>
    public int curSet = -1;

    public ExternalTextManager()
    {
        allTextSet = new List<ExternalText>();
        parseObjs = new List<object>();
        allTextSetName = new List<string>();

        // List order gives the set ids: 0 is TextIndex.xml and 1 is TextIndex_Init.xml.
        allTextSetName.Add(TEXTSET.TEXTSET_FILE_TEXT);
        allTextSetName.Add(TEXTSET.TEXTSET_INIT_TEXT);

        InitTextSettings();
    }

    public static ExternalTextManager GetSingleton()
    {
        if (_manager == null)
        {
            _manager = new ExternalTextManager();
        }
        return _manager;
    }

    public void LoadBaseTextSet(int setid = -1)
    {
        if (setid >= 0)
            curSet = setid;

        // Only one set is kept, always at position 0. For example, after LoadBaseTextSet(1),
        // GetString(1, ...) returns the placeholder Text[1][...] and GetString(0, ...) reads the
        // Init file.
        allTextSet.Clear();

        ExternalText et = new ExternalText();
        et.LoadStringIndex(allTextSetName[curSet]);
        allTextSet.Add(et);
    }

    private void FreeTextSet(int index)
    {
        if (index < allTextSet.Count)
        {
        }
    }
    
    public string GetString(int setID, int key)
    {
        if (setID < 0 || setID >= allTextSet.Count)
        {
            // A missing set or string yields a visible placeholder such as Text[0][5] instead of
            // null.
            return string.Format("Text[{0}][{1}]", setID, key);
        }
        ExternalText index = allTextSet[setID];
        int lang = index.GetCurrentLanguage();
        string text = index.GetStringByArrayIndex(key);
        if (!string.IsNullOrEmpty(text))
        {
            ParseText(ref text);
        }
        else
        {
            text = string.Format("Text[{0}][{1}]", setID, key);
        }
        return text;
    }

    public string GetString(int setID, string key)
    {
        if (setID < 0 || setID >= allTextSet.Count)
        {
            return string.Format("Text[{0}][{1}]", setID, key);
        }
        ExternalText index = allTextSet[setID];
        string text = index.GetStringByKey(key);
        if (!string.IsNullOrEmpty(text))
        {
            ParseText(ref text);
        }
        else
        {
            text = string.Format("Text[{0}][{1}]", setID, key);
        }
        return text;
    }

    /// <summary>
    /// A FIFO queue: each marker filled takes the oldest entry, and unused entries carry over to
    /// the next GetString until CleanTextparams.
    /// </summary>
    List<object> parseObjs;

    public void SetTextPrams(object obj)
    {
        parseObjs.Add(obj);
    }

    public void CleanTextparams()
    {
        parseObjs.Clear();
    }

    private void ParseText(ref string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            Debug.LogError("text not exist!");
            return;
        }

        // Reset on every parse, so the saved flag belongs only to the last string parsed.
        textSettings[ExternalSetting.ExternalSetting_Align] = null;

        int index = -1;

        // All %P markers are filled before any %p, since %p is searched only when no %P is left.
        // For example, "Get %P in %P" with 100 and 3 queued becomes "Get 100 in 3".
        while ((index = text.IndexOf("%P")) >= 0 || (index = text.IndexOf("%p")) >= 0)
        {
            if (parseObjs.Count < 1)
            {
                break;
            }

            string tmpStr = text.Substring(index + 2);
            text = text.Substring(0, index) + parseObjs[0].ToString() + tmpStr;
            parseObjs.RemoveAt(0);
        }

        index = -1;
        while ((index = text.IndexOf("%Align")) >= 0)
        {
            // Skips the character after the six-character marker and takes the next one as the
            // flag. The text up to and including the flag is dropped, so too short a remainder
            // makes Substring throw.
            string alignFlag = text.Substring(index + 7, 1);
            textSettings[ExternalSetting.ExternalSetting_Align] = alignFlag;

            text = text.Substring(index + 8);
            break;
        }
    }

    Dictionary<ExternalSetting, string> textSettings;

    private void InitTextSettings()
    {
        textSettings = new Dictionary<ExternalSetting, string>();
        textSettings.Add(ExternalSetting.ExternalSetting_Align, null);
    }

    public string GetTextSetting(ExternalSetting setting)
    {
        if (!textSettings.ContainsKey(setting))
        {
            return null;
        }

        return textSettings[setting];
    }

    /// <summary>
    /// True once any text set has been loaded.
    /// </summary>
    public bool Ready
    {
        get
        {
            return allTextSet.Count > 0;
        }
    }
}
