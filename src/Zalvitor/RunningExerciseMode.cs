/*
 * Running variant of the exercise mode: it logs and defers to the base class. Cancelling training
 * first idles the character, then runs the base cancel, and after that switches MainLogic to
 * placement mode.
 */
using UnityEngine;
using Zalvitor;

namespace Zalvitor
{
	public class RunningExerciseMode : ExerciseModeBase
    {
		public RunningExerciseMode()
		{
		}

        public override void OnModeActivated()
        {
            Debug.Log("RunningExerciseMode.OnModeActivated");
            base.OnModeActivated();
        }

        public override void OnTrainingCancel()
        {
            Debug.Log("RunningExerciseMode.OnTrainingCancel");
            character.Idle();
            base.OnTrainingCancel();
            mainLogic.EnablePlacementMode();
        }

        protected override void ObjectClicked(GameObject gameObject, Vector3 position)
        {
            Debug.Log("RunningExerciseMode.ObjectClicked");
            base.ObjectClicked(gameObject, position);
        }
    }
}
