using System;
using System.IO;
using UnityEngine;

// Plays the engine's part for the first scene: the object that holds FendevelLogoPlayer, then frames
// until the game has asked for the "Intro" scene.
class Program
{
	static int Main()
	{
		EngineHost.Reset();
		EngineHost.PersistentDataPath = Path.Combine(Path.GetTempPath(), "football-example");
		GameObject logo = new GameObject();
		logo.name = "FendevelLogoPlayer";
		logo.AddComponent<FendevelLogoPlayer>();

		bool intro = EngineHost.RunUntil(() => EngineHost.SceneLoads.Contains("Intro"), 300);
		EngineHost.Frame();

		foreach (string line in EngineHost.Log)
			Console.WriteLine("log: " + line);
		foreach (string movie in EngineHost.MoviesPlayed)
			Console.WriteLine("video played: " + movie);
		foreach (GameObject source in GameObject.FindGameObjectsWithTag("AudioSource"))
		{
			AudioSource audio = source.GetComponent<AudioSource>();
			if (audio.isPlaying)
				Console.WriteLine("playing: " + audio.clip.name + (audio.loop ? " (loop)" : ""));
		}
		Console.WriteLine("scenes loaded: " + string.Join(", ", EngineHost.SceneLoads.ToArray()));
		return intro && EngineHost.Errors.Count == 0 ? 0 : 1;
	}
}
