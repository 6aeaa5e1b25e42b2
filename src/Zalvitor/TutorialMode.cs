/*
 * Runs the tutorial as a challenge mode. On activation it suspends HUD icons, energy use and
 * reminders; it then shows an intro popup and steps through a fixed list of phase objects one at a
 * time until the last one finishes, restoring energy and skill settings on deactivation. The base
 * class's state machine drives it through stateEnter, stateUpdate and stateLeave, and while in
 * progress each frame advances the current phase's load, start, run and finish states. Phases
 * reach back into the mode through the callback interface, and the mode forwards kick, hit, rep
 * and progress notifications to them as events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Zalvitor
{
    class TutorialMode : ChallengeModeBase, TutorialPhaseCallback
    {
        /// <summary>
        /// Phases are built when the mode is created, and their constructors look up the on-screen
        /// tutorial UI and the player object at that moment, so those must already exist.
        /// </summary>
        public TutorialMode()
        {
            // Splash is disabled
            SplashDuration = -1;

            // Add all phases to this list in ascending order.
            phases.Add(new TutorialPhaseIntroduction(this));
            phases.Add(new TutorialPhaseShootingNormal(this));
            phases.Add(new TutorialPhaseShootingLob(this));
            phases.Add(new TutorialPhaseShootingSpin(this));
            phases.Add(new TutorialPhaseExercise(this));
            phases.Add(new TutorialPhaseTasks(this));
            phases.Add(new TutorialPhaseCompletion(this));

            // Default to swipe-gestures disabled (unless we are in shooting phase)
            SwipeGesturesEnabled = false;
        }

        /// <summary>
        /// Raised by OnKickEnded after each kick; shooting phases respond by setting up the next
        /// shot.
        /// </summary>
        public event EventHandler ShotExecuted;
        /// <summary>
        /// Raised from TargetCompleted for every completed target, after any matching challenge
        /// task has been ticked.
        /// </summary>
        public event EventHandler<ObjectHitEventArgs> ObjectHit;
        /// <summary>
        /// RepExecuted and Progressed are relayed from the character's current exercise between
        /// StartExercise and FinishExercise.
        /// </summary>
        public event EventHandler<RepExecutedArguments> RepExecuted;
        public event EventHandler<ProgressedArguments> Progressed;

        /// <summary>
        /// Exposed to phases through the callback interface; the exercise phase reads its Reps
        /// label, progress bar and finger placement from ExerciseUI.
        /// </summary>
        public GameObject ExerciseUI { get { return GameMode.exerciseUI; } }
        public GameObject ItemMenu { get { return itemsPanel; } }
        public ItemList ItemList { get { return Game.Instance.ItemMenu.ItemList; } }

        /// <summary>
        /// Most changes made here are paired with a restore in OnModeDeactivated.
        /// </summary>
        public override void OnModeActivated()
        {
            base.OnModeActivated();

            // Disable item-menu icon touch
            itemsPanel.SetActive(false);

            // Disable all icons on HUD
            Game.Instance.PopupManager.Info.SetVisible(false);
            Game.Instance.Calendar.SetCalendarButtonEnabled(false);
            Game.Instance.Calendar.SetInventoryButtonEnabled(false);

            // Temporarily set selected calendar day to TC4 (in order to get correct tasks
            // since there are none in TC0).
            Game.Instance.Calendar.SelectedDay = Game.Instance.ActiveScene.CalendarSchedule.FirstDay();

            SetupNewGoal();

            // Disable energy depletion
            playerEnergy = Game.Instance.Player.Nrg;
            // The energy value is read before consumption is disabled, so OnModeDeactivated can
            // hand it back to EnableEnergyConsumption.
            Game.Instance.Player.DisableEnergyConsumption();

            // Add persistent skill, to ensure user gets all kicks in tutorial mode
            Game.Instance.Player.EnablePersistentSkill(0.5f);

            // We don't want to any message balloons to appear during tutorial
            Game.Instance.BalloonReminder.Disable();

            character.Cancel();

            // Empties GameMode.tasks; target hits are counted instead through ProgressTracker's
            // challenge tasks in TargetCompleted.
            GameMode.tasks.Clear();
        }

        // - Public methods -
        public override bool OnModeDeactivated()
        {
            bool value = base.OnModeDeactivated();

            itemsPanel.SetActive(true);
            // PopupManager is null-checked here, so the info icon is re-shown only while it still
            // exists.
            if (Game.Instance.PopupManager != null)
            {
                Game.Instance.PopupManager.Info.SetVisible(true);
            }

            Game.Instance.Player.EnableEnergyConsumption(playerEnergy);
            Game.Instance.Player.DisablePersistentSkill();
            Game.Instance.BalloonReminder.Enable();
            Game.Instance.CheckFirstTimeTutorial();

            return value;
        }

        // - TutorialPhaseCallback -
        public void StartShooting(GameObject spot)
        {
            // Called when a shooting phase's dialog closes and again after every kick. It sets the
            // shooting spot, builds a fresh trajectile from the player's selected item and sends
            // the character to the spot.
            SetCurrentShootingSpot(spot);
            CreateTrajectile(Game.Instance.Player.SelectedTrajectile);
            character.GoToTarget(spot, false, true);
        }
        /// <summary>
        /// Has no body, but finishPhase and the shooting phases' finish still call it.
        /// </summary>
        public void FinishShooting()
        {
        }
        public void SetSwipeGesturesEnabled(bool state)
        {
            SwipeGesturesEnabled = state;
        }

        /// <summary>
        /// Hides the training Count display, shows the exercise UI and starts the exercise. It then
        /// relays the exercise's rep and progress events through this mode's own events.
        /// </summary>
        public void StartExercise(GameObject exercise)
        {
            SetItemIconsEnabled(false);

            GameObject count = GameMode.trainingUI.transform.Find("Count").gameObject;
            count.SetActive(false);

            GameMode.exerciseUI.SetActive(true);
            character.StartExercise(exercise);
            character.CurrentExercise.RepExecuted += Exercise_RepExecuted;
            character.CurrentExercise.Progressed += Exercise_Progressed;
        }
        /// <summary>
        /// Reverses StartExercise; the handlers are detached from CurrentExercise before
        /// StopExercise is called.
        /// </summary>
        public void FinishExercise()
        {
            GameMode.exerciseUI.SetActive(false);
            GameObject count = GameMode.trainingUI.transform.Find("Count").gameObject;
            count.SetActive(true);
            character.CurrentExercise.RepExecuted -= Exercise_RepExecuted;
            character.CurrentExercise.Progressed -= Exercise_Progressed;
            character.StopExercise();
        }

        /// <summary>
        /// Re-raised with this mode as sender, so phases subscribe once to the callback instead of
        /// to each exercise instance.
        /// </summary>
        void Exercise_RepExecuted(object sender, RepExecutedArguments e)
        {
            if (RepExecuted != null)
            {
                RepExecuted(this, e);
            }
        }
        
        void Exercise_Progressed(object sender, ProgressedArguments e)
        {
            if (Progressed != null)
            {
                Progressed(this, e);
            }
        }

        // - Override ChallengeModeBase methods -
        protected override void ObjectClicked(GameObject gameObject, Vector3 position)
        {
            base.ObjectClicked(gameObject, position);
            
            // This is needed to make sit-up exercise work.
            if (character.ActiveState == Character.State.EExercise)
            {
                character.OnTap(position);
            }
        }

        protected override void CreateTrajectile(ItemListDefinition data)
        {
            base.CreateTrajectile(data);

            // Note: necessary for avoiding ball-bounce issues after first target hit in tutorial.
            var objectData = trajectileObject.GetComponent<ObjectData>();
            objectData.singleTargetHit = true;
        }
        
        /// <summary>
        /// Ticks by one the challenge task named after the hit item. Targets without ObjectData or
        /// an Item skip that step but still raise ObjectHit.
        /// </summary>
        public override void TargetCompleted(GameObject target)
        {
            Debug.Log("Target completed: " + target.name);
            var objectData = target.GetComponent<ObjectData>();
            if (objectData != null && objectData.Item != null)
            {
                Task task = Game.Instance.ProgressTracker.GetChallengeTask(objectData.Item.Name);
                if (task != null)
                {
                    task.Tick(1);
                }
            }

            // Propagate events to the phases. Note: the actual target object is sent as parameter,
            // both to help debug missing hits and to avoid registering hits too early for a specific
            // phase (which couldn't be done if e.g. target-number was sent as parameter instead).
            if (ObjectHit != null)
            {
                ObjectHit(this, new ObjectHitEventArgs(target));
            }
        }

        public override void OnKickEnded()
        {
            base.OnKickEnded();

            // Propagate event to phases.
            if (ShotExecuted != null)
            {
                ShotExecuted(this, EventArgs.Empty);
            }
        }

        // - Private methods -
        private void startPhase(TutorialPhase phase)
        {
            Debug.Log("Starting phase: " + phase.Description);
            phase.load();
        }

        private void updatePhase(TutorialPhase phase, float time)
        {
            // Moves a phase at most one step per call: Loading polls for its scene, Loaded flies
            // the camera and starts it, Running updates it and finishes it once isCompleted is
            // true, and Completed hands over to finishPhase. A phase with a scene therefore takes
            // at least one call to find the scene, one to start, its running calls, and one more
            // before the next phase loads.
            switch (phase.CurrentState)
            {
                case TutorialPhase.State.Loading:
                    phase.poll();
                    break;

                case TutorialPhase.State.Loaded:
                    AnimateCamera();
                    phase.start();
                    break;

                case TutorialPhase.State.Running:
                    phase.update(time);
                    if (phase.isCompleted())
                    {
                        // finish sets CurrentState to Completed, so finishPhase runs on the
                        // following call rather than this one.
                        phase.finish();
                    }
                    break;

                case TutorialPhase.State.Completed:
                    finishPhase(phase);
                    break;
            }
        }

        /// <summary>
        /// Runs on every phase's Loaded step, not only for shooting phases. It places the trail
        /// plane with its normal opposite the dummy's forward axis, half a unit in front of the
        /// dummy, and then flies the main camera to that dummy.
        /// </summary>
        private void AnimateCamera()
        {
            // Find camera and use it.
            var camera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
            var spot = GameObject.Find("TutorialObjects/ChallengeShootingSpot");
            var shootingCameraDummy = spot.transform.FindChild("ShootingCameraDummy");

            // Configure target-trail plane before animation.
            ConfigureTrailPlane(-shootingCameraDummy.forward, shootingCameraDummy.position + shootingCameraDummy.forward * 0.5f);
            
            var cameraFly = GameObject.Find("CameraFly");
            cameraFly.GetComponent<CameraController>().Execute(camera, camera.transform, shootingCameraDummy, 1);
        }

        private void finishPhase(TutorialPhase phase)
        {
            // Unloads the finished phase, advances currentPhase and loads the next one. After the
            // last of the seven phases, it marks the player's tutorial as completed and moves the
            // mode to ECompleted.
            Debug.Log("Finishing phase: " + phase.Description);
            phase.unload();

            FinishShooting();

            currentPhase++;
            // With seven phases, finishing index 6 makes currentPhase 7, which fails this check
            // and ends the tutorial.
            if (currentPhase < phases.Count())
            {
                phase = phases.ElementAt(currentPhase);
                startPhase(phase);
            }
            else
            {
                Game.Instance.Player.TutorialCompleted = true;
                ActiveState = ChallengeState.ECompleted;      
            }
        }

        /// <summary>
        /// Hooked to the intro splash's proceed button in stateEnter(ESplash); leaving ESplash
        /// removes it again.
        /// </summary>
        private void OnProceedClicked()
        {
            ActiveState = ChallengeState.EInProgress;
        }


        private void OnAbortClicked()
        {
            ActiveState = ChallengeState.ECompleted;            
        }

        // - ChallengeModeBase overrides -
        protected override void stateEnter(ChallengeState state)
        {
            base.stateEnter(state);

            switch (state)
            {
                case ChallengeState.ELoading:
                    {
                        itemsPanel = GameObject.Find("HUD/Canvas/Training").transform.FindChild("ItemsPanel").gameObject;
                        
                        character.transform.position = new Vector3(10, 0, 0);
                        ActiveState = ChallengeState.ESplash;
                        break;
                    }
                case ChallengeState.ESplash:
                    {
                        // Enable and initialize splash.
                        var splash = Game.Instance.PopupManager.TutorialIntro;
                        Game.Instance.PopupManager.TutorialIntro.SetActive(true);

                        proceed = splash.transform.FindChild("ProceedButton").gameObject;
                        proceed.GetComponent<Button>().onClick.AddListener(OnProceedClicked);

                        break;
                    }
                case ChallengeState.EInProgress:
                    
                    // Dismissing the intro always restarts from the first phase.
                    currentPhase = 0;
                    var phase = phases.ElementAt(currentPhase);
                    startPhase(phase);
                    break;

                case ChallengeState.ECompleted:
                    Debug.Log("Tutorial mode finishing.");
                    // This state is reached from finishPhase after the last phase.
                    itemsPanel.SetActive(true);
                    mainLogic.EnableMainMenuLoadMode();
                    break;
            }
        }
        
        protected override void stateUpdate(ChallengeState state, float time)
        {
            base.stateUpdate(state, time);
            switch (state)
            {
                case ChallengeState.EInProgress:
                // Only EInProgress drives phases; no phase is updated during the splash or after
                // completion.
                TutorialPhase phase = phases.ElementAt(currentPhase);
                updatePhase(phase, Time.deltaTime);
                break;
            }
        }

        protected override void stateLeave(ChallengeState state)
        {
            base.stateLeave(state);
            switch (state)
            {
                case ChallengeState.ESplash:
                    {
                        var splash = Game.Instance.PopupManager.TutorialIntro;
                        // The listener is removed when ESplash is left, so a later visit to
                        // ESplash, which adds it again, does not leave two listeners attached.
                        proceed.GetComponent<Button>().onClick.RemoveListener(OnProceedClicked);

                        splash.SetActive(false);
                        break;
                    }
            }
            
        }

        // - Private fields -
        float playerEnergy;

        /// <summary>
        /// Filled once in the constructor. currentPhase indexes into it, is reset to 0 on entering
        /// EInProgress and only moves forward in finishPhase.
        /// </summary>
        List<TutorialPhase> phases = new List<TutorialPhase>();
        int currentPhase = 0;

        GameObject itemsPanel;
        GameObject abort;
        GameObject proceed;
    }
}
