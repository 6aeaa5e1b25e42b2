/*
 * Holds a season's list of Day entries and unlocks the reward named by each day's challenge,
 * either for every day or only for days before the current one. Unlocking resolves the category
 * name through Category.GetType and Game.Instance, then moves the named item from ELocked to
 * EUnlocked.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zalvitor
{
	public class Schedule
	{
		public int value;

		public List<Day> days = new List<Day>();

		public Day LastDay()
		{
			return this.days.Last<Day>();
		}

		public void AddEndOfSeasonPage()
		{
		}

		public void UnlockAllRewards()
		{
			foreach (Day day in this.days)
			{
				this.UnlockReward(day.challenge.prefabCategory, day.challenge.rewardName);
			}
		}

		private void UnlockReward(string prefabCategory, string rewardName)
		{
			// The literal "None" in either field marks a day without a reward, and that day is
			// skipped.
			if (prefabCategory != "None" && rewardName != "None")
			{
				Category.Type type = Category.GetType(prefabCategory);
				Category category = Game.Instance.GetCategory(type);
				ItemListDefinition itemByName = category.GetItemByName(rewardName);
				if (itemByName.state == ItemListDefinition.ItemState.ELocked)
				{
					itemByName.state = ItemListDefinition.ItemState.EUnlocked;
				}
			}
		}

		public void UnlockItemsPriorDay()
		{
			Day day = this.CurrentDay(null);
			if (day != null)
			{
				foreach (Day otherDay in this.days)
				{
					// Strictly earlier: if the current entry's day field is 3, entries with day 0
					// to 2 unlock but day 3's reward does not.
					if (otherDay.day < day.day)
					{
						this.UnlockReward(otherDay.challenge.prefabCategory, otherDay.challenge.rewardName);
					}
				}
			}
		}

		public Day FirstDay()
		{
			return this.days.First<Day>();
		}

		public Day DayFromIndex(int day)
		{
			return this.days[day];
		}

		public Day CurrentDay(Player player = null)
		{
			// Falls back to Game.Instance.Player when no player is passed; the player's Day is
			// used as a list index, so Day 0 gives the first entry and a Day past the end throws.
			Player effectivePlayer = (!(player != null)) ? Game.Instance.Player : player;
			int day = effectivePlayer.Day;
			return this.days[day];
		}
	}
}
