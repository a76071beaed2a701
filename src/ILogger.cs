/// <summary>
/// Where Logger sends its lines once an instance is set (FileLogger, GUITextLogger).
/// </summary>
public interface ILogger
{
	void Log(string pLogMessage);
	void LogFormat(string pLogMessage, params object[] args);
	void LogWarning(string pLogMessage);
	void LogWarningFormat(string pLogMessage, params object[] args);
	void LogError(string pLogMessage);
	void LogErrorFormat(string pLogMessage, params object[] args);
}
