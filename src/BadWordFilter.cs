/*
 * A lazily created singleton that loads a comma-separated word list through Init and reports
 * whether a string contains any listed word as a substring. Null or empty input never matches.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BadWordFilter {

    static BadWordFilter _instance = null;
    public static BadWordFilter Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new BadWordFilter();
            }
            return _instance;
        }
    }

    List<string> mBadWord;
    private BadWordFilter()
    {
        mBadWord = new List<string>();
    }

    public void Init()
    {
        UnityEngine.Object obj = Resources.Load("Bytes/bad_words");
        // Each Init call appends to the list, so calling it twice duplicates the entries.
        mBadWord.AddRange(obj.ToString().Split(','));
    }

    public bool Check(string str)
    {
        bool bRes = false;
        if (!string.IsNullOrEmpty(str))
        {
            for (int i = 0; i < mBadWord.Count; ++i)
            {
                // Empty entries, such as one left by a trailing comma, are skipped because IndexOf
                // with an empty string returns 0 and would match every input.
                if (string.IsNullOrEmpty(mBadWord[i]))
                {
                    continue;
                }

                if (str.IndexOf(mBadWord[i])>=0)
                {
                    bRes = true;
                    break;
                }
            }
        }
        return bRes;
    }
}
