/*
 * Game helpers. Texts come from text set 0 (TEXTSET.TEXTSET_TEXT) of ExternalTextManager: an int
 * id is the entry's place in the text index, a string id its "index" attribute. Server time is in
 * milliseconds since 1970-01-01 UTC: TimeManager's synced and ticking ServerTime once the server
 * has answered, the machine clock before that; a day is a whole 86400000 ms of it, the same day
 * boundary TimeManager uses for DAY_PASS. PopConfirm opens UIConfirmBox with a UIConfirmVO.
 * CreateParticleEffect clones Resources "Particles/<name>" under the parent through
 * UnityUtil.CreateObject; with sameLayer (the default) it takes the parent's layer.
 * ParseTimeSeconds formats a span of seconds, negative as zero, the clock fields in two digits:
 * SHOW_HMS_ALIGN gives "HH:MM:SS" (with showDay and a day or more "Nd HH:MM:SS"; without showHour
 * the hours fold into the minutes), SHOW_MS_ALIGN "MM:SS" with the hours folded into the minutes,
 * MON_D "Nd Hh"; without showSecond the seconds are left off. Hex strings are written the way
 * BitConverter writes them, "0A-1B-2C" (PlayerPrefManager.CheckExistSave takes a '-' in the
 * server's copy of the save as the sign that there is one).
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class Utility
{
    public enum TIME_FMT
    {
        SHOW_HMS_ALIGN,
        SHOW_MS_ALIGN,
        MON_D,
    }

    public static string GetString(int id)
    {
        return ExternalTextManager.GetSingleton().GetString(TEXTSET.TEXTSET_TEXT, id);
    }

    public static string GetString(string id)
    {
        return ExternalTextManager.GetSingleton().GetString(TEXTSET.TEXTSET_TEXT, id);
    }

    public static long GetCurrentServerTime()
    {
        if (TimeManager.Instance != null && TimeManager.Instance.ServerTime > 0)
        {
            return TimeManager.Instance.ServerTime;
        }
        return (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
    }

    public static int GetCurrentDay()
    {
        return (int)(GetCurrentServerTime() / 86400000L);
    }

    public static void PopConfirm(string desc, string oktext = "", bool withCancel = false, Action okCallback = null, Action cancelCallback = null)
    {
        UIConfirmVO vo = new UIConfirmVO();
        vo.desc = desc;
        vo.oktext = oktext;
        vo.withCancel = withCancel;
        vo.okCallback = okCallback;
        vo.cancelCallback = cancelCallback;
        UIPanelManager.Instance.OpenUI(UIConfirmBox.UIName);
        GameManager.GetSingleton().SendNotification(UIConfirmBoxMediator.Notify.Notify_RefreshUI, vo);
    }

    public static GameObject CreateParticleEffect(string name, Transform parent, bool sameLayer = true)
    {
        GameObject prefab = Resources.Load(ProjectDefine.ParticleInResPath + name) as GameObject;
        return UnityUtil.CreateObject(prefab, parent, sameLayer);
    }

    public static void ParseIntString(string str, ref List<int> result, char separator = ',', bool clear = false)
    {
        if (result == null)
        {
            result = new List<int>();
        }
        if (clear)
        {
            result.Clear();
        }
        if (string.IsNullOrEmpty(str))
        {
            return;
        }
        string[] parts = str.Split(separator);
        for (int i = 0; i < parts.Length; i++)
        {
            string part = parts[i].Trim();
            if (part.Length > 0)
            {
                result.Add(int.Parse(part));
            }
        }
    }

    public static string ParseTimeSeconds(long seconds, TIME_FMT fmt = TIME_FMT.SHOW_HMS_ALIGN, bool showDay = false, bool showHour = true, bool showSecond = true)
    {
        if (seconds < 0)
        {
            seconds = 0;
        }
        long sec = seconds % 60;
        StringBuilder sb = new StringBuilder();
        switch (fmt)
        {
            case TIME_FMT.MON_D:
                return string.Format("{0}d {1}h", seconds / 86400, seconds / 3600 % 24);
            case TIME_FMT.SHOW_MS_ALIGN:
                sb.Append((seconds / 60).ToString("D2"));
                break;
            default:
                long hours = seconds / 3600;
                if (showDay && hours >= 24)
                {
                    sb.Append(hours / 24).Append("d ");
                    hours %= 24;
                }
                if (showHour)
                {
                    sb.Append(hours.ToString("D2")).Append(':');
                    sb.Append((seconds / 60 % 60).ToString("D2"));
                }
                else
                {
                    sb.Append((seconds / 60).ToString("D2"));
                }
                break;
        }
        if (showSecond)
        {
            sb.Append(':').Append(sec.ToString("D2"));
        }
        return sb.ToString();
    }

    public static byte[] ToHexBytes(string hex)
    {
        if (string.IsNullOrEmpty(hex))
        {
            return new byte[0];
        }
        string[] parts = hex.Split('-');
        byte[] result = new byte[parts.Length];
        for (int i = 0; i < parts.Length; i++)
        {
            result[i] = Convert.ToByte(parts[i], 16);
        }
        return result;
    }

    public static string ToHexString(byte[] data)
    {
        return BitConverter.ToString(data);
    }

    public static void GetRandomArray(ref List<int> source, ref List<int> result, int count)
    {
        List<int> left = new List<int>(source);
        for (int i = 0; i < count && left.Count > 0; i++)
        {
            int index = UnityEngine.Random.Range(0, left.Count);
            result.Add(left[index]);
            left.RemoveAt(index);
        }
    }
}
