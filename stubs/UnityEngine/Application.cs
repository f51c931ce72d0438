// Stand-in for Unity's Application, Time, Screen and SystemInfo: the host engine is not on this
// machine; only what the game calls. The platform is a desktop one, so the game takes its
// non-mobile paths.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		/// <summary>Every Debug line, as in Unity.</summary>
		public static event LogCallback logMessageReceived;

		internal static void RaiseLog(string condition, string stackTrace, LogType type)
		{
			LogCallback handler = logMessageReceived;
			if (handler != null)
				handler(condition, stackTrace, type);
		}

		public static RuntimePlatform platform
		{
			get
			{
				if (OperatingSystem.IsWindows())
					return RuntimePlatform.WindowsPlayer;
				return OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
			}
		}

		public static string version
		{
			get { return "1.0"; }
		}

		public static SystemLanguage systemLanguage
		{
			get { return SystemLanguage.English; }
		}

		public static int targetFrameRate { get; set; } = -1;

		/// <summary>No browser or store here: the address is logged.</summary>
		public static void OpenURL(string url)
		{
			Debug.Log("Application.OpenURL: " + url);
		}

		/// <summary>Asks the player loop to stop (PlayerLoop.QuitRequested).</summary>
		public static void Quit()
		{
			PlayerLoop.QuitRequested = true;
		}
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13
	}

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German,
		Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian,
		Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
	}

	/// <summary>Game time, advanced by PlayerLoop.Step.</summary>
	public static class Time
	{
		public static float deltaTime { get; internal set; }

		public static float time
		{
			get { return (float)PlayerLoop.s_time; }
		}
	}

	/// <summary>A portrait phone screen.</summary>
	public static class Screen
	{
		public static int width
		{
			get { return 1080; }
		}

		public static int height
		{
			get { return 1920; }
		}
	}

	public static class SystemInfo
	{
		/// <summary>A random id made once and kept in the PlayerPrefs folder, so each folder is one device.</summary>
		public static string deviceUniqueIdentifier
		{
			get
			{
				string file = Path.Combine(PlayerPrefs.Folder, "device-id");
				if (File.Exists(file))
					return File.ReadAllText(file).Trim();
				string id = Guid.NewGuid().ToString("N");
				Directory.CreateDirectory(PlayerPrefs.Folder);
				File.WriteAllText(file, id);
				return id;
			}
		}
	}
}
