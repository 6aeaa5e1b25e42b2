// Stands in for UnityEngine.SystemInfo, Screen, Resolution, Input, Touch and TouchPhase: a plain device the host side can set.
namespace UnityEngine
{
	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier = "standin-device";
	}

	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
	}

	public static class Screen
	{
		public static int width = 1080;
		public static int height = 1920;
		public static float dpi = 420f;

		public static Resolution currentResolution
		{
			get { return new Resolution { width = width, height = height }; }
		}
	}

	public enum TouchPhase
	{
		Began = 0
	}

	public struct Touch
	{
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		public static Touch[] touches = new Touch[0];
		public static Vector3 mousePosition = Vector3.zero;

		// No mouse: no button is held.
		public static bool GetMouseButton(int button) { return false; }
	}
}
