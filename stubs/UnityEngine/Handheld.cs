// Stands in for UnityEngine.Handheld and FullScreenMovieControlMode: a movie takes the focus while it plays.
namespace UnityEngine
{
	public enum FullScreenMovieControlMode
	{
		CancelOnInput = 2
	}

	public static class Handheld
	{
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode)
		{
			EngineHost.PlayMovie(path);
			return true;
		}
	}
}
