// Stand-in for the Unity engine: Application (URLs, also logged, and quitting are recorded on the driver) and Debug (to stderr).
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		public static bool isPlaying => true;
		public static bool isEditor => false;
		public static int targetFrameRate { get; set; } = -1;

		public static string persistentDataPath
		{
			get
			{
				var path = Environment.GetEnvironmentVariable("ROADSMASH_DATA");
				if (string.IsNullOrEmpty(path)) path = Path.Combine(Path.GetTempPath(), "RoadSmash");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static void OpenURL(string url)
		{
			Engine.openedUrls.Add(url);
			Debug.Log("OpenURL: " + url);
		}

		public static void Quit()
		{
			Engine.Quit();
		}

		// the level is built at the end of the frame, as Unity loads it
		public static void LoadLevelAdditive(string name)
		{
			Engine.pendingLevels.Add(name);
		}
	}

	public static class Debug
	{
		public static void Log(object message) => Write("", message);
		public static void Log(object message, Object context) => Write("", message);
		public static void LogWarning(object message) => Write("Warning: ", message);
		public static void LogWarning(object message, Object context) => Write("Warning: ", message);
		public static void LogError(object message) => Write("Error: ", message);
		public static void LogError(object message, Object context) => Write("Error: ", message);
		public static void LogException(Exception exception) => Write("Exception: ", exception);

		static void Write(string kind, object message)
		{
			Console.Error.WriteLine(kind + (message ?? "Null"));
		}
	}
}
