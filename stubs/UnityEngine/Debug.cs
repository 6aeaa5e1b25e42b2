// Stands in for UnityEngine.Debug: Log goes to EngineHost.Log (and the console when EngineHost.EchoLog); drawing does nothing.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message)
		{
			string text = message != null ? message.ToString() : "Null";
			EngineHost.Log.Add(text);
			if (EngineHost.EchoLog) Console.WriteLine(text);
		}

		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
	}
}
