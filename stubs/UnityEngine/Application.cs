// Stands in for UnityEngine.Application: the data folder, level loads, frame rate and quitting.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		public static int targetFrameRate = -1;

		// EngineHost.PersistentDataPath, else $UNITY_PERSISTENT_DATA_PATH, else a folder in the temp folder; created if missing.
		public static string persistentDataPath
		{
			get
			{
				string path = EngineHost.PersistentDataPath;
				if (string.IsNullOrEmpty(path)) path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(path)) path = Path.Combine(Path.GetTempPath(), "unity-standin-persistent");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static void LoadLevel(string name) { EngineHost.LoadScene(name, false); }
		public static void LoadLevelAdditive(string name) { EngineHost.LoadScene(name, true); }

		public static void Quit() { EngineHost.Quit(); }
	}
}
