/*
 * Drives one full run of a calendar challenge. onChallengeStart hooks the end-of-challenge popups
 * and calls StartChallenge, which loads the challenge scene additively and enters the loading
 * state. The loading state waits for a shooting spot, aims the camera, and moves on to the splash
 * and then the in-progress state. Entering in-progress sets up ChallengeLogic and the first ball.
 * Each kick uses up a shot, and a challenge ends through the logic's Completed event, through a
 * 4-second timeout once no shots are left, or through cancelling. The celebration and
 * disappointment callbacks then clean up and show popups, and the popup close handlers decide
 * whether to mark the day complete, retry, or return to placement mode.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Zalvitor
{
    class ChallengeMode : ChallengeModeBase
    {
        private string challengeScene = string.Empty;
        private bool retryChallenge = false;
        /// <summary>
        /// Seconds spent in progress with zero shots left; reset whenever the challenge ends.
        /// </summary>
        private float verifyCompletionTimeOut = 0.0f;
        private ChallengeLogic challengeLogic;
        private bool stopShooting = false;
        private bool challengeCompleted = false;
        /// <summary>
        /// Starts true; ChallengeEndFrameClosed reads it to decide what closing the end frame
        /// means.
        /// </summary>
        private bool logicFailed = true;

        private int handClaps = 10;

        public ChallengeMode()
        {
            SplashDuration = 0f;
        }

        /// <summary>
        /// Looked up by object name each time: the "ChallengeLogic" child of the "ChallengeObjects"
        /// object in the loaded scene. It is null while that scene is not present.
        /// </summary>
        public ChallengeLogic Logic
        {
            get
            {
                var cgo = GameObject.Find("ChallengeObjects");
                if (cgo != null)
                {
                    var co = cgo.transform.FindChild("ChallengeLogic");
                    var lo = co.gameObject;
                    if (lo != null)
                    {
                        return lo.GetComponent<ChallengeLogic>();
                    }
                }
                return null;
            }
        }

        public override void OnModeActivated()
        {
            base.OnModeActivated();
            // Swaps the ball whenever the player picks another one; OnModeDeactivated removes this
            // handler again.
            Game.Instance.Player.TrajectileChanged += Player_TrajectileChanged;
        }

        private void Player_TrajectileChanged(object sender, EventArgs e)
        {
            RecreateTrajectile(Game.Instance.Player.SelectedTrajectile);
        }

        public override bool OnModeDeactivated()
        {
            Game.Instance.Inventory.Deactivate();
            bool result = base.OnModeDeactivated();

            Game.Instance.Player.TrajectileChanged -= Player_TrajectileChanged;

            return result;
        }

        void onChallengeLogicCompleted(object sender, EventArgs e)
        {
            OnChallengeCompleted(true);
        }

        protected override void stateEnter(ChallengeState state)
        {
            base.stateEnter(state);

            switch (state)
            {
                case ChallengeState.EInProgress:
                    if (trainingUI != null)
                    {
                        trainingUI.SetActive(true);
                        SetWearingUIEnabled(true);
                    }

                    // challengeLogic has to be set before CreateTrajectile below, which reads its
                    // singleTargetHit and shot count.
                    challengeLogic = Logic;
                    challengeLogic.Initialize();
                    // This subscription lasts until Cleanup removes it, so each run adds exactly
                    // one.
                    challengeLogic.Completed += new EventHandler(onChallengeLogicCompleted);

                    // The calendar challenge's tasks are replaced with the logic's own Task
                    // objects, so both see the same progress.
                    if (Game.Instance.Calendar.SelectedDay.challenge != null)
                    {
                        var selectedChallenge = Game.Instance.Calendar.SelectedDay.challenge;
                        selectedChallenge.RemoveAllTasks();
                        foreach (Task t in challengeLogic.Tasks)
                        {
                            selectedChallenge.AddTask(t);
                        }
                    }
                    Game.Instance.Calendar.SelectedDay.UpdateUIForChallenge();

                    currentShootingSpot = GetShootingSpot();

                    CreateTrajectile(Game.Instance.Player.SelectedTrajectile);

                    var cgo = GameObject.Find("ChallengeObjects");
                    if (cgo != null)
                    {
                        // Every rigidbody under the challenge objects is woken up, so bodies that
                        // are asleep react to the first shot.
                        var furniture = cgo.GetComponentsInChildren<Rigidbody>();
                        foreach (var f in furniture)
                        {
                            Debug.Log("Waking up : " + f.gameObject.name);
                            f.WakeUp();
                        }
                    }

                    character.ForceGoToTarget(currentShootingSpot);
                    character.GoToTarget(currentShootingSpot, false, true);
                    break;
            }
        }

        protected override void stateLeave(ChallengeState state)
        {
            base.stateLeave(state);
        }

        /// <summary>
        /// Extends the base ball creation by copying the single-hit rule onto the ball and
        /// refreshing the shots-left display; it needs challengeLogic to be set.
        /// </summary>
        protected override void CreateTrajectile(ItemListDefinition data)
        {
            base.CreateTrajectile(data);
            ObjectData od = trajectileObject.GetComponent<ObjectData>();
            od.singleTargetHit = challengeLogic.singleTargetHit;
            UpdateShotsLeft(challengeLogic.NumberOfShotsLeft);
        }

        /// <summary>
        /// Shared end point for passing, failing and cancelling. It sets the completed state, which
        /// stops the in-progress timeout. The character animation it starts leads on to
        /// OnCelebrationEnded or OnBeDisappointedEnded.
        /// </summary>
        public void OnChallengeCompleted(bool passed, bool cancelled = false)
        {
            Debug.Log("OnChallengeCompleted: " + passed);

            Game.Instance.BalloonReminder.Disable();
            mainLogic.DisableInventory();
            verifyCompletionTimeOut = 0.0f;
            ActiveState = ChallengeState.ECompleted;

            // Stars are only recorded outside immediate mode. A failure shows 0 stars and a pass
            // never lowers a previous best.
            if (!mainLogic.immediateChallengeMode)
            {
                var challenge = Game.Instance.Calendar.SelectedDay.challenge;
                int stars = 0;
                if (passed)
                {
                    stars = challengeLogic.GetNumberOfStars();

                    Debug.Log("ChallengeLogic NumberOfStars: " + stars);
                    Debug.Log("Challenge NumberOfStars: " + challenge.NumberOfStars);

                    // Check if the given no of stars is more than prev.
                    challenge.NumberOfStars = Math.Max(challenge.NumberOfStars, stars);

                    // May be redundant, but state needs to be set to change star status from default image to won.
                    Game.Instance.Calendar.SelectedDay.SetState(Mark.State.Current);
                    Game.Instance.Player.RecalculateSkillData();
                }
                Game.Instance.PopupManager.ChallengeEndFrame.SetNumberOfStars(stars);
            }

            // Detaches from the tasks before the calendar list is cleared below.
            challengeLogic.Uninitialize();

            var cameraFly = GameObject.Find("CameraFly");
            CameraController cc = cameraFly.GetComponent<CameraController>();
            cc.enabled = false;

            Game.Instance.Calendar.SelectedDay.challenge.RemoveAllTasks();

            // Analytics event names take the form "Challenge:" plus the scene name plus
            // ":Complete", ":Cancel" or ":Fail".
            if (passed)
            {
                string challengeName = "Challenge:" + Game.Instance.Calendar.SelectedDay.challenge.scene + ":Complete";
                Util.NewAnalyticsEvent(challengeName);
                character.Celebrate();
            }
            else
            {
                character.BeDisappointed();
                if (cancelled)
                {
                    string challengeName = "Challenge:" + Game.Instance.Calendar.SelectedDay.challenge.scene + ":Cancel";
                    Util.NewAnalyticsEvent(challengeName);
                }
                else
                {
                    string challengeName = "Challenge:" + Game.Instance.Calendar.SelectedDay.challenge.scene + ":Fail";
                    Util.NewAnalyticsEvent(challengeName);
                }
            }
            trainingUI.SetActive(false);
        }

        /// <summary>
        /// Runs after the pass celebration and chooses between the reward popup and the end frame.
        /// </summary>
        private void PostStepOnChallengePassed()
        {
            var selectedDay = Game.Instance.Calendar.SelectedDay;

            // True while the challenge has not yet been completed, which is when the reward popup
            // is shown.
            var challengeNotYetCompleted = !selectedDay.challenge.IsCompleted;

            // IsCompleted has already been read above, before this call and Cleanup run.
            Game.Instance.PopupManager.ChallengeEndFrame.Completed();

            mainLogic.DisableInventory();
            Cleanup();
            character.Idle();

            if (!mainLogic.immediateChallengeMode)
            {
                if (challengeNotYetCompleted)
                {
                    Game.Instance.PopupManager.SetVisible(PopupManager.PopupType.EReward, true);
                }
                else
                {
                    Game.Instance.PopupManager.SetVisible(PopupManager.PopupType.EChallengeEndFrame, true);
                }
            }
            else
            {
                Debug.Log("CHALLENGE PASSED");
            }
        }

        public override void OnHandClap()
        {
        }

        public override void OnCelebrationEnded()
        {
            Debug.Log("ChallengeMode.OnCelebrationEnded");

            base.OnCelebrationEnded();

            Vector3 camPos = GameMode.mainCamera.transform.position;
            // The camera height is dropped to 0 before taking the direction, so the turn stays
            // level for a character standing at height 0.
            camPos.y = 0;
            // Look at camera
            character.transform.rotation = Quaternion.LookRotation((camPos - character.transform.position).normalized);
            PostStepOnChallengePassed();
        }

        public override void OnBeDisappointedEnded()
        {
            Debug.Log("ChallengeMode.OnBeDisappointedEnded");
            base.OnBeDisappointedEnded();
            Game.Instance.PopupManager.ChallengeEndFrame.Failed();
            Cleanup();

            if (!mainLogic.immediateChallengeMode)
            {
                Game.Instance.PopupManager.SetVisible(PopupManager.PopupType.EChallengeEndFrame, true);
            }
        }

        public override void OnExerciseCompleted()
        {
            Game.Instance.PopupManager.SetVisible(PopupManager.PopupType.EReward, false);
        }

        private void ChallengeEnded(bool success)
        {
            Debug.Log("ChallengeMode.ChallengeEnded");
        }

        /// <summary>
        /// Undoes one challenge run. It also works as the point where the completed state is left.
        /// </summary>
        private void Cleanup()
        {
            // cancel animation flow timer needs to be here (instead of onModeDeactivated)
            character.CancelAnimationBackupTimer();
            // Leaving the completed state here makes the base class disable the challenge logic
            // scripts.
            ActiveState = ChallengeState.ECleanedUp;

            var animator = shootTarget.GetComponent<Animator>();
            animator.SetTrigger(Animator.StringToHash("ShootTargetFadeOut"));
            EnablePauseButton();

            // A fresh delegate removes the earlier one because delegates compare equal on target
            // and method.
            challengeLogic.Completed -= new EventHandler(onChallengeLogicCompleted);

            Game.Instance.DestroyObjects();

            Debug.Log("UNLOADING CHALLENGE SCENE: " + challengeScene);
            // Unloads the scene name recorded by StartChallenge.
            mainLogic.UnloadScene(challengeScene);

            currentShootingSpot = null;
        }

        /// <summary>
        /// The kick count feeds both the shots-left display and the star rating.
        /// </summary>
        public override void OnKickBall()
        {
            base.OnKickBall();
            challengeLogic.NumberOfBallsKicked++;

            UpdateShotsLeft(challengeLogic.NumberOfShotsLeft);
        }

        public override void OnKickEnded()
        {
            Debug.Log("OnKickEnded");
            base.OnKickEnded();

            // No new ball is given once the challenge has ended or the character has no energy
            // left.
            if (ActiveState == ChallengeState.ECompleted || character.ActiveState == Character.State.EEnergyOut)
            {
                return;
            }

            if (!challengeCompleted)
            {
                // A total of -1 hands out balls without limit; otherwise a new ball comes only
                // while shots remain.
                if (challengeLogic.NumberOfShotsLeft > 0 || challengeLogic.TotalNumberOfShots == -1)
                {
                    CreateTrajectile(Game.Instance.Player.SelectedTrajectile);
                    character.GoToTarget(currentShootingSpot, false, true);
                }
            }
        }

        public override void OnTrainingCancel()
        {
            base.OnTrainingCancel();
            OnChallengeCompleted(false, true);
        }

        private void DestroyChallengeObjects()
        {
            logicFailed = Logic.IsFailed();
            Debug.Log("LogicFailed: " + logicFailed);
            Debug.Log("DestroyChallengeObjects");

            challengeLogic = null;
            var cgo = GameObject.Find("ChallengeObjects");
            UnityEngine.Object.Destroy(cgo);
        }

        public override void Initialize(MainLogic ml)
        {
            base.Initialize(ml);
        }

        public override void TargetCompleted(GameObject target)
        {
            challengeLogic.TargetCompleted(target);
        }

        private void RewardPopupClosed(object sender, EventArgs e)
        {
            Day selectedDay = Game.Instance.Calendar.SelectedDay;

            if (!selectedDay.challenge.IsCompleted)
            {
                Debug.Log("Challenge completed");
                selectedDay.CompleteChallenge();
            }
            else
            {
                Debug.Log("Challenge already played. No reward gained");
                Game.Instance.ProgressTracker.SubscribeToCurrentDay();
                mainLogic.EnablePlacementMode();
            }
        }

        /// <summary>
        /// Results from the flags: not failed and first clear marks the day complete; not failed
        /// but already cleared, or failed after an earlier clear, subscribes to the current day's
        /// goal. A requested retry restarts instead of going back to placement mode.
        /// </summary>
        private void ChallengeEndFrameClosed(object sender, EventArgs e)
        {
            Debug.Log("ChallengeEndFrameClosed");
            Day selectedDay = Game.Instance.Calendar.SelectedDay;
            bool shouldStartNewGoal = false;
            Debug.Log("Logic failed: " + logicFailed);
            if (!logicFailed)
            {
                Debug.Log("selectedDay.challenge.IsCompleted: " + selectedDay.challenge.IsCompleted);
                if (!selectedDay.challenge.IsCompleted)
                {
                    Debug.Log("Challenge completed");
                    selectedDay.CompleteChallenge();
                }
                else
                {
                    shouldStartNewGoal = true;
                }
            }
            else
            {
                if (selectedDay.challenge.IsCompleted)
                {
                    shouldStartNewGoal = true;
                }
            }

            if (retryChallenge)
            {
                StartChallenge();
            }
            else
            {
                if (shouldStartNewGoal)
                {
                    Game.Instance.ProgressTracker.SubscribeToCurrentDay();
                }
                mainLogic.EnablePlacementMode();
            }
        }

        /// <summary>
        /// Returns null until "ChallengeObjects" exists, which is how the loading state waits for
        /// the additively loaded scene.
        /// </summary>
        private GameObject GetShootingSpot()
        {
            var cgo = GameObject.Find("ChallengeObjects");
            if (cgo != null)
            {
                var spots = cgo.GetComponentsInChildren<ShootingSpotProperty>();
                // When the challenge objects have no spots, the spots under the "Scene" object are
                // used.
                if (!spots.Any())
                {
                    var scene = GameObject.Find("Scene");
                    spots = scene.GetComponentsInChildren<ShootingSpotProperty>();
                }
                var spotArray = spots.Select(spot => spot.gameObject);
                var logic = cgo.GetComponentInChildren<ChallengeLogic>();
                // The index set on the logic picks the spot, in the order GetComponentsInChildren
                // returns them.
                return spotArray.ElementAt(logic.shootingSpotIndex);
            }
            return null;
        }

        /// <summary>
        /// The base call enters the loading state, and StartChallenge below enters it again after
        /// resetting the run.
        /// </summary>
        protected override void onChallengeStart()
        {
            Debug.Log("ChallengeMode.onChallengeStart");

			string challengeName = "Challenge:" + Game.Instance.Calendar.SelectedDay.challenge.scene + ":Start";
			Util.NewAnalyticsEvent (challengeName);

			base.onChallengeStart();

            if (Game.Instance.PopupManager != null)
            {
                // These three subscriptions are paired with the removals in onChallengeFinish.
                Game.Instance.PopupManager.RewardPopup.Closed += new EventHandler(RewardPopupClosed);
                Game.Instance.PopupManager.ChallengeEndFrame.Closed += new EventHandler(ChallengeEndFrameClosed);
                Game.Instance.PopupManager.ChallengeEndFrame.RetryChallenge += new EventHandler(RetryChallenge);
            }

            if (scene)
            {
                scene.SetActive(true);
            }

            Game.Instance.SetAddedObjectsVisible(false);
            mainLogic.HideMenuButton();

            mainCamera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();

            character.Cancel();
            character.GoToScene();

            StartChallenge();

            Game.Instance.DestroyObjects();
        }

        protected override void onChallengeFinish()
        {
            Debug.Log("OnChallengeFinish");

            base.onChallengeFinish();

            if (Game.Instance.PopupManager != null)
            {
                Game.Instance.PopupManager.RewardPopup.Closed -= RewardPopupClosed;
                Game.Instance.PopupManager.ChallengeEndFrame.Closed -= ChallengeEndFrameClosed;
                Game.Instance.PopupManager.ChallengeEndFrame.RetryChallenge -= RetryChallenge;
            }
            else
            {
                Debug.Log("PopupManager already destroyed");
            }

            Game.Instance.BalloonReminder.Enable();
            character.GoToScene();
        }

        /// <summary>
        /// Only sets a flag; the restart happens when the end frame closes.
        /// </summary>
        private void RetryChallenge(object sender, EventArgs e)
        {
            character.Idle();
            retryChallenge = true;
        }

        /// <summary>
        /// Resets the per-run flags and task lists, then asks for the challenge scene to load; in
        /// immediate mode no scene is loaded and challengeScene keeps its previous value.
        /// </summary>
        private void StartChallenge()
        {
            Debug.Log("StartChallenge");
            challengeCompleted = false;
            stopShooting = false;
            retryChallenge = false;
            ActiveState = ChallengeState.ELoading;

            if (Game.Instance.Calendar.SelectedDay != null && Game.Instance.Calendar.SelectedDay.challenge != null)
            {
                Game.Instance.Calendar.SelectedDay.challenge.RemoveAllTasks();
            }

            if (GameMode.tasks != null)
            {
                GameMode.tasks.ClearChallengeList();
            }

            if (trainingUI != null)
            {
                var cancelButton = trainingUI.transform.FindChild("CancelButton").gameObject;
                Util.SetButtonEnabled(cancelButton, true);
            }

            SetupNewGoal();

            if (!mainLogic.immediateChallengeMode)
            {
                challengeScene = Game.Instance.Calendar.SelectedDay.challenge.scene;
                // Loaded additively, so the main scene stays, and the additive scene appears in a
                // later frame, which the loading state polls for.
                SceneManager.LoadScene(Game.Instance.Calendar.SelectedDay.challenge.scene, LoadSceneMode.Additive);
            }
        }

        protected override void stateUpdate(ChallengeState state, float time)
        {
            switch (state)
            {
                case ChallengeState.ELoading:
                    

                    // Polled every frame until the spot exists; the camera then flies to the
                    // spot's "ShootingCameraDummy" and the state moves to splash.
                    var shootingSpot = GetShootingSpot();
                    if (shootingSpot != null)
                    {
                        var dummy = shootingSpot.transform.Find("ShootingCameraDummy").transform;
                        // The trail plane faces back toward the camera and sits half a unit in
                        // front of the dummy.
                        ConfigureTrailPlane(-dummy.forward, dummy.position + (dummy.forward * 0.5f));

                        var cameraFly = GameObject.Find("CameraFly");

                        CameraController cc = cameraFly.GetComponent<CameraController>();
                        cc.Execute(mainCamera, mainCamera.transform, dummy, 1f);
                        SetScoring(true);
                        ActiveState = ChallengeState.ESplash;
                    }
                    
                    break;
                case ChallengeState.EInProgress:

                    // Gives the last ball 4 seconds to hit its targets; if Completed fires first,
                    // the state is no longer in progress and the timer stops adding up.
                    if (challengeLogic.NumberOfShotsLeft == 0)
                    {
                        verifyCompletionTimeOut += time;

                        if (verifyCompletionTimeOut > 4.0f)
                        {
                            Debug.Log("Challenge failed, timeout reached with no shots left");
                            OnChallengeCompleted(false);
                            verifyCompletionTimeOut = 0.0f;
                        }
                    }
                    break;
            }

            base.stateUpdate(state, time);
        }
    }
}
