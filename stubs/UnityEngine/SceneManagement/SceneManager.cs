// Stands in for UnityEngine.SceneManagement.SceneManager and LoadSceneMode (scene names kept by EngineHost).
namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Additive = 1
	}

	public static class SceneManager
	{
		public static void LoadScene(string sceneName) { EngineHost.LoadScene(sceneName, false); }

		public static void LoadScene(string sceneName, LoadSceneMode mode)
		{
			EngineHost.LoadScene(sceneName, mode == LoadSceneMode.Additive);
		}

		public static bool UnloadScene(string sceneName) { return EngineHost.UnloadScene(sceneName); }
	}
}
