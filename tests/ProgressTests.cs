using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Zalvitor;
using Xunit;

public class ProgressTests : GameTest
{
	// The game as the main menu starts it for a new player: data, scenes and items, then the player.
	internal static Player StartGame()
	{
		InitializeGame();
		Game.Instance.CreatePlayer();
		return Game.Instance.Player;
	}

	// The object at path under root, made as needed (a screen's part of its scene).
	static GameObject Child(GameObject root, string path)
	{
		Transform t = root.transform;
		foreach (string name in path.Split('/'))
		{
			Transform child = t.Find(name);
			if (child == null)
			{
				child = new GameObject { name = name }.transform;
				child.parent = t;
			}
			t = child;
		}
		return t.gameObject;
	}

	[Fact]
	public void ChallengeCompletionPaysUnlocksTheRewardAndRecountsSkill()
	{
		Player player = StartGame();
		Schedule schedule = Game.Instance.CurrentScene.CalendarSchedule;
		Day first = schedule.CurrentDay();
		int completions = 0;
		first.challenge.Completed += (s, e) => completions++;

		// The playground's first day pays 50 coins and gives Uniform 1.
		first.challenge.NumberOfStars = 2;
		Assert.True(first.CompleteChallenge());
		Assert.True(first.challenge.IsCompleted);
		Assert.Equal(1050, player.Coins);
		ItemListDefinition uniform = Game.Instance.GetItemByName("Uniform 1");
		Assert.Equal(ItemListDefinition.ItemState.EAvailable, uniform.state);
		Assert.Same(uniform, player.ownedItems["Uniform 1"]);
		Assert.Equal(2, player.CurrentStarCount);
		first.challenge.IsCompleted = true;
		Assert.Equal(1, completions);

		// The second day has no reward. With the first day passed, its 4 accuracy points (of the
		// 440 of all days) count at two stars of three.
		player.Day = 1;
		Day second = schedule.CurrentDay();
		second.challenge.NumberOfStars = 3;
		Assert.False(second.CompleteChallenge());
		Assert.Equal(1100, player.Coins);
		Assert.Equal(5, player.CurrentStarCount);
		Assert.Equal(2f / 3f * 4f / 440f, player.Skill, 4);
	}

	[Fact]
	public void RewardsOfPassedScenesAndDaysUnlock()
	{
		Player player = StartGame();
		ItemListDefinition uniform = Game.Instance.GetItemByName("Uniform 1"); // playground, day 1
		ItemListDefinition slalom = Game.Instance.GetItemByName("Slalom"); // playground, day 3
		ItemListDefinition leather = Game.Instance.GetItemByName("Leather Football"); // street, day 1
		ItemListDefinition sprint = Game.Instance.GetItemByName("Sprint"); // street, day 3

		// On the first day nothing has been passed.
		Game.Instance.UnlockAchievedRewards();
		Assert.Equal(ItemListDefinition.ItemState.ELocked, uniform.state);

		// On the street's third day: every playground reward and the street's first one. A reward
		// already owned keeps its state.
		slalom.state = ItemListDefinition.ItemState.EAvailable;
		player.CurrentSceneIndex = 1;
		player.Day = 2;
		Game.Instance.UnlockAchievedRewards();
		Assert.Equal(ItemListDefinition.ItemState.EUnlocked, uniform.state);
		Assert.Equal(ItemListDefinition.ItemState.EAvailable, slalom.state);
		Assert.Equal(ItemListDefinition.ItemState.EUnlocked, leather.state);
		Assert.Equal(ItemListDefinition.ItemState.ELocked, sprint.state);
	}

	[Fact]
	public void DayIsCompleteWithAllItsTasksAndItsChallenge()
	{
		StartGame();
		Day day = Game.Instance.CurrentScene.CalendarSchedule.FirstDay();
		Task[] tasks = day.dailyTasks.Values.ToArray();
		Assert.False(day.IsTaskListCompleted);

		// Progress as a save restores it: one task is still short of its target.
		tasks[0].Reinitialize(3, 3);
		tasks[1].Reinitialize(6, 5);
		tasks[2].Reinitialize(4, 5);
		Assert.False(day.IsTaskListCompleted);
		tasks[2].Reinitialize(5, 5);
		Assert.True(day.IsTaskListCompleted);
		Assert.False(day.IsCompleted);
		day.challenge.IsCompleted = true;
		Assert.True(day.IsCompleted);
	}

	[Fact]
	public void LevelSelectorOpensScenesUpToThePlayersOwn()
	{
		StartGame();
		GameObject frame = new GameObject { name = "LevelSelectionFrame" };
		foreach (string button in new[] { "Level/NextButton", "Level/PrevButton", "Level/AcceptButton", "ButtonLayout/ExitButton" })
			Child(frame, button).AddComponent<Button>();
		Child(frame, "Level/LevelItem/Image").AddComponent<Image>();
		Child(frame, "Level/LevelItem/Lock");
		Child(frame, "Level/Description");
		Child(new GameObject { name = "MenuCanvas" }, "PopupDimLayer");
		LevelSelector selector = new LevelSelector(null, frame, null);

		// On the street, the street can be played and the stadium after it is locked.
		Game.Instance.Player.CurrentSceneIndex = 1;
		Game.Instance.ActiveSceneIndex = 1;
		selector.SetVisible(true);
		Assert.True(Child(frame, "Level/AcceptButton").activeSelf);
		Assert.False(Child(frame, "Level/LevelItem/Lock").activeSelf);
		Child(frame, "Level/NextButton").GetComponent<Button>().onClick.Invoke();
		Assert.False(Child(frame, "Level/AcceptButton").activeSelf);
		Assert.True(Child(frame, "Level/LevelItem/Lock").activeSelf);
	}

	[Fact]
	public void TopBarSkillAnimationEndsAsTheCountersDo()
	{
		Player player = StartGame();
		GameObject info = new GameObject { name = "Info" };
		foreach (string text in new[] { "Layout/CoinStatus/Text", "Layout/CashStatus/Text", "QuickStats/Stars/Text", "QuickStats/Energy/Text", "QuickStats/Skill/Text" })
			Child(info, text).AddComponent<Text>();
		Child(info, "QuickStats/Energy/Icon/Mask/Value").AddComponent<RectTransform>();
		Child(info, "QuickStats/Energy").AddComponent<Animator>();
		Animation skill = Child(info, "QuickStats/Skill").AddComponent<Animation>();
		TopBar bar = new TopBar(info);

		// A change of energy shows the persistent skill: from 0 % to 80 %, an animation of 2.5 seconds.
		player.EnablePersistentSkill(0.8f);
		player.Nrg = 50f;
		bar.Update(2f);
		Assert.True(skill.IsPlaying("CoinUp"));
		bar.Update(1f);
		Assert.False(skill.IsPlaying("CoinUp"));
		bar.Dispose();
	}
}
