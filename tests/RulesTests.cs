using System;
using System.Reflection;
using UnityEngine;
using Zalvitor;
using Xunit;

public class RulesTests : GameTest
{
	const float G = 9.82f;

	// The kick's height after flying range forward at speed v and angle a.
	static double HeightAt(float range, float v, float a)
	{
		return range * Math.Tan(a) - G * range * range / (2 * v * v * Math.Cos(a) * Math.Cos(a));
	}

	[Fact]
	public void KickSpeedAndAngleReachTheTarget()
	{
		float v = 0, a = 0, vY = 0;
		// 20 m away on the ground, asking for a 5 m peak.
		GameMode.IterateParameters(0f, 20f, G, 5f, ref v, ref a, ref vY);
		Assert.Equal(0, HeightAt(20f, v, a), 3);
		Assert.Equal(v * Math.Sin(a), vY, 3);

		// 15 m away and 2.5 m up.
		GameMode.IterateParameters(2.5f, 15f, G, 6f, ref v, ref a, ref vY);
		Assert.Equal(2.5, HeightAt(15f, v, a), 3);

		// 60 m away only the fastest speeds reach; a reaching kick wins over slow ones that fall
		// short, though their peaks are nearer the 1 m asked.
		GameMode.IterateParameters(0f, 60f, G, 1f, ref v, ref a, ref vY);
		Assert.Equal(0, HeightAt(60f, v, a), 3);
	}

	[Fact]
	public void KickOutOfReachFallsBackAndNoFitKeepsTheInputs()
	{
		// 200 m is beyond every speed tried: the clamped root still gives an angle,
		// atan(v²/(g·range)), and the kick falls short.
		float v = 0, a = 0, vY = 0;
		GameMode.IterateParameters(0f, 200f, G, 5f, ref v, ref a, ref vY);
		Assert.True(v > 0);
		Assert.Equal(Math.Atan(v * v / (G * 200f)), a, 3);
		Assert.True(HeightAt(200f, v, a) < 0);

		// 1 m up at 5 cm every kick would carry past twice the range: the outputs keep what was passed.
		v = 1f;
		a = 2f;
		vY = 3f;
		GameMode.IterateParameters(1f, 0.05f, G, 1f, ref v, ref a, ref vY);
		Assert.Equal(new[] { 1f, 2f, 3f }, new[] { v, a, vY });
	}

	[Fact]
	public void HeaderLandsAtTheTappedHeight()
	{
		// A ball 1.8 m up meets the head; the player tapped 3 m up, 5 m ahead.
		HeadCollisionHandler head = new GameObject().AddComponent<HeadCollisionHandler>();
		head.Target = new Vector3(0f, 3f, 5f);
		GameObject ball = new GameObject();
		ball.AddComponent<ObjectData>().type = ObjectData.ObjectType.ETrajectile;
		Rigidbody body = ball.AddComponent<Rigidbody>();
		ball.transform.position = new Vector3(0f, 1.8f, 0f);
		Collision hit = new Collision();
		typeof(Collision).GetField("m_Collider", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(hit, ball.AddComponent<SphereCollider>());
		typeof(HeadCollisionHandler).GetMethod("OnCollisionEnter", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(head, new object[] { hit });

		float t = 5f / body.velocity.z;
		Assert.Equal(3f, 1.8f + body.velocity.y * t - G * t * t / 2, 2);
	}

	[Fact]
	public void BallFasterThanTheBreakSpeedBreaksTheObject()
	{
		// A breakable object with no parent to inform, hit at 12 m/s (it breaks above 10).
		GameObject bench = new GameObject();
		bench.name = "Bench";
		SplitHandler split = bench.AddComponent<SplitHandler>();
		split.prefab = new GameObject();
		GameObject ball = new GameObject();
		ball.SetActive(false); // out of the frame loop: its ObjectData looks for the scene's logic
		ball.AddComponent<ObjectData>().type = ObjectData.ObjectType.ETrajectile;
		Collision hit = new Collision();
		typeof(Collision).GetField("m_Collider", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(hit, ball.AddComponent<SphereCollider>());
		typeof(Collision).GetField("m_RelativeVelocity", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(hit, new Vector3(0f, 0f, 12f));
		typeof(SplitHandler).GetMethod("OnCollisionEnter", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(split, new object[] { hit });

		EngineHost.RunFrames(5);
		Assert.True(bench == null);
		Assert.NotNull(GameObject.Find("Bench"));
	}

	[Fact]
	public void CameraMoveAskedForBeforeStartIsMade()
	{
		// Execute right after the component is added, before its Start: 10 m at 10 m/s.
		Camera camera = new GameObject().AddComponent<Camera>();
		GameObject target = new GameObject();
		target.transform.position = new Vector3(0f, 0f, 10f);
		new GameObject().AddComponent<CameraController>().Execute(camera, new GameObject().transform, target.transform, 10f);

		EngineHost.RunFrames(40);
		Assert.Equal(10f, camera.transform.position.z, 3);
	}

	[Fact]
	public void ArrowReleasesTheMeshOfTheFrameBefore()
	{
		ArrowRenderer arrow = new GameObject().AddComponent<ArrowRenderer>();
		arrow.start = new GameObject();
		arrow.end = new GameObject();
		arrow.end.transform.position = new Vector3(0f, 0f, 5f);
		EngineHost.Frame();
		Mesh first = arrow.GetComponent<MeshFilter>().mesh;

		EngineHost.Frame();
		Assert.True(first == null);
		Assert.Equal(64, arrow.GetComponent<MeshFilter>().mesh.vertices.Length);
	}

	[Fact]
	public void SkillAndPowerCountTheStarsOfPassedDaysOnly()
	{
		Player player = ProgressTests.StartGame();
		int[][] stars = { new[] { 3, 2, 0 }, new[] { 3, 0, 0 }, new[] { 3, 0, 0 } };
		for (int scene = 0; scene < 3; scene++)
			for (int day = 0; day < 3; day++)
				Game.Instance.GetScene(scene).CalendarSchedule.days[day].challenge.NumberOfStars = stars[scene][day];
		int changes = 0;
		player.SkillChanged += (s, e) => changes++;

		// On the street's first day: the playground is passed, the street's first day is current
		// and the stadium is locked, so only the playground's stars count. Its days give accuracy
		// 4, 5, 5 and power 5, 4, 4, of 440 and 420 over all days.
		player.CurrentSceneIndex = 1;
		player.RecalculateSkillData();
		Assert.Equal((4f + 5f * 2f / 3f) / 440f, player.Skill, 4);
		Assert.Equal((5f + 4f * 2f / 3f) / 420f, player.Power, 4);
		Assert.Equal(11, player.CurrentStarCount);
		Assert.Equal(270, player.MaxStarCount);
		// The HUD's maximum: the playground's 30 days, and today's, scored.
		Assert.Equal(90 + 3, player.MaxStarCountFromStartToCurrentLevel);
		Assert.Equal(1, changes);

		player.RecalculateSkillData();
		Assert.Equal(1, changes);
	}

	[Fact]
	public void EffectiveSkillScalesWithEnergyAddsTheBallAndYieldsToAPersistentSkill()
	{
		Player player = ProgressTests.StartGame();
		foreach (Day day in Game.Instance.GetScene(0).CalendarSchedule.days)
			day.challenge.NumberOfStars = 3;
		player.CurrentSceneIndex = 1;
		player.RecalculateSkillData();
		float skill = 14f / 44f;

		player.Nrg = 50f;
		Assert.Equal(skill * 0.5f, player.EffectiveSkill, 4);
		player.SelectedTrajectile = Game.Instance.GetItemByName("Leather Football");
		Assert.Equal(skill * 0.5f + 0.1f, player.EffectiveSkill, 4);
		// Exhausted, the player keeps a tenth of the skill.
		player.Nrg = 0f;
		Assert.Equal(skill * 0.1f + 0.1f, player.EffectiveSkill, 4);

		player.EnablePersistentSkill(0.8f);
		Assert.Equal(0.8f, player.EffectiveSkill);
		player.DisablePersistentSkill();
		Assert.Equal(skill * 0.1f + 0.1f, player.EffectiveSkill, 4);
	}

	// The drill screen's mode, recording when the drill ends.
	class DrillEnd : MiniGamesMode
	{
		public int Completions;
		public override void OnDrillCompleted() { Completions++; }
	}

	// A distance drill's ball kicked range metres from the shooting spot: it flies, then stops.
	static void KickToRest(Drill drill, MiniGamesMode mode, float range)
	{
		GameObject ball = new GameObject();
		ball.transform.position = new Vector3(0f, 0f, range);
		Rigidbody body = ball.AddComponent<Rigidbody>();
		body.velocity = Vector3.forward;
		DistanceGameLogic logic = ball.AddComponent<DistanceGameLogic>();
		logic.drill = drill;
		logic.SetMiniGameModeIf(mode);
		EngineHost.Frame();
		body.velocity = Vector3.zero;
		EngineHost.Frame();
	}

	[Fact]
	public void DistanceDrillGoesOnWhenUnlimitedEndsWithTheLastBallAndScoresEachRoundFromZero()
	{
		GameObject ui = new GameObject();
		foreach (string[] path in new[] { new[] { "Scoreboard", "Score" }, new[] { "Timeboard", "Time" } })
		{
			GameObject board = new GameObject { name = path[0] };
			board.transform.parent = ui.transform;
			GameObject label = new GameObject { name = path[1] };
			label.transform.parent = board.transform;
			label.AddComponent<UnityEngine.UI.Text>();
		}
		new GameObject { name = "GroundTargetShootingSpot" }.transform.parent = new GameObject { name = "Scene" }.transform;
		Drill drill = new GameObject().AddComponent<Drill>();
		drill.type = Drill.Type.EDistanceGame;
		drill.ballQuantity = Drill.BallQuantity.EUnlimited;
		drill.SetDrillUI(ui, null);
		DrillEnd mode = new DrillEnd();

		KickToRest(drill, mode, 4f);
		Assert.Equal(4f, drill.totalScore, 3);
		Assert.Equal(0, mode.Completions);

		// The next round has five balls.
		drill.ballQuantity = Drill.BallQuantity.E5Balls;
		drill.Reset();
		for (int i = 0; i < 5; i++)
			drill.OnBallKicked();
		KickToRest(drill, mode, 2.5f);
		Assert.Equal(2.5f, drill.totalScore, 3);
		Assert.Equal(1, mode.Completions);
	}

	[Fact]
	public void LoadingScreenCallsBackThoughAlreadyShownOrHidden()
	{
		new GameObject().AddComponent<LoadingScreen>();
		int calls = 0;
		LoadingScreen.Hide(() => calls++);
		EngineHost.Frame();
		Assert.Equal(1, calls);

		// Shown after a second of fading in, then shown again.
		LoadingScreen.Show("playground", () => calls++);
		EngineHost.RunFrames(31);
		LoadingScreen.Show("playground", () => calls++);
		EngineHost.Frame();
		Assert.Equal(3, calls);
	}
}
