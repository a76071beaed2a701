/*
 * Provides an ILogger that can replace the logger used by Logger's static methods; SetGlobalLogger
 * saves whatever instance was installed before and then installs this one.
 */
using System;
using System.IO;
using UnityEngine;

public class FileLogger : ILogger, IDisposable
{
    public static readonly string cLogTag = "[Log] ";
    public static readonly string cLogWarningTag = "[LogWarning] ";
    public static readonly string cLogErrorTag = "[LogError] ";

    private FileStream mFileStream;
    private StreamWriter mStreamWriter;
    /// <summary>
    /// Logger that was installed before SetGlobalLogger ran, or null if none was.
    /// </summary>
    private ILogger mPrevLoggerInst;

    public FileLogger(string pFilePath, bool pLogging = true)
    {
    }

    public bool aLogging { get; set; }

    public void Dispose()
    {
    }

    public void Log(string pLogMessage)
    {
    }

    public void LogFormat(string pLogMessage, params object[] args)
    {
    }

    public void LogWarning(string pLogMessage)
    {
    }

    public void LogWarningFormat(string pLogMessage, params object[] args)
    {
    }

    public void LogError(string pLogMessage)
    {
    }

    public void LogErrorFormat(string pLogMessage, params object[] args)
    {
    }

    public void SetGlobalLogger()
    {
        // Read before SetInstance, otherwise this would capture the new logger itself instead of
        // the previous one.
        mPrevLoggerInst = Logger.Inst;
        Logger.SetInstance(this);
    }

    public void Clear()
    {
    }
}
