// Stands in for UnityEngine.Time: frame time kept by EngineHost.Frame.
namespace UnityEngine
{
	public static class Time
	{
		internal static float s_Time;
		internal static float s_DeltaTime;

		public static float deltaTime { get { return s_DeltaTime; } }
		public static float time { get { return s_Time; } }
		public static float timeScale = 1f;
	}
}
