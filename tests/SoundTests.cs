using UnityEngine;
using UnityEngine.UI;
using Zalvitor;
using Xunit;

public class SoundTests : GameTest
{
	// The handler's pooled sources, in the prefab's order.
	static AudioSource[] Sources()
	{
		return System.Array.ConvertAll(GameObject.FindGameObjectsWithTag("AudioSource"), g => g.GetComponent<AudioSource>());
	}

	[Fact]
	public void LoopIsCountedFadedAndStopped()
	{
		SoundHandler sound = Game.Instance.SoundHandler;
		AudioSource first = Sources()[0];

		sound.play("MenuMusic", 1.0f, true, true);
		Assert.Equal("MenuMusic", first.clip.name);
		Assert.True(first.isPlaying && first.loop);
		Assert.Equal(0f, first.volume);
		EngineHost.RunFrames(50);
		Assert.Equal(0.5f, first.volume, 2);
		EngineHost.RunFrames(60);
		Assert.Equal(1f, first.volume);

		// A second play holds the loop once more, so one stop, even a faded one, leaves it playing.
		sound.play("MenuMusic", 1.0f, true);
		sound.stop("MenuMusic", true, true);
		EngineHost.Frame();
		Assert.True(first.isPlaying);
		Assert.Equal(1f, first.volume);

		sound.stop("MenuMusic", true, true);
		EngineHost.RunFrames(50);
		Assert.Equal(0.5f, first.volume, 2);
		Assert.True(EngineHost.RunUntil(() => !first.isPlaying, 60));

		// Faded out, the source is back in the pool: one of the next two loops takes it.
		sound.play("WeightLiftLoop", 1.0f, true);
		sound.play("RobotMotor1", 1.0f, true);
		Assert.Contains(first.clip.name, new[] { "WeightLiftLoop", "RobotMotor1" });
		Assert.True(first.isPlaying);
	}

	[Fact]
	public void ButtonsClickOnAFreeSource()
	{
		SoundHandler sound = Game.Instance.SoundHandler;
		AudioSource[] sources = Sources();
		Button button = new GameObject().AddComponent<Button>();

		sound.play("MenuMusic", 0.9f, true);
		sound.bindButtonClicksToUI();
		button.onClick.Invoke();

		// The music keeps its source; the click plays at full volume on the next one.
		Assert.Equal(0.9f, sources[0].volume);
		Assert.Equal(1f, sources[1].volume);
		Assert.Equal(Game.Instance.SfxVolume, sources[2].volume);
	}

	[Fact]
	public void PreparedSourceStaysOutOfThePoolUntilStopped()
	{
		SoundHandler sound = Game.Instance.SoundHandler;
		AudioSource[] sources = Sources();

		SoundHandler.AudioSourceExt lift = sound.PreparePlayback("WeightLiftLoop");
		EngineHost.Frame();
		sound.play("MenuMusic", 1.0f, true);
		lift.playLoop(1.0f);

		Assert.Equal("WeightLiftLoop", sources[0].clip.name);
		Assert.Equal("MenuMusic", sources[1].clip.name);
		Assert.True(sources[0].isPlaying && sources[1].isPlaying);

		lift.stop();
		EngineHost.Frame();
		sound.play("RobotMotor1", 1.0f, true);
		Assert.Equal("RobotMotor1", sources[0].clip.name);
		Assert.True(sources[0].isPlaying);

		// A faded stop gives it back too, once the fade is over: one of the next two loops takes it.
		lift = sound.PreparePlayback("WeightLiftLoop");
		lift.playLoop(1.0f);
		Assert.Equal("WeightLiftLoop", sources[2].clip.name);
		lift.stop(true);
		Assert.True(EngineHost.RunUntil(() => !sources[2].isPlaying, 110));
		EngineHost.Frame();
		sound.play("RobotMotor2", 1.0f, true);
		sound.play("RoboticBeep", 1.0f, true);
		Assert.Contains(sources[2].clip.name, new[] { "RobotMotor2", "RoboticBeep" });
	}
}
