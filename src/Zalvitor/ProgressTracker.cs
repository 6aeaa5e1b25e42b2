/*
 * Tracks progress of the calendar day that is current in the current scene by listening to its
 * daily tasks and its challenge. Initialize stores the MainLogic, hooks the calendar and popup
 * events and subscribes to the current day; whenever the selected day changes, it drops all day
 * subscriptions and subscribes again only if the selection is the current day. Finishing a task or
 * the challenge runs CheckDayCompletion, which raises achievements and either opens the level or
 * game-over popup on the last day or advances the calendar. Saves and analytics events happen only
 * while both skip flags are off, and Uninitialize undoes Initialize.
 */
using UnityEngine;
using Zalvitor;
using System.Linq;
using System.Collections.Generic;

namespace Zalvitor
{
    public class ProgressTracker
    {
        MainLogic logic;
        GameMode currentGameMode;
        /// <summary>
        /// The day whose events are hooked, or null; UnsubscribeFromDay uses it to know what to
        /// detach.
        /// </summary>
        Day day;
        /// <summary>
        /// Tasks whose events were hooked; cleared together with day.
        /// </summary>
        public List<Task> tasks = new List<Task>();

        public ProgressTracker()
        {
            TasksDialogShown = false;
        }

        Calendar Calendar
        {
            get { return Game.Instance.Calendar; }
        }

        Day CurrentDay
        {
            get
            {
                return Game.Instance.CurrentScene.CalendarSchedule.CurrentDay();
            }
        }

        Day LastDay
        {
            get
            {
                return Game.Instance.CurrentScene.CalendarSchedule.LastDay();
            }
        }


        #region public properties

        public bool TasksDialogShown
        {
            get;
            set;
        }

        public GameMode CurrentGameMode
        {
            get
            {
                return currentGameMode;
            }
            set
            {
                // Assigning the same mode again does nothing.
                if (value != currentGameMode)
                    OnCurrentGameModeChanged(value);
            }
        }

        #endregion

        #region IInitializable members

        public void Initialize(MainLogic logic)
        {
            this.logic = logic;

            Calendar.SelectedDayChanged += Calendar_SelectedDayChanged;

            Game.Instance.PopupManager.GameOverFrame.Opened += GameOverFrameOpened;
            Game.Instance.PopupManager.GameOverFrame.Closed += GameOverFrameClosed;

            Game.Instance.PopupManager.RewardPopup.Opened += DayCompletedFrameOpened;
            Game.Instance.PopupManager.RewardPopup.Closed += DayCompletedFrameClosed;

            Game.Instance.PopupManager.LevelCompletedFrame.Opened += LevelCompletedFrameOpened;
            Game.Instance.PopupManager.LevelCompletedFrame.Closed += LevelCompletedFrameClosed;

            // Subscribes to the current day directly, without waiting for a SelectedDayChanged
            // event.
            SubscribeToDay(CurrentDay);
        }

        private void UnsubscribeFromDay()
        {
            if (day == null)
                return;

            Debug.Log("Unsubscribing from day: " + day.day);

            if (day.challenge != null)
                day.challenge.Completed -= Challenge_Completed;

            foreach (var x in tasks)
            {
                x.Progressed -= Task_Progressed;
                x.Finished -= Task_Finished;
            }

            // Clearing day and tasks means a second call returns at the null check.
            day = null;
            tasks.Clear();
        }

        public void SubscribeToCurrentDay()
        {
            // Only sets the selection, and only when the active scene is the current scene; the
            // subscription itself is done by Calendar_SelectedDayChanged in response to the
            // calendar's event.
            if (Game.Instance.ActiveScene == Game.Instance.CurrentScene)
            {
                Debug.Log("Setting current day as selected");
                Calendar.SelectedDay = Game.Instance.CurrentScene.CalendarSchedule.CurrentDay();
            }
        }

        private void SubscribeToDay(Day day)
        {
            // Stored before the null check, so passing null leaves no day subscribed.
            this.day = day;

            if (day != null)
            {
                Debug.Log("Subscribing to day: " + day.day);

                // Daily tasks are hooked only for the current day, while the challenge is hooked
                // for any non-null day.
                if (day.dailyTasks != null && day == CurrentDay)
                {
                    foreach (var x in day.dailyTasks.Values)
                    {
                        x.Progressed += Task_Progressed;
                        x.Finished += Task_Finished;
                        tasks.Add(x);
                    }
                }

                if (day.challenge != null)
                    day.challenge.Completed += Challenge_Completed;

                day.UpdateChallengeButtonState();
            }
        }

        private void Challenge_Completed(object sender, System.EventArgs e)
        {
            // Checks the day that is current now, which is not necessarily the subscribed day.
            CheckDayCompletion(CurrentDay);

            if (Util.ALLOW_SKIP_CALENDAR_DAYS == false && Util.ALLOW_SKIP_TASK_EXECUTION == false)
            {
                Game.Instance.SaveGameData();
            }
        }

        private void Task_Progressed(object sender, System.EventArgs e)
        {
        }

        private void Task_Finished(object sender, System.EventArgs e)
        {
            Task task = (Task)sender;

            // A task also listed in GameMode.tasks gets its glow objects updated and is then
            // removed from that list.
            bool isNormalTask = GameMode.tasks.GetTask(task.Name) != null;
            if(isNormalTask == true)
            {
                Game.Instance.UpdateGlowObjects(task);
                GameMode.tasks.RemoveTask(task);
            }

            // Read before UpdateChallengeButtonState and the analytics call, then passed to
            // CheckDayCompletion below.
            Day currentDayCopy = CurrentDay;

            if (day != null)
            {
                if (Util.ALLOW_SKIP_CALENDAR_DAYS == false && Util.ALLOW_SKIP_TASK_EXECUTION == false)
                {
                    if (day.IsTaskListCompleted)
                    {
                        // Example: scene Park and day 3 give the event name
                        // Park:DayTasks3:Complete.
                        string eventName = Game.Instance.CurrentScene.Name + ":DayTasks" + day.day + ":Complete";
                        Util.NewAnalyticsEvent(eventName);
                    }
                }

                day.UpdateChallengeButtonState();
            }

            CheckDayCompletion(currentDayCopy);

            if (Util.ALLOW_SKIP_CALENDAR_DAYS == false && Util.ALLOW_SKIP_TASK_EXECUTION == false)
            {
                Game.Instance.SaveGameData();
            }
        }

        private void Calendar_SelectedDayChanged(object sender, System.EventArgs e)
        {
            Debug.Log("Calendar_SelectedDayChanged");

            UnsubscribeFromDay();

            // Selecting any other day leaves nothing subscribed until the current day is selected
            // again.
            if (Calendar.SelectedDay == CurrentDay)
            {
                Debug.Log("Current day is select day, subscribing");
                SubscribeToDay(Calendar.SelectedDay);
            }
        }

        /// <summary>
        /// Stores the new mode; it is called from the setter only when the value changes, and from
        /// Uninitialize with null.
        /// </summary>
        private void OnCurrentGameModeChanged(GameMode mode)
        {
            if (currentGameMode != null)
            {
            }

            currentGameMode = mode;

            if (currentGameMode != null)
            {
            }
        }

        private void CheckDayCompletion(Day day)
        {
            Debug.Log("CheckDayCompletion: " + day.day);

            // Starts true, so a day with no challenge and no daily tasks counts as completed.
            bool completed = true;

            if (day.challenge != null)
            {
                completed = day.challenge.IsCompleted;
                Debug.Log("Day challenge complated: " + day.challenge.IsCompleted);
            }

            if (day.dailyTasks != null && completed)
            {
                // True only when no daily task is still incomplete; this check is skipped if the
                // challenge is not completed.
                completed = day.dailyTasks.Where(x => { return x.Value.Completed == false; }).Count() == 0;
            }

            if (completed)
            {
                TasksDialogShown = false;

                Game.Instance.AchievementManager.TriggerEvent(AchievementManager.AchievementEvent.EDayCompleted);

                bool levelCompleted = false;

                // The level ends only on the last day and only if that day has a challenge; any
                // other completed day advances the calendar with NextDay.
                if (day.challenge != null && day == LastDay)
                {
                    Debug.Log("Day: " + day.day);
                    Debug.Log("LastDay: " + LastDay.day);

                    Scene currentScene = Game.Instance.GetScene(Game.Instance.Player.CurrentSceneIndex);
                    if (currentScene != null)
                    {
                        Game.Instance.AchievementManager.TriggerEvent(AchievementManager.AchievementEvent.ELevelCompleted, currentScene.Name);
                    }

                    levelCompleted = true;
                    // The last scene opens the game-over frame; any other scene opens the
                    // level-completed frame, whose closing handler unlocks the next scene.
                    if (Game.Instance.IsLastScene())
                    {
                        Game.Instance.PopupManager.SetVisible(PopupManager.PopupType.EGameOverFrame, true);
                    }
                    else
                    {
                        Game.Instance.PopupManager.SetVisible(PopupManager.PopupType.ELevelCompletedFrame, true);
                    }
                }

                if (levelCompleted == false)
                {
                    Calendar.NextDay();
                }
            }
        }

        #endregion

        #region public methods
        
        /// <summary>
        /// Returns null when the active scene is not the current scene; otherwise it returns the
        /// selected day, falling back to the schedule's current day.
        /// </summary>
        private Day GetDay()
        {
            Day d = null;

            if (Game.Instance.ActiveScene == Game.Instance.CurrentScene)
            {
                if (Calendar.SelectedDay != null)
                    d = Calendar.SelectedDay;
                else
                    d = Game.Instance.ActiveScene.CalendarSchedule.CurrentDay();
            }

            return d;
        }

        public Task GetTask(string name)
        {
            return GetTask(GetDay(), name);
        }

        public Task GetChallengeTask(string name)
        {
            return GetChallengeTask(GetDay(), name);
        }

        /// <summary>
        /// Returns null when the day or its task dictionary is null or the name is not a key, since
        /// TryGetValue leaves task null in that case.
        /// </summary>
        public Task GetTask(Day day, string name)
        {
            Task task = null;
            if (day != null && day.dailyTasks != null)
                day.dailyTasks.TryGetValue(name, out task);
            return task;
        }

        /// <summary>
        /// The day argument is unused; the lookup goes to GameMode.tasks by name.
        /// </summary>
        public Task GetChallengeTask(Day day, string name)
        {
            // ? no challege tasks, using challenge only
            return GameMode.tasks.GetChallengeTask(name);
        }

        #endregion

        void GameOverFrameOpened(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// After the game-over frame closes, the current day's UI is refreshed and MainLogic
        /// returns to placement mode.
        /// </summary>
        void GameOverFrameClosed(object sender, System.EventArgs e)
        {
            CurrentDay.UpdateUI();
            logic.EnablePlacementMode();
        }

        void DayCompletedFrameOpened(object sender, System.EventArgs e)
        {
            // Plays the DayCompleted sound when the reward popup opens.
            Game.Instance.SoundHandler.play("DayCompleted", 1.0f, false, false);
        }

        void DayCompletedFrameClosed(object sender, System.EventArgs e)
        {
        }

        void LevelCompletedFrameOpened(object sender, System.EventArgs e)
        {
            Debug.Log("ProgressTracker.LevelCompletedFrameOpened");

            // analytics -- level end event
            if (Util.ALLOW_SKIP_CALENDAR_DAYS == false && Util.ALLOW_SKIP_TASK_EXECUTION == false)
            {
                // Example: scene Park gives Level:Park:Complete.
                string eventName = "Level:" + Game.Instance.CurrentScene.Name + ":Complete";
                Util.NewAnalyticsEvent(eventName);
            }
        }

        void LevelCompletedFrameClosed(object sender, System.EventArgs e)
        {
            // The next scene is unlocked before the Start event reads CurrentScene.Name, and then
            // MainLogic switches to scene load mode.
            Game.Instance.UnlockNextScene();

            // analytics -- next level start event
            if (Util.ALLOW_SKIP_CALENDAR_DAYS == false && Util.ALLOW_SKIP_TASK_EXECUTION == false)
            {
                string eventName = "Level:" + Game.Instance.CurrentScene.Name + ":Start";
                Util.NewAnalyticsEvent(eventName);
            }

            logic.EnableSceneLoadMode();
        }

        public void Uninitialize()
        {
            UnsubscribeFromDay();
            // Clears the stored game mode.
            OnCurrentGameModeChanged(null);

            // Detaches the same handlers that Initialize attached, after the day subscriptions are
            // dropped.
            Calendar.SelectedDayChanged -= Calendar_SelectedDayChanged;

            Game.Instance.PopupManager.LevelCompletedFrame.Opened -= LevelCompletedFrameOpened;
            Game.Instance.PopupManager.LevelCompletedFrame.Closed -= LevelCompletedFrameClosed;

            Game.Instance.PopupManager.RewardPopup.Opened -= DayCompletedFrameOpened;
            Game.Instance.PopupManager.RewardPopup.Closed -= DayCompletedFrameClosed;

            Game.Instance.PopupManager.GameOverFrame.Opened -= GameOverFrameOpened;
            Game.Instance.PopupManager.GameOverFrame.Closed -= GameOverFrameClosed;
        }
    }
}
