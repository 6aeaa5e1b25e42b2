/*
 * Runs the running exercise: taps go to a single-tap input that sends the player character running
 * to the tapped point. StartExercise idles the character and starts the input without firing any
 * animation trigger. StopExercise drops the input, resets firstTime and reports completion to the
 * player's AnimationEventHandler.
 */
using UnityEngine;

namespace Zalvitor{
	public class ExerciseRunning : ExerciseBase 
	{
		public ExerciseRunning ()
		{
			
		}
		
		public InputLogicType inputLogicType = InputLogicType.ESingleTap;
		
		bool firstTime = true;
		
		ExerciseBaseInput input;
		
		Animator animator = null;
		
		override public void Update()
		{
			base.Update();
		}
		
		override public void StopExercise()
		{
			
			Debug.Log ("ExerciseGeneric.StopExercise");
			input.Stop();
			input = null;
			
			firstTime = true;
			
			Game.Instance.PlayerGameObject.GetComponent<AnimationEventHandler>().OnExerciseCompleted();
		}
		
		override public void StartExercise(Animator animator, GameObject gameObject)
		{
			base.StartExercise(animator, gameObject);
			
			Debug.Log ("ExerciseGeneric.StartExericse");
			
			ExerciseData data = gameObject.GetComponent<ExerciseData>();
			InitExercise(animator, data);
			this.animator = animator;;
			
			Game.Instance.PlayerGameObject.GetComponent<Character> ().Idle ();
			input.Start();
		} 
		private void InitExercise(Animator animator, ExerciseData data) {
			
			Debug.Log ("ExerciseGeneric.InitExercise");
			
			// inputLogicType is not consulted here, and the loop hash of 0 goes unused by
			// ExerciseSingleTapInput.
			input =  new ExerciseSingleTapInput(animator, 0);
			 
			return;
		}
		public override void OnTap(Vector3 pos)
		{
			Debug.Log ("ExerciseRunning.OnTap");
			input.OnTap(pos);
		}
		
		override public void PerformExercise()
		{
			Debug.Log ("ExerciseGeneric.PerformExercise");
		}
	}

}
