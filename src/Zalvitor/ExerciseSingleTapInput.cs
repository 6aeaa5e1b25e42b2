/*
 * Tap input for running: each tap sends the player character running to the tapped point. Update
 * always returns true, and Start and Stop do nothing.
 */
using UnityEngine;
namespace Zalvitor {
	public class ExerciseSingleTapInput :ExerciseBaseInput 
	{
		public ExerciseSingleTapInput (Animator animator_, int fullExerciseLoopNameHash_)
		{
			ml = GameObject.Find("MainGameLogic").GetComponent<MainLogic>();
			
			animator = animator_;
		}
		
		public override bool Update()
		{
			return true;
		}
		
		public override void Start()
		{			
		} 
		
		public override void Stop()
		{

		}
		
		 public override void  OnTap(Vector3 pos)
		{
			Debug.Log ("ExerciseSingleTapinput.OnTap");
			Game.Instance.PlayerGameObject.GetComponent<Character> ().RunToTarget (pos);
		 }
	}
}
