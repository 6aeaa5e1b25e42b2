/*
 * Checks that the game's data files load, that settings and player saves survive a write and a
 * read back through DataPath, and that bad or other-version input is refused. Each test starts the
 * game through StartGame. Calling Relaunch and then StartGame again acts as a new launch that
 * reads back what the earlier run wrote. Levels read from a save follow scene × 30 + day index +
 * 1, so scene 0 day 1 is 2, scene 1 day 1 is 32 and scene 2 day 4 is 65.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Zalvitor;

public class SaveTests : GameTest
{
	/// <summary>
	/// Starts the shared game and hands back its singleton. The tests call it again after Relaunch
	/// so that the new Game.Instance reads its files anew.
	/// </summary>
	static Game StartGame()
	{
		InitializeGame();
		return Game.Instance;
	}

	/// <summary>
	/// The per-user save file, for example u42_wts.xml in DataPath. The level checks read its raw
	/// text from here.
	/// </summary>
	string SavePath(string userId)
	{
		return Path.Combine(DataPath, userId + "_wts.xml");
	}

	[Fact]
	public void GameDataLoadsScenesItemsAndCalendars()
	{
		// On a device whose numbers take a decimal comma, the data's decimal points read the same.
		System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
		// fr-FR writes decimals with a comma, so a culture-bound parse would misread values such
		// as the 0.05 wear checked below. The finally puts the culture back even when the load
		// throws, so later tests are unaffected.
		System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("fr-FR");
		Game game;
		try
		{
			game = StartGame();
		}
		finally
		{
			System.Globalization.CultureInfo.CurrentCulture = culture;
		}

		// Scenes come back in index order, named by their Unity scene. SceneMap is keyed by a
		// different name, Street, as the next line shows.
		Assert.Equal(new[] { "playground_4", "street", "stadium" },
			Enumerable.Range(0, game.GetNumberOfScenes()).Select(i => game.GetScene(i).UnityScene));
		Scene street = game.SceneMap["Street"];
		Assert.Equal(30, street.CalendarSchedule.days.Count);
		Day first = game.GetScene(0).CalendarSchedule.FirstDay();
		Assert.Equal(1, first.day);
		Assert.Equal(3, first.dailyTasks["Box (White)"].ProgressTarget);
		// Same, not Equal: the task's Item must be the very object in the game's item list, not a
		// copy.
		Assert.Same(game.GetItemByName("Box (White)"), first.dailyTasks["Box (White)"].Item);
		Assert.Equal("Uniform 1", first.challenge.rewardName);

		Assert.Equal(Category.Type.EBalls, game.GetItemByName("Old Football").category);
		Assert.Equal(ItemListDefinition.ItemState.EInUse, game.GetItemByName("Uniform Default").state);
		Assert.Equal(2, game.GetItemByName("Water bottle").NumberOfAdsToWatchToPurchase);
		Assert.Equal(0.05f, game.GetItemByName("Leather Football").WearingPercentange);
		// A reward unlocks at its day's level, 30 levels per scene.
		Assert.Equal(1, game.GetItemByName("Uniform 1").LevelNeededToUnlock);
		// Leather Football is the reward of the second scene's first day, so 1 × 30 + 1 = 31.
		Assert.Equal(31, game.GetItemByName("Leather Football").LevelNeededToUnlock);
		// Items join their scene by Level: the playground unlocks its free box.
		ItemListDefinition box = game.GetItemByName("Box (White)");
		// The box starts locked, and only UnlockItems on its scene makes it available.
		Assert.Equal(ItemListDefinition.ItemState.ELocked, box.state);
		game.GetScene(0).UnlockItems();
		Assert.Equal(ItemListDefinition.ItemState.EAvailable, box.state);
	}

	[Fact]
	public void BadItemOrScheduleIsRefused()
	{
		Game game = StartGame();

		// A day without a challenge, which is not checked, then a day whose challenge gives the reward.
		Func<string, string, Schedule> withReward = (category, name) => {
			Schedule schedule = new Schedule();
			schedule.days.Add(new Day());
			schedule.days.Add(new Day { challenge = new Challenge { prefabCategory = category, rewardName = name } });
			return schedule;
		};
		// A known item under its own category passes, and None/None passes. An unknown item name
		// fails, and so does a category that does not hold the item.
		Assert.True(Calendar.ValidateSchedule(withReward("Gear - Ball", "Leather Football")));
		Assert.True(Calendar.ValidateSchedule(withReward("None", "None")));
		Assert.False(Calendar.ValidateSchedule(withReward("Gear - Ball", "Golden Ball")));
		Assert.False(Calendar.ValidateSchedule(withReward("Gear - Cape", "Leather Football")));

		// An item of an unknown category, or a second item of the same name, stops the load.
		string folder = Path.Combine(AppContext.BaseDirectory, "Resources", "Gameplay");
		try
		{
			File.WriteAllText(Path.Combine(folder, "test_cape.xml"), "<Items><Category Type=\"Gear - Cape\"><Item Name=\"Cape\" /></Category></Items>");
			// Assert.Throws matches the exact type. The unknown category must raise a plain
			// Exception, and the duplicate name an ArgumentException.
			Assert.Throws<Exception>(() => Items.LoadItems("Gameplay/test_cape"));
			File.WriteAllText(Path.Combine(folder, "test_twice.xml"), "<Items><Category Type=\"Gear - Ball\"><Item Name=\"Ball\" /><Item Name=\"Ball\" /></Category></Items>");
			Assert.Throws<ArgumentException>(() => Items.LoadItems("Gameplay/test_twice"));
		}
		finally
		{
			File.Delete(Path.Combine(folder, "test_cape.xml"));
			File.Delete(Path.Combine(folder, "test_twice.xml"));
		}
	}

	[Fact]
	public void SettingsLoadApplyAndSave()
	{
		// Version 0.1 is accepted, so this file is read at start and its QualityLevel 2 applied.
		File.WriteAllText(Path.Combine(DataPath, "gameconfigs.xml"),
			"<GameConfig><Version Major=\"0\" Minor=\"1\" /><Config MaxSkillLevel=\"90\" MaxPowerLevel=\"80\" QualityLevel=\"2\" /></GameConfig>");
		File.WriteAllText(Path.Combine(DataPath, "userinfo.xml"), "<UserInfo><User Username=\"Ann\" UserId=\"u42\" /></UserInfo>");

		Game game = StartGame();

		Assert.Equal(QualityLevel.Level.EHigh, game.GameConfiguration.qualityLevel);
		// QualityLevel 2 is EHigh, and applying it sets the engine to the index of High in
		// QualitySettings.names.
		Assert.Equal(Array.IndexOf(QualitySettings.names, "High"), EngineHost.QualityLevel);
		Assert.Equal("Ann", game.LatestUserInfo.Username);
		Assert.Equal("u42", game.LatestUserInfo.UserId);

		// The HTTP form is two tab-separated numbers, skill then power. Here 120 and 70 replace 90
		// and 80, while QualityLevel keeps 2.
		Assert.True(game.GameConfiguration.ParseHttpData("120\t70"));
		game.GameConfiguration.Save();
		game.LatestUserInfo.UserId = "u43";
		game.LatestUserInfo.Save();
		Relaunch();
		game = StartGame();
		Assert.Equal("u43", game.LatestUserInfo.UserId);
		Assert.Equal("Ann", game.LatestUserInfo.Username);
		// An exact text match, so attribute order and the self-closing elements are part of what
		// Save must write.
		Assert.Equal("<GameConfig><Version Major=\"0\" Minor=\"1\" /><Config MaxSkillLevel=\"120\" MaxPowerLevel=\"70\" QualityLevel=\"2\" /></GameConfig>",
			File.ReadAllText(Path.Combine(DataPath, "gameconfigs.xml")));
	}

	[Fact]
	public void SettingsFilesAreCreatedAndOtherVersionsIgnored()
	{
		Game game = StartGame();

		// No files yet: both are written with the defaults, and the device id is the user id.
		Assert.Equal("<UserInfo><User Username=\"Default (Not logged in)\" UserId=\"standin-device\" /></UserInfo>",
			File.ReadAllText(Path.Combine(DataPath, "userinfo.xml")));
		Assert.Equal("<GameConfig><Version Major=\"0\" Minor=\"1\" /><Config MaxSkillLevel=\"100\" MaxPowerLevel=\"100\" QualityLevel=\"1\" /></GameConfig>",
			File.ReadAllText(Path.Combine(DataPath, "gameconfigs.xml")));

		// Another version is ignored: nothing read, nothing applied. No Version element passes.
		GameConfiguration config = new GameConfiguration();
		// Minor 2 or Major 1 is refused. The rejected parse leaves qualityLevel at EMed and the
		// engine quality at 0.
		Assert.False(config.ParseData("<GameConfig><Version Major=\"0\" Minor=\"2\" /><Config QualityLevel=\"2\" /></GameConfig>"));
		Assert.False(config.ParseData("<GameConfig><Version Major=\"1\" Minor=\"1\" /><Config QualityLevel=\"2\" /></GameConfig>"));
		Assert.Equal(QualityLevel.Level.EMed, config.qualityLevel);
		Assert.Equal(0, EngineHost.QualityLevel);
		Assert.True(config.ParseData("<GameConfig><Config QualityLevel=\"2\" /></GameConfig>"));
		Assert.Equal(Array.IndexOf(QualitySettings.names, "High"), EngineHost.QualityLevel);
		// The HTTP form needs exactly two fields, so one or three are refused.
		Assert.False(config.ParseHttpData("120"));
		Assert.False(config.ParseHttpData("120\t70\t5"));
	}

	[Fact]
	public void NewPlayerSavedAndReloadedKeepsCoinsCashGearAndDay()
	{
		Game game = StartGame();
		string userId = game.LatestUserInfo.UserId;
		bool versionOk = false;

		// As the menu does: no local save, so a new player is created and saved at once.
		Assert.Null(game.Data.LoadFrom(userId, ref versionOk));
		game.CreatePlayer();
		// Both flags are set by hand so that this first SaveGameData writes the file.
		game.Data.Player.dataChanged = true;
		game.Data.DoNotAllowSave = false;
		game.SaveGameData();
		Assert.True(File.Exists(SavePath(userId)));
		// A fresh player is on scene 0 at day index 0, so the level is 0 × 30 + 0 + 1 = 1.
		Assert.Equal(1, game.Data.GetLevelFromData(File.ReadAllText(SavePath(userId)), ref versionOk));

		Player player = game.Player;
		Assert.Equal("Old Football", player.SelectedTrajectile.Name);
		// After reload the coins read 700, the starting 1000 less 300, and the cash reads 7, so
		// the starting cash is 2.
		player.AlterCoins(-300);
		player.AlterCash(5);
		ItemListDefinition ball = game.GetItemByName("Leather Football");
		ball.state = ItemListDefinition.ItemState.EInUse;
		player.AddOwnedItem(ball);
		player.SelectedTrajectile = ball;
		// One use of the ball, whose WearingPercentange is 0.05, leaves a Condition of 95 after
		// reload.
		player.ConsumeItem(ball);
		// The uniform swap of ItemListDefinition.ItemSelected: the one taken off stays available.
		ItemListDefinition uniform = game.GetItemByName("Uniform 1");
		uniform.state = ItemListDefinition.ItemState.EInUse;
		player.AddOwnedItem(uniform);
		player.SelectedUniform.state = ItemListDefinition.ItemState.EAvailable;
		player.SelectedUniform = uniform;
		player.Day = 1;
		game.SaveGameData();

		Relaunch();
		game = StartGame();
		game.UpdatePlayer(game.Data.LoadFrom(userId, ref versionOk));

		Assert.True(versionOk);
		player = game.Player;
		Assert.Equal(700, player.Coins);
		Assert.Equal(7, player.Cash);
		Assert.Equal(1, player.Day);
		Assert.Equal(0, player.CurrentSceneIndex);
		Assert.True(player.IsItemOwned("Leather Football"));
		Assert.Equal("Leather Football", player.SelectedTrajectile.Name);
		Assert.Equal(95f, player.SelectedTrajectile.Condition);
		Assert.Equal("Sneakers (Black)", player.SelectedShoes.Name);
		Assert.Equal("Uniform 1", player.SelectedUniform.Name);
		Assert.Equal(ItemListDefinition.ItemState.EAvailable, game.GetItemByName("Uniform Default").state);
		// Loading clears dataChanged, so a fresh load does not count as unsaved changes.
		Assert.False(player.dataChanged);
		// Day index 1 on scene 0 gives 0 × 30 + 1 + 1 = 2, so the second SaveGameData wrote the
		// new day.
		Assert.Equal(2, game.Data.GetLevelFromData(File.ReadAllText(SavePath(userId)), ref versionOk));

		// Gear put on alone, with nothing else changed, is written too.
		ItemListDefinition uniformDefault = game.GetItemByName("Uniform Default");
		// dataChanged is not set here, yet the test expects the swapped uniform to reach the file.
		uniformDefault.state = ItemListDefinition.ItemState.EInUse;
		player.SelectedUniform.state = ItemListDefinition.ItemState.EAvailable;
		player.SelectedUniform = uniformDefault;
		game.SaveGameData();

		Relaunch();
		game = StartGame();
		game.UpdatePlayer(game.Data.LoadFrom(userId, ref versionOk));

		Assert.Equal("Uniform Default", game.Player.SelectedUniform.Name);
		Assert.Equal(ItemListDefinition.ItemState.EAvailable, game.GetItemByName("Uniform 1").state);
	}

	[Fact]
	public void ReloadPassesEarlierDaysAndRestoresTodaysTasks()
	{
		Game game = StartGame();
		game.CreatePlayer();
		game.Data.DoNotAllowSave = false;
		// Scene 1 at day index 1, so the street's day 0 lies before today and day 2 after it.
		game.Player.CurrentSceneIndex = 1;
		game.Player.Day = 1;
		Schedule street = game.GetScene(1).CalendarSchedule;
		street.days[0].challenge.NumberOfStars = 2;
		// Reinitialize's first value comes back as Progress: 6 of a target of 8, so today stays
		// unfinished.
		street.days[1].dailyTasks["Box (White)"].Reinitialize(6, 8);
		street.days[2].dailyTasks["Box (White)"].Reinitialize(4, 10);
		game.SaveGameData();

		Relaunch();
		game = StartGame();
		// A passed day may have no daily tasks, as the save's writer allows.
		game.GetScene(0).CalendarSchedule.FirstDay().dailyTasks = null;
		bool versionOk = false;
		game.UpdatePlayer(game.Data.LoadFrom(game.LatestUserInfo.UserId, ref versionOk));

		// Earlier scenes and earlier days are passed: challenges won, tasks done.
		Assert.True(game.GetScene(0).CalendarSchedule.FirstDay().IsCompleted);
		Day playgroundLast = game.GetScene(0).CalendarSchedule.LastDay();
		Assert.True(playgroundLast.challenge.IsCompleted);
		Assert.True(playgroundLast.IsTaskListCompleted);
		street = game.GetScene(1).CalendarSchedule;
		// Passing a day keeps the stars it already had, here 2 on the street's first day.
		Assert.Equal(2, street.days[0].NumberOfStars);
		Assert.True(street.days[0].IsCompleted);
		// Today keeps its saved progress; later days and scenes stay as they were.
		Assert.Same(street.days[1], street.CurrentDay());
		Assert.Equal(6, street.days[1].dailyTasks["Box (White)"].Progress);
		Assert.False(street.days[1].IsTaskListCompleted);
		Assert.Equal(0, street.days[2].dailyTasks["Box (White)"].Progress);
		Assert.False(street.days[2].challenge.IsCompleted);
		Assert.False(game.GetScene(2).CalendarSchedule.FirstDay().IsCompleted);
		// Only those 2 stars count, since the playground days are passed with no stars set on
		// them.
		Assert.Equal(2, game.Player.CurrentStarCount);
		// The level is 1 × 30 + 1 + 1 = 32.
		Assert.Equal(32, game.Data.GetLevelFromData(File.ReadAllText(SavePath(game.LatestUserInfo.UserId)), ref versionOk));

		// A save that fails part way, here on a day past the calendar's end, keeps the last one.
		game.Player.Day = street.days.Count;
		// The day index 30 is one past the last of the street's 30 days, so SaveGameData throws.
		// The file still reads level 32.
		Assert.Throws<ArgumentOutOfRangeException>(() => game.SaveGameData());
		Assert.Equal(32, game.Data.GetLevelFromData(File.ReadAllText(SavePath(game.LatestUserInfo.UserId)), ref versionOk));
	}

	[Fact]
	public void SaveOfAnotherVersionIsNotLoaded()
	{
		Game game = StartGame();
		string save = "<GameData><Version Major=\"0\" Minor=\"{0}\" /><Player Coins=\"5\"><Calendar CurrentSceneIndex=\"2\" CurrentDayIndex=\"4\" /></Player></GameData>";
		bool versionOk = true;

		// Minor 8 is refused. LoadFrom gives a new player with the starting 1000 coins rather than
		// the file's 5, sets versionOk false and leaves saving allowed.
		File.WriteAllText(SavePath("old"), string.Format(save, 8));
		Assert.Equal(1000, game.Data.LoadFrom("old", ref versionOk).Coins);
		Assert.False(versionOk);
		Assert.False(game.Data.DoNotAllowSave);
		// GetLevelFromData returns -1 for a refused version and for a save with no Version
		// element. This differs from the settings, where a missing Version passes.
		Assert.Equal(-1, game.Data.GetLevelFromData(string.Format(save, 8), ref versionOk));
		Assert.Equal(-1, game.Data.GetLevelFromData("<GameData><Calendar CurrentDayIndex=\"4\" /></GameData>", ref versionOk));
		Assert.False(versionOk);

		// Minors 9 and 10 are both read. Minor 10 at scene 2, day index 4 gives 2 × 30 + 4 + 1 =
		// 65.
		Assert.Equal(65, game.Data.GetLevelFromData(string.Format(save, 10), ref versionOk));
		Assert.True(versionOk);
		Assert.Equal(5, game.Data.ParseData(string.Format(save, 9), ref versionOk).Coins);
		Assert.True(versionOk);
	}

	[Fact]
	public void FirstRunTutorialFlagIsWrittenOnce()
	{
		// The first call finds no tutorial.dat, so it reports a first run and writes the file.
		// After Relaunch the file is present, which turns the flag off.
		Game.Instance.CheckFirstTimeTutorial();
		Assert.True(Game.Instance.tutorialFirstTime);
		Assert.True(File.Exists(Path.Combine(DataPath, "tutorial.dat")));

		Relaunch();
		Game.Instance.CheckFirstTimeTutorial();
		Assert.False(Game.Instance.tutorialFirstTime);
	}
}
