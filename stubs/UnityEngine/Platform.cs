// Stand-in for Unity's platform services: PlayerPrefs (one file), Application, Time (real clock), Input (fed by the start),
// Screen, SystemInfo, Debug (to the console), ScreenCapture, Social.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, string> sValues = new Dictionary<string, string>();
		static string FilePath { get { return Path.Combine(Engine.sDataPath, "PlayerPrefs.json"); } }

		internal static void Open()
		{
			sValues = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
		}
		public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(sValues)); }

		public static bool HasKey(string key) { return sValues.ContainsKey(key); }
		public static void DeleteKey(string key) { sValues.Remove(key); Save(); }
		public static void DeleteAll() { sValues.Clear(); Save(); }
		/// <summary>
		/// Every set or delete writes the whole file at once here, while Unity keeps changes in
		/// memory until Save or a normal quit.
		/// </summary>
		public static void SetInt(string key, int value) { sValues[key] = "i" + value; Save(); }
		public static void SetString(string key, string value) { sValues[key] = "s" + value; Save(); }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue)
		{
			string v;
			return sValues.TryGetValue(key, out v) && v[0] == 'i' ? int.Parse(v.Substring(1)) : defaultValue;
		}
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue)
		{
			string v;
			return sValues.TryGetValue(key, out v) && v[0] == 's' ? v.Substring(1) : defaultValue;
		}
	}

	public enum SystemLanguage
	{
		English = 10, French = 14, German = 15, Indonesian = 20, Italian = 21, Japanese = 22, Korean = 23, Portuguese = 28,
		Russian = 30, Spanish = 34, Thai = 36, Turkish = 37, Vietnamese = 39, ChineseSimplified = 40, ChineseTraditional = 41
	}

	public static class Application
	{
		public static string dataPath { get { return AppContext.BaseDirectory; } }
		public static string temporaryCachePath { get { return Path.Combine(Engine.sDataPath, "Cache"); } }
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		/// <summary>
		/// The name and version are fixed here, not taken from the project's player settings as in
		/// Unity.
		/// </summary>
		public static string productName { get { return "Game"; } }
		public static string version { get { return "1.0.0"; } }
		/// The machine's UI language (on Linux from LC_ALL or LANG) as one of the values above; English for any other.
		public static SystemLanguage systemLanguage
		{
			get
			{
				CultureInfo lCulture = CultureInfo.CurrentUICulture;
				if (lCulture.TwoLetterISOLanguageName == "zh")
					return lCulture.Name == "zh-Hant" || lCulture.Parent.Name == "zh-Hant" ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
				SystemLanguage lLanguage;
				return Enum.TryParse(CultureInfo.GetCultureInfo(lCulture.TwoLetterISOLanguageName).EnglishName, out lLanguage) ? lLanguage : SystemLanguage.English;
			}
		}
		public static int targetFrameRate { get; set; } = -1;
		/// <summary>
		/// The URL is only printed to the console here, while Unity hands it to the system to open.
		/// </summary>
		public static void OpenURL(string url) { Console.WriteLine("[url] " + url); }
		public static void Quit() { Engine.RequestQuit(); }
	}

	public static class Time
	{
		public static float deltaTime { get { return Engine.sDeltaTime; } }
		public static float unscaledDeltaTime { get { return Engine.sUnscaledDeltaTime; } }
		public static float smoothDeltaTime { get { return Engine.sSmoothDeltaTime; } }
		public static float realtimeSinceStartup { get { return Engine.Realtime; } }
		public static float timeSinceLevelLoad { get { return Engine.sTime - Engine.sSceneStartTime; } }
		public static float timeScale { get { return Engine.sTimeScale; } set { Engine.sTimeScale = value; } }
	}

	public enum KeyCode { Backspace = 8, Return = 13, Escape = 27, Space = 32, S = 115, T = 116, LeftShift = 304 }

	public static class Input
	{
		static List<KeyCode> sPending = new List<KeyCode>(), sDown = new List<KeyCode>(), sUp = new List<KeyCode>();
		public static bool multiTouchEnabled { get; set; } = true;
		public static bool GetKey(KeyCode key) { return sDown.Contains(key); }
		/// <summary>
		/// GetKey gives the same result as GetKeyDown here, true only in the frame after Press. In
		/// Unity it stays true for as long as the key is held.
		/// </summary>
		public static bool GetKeyDown(KeyCode key) { return sDown.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return sUp.Contains(key); }

		internal static void Press(KeyCode pKey) { sPending.Add(pKey); }
		internal static void NewFrame()
		{
			sUp = sDown;
			sDown = sPending;
			sPending = new List<KeyCode>();
		}
		internal static void ResetKeys() { sPending.Clear(); sDown.Clear(); sUp.Clear(); }
	}

	public static class Screen
	{
		/// <summary>
		/// The screen is a fixed 1080 by 1920 portrait screen at 420 dpi here, unlike Unity, which
		/// reports the actual display.
		/// </summary>
		public static int width { get { return 1080; } }
		public static int height { get { return 1920; } }
		public static float dpi { get { return 420f; } }
	}

	public static class SystemInfo
	{
		/// Stable for one data folder on one machine, as a device's id is.
		public static string deviceUniqueIdentifier
		{
			get
			{
				byte[] h = System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName + "|" + Path.GetFullPath(Engine.sDataPath)));
				return Convert.ToHexString(h).ToLowerInvariant();
			}
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine("[log] " + message); }
		public static void LogWarning(object message) { Console.WriteLine("[warn] " + message); }
		public static void LogError(object message) { Console.WriteLine("[error] " + message); }
		public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
		public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
		public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
		public static void LogException(Exception exception) { Console.WriteLine("[exception] " + exception); }
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) { }
	}

	public static class ScreenCapture
	{
		public static void CaptureScreenshot(string filename) { Debug.Log("Screenshot not taken (nothing is drawn): " + filename); }
	}

	/// Routes to Active: by default no game service (sign-in and reports fail); a plugin such as Play Games sets Active.
	public static class Social
	{
		class NoService : ISocialPlatform
		{
			class LocalUser : ILocalUser { public void Authenticate(Action<bool> callback) { callback(false); } }
			public ILocalUser localUser { get; } = new LocalUser();
			public void LoadAchievements(Action<IAchievement[]> callback) { callback(new IAchievement[0]); }
			public void ReportProgress(string achievementID, double progress, Action<bool> callback) { callback(false); }
			public void ReportScore(long score, string board, Action<bool> callback) { callback(false); }
			public void ShowAchievementsUI() { }
			public void ShowLeaderboardUI() { }
		}
		public static ISocialPlatform Active { get; set; } = new NoService();
		public static ILocalUser localUser { get { return Active.localUser; } }
		public static void LoadAchievements(Action<IAchievement[]> callback) { Active.LoadAchievements(callback); }
		public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { Active.ReportProgress(achievementID, progress, callback); }
		public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }
		public static void ShowAchievementsUI() { Active.ShowAchievementsUI(); }
		public static void ShowLeaderboardUI() { Active.ShowLeaderboardUI(); }
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser { void Authenticate(System.Action<bool> callback); }
	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void LoadAchievements(System.Action<IAchievement[]> callback);
		void ReportProgress(string achievementID, double progress, System.Action<bool> callback);
		void ReportScore(long score, string board, System.Action<bool> callback);
		void ShowAchievementsUI();
		void ShowLeaderboardUI();
	}
	public interface IAchievement
	{
		bool completed { get; }
		string id { get; set; }
	}
}
