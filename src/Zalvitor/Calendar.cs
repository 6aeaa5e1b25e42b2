using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using System.Xml;

namespace Zalvitor
{
    public class Calendar
    {
        public bool populated;
        private bool visible;
        private GameObject calendarBackButton;

        private Dictionary<GameObject, Day> dayMap = new Dictionary<GameObject, Day>();
        private GameObject challengeView;
        private GameObject challengeImage;
        private GameObject challengeRewardText;
        private GameObject tasksView;
        private MainLogic ml;
        private GameObject trophyIndicator;
        private GameObject calendarFrame;
        private GameObject challengeButton;
        private GameObject inventoryButton;
        private GameObject nextPageButton;
        private GameObject previousPageButton;
        private Day selectedDay = null;

        public Calendar()
        {
            // GameObject.Find sees only active objects, so these HUD objects must be active when
            // the Calendar is constructed.
            ml = GameObject.Find("MainGameLogic").GetComponent<MainLogic>();
            calendarFrame = GameObject.Find("HUD/Canvas/Training/Calendar");
            calendarBackButton = calendarFrame.transform.FindChild("AcceptButton").gameObject;
            calendarBackButton.GetComponent<Button>().onClick.AddListener(() =>
            {
                OnCalendarBackClicked(calendarBackButton);
            });

            challengeButton = GameObject.Find("HUD/Canvas/Training/ChallengeButton");
            inventoryButton = GameObject.Find("HUD/Canvas/Training/InventoryButton");

            trophyIndicator = challengeButton.transform.FindChild("Trophy").gameObject;
            SetTrophyIndicatorEnabled(false);

            tasksView = calendarFrame.transform.FindChild("Tasks").gameObject;
            tasksView.SetActive(false);

            challengeView = calendarFrame.transform.FindChild("Challenge").gameObject;
            challengeImage = challengeView.transform.FindChild("ChallengeMenuItem/Image").gameObject;
            challengeRewardText = challengeView.transform.FindChild("ChallengeMenuItem/Reward/Text").gameObject;

            GameObject challengeAcceptButton = challengeView.transform.FindChild("AcceptButton").gameObject;
            challengeAcceptButton.GetComponent<Button>().onClick.AddListener(() =>
            {
                OnChallengeAcceptClicked(challengeAcceptButton);
            });
            challengeView.SetActive(false);
        }

        /// <summary>
        /// The marks are released but the entries stay in dayMap until Populate clears it.
        /// </summary>
        public void Dispose()
        {
            foreach (KeyValuePair<GameObject, Day> entry in dayMap)
            {
                entry.Value.mark.Dispose();
                entry.Value.mark = null;
            }
        }

        public event EventHandler SelectedDayChanged;

        /// <summary>
        /// The old day is deselected before the new one is activated, so two marks are never
        /// Current. Re-assigning the same day re-shows its details and raises the event again. Null
        /// only deselects.
        /// </summary>
        public Day SelectedDay
        {
            get
            {
                return selectedDay;
            }
            set
            {
                if (selectedDay != null && selectedDay != value)
                {
                    UpdateDayStateUI(selectedDay, false);
                }

                selectedDay = value;

                if (selectedDay != null)
                {
                    UpdateDayStateUI(selectedDay, true);
                    ShowDayDetails(selectedDay);
                }

                if (SelectedDayChanged != null)
                {
                    SelectedDayChanged(this, EventArgs.Empty);
                }
            }
        }

        public string Description
        {
            get
            {
                return calendarFrame.transform.FindChild("Description").gameObject.GetComponent<Text>().text;
            }
            set
            {
                calendarFrame.transform.FindChild("Description").gameObject.GetComponent<Text>().text = value;
            }
        }

        private void OnChallengeAcceptClicked(GameObject button)
        {
            ml.EnableChallengeMode();
        }

        public void SetCalendarButtonEnabled(bool enabled)
        {
            challengeButton.SetActive(enabled);
        }

        public bool IsInventoryButtonEnabled()
        {
            return inventoryButton.activeInHierarchy;
        }

        public void SetInventoryButtonEnabled(bool enabled)
        {
            inventoryButton.SetActive(enabled);
        }

        public void SetTrophyIndicatorEnabled(bool value)
        {
            trophyIndicator.SetActive(value);
            // The button animates only while the trophy is shown.
            challengeButton.GetComponent<Animator>().enabled = value;
        }

        /// <summary>
        /// Ticks every daily task and awards the challenge full stars. A challenge with levelChange
        /// is left uncompleted and the result is false, which halts CompleteDaysBefore. A day
        /// without a challenge counts as completed.
        /// </summary>
        private bool CompleteDay(Day day)
        {
            bool daySuccessfullyCompleted = true;

            if (day.dailyTasks != null)
            {
                foreach (var entry in day.dailyTasks)
                {
                    entry.Value.TickAll();
                }
            }

            if (day.challenge != null)
            {
                if (!day.challenge.levelChange)
                {
                    day.challenge.NumberOfStars = Challenge.MAX_NUMBER_OF_STARS;
                    day.CompleteChallenge();
                }
                else
                {
                    daySuccessfullyCompleted = false;
                }
            }

            return daySuccessfullyCompleted;
        }

        private void CompleteDaysBefore(Day day)
        {
            // Advances through NextDay, which raises Player.Day each pass. The loop ends on
            // reaching the target Day by reference, or at the first day that CompleteDay reports
            // as not completed.
            for (var item = Game.Instance.CurrentScene.CalendarSchedule.CurrentDay(); item != day; item = NextDay(true))
            {
                // Clearing the selection before each step means NextDay's new selection skips the
                // deselect path, and listeners are notified on every step.
                SelectedDay = null;

                bool dayCompleted = CompleteDay(item);
                if (!dayCompleted)
                {
                    // The walk stopped early, so the marks are rebuilt to match the new current
                    // day.
                    Populate();
                    item.UpdateUI();
                    break;
                }
            }
        }

        /// <summary>
        /// Player.Day is set to the current day's own number (day - 1 then + 1), and the next day
        /// is looked up by that index. For example, on day 3 Player.Day becomes 3, and the
        /// analytics event reads "Day2:Start".
        /// </summary>
        public Day NextDay(bool animate = true)
        {            
            Schedule schedule = Game.Instance.CurrentScene.CalendarSchedule;
            Day currentDay = schedule.CurrentDay();
        
            int oldDayIndex = currentDay.day - 1;
            Game.Instance.Player.Day = oldDayIndex + 1;
            
            SelectedDay = schedule.DayFromIndex(Game.Instance.Player.Day);

            if (animate)
            {
                AnimateDayChange(currentDay, SelectedDay);
            }
            SelectedDay.UpdateUI();

            // Builds that allow skipping send no day-start events.
            if (!Util.ALLOW_SKIP_CALENDAR_DAYS && !Util.ALLOW_SKIP_TASK_EXECUTION)
            {
                string eventName = Game.Instance.CurrentScene.Name + ":Day" + (oldDayIndex).ToString() + ":Start";
                Util.NewAnalyticsEvent(eventName);
            }                        
            
            Game.Instance.Player.ResetPurchaseAds();
            
            return SelectedDay;
        }

        private void OnCalendarBackClicked(GameObject obj)
        {
            ml.OnCalendarBackClicked();
        }

        /// <summary>
        /// The rebuild is deferred to the next SetVisible(true).
        /// </summary>
        public void RequestPopulate()
        {
            populated = false;
        }

        public void SetVisible(bool value)
        {
            calendarFrame.SetActive(value);
            visible = value;

            if (visible)
            {
                // The rebuild runs on the first show and again only after RequestPopulate.
                if (!populated)
                {
                    Populate();
                    populated = true;
                }

                if (Game.Instance.ActiveScene == Game.Instance.CurrentScene)
                {
                    SelectedDay = Game.Instance.CurrentScene.CalendarSchedule.CurrentDay();
                }
            }
            else
            {
                // Hiding keeps selectedDay but returns its mark to the inactive state.
                if (selectedDay != null)
                {
                    UpdateDayStateUI(selectedDay, false);
                }
            }
        }

        public void MarkLastDayOnLevelCompleted()
        {
            // Passing null as the next day marks the current day Passed without making any day
            // Current.
            AnimateDayChange(Game.Instance.CurrentScene.CalendarSchedule.CurrentDay(), null);
        }

        private void ShowDayDetails(Day day)
        {
            // True while the task list is NOT yet completed.
            bool taskListUnfinished = !day.IsTaskListCompleted;

            // Tasks are shown only for an unfinished list in the calendar's own scene. Otherwise
            // the challenge is shown, and with no challenge neither view changes.
            if (taskListUnfinished && Game.Instance.ActiveScene == Game.Instance.CurrentScene)
            {
                challengeView.SetActive(false);
                tasksView.SetActive(true);
                Description = "Here's a set of tasks for today";
                UpdateTasksView(day, tasksView);
            }
            else if (day.challenge != null)
            {
                challengeView.SetActive(true);
                challengeImage.GetComponent<Image>().sprite = Resources.Load<Sprite>(day.challenge.icon);
                challengeRewardText.GetComponent<Text>().text = day.challenge.rewardInCoins.ToString();
                Description = day.challenge.description;

                tasksView.SetActive(false);
            }
        }

        public static void UpdateTasksView(Day day, GameObject tasksView)
        {
            Transform tasksContainer = tasksView.transform.FindChild("Container");
            int tasksCount = tasksContainer.childCount;
            // Destroy is deferred to the end of the frame, so the old items still count as
            // children until then.
            for (int taskIndex = tasksCount - 1; taskIndex >= 0; --taskIndex)
            {
                UnityEngine.Object.Destroy(tasksContainer.GetChild(taskIndex).gameObject);
            }

            var currentDay = Game.Instance.CurrentScene.CalendarSchedule.CurrentDay();

            // day.dailyTasks must be non-null here.
            foreach (var task in day.dailyTasks)
            {
                GameObject taskItem = UnityEngine.Object.Instantiate(Resources.Load("TaskItem")) as GameObject;

                taskItem.transform.FindChild("Icon").GetComponent<Image>().sprite = Resources.Load<Sprite>("icons/" + task.Value.Item.Image);
                taskItem.transform.SetParent(tasksContainer, false);

                // The tilt is random, in the range -15 to 15 degrees.
                taskItem.transform.Rotate(new Vector3(0, 0, UnityEngine.Random.Range(-15f, 15f)));

                string progressString = task.Value.Progress + " / " + task.Value.ProgressTarget.ToString();
                taskItem.transform.FindChild("Count").transform.FindChild("Value").GetComponent<Text>().text = progressString;

                bool completed = task.Value.Completed;

                if (!completed)
                {
                    // Days before the current unlocked day show as completed whatever their
                    // progress.
                    completed = currentDay.day > day.day;
                }
                taskItem.transform.FindChild("Completed").gameObject.SetActive(completed);
            }
        }

        public bool IsVisible()
        {
            return visible;
        }

        public void SelectCurrentDay()
        {
            SelectedDay = Game.Instance.CurrentScene.CalendarSchedule.CurrentDay();
        }

        private void OnCalendarButtonClicked(GameObject gameObject)
        {
            if (dayMap.ContainsKey(gameObject))
            {
                Day day;
                dayMap.TryGetValue(gameObject, out day);

                var dayToDeselect = SelectedDay;
                // Clicking the already selected day does nothing.
                if (day != dayToDeselect)
                {

                    int calendarSceneIndex = Game.Instance.GetSceneIndex(Game.Instance.CurrentScene);
                    bool calendarSceneShowing = Game.Instance.ActiveSceneIndex == calendarSceneIndex;

                    Day currentUnlockedDay = Game.Instance.CurrentScene.CalendarSchedule.CurrentDay();
                    
                    // Days after the current unlocked day cannot be picked in the calendar scene
                    // unless skipping is allowed.
                    if (!Util.ALLOW_SKIP_CALENDAR_DAYS && calendarSceneShowing && currentUnlockedDay.day < day.day)
                        return; // Can not select locked days.

                    // Select the day.
                    SelectedDay = day;

                    if (Game.Instance.ActiveScene == Game.Instance.CurrentScene)
                    {
                        // With skipping allowed, picking a later day completes every day before
                        // it.
                        if (day.day>currentUnlockedDay.day)
                        {
                            CompleteDaysBefore(day);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Days that are null or have no mark are skipped.
        /// </summary>
        public void AnimateDayChange(Day currentDay, Day nextDay)
        {
            if (currentDay != null && currentDay.mark != null)
            {
                currentDay.SetState(Mark.State.Passed);
            }
            if (nextDay != null && nextDay.mark != null)
            {
                nextDay.SetState(Mark.State.Current);
            }
        }

        /// <summary>
        /// When activating, the day is always Current. When deactivating, the state depends on the
        /// active scene relative to the calendar's scene: earlier scenes mark it Passed, later
        /// scenes mark it Locked, and in the same scene it is compared with the current unlocked
        /// day.
        /// </summary>
        public static void UpdateDayStateUI(Day day, bool activating)
        {
            if (null == day)
            {
                return;
            }

            int calendarSceneIndex = Game.Instance.GetSceneIndex(Game.Instance.CurrentScene);
            Day currentUnlockedDay = Game.Instance.CurrentScene.CalendarSchedule.CurrentDay();
            if (Game.Instance.ActiveSceneIndex < calendarSceneIndex)
            {
                if (activating)
                {
                    day.SetState(Mark.State.Current);
                }
                else
                {
                    day.SetState(Mark.State.Passed);
                }
            }
            else if (Game.Instance.ActiveSceneIndex == calendarSceneIndex)
            {
                if (day.day == currentUnlockedDay.day)
                {
                    if (activating)
                    {
                        day.SetState(Mark.State.Current);
                    }
                    else
                    {
                        day.SetState(Mark.State.CurrentInactive);
                    }
                }
                else if (day.day < currentUnlockedDay.day)
                {
                    if (activating)
                    {
                        day.SetState(Mark.State.Current);
                    }
                    else
                    {
                        day.SetState(Mark.State.Passed);
                    }
                } 
                else if (day.day > currentUnlockedDay.day)
                {
                    if (activating)
                    {
                        day.SetState(Mark.State.Current);
                    }
                    else
                    {
                        day.SetState(Mark.State.Locked);
                    }
                }
            }
            else
            {
                if (activating)
                {
                    day.SetState(Mark.State.Current);
                }
                else
                {
                    day.SetState(Mark.State.Locked);
                }
            }
        }

        public void Populate()
        {
            // Built from the active scene's schedule, which can differ from CurrentScene's.
            Schedule schedule = Game.Instance.ActiveScene.CalendarSchedule;

            Transform daysContainer = calendarFrame.transform.FindChild("Days/Container");
            int dayCount = daysContainer.childCount;
            for(int dayIndex = dayCount-1; dayIndex >= 0; --dayIndex)
            {
                UnityEngine.Object.Destroy(daysContainer.GetChild(dayIndex).gameObject);
            }

            // Days keep no reference to marks of items that are being destroyed.
            foreach (KeyValuePair<GameObject, Day> entry in dayMap)
            {
                entry.Value.mark = null;
            }
            dayMap.Clear();

            // Always employ the same seed.
            UnityEngine.Random.seed = 427301240;

            Day currentDay = schedule.CurrentDay();
            int calendarSceneIndex = Game.Instance.GetSceneIndex(Game.Instance.CurrentScene);
            bool calendarSceneShowing = Game.Instance.ActiveSceneIndex == calendarSceneIndex;

            foreach (Day day in schedule.days)
            {
                GameObject calendarItem = UnityEngine.Object.Instantiate(Resources.Load("UI/Day")) as GameObject;
                {                    
                    calendarItem.transform.SetParent(daysContainer, false);

                    calendarItem.transform.Rotate(new Vector3(0, 0, UnityEngine.Random.Range(-20f, 20f)));

                    Button button = calendarItem.GetComponent<Button>();
                    // calendarItem is declared inside the loop, so each listener captures its own
                    // item.
                    button.onClick.AddListener(() =>
                    {
                        OnCalendarButtonClicked(calendarItem);
                    });

                    Mark mark = new Mark(calendarItem);
                    mark.SetDay(day);
                    day.mark = mark;

                    UpdateDayStateUI(day, false);
                    dayMap.Add(calendarItem, day);
                }
            }

            // Cleared first so the previous Day goes through the deselect path before the new
            // selection, even when it is the same Day.
            SelectedDay = null;
            if (calendarSceneShowing)
            {
                SelectedDay = currentDay;
            }
            else
            {
                // Outside the calendar's own scene, the last day of that schedule is shown.
                SelectedDay = schedule.LastDay();
            }
        }

        public static Schedule CreateSchedule(string filename)
        {
            // The text asset must exist under Resources, or asset is null and asset.text throws.
            TextAsset asset = (TextAsset)Resources.Load(filename);
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.LoadXml(asset.text);

            Schedule schedule = new Schedule();
            XmlNodeList dayNodes = xmlDocument.GetElementsByTagName("Day");
            foreach (XmlNode dayNode in dayNodes)
            {
                Day day = new Day();
                // Convert.ToInt16 throws FormatException on non-numeric text and OverflowException
                // outside -32768..32767.
                day.day = Convert.ToInt16(dayNode.Attributes["DayIndex"].InnerText);
                day.dailyTasks = new Dictionary<string, Task>();

                // Each day always gets three tasks keyed by Name, and a repeated name on one day
                // makes Dictionary.Add throw ArgumentException.
                Task task1 = new Task(Util.ReadAttribute(dayNode, "Task1Item"), Util.ReadAttribute<int>(dayNode, "Task1RepCount", 0));
                day.dailyTasks.Add(task1.Name, task1);

                Task task2 = new Task(Util.ReadAttribute(dayNode, "Task2Item"), Util.ReadAttribute<int>(dayNode, "Task2RepCount", 0));
                day.dailyTasks.Add(task2.Name, task2);

                Task task3 = new Task(Util.ReadAttribute(dayNode, "Task3Item"), Util.ReadAttribute<int>(dayNode, "Task3RepCount", 0));
                day.dailyTasks.Add(task3.Name, task3);

                Challenge challenge = new Challenge();
                // Every challenge attribute is required, because a missing attribute indexes as
                // null and InnerText then throws.
                challenge.scene = dayNode.Attributes["Challenge"].InnerText;
                challenge.icon = dayNode.Attributes["ChallengeIcon"].InnerText;
                challenge.description = dayNode.Attributes["DisplayName"].InnerText;
                challenge.rewardInCoins = dayNode.Attributes["RewardCoins"].InnerText;
                challenge.prefabCategory = dayNode.Attributes["RewardCategory"].InnerText;
                challenge.rewardName = dayNode.Attributes["RewardName"].InnerText;
                day.challenge = challenge;

                // Days are kept in document order, not sorted by DayIndex.
                schedule.days.Add(day);
            }

            return schedule;
        }

        /// <summary>
        /// Stops at the first invalid day; an empty schedule is valid.
        /// </summary>
        public static bool ValidateSchedule(Schedule schedule)
        {
            foreach (Day day in schedule.days)
            {
                if (!Validate(day))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Only days with a challenge and a reward are checked; the reward must name an item in its
        /// category.
        /// </summary>
        static private bool Validate(Day day)
        {
            bool valid = true;

            if (day.challenge != null && day.HasReward())
            {
                valid = false;
                Category category = Game.Instance.GetCategory(Category.GetType(day.challenge.prefabCategory));
                if (category != null)
                {
                    ItemListDefinition item = category.GetItemByName(day.challenge.rewardName);
                    if (item != null)
                    {
                        valid = true;
                    }
                }
            }

            return valid;
        }

        static private bool ValidateScene(Day day)
        {
            bool valid = true;

            return valid;
        }
    }
}
