/*
 * Runs a target-shooting exercise on the goal: the object moves to the goal's center and switches
 * its child targets on and off. With completionEnabled it tracks the children already active and
 * reports to MainLogic once all are hit. With headingLogicEnabled one random target is shown at a
 * time and each hit counts as a rep. Otherwise a random set of targets is shown, and a new set
 * starts one second after the last one is hit. Child PointGameTarget components report hits
 * through NotifyOnTargetHit.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace Zalvitor
{
    /// <summary>
    /// headingLogicEnabled and completionEnabled are read in Start, so they must be set before the
    /// object's first frame.
    /// </summary>
    public class PointGameLogic : MonoBehaviour
    {
        public int ScoreToAchieve = -1;
        private int TotalScore = -1;
        public int BallQuantity = -1;
        public int Duration = -1;

        private GameObject topRight;
        private GameObject topLeft;
        private GameObject bottomLeft;
        private GameObject bottomRight;
        private GameObject middle;
        private GameObject right;
        private GameObject left;
        private GameObject up;

        /// <summary>
        /// completionEnabled takes priority: when it is set, headingLogicEnabled is ignored in
        /// Start and in hit handling.
        /// </summary>
        public bool completionEnabled = false;
        public bool headingLogicEnabled = false;

        /// <summary>
        /// Hits counted in heading mode, passed on as the running total to the current exercise.
        /// </summary>
        private int reps = 0;

        /// <summary>
        /// randomIndex is the last shown heading target, -1 before the first pick.
        /// </summary>
        private List<GameObject> headingTargets = new List<GameObject>();
        private int randomIndex = -1;

        private List<GameObject> firstSet = new List<GameObject>();
        private List<GameObject> secondSet = new List<GameObject>();
        private List<GameObject> thirdSet = new List<GameObject>();

        /// <summary>
        /// Used as a set of targets still to hit; key and value are the same object.
        /// </summary>
        private Dictionary<GameObject, GameObject> targets = new Dictionary<GameObject, GameObject>();

        private MainLogic ml;

        // Use this for initialization
        void Start()
        {
            // Relies on scene objects named "MainGameLogic" and the active scene's goal, which has
            // a "GoalCenter" child.
            ml = GameObject.Find("MainGameLogic").GetComponent<MainLogic>();

            string targetName = Game.Instance.ActiveScene.GoalName;
            GameObject goal = GameObject.Find(targetName);

            Transform center = goal.transform.FindChild("GoalCenter");
            Debug.Log("Goal center: " + center.position);

            // All targets are children of this object, so moving it onto the goal center carries
            // them with it.
            gameObject.transform.position = center.position;
            Debug.Log("gameobject transform position: " + gameObject.transform.position);

            // In the two non-completion modes every named target starts hidden, and only the
            // chosen ones are switched on.
            if(!completionEnabled)
            {
                topRight = transform.FindChild("TopRight").gameObject;
                topRight.SetActive(false);

                topLeft = transform.FindChild("TopLeft").gameObject;
                topLeft.SetActive(false);

                bottomLeft = transform.FindChild("BottomLeft").gameObject;
                bottomLeft.SetActive(false);

                bottomRight = transform.FindChild("BottomRight").gameObject;
                bottomRight.SetActive(false);

                middle = transform.FindChild("Middle").gameObject;
                middle.SetActive(false);

                right = transform.FindChild("Right").gameObject;
                right.SetActive(false);

                left = transform.FindChild("Left").gameObject;
                left.SetActive(false);

                // All seven hidden targets are candidates in heading mode; exactly one is shown at
                // a time.
                if(headingLogicEnabled)
                {
                    headingTargets.Add(topRight);
                    headingTargets.Add(topLeft);
                    headingTargets.Add(bottomLeft);
                    headingTargets.Add(bottomRight);
                    headingTargets.Add(middle);
                    headingTargets.Add(right);
                    headingTargets.Add(left);

                    RandomTarget();
                }
                else
                {
                    // Three fixed patterns; middle is in all of them, and the third is middle
                    // alone.
                    firstSet.Add(bottomLeft);
                    firstSet.Add(topLeft);
                    firstSet.Add(bottomRight);
                    firstSet.Add(topRight);
                    firstSet.Add(middle);

                    secondSet.Add(left);
                    secondSet.Add(right);
                    secondSet.Add(middle);

                    thirdSet.Add(middle);

                    StartGame();
                }
            }
            else
            {
                // Completion mode uses whatever children are active at start, as set up in the
                // scene.
                for(int i = 0; i < gameObject.transform.childCount; i++)
                {
                    GameObject target = gameObject.transform.GetChild(i).gameObject;
                    if (target.activeSelf)
                        targets.Add(target, target);
                }
            }

            
        }

        /// <summary>
        /// Shows a random heading target, re-rolling until it differs from the last one so the same
        /// target never appears twice in a row.
        /// </summary>
        private void RandomTarget()
        {
            // Integer Random.Range excludes the upper bound, so with seven targets the index is 0
            // to 6.
            int newRandomIndex = Random.Range(0, headingTargets.Count);
            while(randomIndex == newRandomIndex)
                newRandomIndex = Random.Range(0, headingTargets.Count);

            randomIndex = newRandomIndex;

            headingTargets[randomIndex].SetActive(true);
        }

        /// <summary>
        /// Picks one of the three sets and shows it; targets must already be empty, as
        /// Dictionary.Add throws on a repeated key.
        /// </summary>
        private void StartGame()
        {
            Debug.Log("StartGame");

            // Integer Random.Range gives 0, 1 or 2, one value per set.
            int random = Random.Range(0, 3);

            Debug.Log("StartGame: " + random);

            if (random == 0)
            {
                foreach(GameObject gameObject in firstSet)
                {
                    targets.Add(gameObject, gameObject);
                    gameObject.SetActive(true);
                }
            }
            if (random == 1)
            {
                foreach (GameObject gameObject in secondSet)
                {
                    targets.Add(gameObject, gameObject);
                    gameObject.SetActive(true);
                }
            }
            if (random == 2)
            {
                foreach (GameObject gameObject in thirdSet)
                {
                    targets.Add(gameObject, gameObject);
                    gameObject.SetActive(true);
                }
            }

            enabled = true;
        }

        // Update is called once per frame
        void Update()
        {

        }

        /// <summary>
        /// Called by a target after it has hidden itself; the handling depends on the mode chosen
        /// in Start.
        /// </summary>
        public void NotifyOnTargetHit(GameObject target)
        {
            Debug.Log("PointGameLogic: " +  target);

            if(headingLogicEnabled)
            {
                // Every hit counts as a rep, since the only visible target is the current random
                // one.
                reps++;
                Game.Instance.PlayerGameObject.GetComponent<Character>().CurrentExercise.NotifyRepExecuted(reps);
                
                // The hit target is hidden before the next is picked, so RandomTarget never shows
                // two at once.
                target.SetActive(false);

                RandomTarget();
            }
            else
            {
                // Hits on objects not in targets leave the remaining count unchanged.
                if (targets.ContainsKey(target))
                {
                    PointGameTarget gameTarget = target.GetComponent<PointGameTarget>();

                    targets.Remove(target);
                }

                Debug.Log("Targets count: " + targets.Count);

                // Once every tracked target is hit, completion mode reports to MainLogic; the
                // other mode starts a new set.
                if (targets.Count == 0)
                {
                    if (completionEnabled)
                    {
                        ml.TargetCompleted(gameObject);
                    }
                    else
                    {
                        // Invoke looks the method up by name after one second, so renaming
                        // StartGame silently stops new rounds.
                        Invoke("StartGame", 1f);
                    }
                }
            }
        }
    }
}
