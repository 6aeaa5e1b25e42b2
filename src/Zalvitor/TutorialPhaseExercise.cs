/*
 * Tutorial step in which the player does three sit-up reps. It walks the character to the exercise
 * position, and once the dialog is closed and the character is idle, it starts a sit-up exercise
 * through the mode. Rep and progress events relayed by the mode update the rep label, the progress
 * bar and three thumbs, and the third rep stops the exercise. The phase completes when three reps
 * are recorded and the character is idle again.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Zalvitor
{
    class TutorialPhaseExercise : TutorialPhase
    {
        Character character;

        int reps;
        Text repLabel;
        Progress progress;
        GameObject tappingFinger;
        bool workoutRunning;
        bool dialogCompleted;

        public TutorialPhaseExercise(TutorialPhaseCallback callback) : base(callback)
        {
        }

        public override string SceneName { get { return "tutorial_intro"; } }
        public override string Description { get { return "Workout!"; } }

        protected override bool UseOnscreenUI { get { return true; } }
        protected override GameObject Splash { get { return Game.Instance.PopupManager.TutorialExercise; } }

        public override void start()
        {
            const string identifier = "Tutorial:ExercisePhase:Start";
            Util.NewAnalyticsEvent(identifier);

            base.start();
            
            reps = 0;
            workoutRunning = false;
            dialogCompleted = false;
            // These relays from the mode are detached again at the end of finish.
            Callback.RepExecuted += Callback_RepExecuted;
            Callback.Progressed += Callback_Progressed;

            repLabel = Callback.ExerciseUI.transform.FindChild("Reps").gameObject.GetComponent<Text>();
            repLabel.text = "0";

            progress = Callback.ExerciseUI.transform.FindChild("Progress/Value").gameObject.GetComponent<Progress>();
            progress.SetProgress(0);

            // The tapping finger is placed under the exercise UI's FingerPlacement and destroyed
            // in finish.
            tappingFinger = UnityEngine.Object.Instantiate(Resources.Load("UI/TappingFinger")) as GameObject;
            tappingFinger.transform.SetParent(Callback.ExerciseUI.transform.FindChild("FingerPlacement"), false);

            character = Game.Instance.PlayerGameObject.GetComponent<Character>();
            character.Cancel();
            character.GoToTarget(GameObject.Find("TutorialObjects/PlayerExercisePosition"), false, true);
        }

        public override void update(float time)
        {
            base.update(time);

            // workoutRunning keeps the exercise from being created again on later frames once it
            // has started.
            if (!workoutRunning && character.ActiveState == Character.State.EIdle && dialogCompleted)
            {
                // Launch exercise
                GameObject exercise = UnityEngine.Object.Instantiate(Resources.Load("Playground/Exercise/SitUpExercise")) as GameObject;
				Callback.StartExercise(exercise);

                workoutRunning = true;
            }
        }

        public override void finish()
        {
            base.finish();

            const string identifier = "Tutorial:ExercisePhase:Complete";
            Util.NewAnalyticsEvent(identifier);

            // Remove tapping finger and all thumbnails
            UnityEngine.Object.Destroy(tappingFinger);
            tappingFinger = null;
            removeAllThumbs();
            
            Game.Instance.PlayerGameObject.GetComponent<Character>().Clap();

			Callback.RepExecuted -= Callback_RepExecuted;
            Callback.Progressed -= Callback_Progressed;
        }

        public override void DialogClosed()
        {
            base.DialogClosed();
            dialogCompleted = true;

            // One thumb per required rep; Callback_RepExecuted lights thumb Count - 1.
            for (int index = 0; index < 3; ++index)
            {
                addThumb();
            }
        }

        void Callback_RepExecuted(object sender, RepExecutedArguments e)
        {
            reps = e.Count;
            repLabel.text = e.Count.ToString();
            // Rep counts start at 1, so rep 1 lights thumb 0 and rep 3 lights thumb 2.
            setThumbState(e.Count - 1, true);

            // The third rep stops the exercise through the mode, which also hides the exercise UI
            // and detaches the relays from the exercise.
            if(e.Count == 3)
            {
                Callback.FinishExercise();
            }            
        }

        void Callback_Progressed(object sender, ProgressedArguments e)
        {
            progress.SetProgress(e.Amount);
        }

        public override bool isCompleted()
        {
            // Waits for the character to be idle again after the exercise stops, not just for the
            // third rep.
            return reps == 3 && character.ActiveState == Character.State.EIdle;
        }
    }
}
