/*
 * Routes every log call through one static entry point: each method first checks its level against
 * the aLogFilter bit mask, then forwards to the installed ILogger if one is set and to
 * UnityEngine.Debug otherwise. Object overloads convert to a string with ToString only for the
 * installed logger, while Debug receives the object itself.
 */
using System;

public class Logger
{
    /// <summary>
    /// Each level owns one bit so levels can be combined with |; All sets every bit of the low byte
    /// and so passes all four levels.
    /// </summary>
    public enum LogFilter
    {
        Debug = 0x01,
        Warning = 0x02,
        Error = 0x04,
        Exception = 0x08,
        All = 0xFF
    }
    /// <summary>
    /// Mask of enabled levels; with Warning | Error (0x06) a Debug call gives 0x06 &amp; 0x01 = 0
    /// and is dropped.
    /// </summary>
    public static LogFilter aLogFilter = LogFilter.All;

    /// <summary>
    /// Null means messages fall through to UnityEngine.Debug; passing null to SetInstance brings
    /// that back.
    /// </summary>
    private static ILogger sILoggerInstance;

    public static ILogger Inst
    {
        get { return sILoggerInstance; }
    }

    public static void SetInstance(ILogger pILogger)
    {
        sILoggerInstance = pILogger;
    }


    public static void Log(string pLogMessage, bool pOnlyEditor = false)
    {
        if (!CheckFilter(LogFilter.Debug, pOnlyEditor)) return;

        if (sILoggerInstance != null) sILoggerInstance.Log(pLogMessage);
        else UnityEngine.Debug.Log(pLogMessage);
    }

    public static void Log(object pLogMessage, bool pOnlyEditor = false)
    {
        if (!CheckFilter(LogFilter.Debug, pOnlyEditor)) return;

        // A null pLogMessage throws here when a logger is installed, since ToString is called on
        // it.
        if (sILoggerInstance != null) sILoggerInstance.Log(pLogMessage.ToString());
        else UnityEngine.Debug.Log(pLogMessage);
    }

    public static void LogFormat(string pLogMessage, params object[] args)
    {
        if (!CheckFilter(LogFilter.Debug)) return;

        if (sILoggerInstance != null) sILoggerInstance.LogFormat(pLogMessage, args);
        else UnityEngine.Debug.LogFormat(pLogMessage, args);
    }


    public static void LogWarning(string pLogMessage, bool pOnlyEditor = false)
    {
        if (!CheckFilter(LogFilter.Warning, pOnlyEditor)) return;

        if (sILoggerInstance != null) sILoggerInstance.LogWarning(pLogMessage);
        else UnityEngine.Debug.LogWarning(pLogMessage);
    }

    public static void LogWarning(object pLogMessage, bool pOnlyEditor = false)
    {
        if (!CheckFilter(LogFilter.Warning, pOnlyEditor)) return;

        if (sILoggerInstance != null) sILoggerInstance.LogWarning(pLogMessage.ToString());
        else UnityEngine.Debug.LogWarning(pLogMessage);
    }

    public static void LogWarningFormat(string pLogMessage, params object[] args)
    {
        if (!CheckFilter(LogFilter.Warning)) return;

        if (sILoggerInstance != null) sILoggerInstance.LogWarningFormat(pLogMessage, args);
        else UnityEngine.Debug.LogWarningFormat(pLogMessage, args);
    }


    public static void LogError(string pLogMessage, bool pOnlyEditor = false)
    {
        if (!CheckFilter(LogFilter.Error)) return;

        if (sILoggerInstance != null) sILoggerInstance.LogError(pLogMessage);
        else UnityEngine.Debug.LogError(pLogMessage);
    }

    public static void LogError(object pLogMessage, bool pOnlyEditor = false)
    {
        if (!CheckFilter(LogFilter.Error)) return;

        if (sILoggerInstance != null) sILoggerInstance.LogError(pLogMessage.ToString());
        else UnityEngine.Debug.LogError(pLogMessage);
    }

    public static void LogErrorFormat(string pLogMessage, params object[] args)
    {
        if (!CheckFilter(LogFilter.Error)) return;

        if (sILoggerInstance != null) sILoggerInstance.LogErrorFormat(pLogMessage, args);
        else UnityEngine.Debug.LogErrorFormat(pLogMessage, args);
    }

    public static void LogException(Exception pLogException, bool pOnlyEditor = false)
    {
        if (!CheckFilter(LogFilter.Exception)) return;

        // The installed logger gets the exception text through LogError, whereas Debug receives
        // the exception object.
        if (sILoggerInstance != null) sILoggerInstance.LogError(pLogException.ToString());
        else UnityEngine.Debug.LogException(pLogException);
    }


    private static bool CheckFilter(LogFilter pFilter, bool pOnlyEditor = false)
    {
        if ((aLogFilter & pFilter) == 0)
            return false;

        // A call with pOnlyEditor set is dropped even when its level passes the mask, so such
        // messages are never emitted.
        if (pOnlyEditor)
            return false;

        return true;
    }
}
