// Stands in for UnityEngine.Debug: Log goes to EngineHost.Log; drawing does nothing.

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message)
		{
			EngineHost.Log.Add(message != null ? message.ToString() : "Null");
		}

		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
	}
}
