/*
 * Runs a ball-launcher exercise driven by single taps. StartExercise builds the tap input and
 * reads the animation name from the object's ExerciseData. Each tap aims the player's dummy head
 * at the tapped point and plays that animation. StopExercise tears down the input and tells the
 * player's animation handler the exercise finished.
 */
using UnityEngine;

namespace Zalvitor
{
	public class ExerciseBallLauncher : ExerciseBase
	{
		private ExerciseBaseInput input;
		private string exerciseAnimation = string.Empty;
		public InputLogicType inputLogicType = InputLogicType.ESingleTap;

		public override void Update()
		{
			base.Update();
		}

		/// <summary>
		/// The data argument is not used; the input is always a single-tap handler on the given
		/// animator.
		/// </summary>
		private void InitExercise(Animator animator, ExerciseData data)
		{
			Debug.Log("ExerciseBallLauncher.InitExercise");
			input = new ExerciseSingleTapInput(animator, 0);
		}

		/// <summary>
		/// Assumes StartExercise ran first, since input is created there.
		/// </summary>
		public override void StopExercise()
		{
			input.Stop();
			input = null;
			
			Game.Instance.PlayerGameObject.GetComponent<AnimationEventHandler>().OnExerciseCompleted();
		}

		public override void StartExercise(Animator animator, GameObject gameObject)
		{
			base.StartExercise(animator, gameObject);

			Debug.Log("ExerciseBallLauncher.StartExercise");

			// The base call runs first to clear the stop request and record the exercise name.
			InitExercise(animator, null);
			ExerciseData data = gameObject.GetComponent<ExerciseData>();
			exerciseAnimation = data.exerciseAnimationName;
			input.Start();
		}

		/// <summary>
		/// The head's DummyHead child gets the tap position as its target before the animation
		/// starts, so the collision handler aims at the tapped point.
		/// </summary>
		public override void OnTap(Vector3 pos)
		{
			Debug.Log("ExerciseBallLauncher.OnTap: " + exerciseAnimation);

			Transform head = Game.Instance.PlayerGameObject.GetComponent<Character>().GetHeadTransform();
			Transform dummyHead = head.FindChild("DummyHead");
			dummyHead.GetComponent<HeadCollisionHandler>().Target = pos;
			Game.Instance.PlayerGameObject.GetComponent<Character>().ExecuteAnimation(exerciseAnimation);
		}
	}
}
