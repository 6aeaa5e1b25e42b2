/*
 * Keeps the HUD's task indicators in step with Task objects. AddTask creates an indicator from the
 * "TaskIndicator" resource, puts it under the HUD's Tasks container and records it in two
 * dictionaries, task to indicator and indicator to task, which every add, removal and clear
 * changes together. Challenge tasks are also indexed by name in a third dictionary that the
 * indicator methods leave alone. A click on an indicator either raises TaskClicked with the task's
 * item or, when Util.ALLOW_SKIP_TASK_EXECUTION is set, ticks the task complete and removes it.
 * Each indicator's count label shows the progress still missing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Zalvitor
{
    public class Tasks:IDisposable
    {

        private GameObject tasks = null;
        private MainLogic mainLogic;
        private GameObject container;

        /// <summary>
        /// Inverse of buttonMapping. Dictionary.Add throws ArgumentException on a repeated key, so
        /// the same task can't be added twice.
        /// </summary>
        private Dictionary<Task, GameObject> taskMapping = new Dictionary<Task, GameObject>();
        private Dictionary<GameObject, Task> buttonMapping = new Dictionary<GameObject, Task>();

        /// <summary>
        /// Keyed by task name. Clear leaves this dictionary intact, and ClearChallengeList leaves
        /// the indicators intact.
        /// </summary>
        private Dictionary<string, Task> challengeList = new Dictionary<string, Task>();
    
        public Tasks(MainLogic ml) {
            mainLogic = ml;
        }

        public event EventHandler<ItemSelectedEventArgs> TaskClicked;
        public event EventHandler Disposing;

        public GameObject AddTask(Task task) {
            GameObject ti = UnityEngine.Object.Instantiate(Resources.Load("TaskIndicator")) as GameObject;

            ti.transform.FindChild("Icon").GetComponent<Image>().sprite = Resources.Load<Sprite>("icons/" + task.Item.Image);

            if (Util.ALLOW_SKIP_TASK_EXECUTION) {
                ti.GetComponent<Button>().onClick.AddListener(() => CompleteTask(ti));
            } else {
                ti.GetComponent<Button>().onClick.AddListener(() => ClickTask(ti));
            }

            // The container is looked up again on every add, so the HUD path must exist and be
            // active whenever a task is added.
            tasks = GameObject.Find("HUD/Canvas/Training/Tasks");
            container = tasks.transform.FindChild("Container").gameObject;

            // Passing false keeps the prefab's local layout rather than its world position under
            // the container.
            ti.transform.SetParent(container.transform, false);

            taskMapping.Add(task, ti);
            buttonMapping.Add(ti, task);

            // The count shows ProgressTarget minus Progress; for a target of 10 with progress 3,
            // the label reads "7".
            UpdateTaskCountUI(task);

            return ti;
        }

        public GameObject AddChallengeTask(Task task)
        {
            GameObject ti = AddTask(task);
            // The name is added after the indicator is built, so a duplicate name throws only
            // after the indicator already exists.
            challengeList.Add(task.Name, task);
            return ti;
        }

        public void RemoveChallengeTask(Task task)
        {
            RemoveTask(task);
            challengeList.Remove(task.Name);
        }

        public void ClearChallengeList()
        {
            challengeList.Clear();
        }

        /// <summary>
        /// A task can belong to the current day's daily tasks, to that day's challenge, or to both.
        /// Each list that holds it ticks it and removes it, so with both, the second RemoveTask
        /// call finds no indicator and only logs.
        /// </summary>
        private void CompleteTask(GameObject button) {
            Task task;
            buttonMapping.TryGetValue(button, out task);

            Day d = Game.Instance.CurrentScene.CalendarSchedule.CurrentDay();
            if(d.dailyTasks != null && d.dailyTasks.ContainsValue(task)) {
                task.TickAll();
                RemoveTask(task);
            }

            if(d.challenge != null && d.challenge.Tasks.Contains(task)) {
                task.TickAll();
                RemoveChallengeTask(task);
            }

            Game.Instance.Player.dataChanged = true;
        }

        private void ClickTask(GameObject button) {
            Task task;
            if(buttonMapping.TryGetValue(button, out task)) {
                ItemListDefinition data = task.Item;
                // The event fires only when the task has an item and something is subscribed.
                if(data != null && TaskClicked != null) {
                    TaskClicked(this, new ItemSelectedEventArgs(data));
                }
            }
        }

        public void UpdateTaskCountUI(Task task) {
            GameObject taskUI = null;
            taskMapping.TryGetValue(task, out taskUI);
            if(taskUI != null) {
                Transform countValue = taskUI.transform.FindChild("Icon/Count/Value");
                countValue.GetComponent<Text>().text = (task.ProgressTarget - task.Progress).ToString();
            }
        }

        /// <summary>
        /// Linear search over the tasks that have indicators. It returns the first task whose name
        /// matches, or null if none does.
        /// </summary>
        public Task GetTask(string name) {
            foreach(Task task in taskMapping.Keys) {
                if(task.Name == name) {
                    return task;
                }
            }
            return null;
        }

        public Task GetChallengeTask(string name)
        {
            Task task = null;
            challengeList.TryGetValue(name, out task);
            return task;
        }

        public void RemoveTask(Task task) {
            GameObject taskUI = null;
            taskMapping.TryGetValue(task, out taskUI);
            if(taskUI != null) {
                // The maps are cleared before the fade, so a click during the fade finds no task
                // in ClickTask.
                buttonMapping.Remove(taskUI);
                taskMapping.Remove(task);
                // Fires the fade-out trigger, then destroys the indicator one second later so the
                // animation can play.
                taskUI.GetComponent<Animator>().SetTrigger(Animator.StringToHash("TaskIndicatorFadeOut"));
                UnityEngine.Object.Destroy(taskUI, 1);
            } else {
                Debug.Log("no such task in tasks: " + task.Name);
            }
        }

        /// <summary>
        /// Destroys every indicator at once, with no fade. Challenge names stay in challengeList.
        /// </summary>
        public void Clear() {
            foreach(KeyValuePair<Task, GameObject> kvp in taskMapping) {
                UnityEngine.Object.Destroy(kvp.Value);
            }

            taskMapping.Clear();
            buttonMapping.Clear();
        }

        /// <summary>
        /// Only raises Disposing; no state is released here.
        /// </summary>
        public void Dispose()
        {
            if(Disposing !=null)
            {
                Disposing(this, EventArgs.Empty);
            }
        }
        
    }
}
