/*
 * Holds one calendar day: its number, a table of daily tasks keyed by string, an optional
 * challenge and the calendar Mark that displays it. Completion is worked out from the tasks and
 * the challenge. UpdateUI and UpdateUIForChallenge rebuild the shared task list and the challenge
 * indicator. CompleteChallenge pays coins, unlocks the reward item through the static helpers and
 * recalculates the player's skills.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;


namespace Zalvitor{
	public class Day
	{
		public int day;
		public Dictionary<string,Task> dailyTasks;
		/// <summary>
		/// A day without a challenge reports 0 stars.
		/// </summary>
		public int NumberOfStars{get{
                if (challenge != null)
                {
                    return challenge.NumberOfStars;
                }
                    
                return 0;
		}}

        public bool IsTaskListCompleted{get{

                if (dailyTasks == null)
                    return true;

				// True when no task is uncompleted, so an empty table also counts as complete.
				return (!dailyTasks.Where (x => !x.Value.Completed).Any ()); 
			}}

        public bool IsChallegeCompleted { get {

            // A day with no challenge counts its challenge as done.
            if (challenge == null)
                return true;

            return (challenge.IsCompleted);
        } }

		public bool IsCompleted{get{ 

                return (IsTaskListCompleted && IsChallegeCompleted);
		}}


		public Challenge challenge;
		public Mark mark;


		public void UpdateChallengeButtonState(){

			// Turns the indicator off first, then shows it only when all tasks are done and an
			// unfinished challenge remains.
			Game.Instance.Calendar.SetTrophyIndicatorEnabled (false);

			if (IsTaskListCompleted) {

				if (challenge != null) {
					Game.Instance.Calendar.SetTrophyIndicatorEnabled (!challenge.IsCompleted);
				}
			}

		}

        public void SetState(Mark.State state)
        {
            Debug.Log("Mark: " + mark);

            // Without a mark, nothing is refreshed.
            if (mark != null)
            {
                mark.Refresh();
                mark.SetNumberOfStars(NumberOfStars);
                mark.SetState(state);
            }
        }


        //calendar shows a next day
        public void UpdateUI()
        {
            Debug.Log("Day.UpdateUI:" + GameMode.tasks);

			if(GameMode.tasks!=null)
				GameMode.tasks.Clear();

			GameObject title = GameObject.Find("HUD/Canvas/Common/Info/Layout/Title");

			// CurrentLevel counts from zero, so level 0 is shown as 1.
			int currentLevel = Game.Instance.Player.CurrentLevel + 1;

			Debug.Log("Level to be updated to UI: " + currentLevel);

			title.transform.FindChild("Level").GetComponent<Text>().text = currentLevel.ToString();

            // A day without a task list (dailyTasks null) has no tasks to show.
            if (this.dailyTasks != null)
            {
                foreach (KeyValuePair<string, Task> entry in this.dailyTasks)
                {

                    // Only unfinished tasks are listed, and only when the shared task list exists.
                    if (!entry.Value.Completed)
                    {

                        if (GameMode.tasks != null)
                        {
                            GameMode.tasks.AddTask(entry.Value);
                        }
                    }

                }
            }


			UpdateChallengeButtonState();
        }

        public void UpdateUIForChallenge()
        {
            if (GameMode.tasks != null)
                GameMode.tasks.Clear();

            GameObject title = GameObject.Find("HUD/Canvas/Common/Info/Layout/Title");

            if (challenge!=null)
            {
                Debug.Log("Challenge found");

                // Every challenge task is listed, whether or not it is completed.
                foreach (Task task in challenge.Tasks)
                {

                    if (GameMode.tasks != null)
                    {
                        GameMode.tasks.AddChallengeTask(task);
                    }

                }
            }

            UpdateChallengeButtonState();
        }

		/// <summary>
		/// Requires a non-null challenge. The return value tells the caller whether a reward item
		/// was unlocked.
		/// </summary>
		public bool CompleteChallenge(){

				bool rewardUnlocked = false;

				Game.Instance.AchievementManager.TriggerEvent (AchievementManager.AchievementEvent.EChallengeCompleted, challenge.NumberOfStars.ToString ());

				challenge.IsCompleted = true;

				//alter player his coin according to given reward

				string coins = challenge.rewardInCoins;

				// The text None means no coin reward. Any other text is parsed as an integer, so
				// "250" adds 250 coins, and non-numeric text makes Convert.ToInt32 throw.
				if (coins != "None") {

					Game.Instance.Player.AlterCoins (System.Convert.ToInt32 (coins));
				}

				//Unlock next reward

				if (HasReward ()) {
				     
					// Resolves the category name to its Category and looks up the reward by name.
					// A null result unlocks nothing.
					ItemListDefinition ilDef = GetNextReward (challenge.prefabCategory);

					if (ilDef != null) {     
                        UnlockItem(ilDef);

						rewardUnlocked = true;
					}

				}
               
				Game.Instance.Player.RecalculateSkillData ();

				return rewardUnlocked;//notify about the reward to challenge screen
		}

    public static void UnlockItem(Zalvitor.ItemListDefinition ild)
    {    
        // Only locked items change. Energy items become unlocked, the listed categories become
        // available, and both are added to the player if not yet owned.
        if (ild.state == ItemListDefinition.ItemState.ELocked)
        {
            switch (ild.category)
            {
                case  Category.Type.EUnknown :
                   case  Category.Type.EFree :
                   case  Category.Type.ESpecial :
                   case  Category.Type.EUniforms :
                   case  Category.Type.EHats :
                   case  Category.Type.EShoes :
                   case  Category.Type.EBalls :
                   case  Category.Type.EGeneric :
                   case  Category.Type.EHairs :
                   case  Category.Type.EExercises :
                   case  Category.Type.EGadgetExercises :
                   case  Category.Type.EBallExercises :
                   case  Category.Type.EDrills :
                   case  Category.Type.EWalls :
                    case Category.Type.EPresets:

                        Debug.Log("Changing state to available");

                        ild.state = ItemListDefinition.ItemState.EAvailable;

                        if (!Game.Instance.Player.IsItemOwned(ild.Name))
                        {
                            Game.Instance.Player.AddOwnedItem(ild);
                        }

                        break;


                    case Category.Type.EEnergy:

                        ild.state = ItemListDefinition.ItemState.EUnlocked;

                        if (!Game.Instance.Player.IsItemOwned(ild.Name))
                        {
                            Game.Instance.Player.AddOwnedItem(ild);
                        }

                        break;

                }

            }
        }

		public static void UnlockAndMakeAvailable(ItemListDefinition ild){

			// Sets condition to the maximum and ownership for every category. Energy items keep
			// their state and unit count.
			ild.Condition = ItemListDefinition.MAX_CONDITION;

			if (!Game.Instance.Player.IsItemOwned (ild.Name)) {
				Game.Instance.Player.AddOwnedItem (ild);
			}

			if (ild.category != Category.Type.EEnergy) {
				
				ild.state = ItemListDefinition.ItemState.EAvailable;
			
				ild.Units = 1;
			
			}

		}

		private ItemListDefinition GetNextReward(string category){

			Category.Type type = Category.GetType (category);

			Category cat = Game.Instance.GetCategory (type);

            Debug.Log("reward name: " + challenge.rewardName);
                    
			return cat.GetItemByName (challenge.rewardName);

		}

		public bool HasReward(){
			
			bool hasReward = false;
			
			// Both None and null mean the challenge has no reward category.
			if (challenge.prefabCategory != "None" && challenge.prefabCategory != null) {
				hasReward = true;
			}
			
			return hasReward;
		}

        
	}

}
