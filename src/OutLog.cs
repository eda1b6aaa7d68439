/*
 * Collects Unity log messages and its own Log calls into a file under the persistent data path,
 * and keeps a short list of lines to draw on screen. Messages can arrive on any thread, so they
 * are queued in the static mWriteTxt under a lock, then written and flushed by Update on the main
 * thread. The first instance to start becomes the static instance and sets the initialized flag.
 * Before that, Log and Show silently drop everything.
 */
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Diagnostics;
using UnityEngine;

public class OutLog : MonoBehaviour
{
    private const int SHOW_LINE_NUM = 30;

    static private bool mInitialized = false;

    static private OutLog mInstance = null;

    static private List<string> mLines = new List<string>();

    static private List<string> mWriteTxt = new List<string>();

    public bool m_enableHandleLog = true;
    public bool m_cleanWhenStartup = true;
    public bool m_attachTime = true;
    public bool m_logStackTrace = false;
    public bool m_logImmediately = false;
    public bool m_logOnScreen = false;

    StreamWriter m_writer = null;

    StringBuilder m_strBuff = new StringBuilder();

    void Start()
    {
        // A second instance returns here without opening a file or hooking the log callback.
        if (OutLog.mInstance != null) return;
        string path = Application.persistentDataPath + "/outLog.txt";
        if (m_cleanWhenStartup && File.Exists(path))
        {
            File.Delete(path);
        }
        // Append mode keeps the lines from earlier runs when m_cleanWhenStartup is off.
        m_writer = new StreamWriter(path, true, Encoding.UTF8);
        OutLog.mInstance = this;
        OutLog.mInitialized = true;
        Application.logMessageReceivedThreaded += HandleLog;
    }
    void Update()
    {
        WriteLog();
    }
    void OnDestroy()
    {
        if (OutLog.mInstance != this) return;
        Application.logMessageReceivedThreaded -= HandleLog;
        if (m_writer != null)
        {
            m_writer.Close();
            m_writer = null;
        }
        OutLog.mInitialized = false;
        OutLog.mInstance = null;
    }

    void WriteLog()
    {
        lock (mWriteTxt)
        {
            if (m_writer == null) return;
            // The list is cleared under the same lock, so each queued line is written once.
            if (mWriteTxt.Count > 0)
            {
                for (int i = 0; i < mWriteTxt.Count; ++i)
                {
                    m_writer.WriteLine(mWriteTxt[i]);
                }
                mWriteTxt.Clear();
                m_writer.Flush();
            }
        }
    }
    void HandleLog(string logString, string stackTrace, LogType type)
    {
        // Errors and exceptions bypass m_enableHandleLog and always log their stack trace. They
        // are also the only messages shown on screen when m_logOnScreen is set.
        bool errLog = (type == LogType.Error) || (type == LogType.Exception);
        if (!m_enableHandleLog && !errLog) return;

        Log(logString);
        if (m_logStackTrace || errLog)
        {
            Log(stackTrace);
        }
        // m_logImmediately writes at once, on whichever thread raised the log, instead of waiting
        // for Update.
        if (m_logImmediately) WriteLog();
        if (m_logOnScreen && errLog)
        {
            Show(logString);
            if (m_logStackTrace || errLog)
            {
                Show(stackTrace);
            }
        }
    }

    private static string GetString(params object[] objs)
    {
        StringBuilder text = new StringBuilder();
        for (int i = 0; i < objs.Length; ++i)
        {
            if (i > 0) text.Append(',');
            // A null element throws here.
            text.Append(objs[i].ToString());
        }
        return text.ToString();
    }
    /// <summary>
    /// 记录log文件
    /// </summary>
    /// <param name="text"></param>
    public static void Log(string text)
    {
        if (!OutLog.mInitialized) return;
        if (OutLog.mInstance.m_attachTime)
        {
            // The timestamp prefix has millisecond precision and ends with a space.
            string dataTime = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff ");
            text = dataTime + text;
        }
        lock (mWriteTxt)
        {
            mWriteTxt.Add(text);
        }
    }
    public static void Log(params object[] objs)
    {
        Log(GetString(objs));
    }
    public static void LogWithStackTrace(string msg)
    {
        StackTrace trace = new StackTrace(true);
        StringBuilder builder = new StringBuilder();
        builder.Append(msg);
        // Frame 0 is this method itself, so the trace starts at its caller. Each frame becomes an
        // indented "Name() (at file:line)" line.
        for (int i = 1; i < trace.FrameCount; ++i)
        {
            StackFrame frame = trace.GetFrame(i);
            builder.Append("\n    ").Append(frame.GetMethod().Name).Append("()");
            builder.Append(" (at ").Append(Path.GetFileName(frame.GetFileName()));
            builder.Append(":").Append(frame.GetFileLineNumber()).Append(")");
        }
        string text = builder.ToString();
        Log(text);
        Show(text);
    }

    /// <summary>
    /// 把log显示在屏幕上
    /// </summary>
    /// <param name="text"></param>
    public static void Show(string text)
    {
        if (!OutLog.mInitialized) return;
        if (Application.isPlaying)
        {
            lock (mLines)
            {
                string[] strs = text.Split('\n');
                // When lines are already held, one extra slot is counted for the blank separator
                // line. For example, with 28 lines held and a 3-line message, addLen is 4 and
                // remainLen is 2, so the two oldest lines are removed and the list ends at 30.
                int addLen = (mLines.Count == 0) ? strs.Length : (strs.Length + 1);
                int leftLen = mLines.Count;
                int remainLen = SHOW_LINE_NUM - leftLen;
                if (addLen > remainLen)
                {
                    int removeLen = addLen - remainLen;
                    // A message longer than 30 lines empties the list but is still added in full.
                    if (removeLen > leftLen) removeLen = leftLen;
                    mLines.RemoveRange(0, removeLen);
                }
                if (mLines.Count > 0 && !string.IsNullOrEmpty(mLines[mLines.Count - 1]))
                {
                    mLines.Add(string.Empty);
                }
                mLines.AddRange(strs);
            }
        }
    }
    public static void Show(params object[] objs)
    {
        Show(GetString(objs));
    }

    public static void LogAndShow(params object[] objs)
    {
        if (!OutLog.mInitialized) return;
        string str = GetString(objs);
        Log(str);
        Show(str);
    }

    public static void ClearScreen()
    {
        mLines.Clear();
    }

    void OnGUI()
    {
        if (m_logOnScreen)
        {
            m_strBuff.Length = 0;
            lock (mLines)
            {
                for (int i = 0, count = mLines.Count; i < count; i++)
                {
                    m_strBuff.Append(mLines[i]).Append("\n");
                }
            }
            GUI.color = Color.red;
            GUILayout.Label(m_strBuff.ToString());
        }
    }
}
