/*
 * Drives the achievement and leaderboard managers and the reminder service through a menu start,
 * and checks what reaches the platform and the local files. OpenMenu builds the menu's objects
 * and, when online, signs in on Play Games. That user id becomes LatestUserInfo.UserId and so
 * names the files Saved reads back. Tests preset the Achievements and Scores of
 * PlayGamesPlatform.Instance before Initialize to set what the platform reports. Afterwards they
 * read its IncrementedSteps and Scores to see what was sent. Setting Social.Active to null moves
 * to Unity's Local platform.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.Impl;
using Xunit;
using Zalvitor;

public class SocialTests : GameTest
{
	/// <summary>
	/// Achievement ids. Each is a key in the platform's dictionaries and the Id attribute in the
	/// saved _achs.dat.
	/// </summary>
	const string Street = "CgkIx4fOz-IbEAIQAw", Tasks10 = "CgkIx4fOz-IbEAIQCg", Tasks50 = "CgkIx4fOz-IbEAIQCw", PushUps100 = "CgkIx4fOz-IbEAIQFg";
	/// <summary>
	/// Leaderboard ids, used the same way as keys in Scores and in the saved _lbs.dat.
	/// </summary>
	const string Stars = "YOUR_LEADERBOARD_ID_STARS", Kicks = "YOUR_LEADERBOARD_ID_KICKS", PushUps = "YOUR_LEADERBOARD_ID_PUSHUP";

	// What the menu scene does before the managers start (MainMenu.Awake, NetworkConnectionChecked,
	// ProcessAuthentication): its AdManager and MainGameLogic objects, Game.Initialize, the cloud
	// service, and with a network the Play Games platform and its sign-in.
	static void OpenMenu(bool online)
	{
		new GameObject { name = "MainGameLogic" }.AddComponent<MainLogic>();
		InitializeGame();
		Game.Instance.SetupCloudService();
		if (online)
		{
			// The network is marked online before Activate so that reports are sent. The sign-in
			// callback copies the platform's user id into LatestUserInfo, which gives the
			// local-user file names used below.
			Game.Instance.CloudService.currentNetworkState = CloudService.NetworkState.EOnline;
			PlayGamesPlatform.Activate();
			Social.localUser.Authenticate(success => Game.Instance.LatestUserInfo.UserId = Social.localUser.id);
		}
	}

	/// <summary>
	/// Reads DataPath/&lt;user id&gt;&lt;suffix&gt; and keys its child elements by Id. ToDictionary
	/// throws on a repeated Id and Cast on a non-element child, so each read also checks that the
	/// file has one entry per id.
	/// </summary>
	Dictionary<string, XmlElement> Saved(string suffix)
	{
		XmlDocument doc = new XmlDocument();
		doc.Load(Path.Combine(DataPath, Game.Instance.LatestUserInfo.UserId + suffix));
		return doc.DocumentElement.ChildNodes.Cast<XmlElement>().ToDictionary(e => e.GetAttribute("Id"));
	}

	[Fact]
	public void AchievementsMergeThePlatformReportAndAreSavedOnQuit()
	{
		// Set before the manager starts, so Initialize merges the platform's 45 % into Tasks10.
		PlayGamesPlatform.Instance.Achievements[Tasks10] = 45;
		OpenMenu(true);
		Game.Instance.AchievementManager.Initialize();
		Assert.True(File.Exists(Path.Combine(DataPath, "local-user_achs.dat")));

		// One task event steps both Tasks10 and Tasks50 by one, as IncrementedSteps then shows.
		// The level event completes Street, which is reported at 100.
		Game.Instance.AchievementManager.TriggerEvent(AchievementManager.AchievementEvent.ETaskCompleted, "");
		Game.Instance.AchievementManager.TriggerEvent(AchievementManager.AchievementEvent.ELevelCompleted, "Street");
		// Quitting must write the file, since nothing else saves it before it is read.
		EngineHost.Quit();

		Assert.Equal(new Dictionary<string, int> { { Tasks10, 1 }, { Tasks50, 1 } }, PlayGamesPlatform.Instance.IncrementedSteps);
		Assert.Equal(100, PlayGamesPlatform.Instance.Achievements[Street]);
		Dictionary<string, XmlElement> saved = Saved("_achs.dat");
		// 45 % of Tasks10's 10 steps is 4.5, kept as 5, and the event adds one, giving 6.
		Assert.Equal("6", saved[Tasks10].GetAttribute("CurrentStep"));
		Assert.Equal("1", saved[Tasks50].GetAttribute("CurrentStep"));
		Assert.Equal("True", saved[Street].GetAttribute("Completed"));

		// The next launch reads the file back, signed out this time.
		Social.Active = null;
		AchievementManager next = new AchievementManager();
		next.Initialize();
		next.TriggerEvent(AchievementManager.AchievementEvent.ETaskCompleted, "");
		next.TriggerEvent(AchievementManager.AchievementEvent.ELevelCompleted, "Street");
		next.Save();
		saved = Saved("_achs.dat");
		Assert.Equal("7", saved[Tasks10].GetAttribute("CurrentStep"));
		Assert.Equal("True", saved[Street].GetAttribute("Completed"));
	}

	[Fact]
	public void AchievementsStepOnlyTheirEventAndParamStopWhenCompleteAndReportOnlyWhenSignedIn()
	{
		// The Play Games platform, with no player signed in.
		OpenMenu(false);
		PlayGamesPlatform.Activate();
		AchievementManager achievements = Game.Instance.AchievementManager;
		achievements.Initialize();
		// After eleven task events, Tasks10 stops at its 10 steps and completes, while Tasks50
		// counts all 11 and stays open.
		for (int i = 0; i < 11; i++)
			achievements.TriggerEvent(AchievementManager.AchievementEvent.ETaskCompleted, "");
		// Lower-case street does not match the Street parameter, so that achievement stays open.
		achievements.TriggerEvent(AchievementManager.AchievementEvent.ELevelCompleted, "street");
		achievements.Save();
		Dictionary<string, XmlElement> saved = Saved("_achs.dat");
		Assert.Equal(new[] { "10", "True" }, new[] { saved[Tasks10].GetAttribute("CurrentStep"), saved[Tasks10].GetAttribute("Completed") });
		Assert.Equal(new[] { "11", "False" }, new[] { saved[Tasks50].GetAttribute("CurrentStep"), saved[Tasks50].GetAttribute("Completed") });
		Assert.Equal("False", saved[Street].GetAttribute("Completed"));
		// With no player signed in on Play Games, nothing reaches the platform, although the file
		// records the progress.
		Assert.Empty(PlayGamesPlatform.Instance.IncrementedSteps);
		Assert.Empty(PlayGamesPlatform.Instance.Achievements);

		// Signed in on Unity's own platform: one-shot achievements are reported, stepped ones are not.
		Social.Active = null;
		Social.localUser.Authenticate(null);
		achievements.TriggerEvent(AchievementManager.AchievementEvent.ETaskCompleted, "");
		achievements.TriggerEvent(AchievementManager.AchievementEvent.ELevelCompleted, "Street");
		Assert.Equal(new Dictionary<string, double> { { Street, 100 } }, ((Local)Social.Active).Achievements);
		Assert.Empty(PlayGamesPlatform.Instance.IncrementedSteps);
	}

	[Fact]
	public void AchievementSaveKeepsOnlyProgressAndThePlatformOnlyRaisesIt()
	{
		OpenMenu(true);
		// The file's Steps of 999 is ignored, and the unknown id and the element with no Id are
		// dropped. Street is already completed in the file.
		File.WriteAllText(Path.Combine(DataPath, "local-user_achs.dat"), "<Achievements>"
			+ "<Achievement Id=\"" + Tasks10 + "\" Steps=\"999\" CurrentStep=\"3\" Completed=\"False\" />"
			+ "<Achievement Id=\"" + Street + "\" Completed=\"True\" />"
			+ "<Achievement Id=\"unknown\" CurrentStep=\"5\" /><Achievement /></Achievements>");
		PlayGamesPlatform.Instance.Achievements[Tasks10] = 20;
		PlayGamesPlatform.Instance.Achievements[Tasks50] = 45;
		PlayGamesPlatform.Instance.Achievements[PushUps100] = 100;
		AchievementManager achievements = Game.Instance.AchievementManager;
		achievements.Initialize();
		achievements.TriggerEvent(AchievementManager.AchievementEvent.ELevelCompleted, "Street");
		achievements.Save();

		Dictionary<string, XmlElement> saved = Saved("_achs.dat");
		// All twenty known achievements are written, with Steps taken from the definition, 10 for
		// Tasks10.
		Assert.Equal(20, saved.Count);
		// The file's 3 beats the platform's 20 % of 10 steps, which is 2, so the larger progress
		// is kept.
		Assert.Equal(new[] { "10", "3" }, new[] { saved[Tasks10].GetAttribute("Steps"), saved[Tasks10].GetAttribute("CurrentStep") });
		// Tasks50 has no entry in the file, so its 23 steps come from the platform's 45 %.
		Assert.Equal("23", saved[Tasks50].GetAttribute("CurrentStep"));
		// A report of 100 % fills PushUps100 and marks it completed.
		Assert.Equal(new[] { "100", "True" }, new[] { saved[PushUps100].GetAttribute("CurrentStep"), saved[PushUps100].GetAttribute("Completed") });
		Assert.Equal("True", saved[Street].GetAttribute("Completed"));
		// Street was already completed in the file, so completing it again in this run is not
		// reported.
		Assert.False(PlayGamesPlatform.Instance.Achievements.ContainsKey(Street));

		// A damaged file stops the load and is left as it is.
		File.WriteAllText(Path.Combine(DataPath, "local-user_achs.dat"), "<Achievements>");
		Assert.Throws<XmlException>(() => new AchievementManager().Initialize());
		Assert.Equal("<Achievements>", File.ReadAllText(Path.Combine(DataPath, "local-user_achs.dat")));
	}

	[Fact]
	public void LeaderboardsTakeThePlatformScoresReportThemAndAreSavedOnPause()
	{
		// The platform's Kicks board holds 7 and 40. The manager starts from 40, so one kick
		// reports 41.
		PlayGamesPlatform.Instance.Scores[Kicks] = new List<long> { 7, 40 };
		OpenMenu(true);
		Game.Instance.LeaderboardManager.Initialize();
		Assert.True(File.Exists(Path.Combine(DataPath, "local-user_lbs.dat")));

		Game.Instance.LeaderboardManager.TriggerEvent(LeaderboardManager.LeaderboardEvent.ETrajectileKicked);
		// Stars are reported as given, 12 then 15, not summed, and the saved score is the last
		// one, 15.
		Game.Instance.LeaderboardManager.TriggerEvent(LeaderboardManager.LeaderboardEvent.EStarsGranted, 12);
		Game.Instance.LeaderboardManager.TriggerEvent(LeaderboardManager.LeaderboardEvent.EStarsGranted, 15);
		Game.Instance.LeaderboardManager.TriggerEvent(LeaderboardManager.LeaderboardEvent.EExerciseRep, 1, "Push-up");
		// Pausing writes the leaderboard file that Saved reads next.
		EngineHost.Pause(true);

		Assert.Equal(new long[] { 7, 40, 41 }, PlayGamesPlatform.Instance.Scores[Kicks]);
		Assert.Equal(new long[] { 12, 15 }, PlayGamesPlatform.Instance.Scores[Stars]);
		Assert.Equal(new long[] { 1 }, PlayGamesPlatform.Instance.Scores[PushUps]);
		Dictionary<string, XmlElement> saved = Saved("_lbs.dat");
		Assert.Equal(new[] { "41", "15", "1" }, new[] { Kicks, Stars, PushUps }.Select(id => saved[id].GetAttribute("Score")));

		// The next launch reads the file back, signed out and offline.
		Social.Active = null;
		Game.Instance.CloudService.currentNetworkState = CloudService.NetworkState.EOffline;
		LeaderboardManager next = new LeaderboardManager();
		next.Initialize();
		next.TriggerEvent(LeaderboardManager.LeaderboardEvent.ETrajectileKicked);
		next.Save();
		Assert.Equal("42", Saved("_lbs.dat")[Kicks].GetAttribute("Score"));
	}

	[Fact]
	public void LeaderboardScoresStayLocalOfflineAndNeverDropToThePlatform()
	{
		OpenMenu(true);
		File.WriteAllText(Path.Combine(DataPath, "local-user_lbs.dat"), "<Leaderboards>"
			+ "<Leaderboard Id=\"" + Kicks + "\" Score=\"50\" Event=\"3\" />"
			+ "<Leaderboard Id=\"" + Stars + "\" Score=\"9\" />"
			+ "<Leaderboard Id=\"unknown\" Score=\"5\" /><Leaderboard /></Leaderboards>");
		// The file's 50 for Kicks is above the platform's 30, and the platform's 20 for Stars is
		// above the file's 9. Each board keeps the higher score.
		PlayGamesPlatform.Instance.Scores[Kicks] = new List<long> { 30 };
		PlayGamesPlatform.Instance.Scores[Stars] = new List<long> { 20 };
		LeaderboardManager leaderboards = Game.Instance.LeaderboardManager;
		leaderboards.Initialize();

		Game.Instance.CloudService.currentNetworkState = CloudService.NetworkState.EOffline;
		// Offline, two kicks raise the local score to 52 but nothing is sent. Lower-case push-up
		// matches no board.
		leaderboards.TriggerEvent(LeaderboardManager.LeaderboardEvent.ETrajectileKicked, 2);
		leaderboards.TriggerEvent(LeaderboardManager.LeaderboardEvent.EExerciseRep, 1, "push-up");
		Assert.Equal(new long[] { 30 }, PlayGamesPlatform.Instance.Scores[Kicks]);
		Game.Instance.CloudService.currentNetworkState = CloudService.NetworkState.EOnline;
		// Back online, the next kick sends 53, the local score, not one above the platform's 30.
		leaderboards.TriggerEvent(LeaderboardManager.LeaderboardEvent.ETrajectileKicked);
		leaderboards.Save();

		Assert.Equal(new long[] { 30, 53 }, PlayGamesPlatform.Instance.Scores[Kicks]);
		Assert.False(PlayGamesPlatform.Instance.Scores.ContainsKey(PushUps));
		Dictionary<string, XmlElement> saved = Saved("_lbs.dat");
		// Six known boards are written, and the unknown id and the element with no Id are dropped.
		// Push-ups stay at 0.
		Assert.Equal(6, saved.Count);
		Assert.Equal(new[] { "53", "20", "0" }, new[] { Kicks, Stars, PushUps }.Select(id => saved[id].GetAttribute("Score")));
	}

	// Unity's local platform whose boards, as real ones do, hold another player's score above the user's.
	class BoardWithRival : Local, ISocialPlatform
	{
		/// <summary>
		/// Re-implementing ISocialPlatform makes this LoadScores replace Local's for calls made
		/// through the interface. The board lists the rival's 900 first.
		/// </summary>
		void ISocialPlatform.LoadScores(string leaderboardID, Action<IScore[]> callback)
		{
			callback(new IScore[] { new Score(900, "rival"), new Score(5, localUser.id) });
		}
	}

	[Fact]
	public void LeaderboardsTakeOnlyTheUsersOwnScoreFromTheBoard()
	{
		OpenMenu(true);
		Social.Active = new BoardWithRival();
		Social.localUser.Authenticate(null);
		Game.Instance.LeaderboardManager.Initialize();
		Game.Instance.LeaderboardManager.TriggerEvent(LeaderboardManager.LeaderboardEvent.ETrajectileKicked);

		// Only the user's own 5 is taken, so one kick reports 6, not 901.
		Assert.Equal(new long[] { 6 }, ((Local)Social.Active).Scores[Kicks]);
	}

	[Fact]
	public void RemindersAreScheduledOnPauseAndClearedOnResume()
	{
		// A leftover reminder and a running service, set before the menu opens, must be cleared by
		// it.
		NotificationService.Scheduled.Add(new NotificationParams(9, "left", "from", "before", "icon1"));
		NotificationService.Running = true;
		OpenMenu(false);
		Assert.Empty(NotificationService.Scheduled);
		Assert.False(NotificationService.Running);

		EngineHost.Pause(true);
		Assert.True(NotificationService.Running);
		// Pausing schedules three reminders, ids 1 to 3, at 7200, 86400 and 172800 seconds: two
		// hours, one day and two days.
		Assert.Equal(new[] { 1, 2, 3 }, NotificationService.Scheduled.Select(n => n.Id));
		Assert.Equal(new[] { 7200, 86400, 172800 }, NotificationService.Scheduled.Select(n => n.DelayInSeconds));
		foreach (NotificationParams n in NotificationService.Scheduled)
		{
			Assert.Equal("Willy The Striker", n.Ticker);
			Assert.Equal("Click here to play!", n.Message);
			// Each icon is one of three, and the large icon path repeats it.
			Assert.Contains(n.SmallIcon, new[] { "icon1", "icon2", "icon3" });
			Assert.Equal(n.SmallIcon, n.LargeIconPath);
			Assert.True(n.Vibrate && n.Sound);
			Assert.Equal(new object[] { Color.green, 1000, 1000 }, new object[] { n.LEDParameters.Color, n.LEDParameters.OnMs, n.LEDParameters.OffMs });
		}
		// Pausing also stops game time. Resuming restores a time scale of 1 and cancels every
		// reminder.
		Assert.Equal(0f, Time.timeScale);

		EngineHost.Pause(false);
		Assert.Empty(NotificationService.Scheduled);
		Assert.False(NotificationService.Running);
		Assert.Equal(1f, Time.timeScale);
	}
}
