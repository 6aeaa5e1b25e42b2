using System.Collections.Generic;
using System;
namespace Zalvitor
{
    public class Challenge
    {
        private bool completed;
        private int numberOfStars;

        private Dictionary<string, Task> tasks = new Dictionary<string, Task>();

        public string trajectilePrefab;
        public string icon;
        public string scene;
        public string description;
        public string image;
        /// <summary>
        /// Kept as the raw attribute text and displayed as-is.
        /// </summary>
        public string rewardInCoins;
        public string prefabCategory;
        public string rewardName;
        public bool levelChange;
        public bool locked;

        public static readonly int MAX_NUMBER_OF_STARS = 3;

        public event EventHandler Completed;

        public int NumberOfStars
        {
            set
            {
                numberOfStars = value;
            }
            get
            {
                return numberOfStars;
            }
        }

        /// <summary>
        /// The event fires only when the value actually changes; setting the same value is silent.
        /// </summary>
        public bool IsCompleted
        {
            set
            {
                if (completed != value)
                {
                    completed = value;

                    if (Completed != null)
                    {
                        Completed(this, EventArgs.Empty);
                    }
                }
            }
            get
            {
                return completed;
            }
        }

        /// <summary>
        /// This is a live view of the dictionary, so AddTask while enumerating it throws
        /// InvalidOperationException.
        /// </summary>
        public IEnumerable<Task> Tasks
        {
            get
            {
                return tasks.Values;
            }
        }

        /// <summary>
        /// A task whose Name is already present throws ArgumentException.
        /// </summary>
        public void AddTask(Task task)
        {
            tasks.Add(task.Name, task);
        }

        public void RemoveAllTasks()
        {
            tasks.Clear();
        }
    }
}
