using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
	[Fact]
	public void LogoVideoThenMenuMusicAndIntro()
	{
		new GameObject().AddComponent<FendevelLogoPlayer>();

		Assert.True(EngineHost.RunUntil(() => EngineHost.SceneLoads.Contains("Intro"), 300));
		EngineHost.Frame();

		Assert.Equal(new[] { "Fendevel_Cinematic_Intro_portrait.mp4" }, EngineHost.MoviesPlayed);
		AudioSource music = System.Array.Find(GameObject.FindGameObjectsWithTag("AudioSource"),
			g => g.GetComponent<AudioSource>().isPlaying).GetComponent<AudioSource>();
		Assert.Equal("MenuMusic", music.clip.name);
		Assert.True(music.loop);
		Assert.Equal(new[] { "Intro" }, EngineHost.LoadedScenes);
	}

	[Fact]
	public void IntroIsLoadedOnceThoughASlowFrameFollowsTheVideo()
	{
		new GameObject().AddComponent<FendevelLogoPlayer>();

		// The video ends on the fourth frame; four frames later, before the 0.2 s delay is over,
		// one frame takes half a second.
		EngineHost.RunFrames(8);
		EngineHost.DeltaTime = 0.5f;
		EngineHost.Frame();

		Assert.Equal(new[] { "Intro" }, EngineHost.SceneLoads);
	}
}
