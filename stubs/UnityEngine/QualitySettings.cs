// Stands in for UnityEngine.QualitySettings: level names from the project's QualitySettings.asset.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class QualitySettings
	{
		public static int vSyncCount = 1;

		// Each "    name: X" line of ProjectSettings/QualitySettings.asset beside the build, in order.
		public static string[] names
		{
			get
			{
				List<string> found = new List<string>();
				string path = Path.Combine(AppContext.BaseDirectory, "ProjectSettings", "QualitySettings.asset");
				if (!File.Exists(path)) return found.ToArray();
				foreach (string line in File.ReadAllLines(path))
					if (line.StartsWith("    name: ")) found.Add(line.Substring(10).Trim());
				return found.ToArray();
			}
		}

		public static void SetQualityLevel(int index) { EngineHost.QualityLevel = index; }
	}
}
