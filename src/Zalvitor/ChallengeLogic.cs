/*
 * Runs the rules of a single kicking challenge. Initialize reads the ObjectData on every
 * configured game object, makes objects glow where asked and groups them by item name into Task
 * objects, each needing one tick per object sharing that name. TargetCompleted ticks the matching
 * task whenever a target is hit. When all tasks have finished, the Completed event fires. The shot
 * counters and GetNumberOfStars turn the number of balls kicked into a star rating, and in ordered
 * mode the objects are switched on one at a time.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Zalvitor
{
    public class ChallengeLogic : ChallengeLogicBase
    {
        /// <summary>
        /// Total shot budget for the challenge; Initialize also derives the optimal shot count from
        /// it.
        /// </summary>
        public int numberOfKicks = 5;
        /// <summary>
        /// The initializer value only holds until Initialize runs, which replaces it with the total
        /// minus three.
        /// </summary>
        private int optimalNumberOfShots = 3;

        /// <summary>
        /// Raised with EventArgs.Empty once no task is left incomplete; ChallengeMode subscribes to
        /// it to end the challenge as passed.
        /// </summary>
        public EventHandler Completed;

        /// <summary>
        /// Filled by Initialize and cleared on the next Initialize; the same Task instances are
        /// also handed to the calendar challenge.
        /// </summary>
        private List<Task> tasks = new List<Task>();

        public int TotalNumberOfShots
        {
            get { return numberOfKicks; }
        }

        private int numberOfBallsKicked;
        public int NumberOfBallsKicked
        {
            get { return numberOfBallsKicked; }
            set { numberOfBallsKicked = value; }
        }

        /// <summary>
        /// Reaches 0 after the last allowed kick; ChallengeMode uses 0 to start its failure
        /// timeout.
        /// </summary>
        public int NumberOfShotsLeft
        {
            get { return TotalNumberOfShots - NumberOfBallsKicked; }
        }

        /// <summary>
        /// Worked example with 5 kicks, so optimal is 2: kicking 2 or fewer gives the maximum;
        /// kicking 3 gives offset 1 - 1/3 = 0.667 times the maximum, rounded; kicking 5 gives
        /// offset 0, which rounds to 0 and is clamped up to 1.
        /// </summary>
        public int GetNumberOfStars()
        {
            // If max score, return max no. stars.
            if (NumberOfBallsKicked <= optimalNumberOfShots)
            {
                Debug.Log("Max number of stars: " + Challenge.MAX_NUMBER_OF_STARS);
                return Challenge.MAX_NUMBER_OF_STARS;
            }
            else
            {
                Debug.Log("NumberOfBallsKicked: " + NumberOfBallsKicked);
                Debug.Log("TotalNumberOfShots: " + TotalNumberOfShots);
                Debug.Log("OptimalNumberOfShots: " + optimalNumberOfShots);
                // Split up 3*'x', from optimal to total shots. offset 0-1
                var shotsOffset = NumberOfBallsKicked - optimalNumberOfShots;
                var shotsRange = TotalNumberOfShots - optimalNumberOfShots;
                // Offset falls linearly from 1 at the optimal count to 0 at the full budget.
                var offset = 1 - ((float)shotsOffset / shotsRange);
                var offsetStars = Mathf.RoundToInt(offset * Challenge.MAX_NUMBER_OF_STARS);
                Debug.Log("GetNumberofStars offset: " + offset);
                // clamp result to 1-max.
                return Mathf.Clamp(offsetStars, 1, Challenge.MAX_NUMBER_OF_STARS);
            }
        }

        /// <summary>
        /// Counts as failed while any task remains incomplete, and also whenever there are no tasks
        /// at all only if one is incomplete, so an empty list is not failed.
        /// </summary>
        public bool IsFailed()
        {
            foreach (Task t in tasks)
            {
                Debug.Log("t completed: " + t.Completed);
            }
            return tasks.Where(x => !x.Completed).Any();
        }

        public IEnumerable<Task> Tasks
        {
            get { return tasks; }
        }

        /// <summary>
        /// When set, the objects appear one after another instead of all at once.
        /// </summary>
        public bool executeObjectsInOrder;
        public int shootingSpotIndex;
        public bool singleTargetHit;

        public override void Start()
        {
            base.Start();
        }

        /// <summary>
        /// Has to run before the shot counters and tasks are used; ChallengeMode calls it on
        /// entering the in-progress state.
        /// </summary>
        public void Initialize()
        {
            // With 5 kicks this gives 2; any budget of 3 or fewer gives 0.
            optimalNumberOfShots = Math.Max(TotalNumberOfShots - 3, 0);

            // The old tasks are dropped without being unsubscribed, so Uninitialize has to come
            // before a second Initialize.
            tasks.Clear();
            var taskInfos = BuildTaskInfos();

            foreach (var t in taskInfos)
            {
                tasks.Add(new Task(t.Value.name, t.Value.count));
            }

            SubscribeToTasks();

            // Hides every object first, then shows only the first one.
            if (executeObjectsInOrder)
            {
                DisableGameObjects();
                EnableNextGameObject();
            }
        }

        /// <summary>
        /// Activates the first non-null object that is not active in the hierarchy, scanning arrays
        /// and entries in order; it shows at most one object per call and does nothing once all are
        /// active.
        /// </summary>
        private void EnableNextGameObject()
        {
            for (int i = 0; i < gameObjectArrays.Length; i++)
            {
                bool foundGameObject = false;
                for (int j = 0; j < gameObjectArrays[i].gameObjects.Length; j++)
                {
                    var o = gameObjectArrays[i].gameObjects[j];
                    if (o != null && !o.activeInHierarchy)
                    {
                        o.SetActive(true);
                        foundGameObject = true;
                        break;
                    }
                }
                if (foundGameObject)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Coroutine form, waiting the given whole number of seconds before showing the next
        /// object; a delay of 0 or less shows it at once.
        /// </summary>
        private IEnumerator EnableNextGameObject(int delay)
        {
            if (delay > 0)
            {
                yield return new WaitForSeconds(delay);
            }

            EnableNextGameObject();            
        }


        /// <summary>
        /// Deactivates every entry without a null check.
        /// </summary>
        private void DisableGameObjects()
        {
            for (int i = 0; i < gameObjectArrays.Length; i++)
            {
                for (int j = 0; j < gameObjectArrays[i].gameObjects.Length; j++)
                {
                    var o = gameObjectArrays[i].gameObjects[j];
                    o.SetActive(false);
                }
            }

        }

        /// <summary>
        /// Each object must carry ObjectData with an Item, since the name is read unguarded.
        /// Objects sharing an item name merge into one entry, so three objects named alike give a
        /// single task with count 3.
        /// </summary>
        private Dictionary<string, TaskInfo> BuildTaskInfos() 
        {
            Dictionary<string, TaskInfo> taskInfos = new Dictionary<string, TaskInfo>();
            for (int i = 0; i < gameObjectArrays.Length; i++)
            {
                for (int j = 0; j < gameObjectArrays[i].gameObjects.Length; j++)
                {
                    var o = gameObjectArrays[i].gameObjects[j];
                    var objectData = o.GetComponent<ObjectData>();

                    // If the object should glow, add glow material.
                    if (objectData.glow == true)
                    {
                        // Glow goes on the listed GlowObjects, or on the object itself when that
                        // list is empty.
                        IEnumerable<GameObject> glowObjects = objectData.GlowObjects;
                        // If there's no Glow objects given, the object attached to $objectData should glow.
                        if (objectData.GlowObjects.Count == 0)
                        {
                            glowObjects = new List<GameObject>() { o };
                        }
                        foreach (var glowObject in glowObjects)
                        {
                            // Add the glow component.
                            shaderGlow glow = glowObject.AddComponent<shaderGlow>();

                            glow.flashing = true;
                            glow.useNormal = true;
                            glow.flashSpeed = .5f;
                            glow.glowIntensity = 1f;
                            glow.glowMode = shaderGlow.allowedModes.userCallFunctions;
                            glow.glowOpacity = 1.9f;
                            glow.glowColor = new Color(1f, 1f, 0.3f);
                            glow.scaleGlow = true;
                            glow.labelToDisplay = string.Empty;
                            glow.lightOn();
                        }
                    }

                    Debug.Log(objectData);
                    Debug.Log(objectData.Item);
                    Debug.Log("BuildTaskInfos: " + objectData.Item.Name);
                    // TaskInfo is a class, so incrementing the fetched entry changes the stored
                    // one without writing it back.
                    if (taskInfos.ContainsKey(objectData.Item.Name))
                    {
                        TaskInfo ti = taskInfos[objectData.Item.Name];
                        ti.count++;
                    }
                    else
                    {
                        // A new entry starts at count 1 from its constructor.
                        var ti = new TaskInfo();
                        ti.name = objectData.Item.Name;
                        taskInfos.Add(objectData.Item.Name, ti);
                    }
                }
            }
            return taskInfos;
        }

        /// <summary>
        /// Detaches the handlers from the current tasks; ChallengeMode calls it when the challenge
        /// ends.
        /// </summary>
        public void Uninitialize()
        {
            UnsubscribeFromTasks();
        }

        private void SubscribeToTasks()
        {
            foreach (var t in tasks)
            {
                t.Progressed += Task_Progressed;
                t.Finished += Task_Finished;
            }
        }

        private void UnsubscribeFromTasks()
        {
            foreach (var t in tasks)
            {
                t.Progressed -= Task_Progressed;
                t.Finished -= Task_Finished;
            }
        }

        private void Task_Progressed(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Takes the finished task off the game-wide task list and raises Completed once every task
        /// is done.
        /// </summary>
        private void Task_Finished(object sender, EventArgs e)
        {
            var t = (Task)sender;
            if (GameMode.tasks != null) {
                GameMode.tasks.RemoveChallengeTask(t);
            }

            var result = tasks.Where(x => !x.Completed).Any();
            if (!result)
            {
                Complete();
            }
        }
        
        public void Complete()
        {
            if (Completed != null)
            {
                Completed(this, EventArgs.Empty);
            }
        }

        public override void Update()
        {
            base.Update();
        }

        /// <summary>
        /// The hit target is matched to the first task whose Name equals its ObjectData
        /// itemDefinitionName; a target without ObjectData, or with no matching task, ticks
        /// nothing.
        /// </summary>
        public void TargetCompleted(GameObject target)
        {
            // When a target has been hit handle the callback and tick the correct tasks
            Debug.Log("ChallengeLogic.TargetCompleted: " + target.name);
            var od = target.GetComponent<ObjectData>();

            if (od != null)
            {
                Task task = tasks.Where(x => x.Name == od.itemDefinitionName).FirstOrDefault();
                if (task != null)
                {
                    task.Tick(1);
                }
            }

            if (executeObjectsInOrder)
            {
                // In ordered mode the next object appears 4 seconds after each hit.
                StartCoroutine(EnableNextGameObject(4));                
            }
        }

        /// <summary>
        /// Per-name tally used only while building tasks.
        /// </summary>
        public class TaskInfo
        {
            public int count;
            public string name;

            public TaskInfo()
            {
                count = 1;
            }
        }
    }
}
