/*
 * Sends each message to Unity's console and, while the UI console is enabled, also to a bounded
 * text buffer. After each new line, onNewUILog subscribers receive the buffer's full contents. The
 * colour overloads wrap the text in a rich-text color tag and pass it to Log(object), so every Log
 * call reaches AddToUILog. DelegatesList is a separate formatting helper.
 */
using System;
using System.Text;
using UnityEngine;
using LorbeNix;

/// <summary>
/// The game's log: writes through Debug.Log, in colour where asked, and keeps the lines for the
/// in-game console while that console is enabled.
/// </summary>
public static class DDebug
{
    public delegate void OnNewUILog(string completeLog);
    public static event OnNewUILog onNewUILog;

    /// <summary>
    /// Cap in characters. On overflow the oldest text is trimmed so the newest 8000 characters
    /// remain, which can cut a line part-way.
    /// </summary>
    private const int MaxUILogLength = 8000;
    private static bool m_enableUIConsole;
    private static readonly StringBuilder m_uiLog = new StringBuilder();

    public static bool enableUIConsole { get { return m_enableUIConsole; } }

    #region LOG
    public static void Log(object message)
    {
        Debug.Log(message);
        AddToUILog(message);
    }

    public static void Log(object message, UnityEngine.Object context)
    {
        Debug.Log(message, context);
        AddToUILog(message);
    }

    public static void Log(object message, Color color)
    {
        Log("<color=" + DColor.RGBToHex(color) + ">" + message + "</color>");
    }

    public static void Log(object message, DHTMLColor color)
    {
        Log(message, DColor.PresetColor(color));
    }
    #endregion

    #region UI CONSOLE
    public static void SetUILogEnable(bool enable)
    {
        m_enableUIConsole = enable;
        if (!enable)
        {
            // Disabling also empties the buffer, so enabling it again starts from a blank log.
            m_uiLog.Length = 0;
        }
    }

    private static void AddToUILog(object message)
    {
        if (!m_enableUIConsole)
        {
            return;
        }
        m_uiLog.AppendLine(message == null ? "Null" : message.ToString());
        if (m_uiLog.Length > MaxUILogLength)
        {
            // Example: at 8030 characters the first 30 are removed.
            m_uiLog.Remove(0, m_uiLog.Length - MaxUILogLength);
        }
        if (onNewUILog != null)
        {
            // Subscribers always get the whole buffer, not only the line just added.
            onNewUILog(m_uiLog.ToString());
        }
    }
    #endregion

    /// <summary>
    /// "Class.Method" of each delegate, comma separated.
    /// </summary>
    public static string DelegatesList(Delegate[] delegates)
    {
        StringBuilder list = new StringBuilder();
        foreach (Delegate d in delegates)
        {
            if (list.Length > 0)
            {
                list.Append(", ");
            }
            list.Append(d.Method.DeclaringType.Name + "." + d.Method.Name);
        }
        return list.ToString();
    }
}
