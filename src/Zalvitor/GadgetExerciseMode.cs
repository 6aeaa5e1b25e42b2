/*
 * Runs an exercise on a placed gadget: activation flies the camera to the object's
 * CameraTransformation child and walks the character to the object. A cancel during that walk or
 * the turn toward the object first calls character.Cancel, then the base cancel.
 */
using UnityEngine;

namespace Zalvitor {
	public class GadgetExerciseMode : ExerciseModeBase
	{
		public GadgetExerciseMode ()
		{
		}
		
		public override void OnModeActivated()
		{
			Debug.Log ("GadgetExerciseMode.OnModeActivated");
			
			base.OnModeActivated();

			Transform dummy = CurrentExerciseObject.transform.FindChild("CameraTransformation");
			
			GameObject cameraFly = GameObject.Find("CameraFly");
				
			CameraController cameraController = cameraFly.GetComponent<CameraController>();
			cameraController.Execute(GameMode.mainCamera, GameMode.mainCamera.transform, dummy, 1.0f);
			
			character.GoToTarget (CurrentExerciseObject.gameObject, false, true);
		}
		
		public override void OnTrainingCancel ()
		{
			Character.State state = character.ActiveState;
			if (state == Character.State.EWalk || state == Character.State.ERotateTowardsTarget) {
				character.Cancel();
			}

			base.OnTrainingCancel();
		}
	}
}
