/*
 * Runs a tap-driven exercise on the character's animator. StartExercise reads ExerciseData from
 * the exercise object, spawns its equipment and builds a tap input bound to the exercise loop
 * state. It then fires the start trigger and subscribes to the input's rep and progress events,
 * which are passed on unchanged. Once the start animation has ended, the first tap fires the loop
 * trigger and every other tap goes to the input. StopExercise unsubscribes, fires the end trigger
 * and resets for the next start.
 */
using UnityEngine;

namespace Zalvitor {
public class ExerciseGeneric : ExerciseBase 
{
	
	public ExerciseGeneric ()
	{
		
	}
	
	public InputLogicType inputLogicType = InputLogicType.ETap;
	
	const string loopAnimation = "PerformExercise";
	const string endAnimation = "EndExercise";
	
	bool tapAllowed = false;
	
	bool firstTime = true;
	
	ExerciseBaseInput input;
	
	MainLogic ml;

	
	Animator animator = null;
	
	override public void Update()
	{
		base.Update();
		
		if (input != null)
		{
			bool input_ok = input.Update();
			
			if(!input_ok)
			{
				// end this session
				StopExercise();
				// Cleared only after StopExercise, which still needs the animator to fire the end
				// trigger.
				animator = null;
			}
		}
	}
	
	public override void StopExercise()
	{
		input.Stop();
		input.RepExecuted -= Input_RepExecuted;
		input.Progressed -= Input_Progressed;
		
		
		if(animator != null)
		{
			Debug.Log ("Trig end animation: EndExercise");
			int endTrigger = Animator.StringToHash(endAnimation);
			animator.SetTrigger(endTrigger);
		}
		
		input = null;
		firstTime = true;
	}
	
	override public void StartExercise(Animator animator, GameObject gameObject)
	{
		base.StartExercise(animator, gameObject);

		Debug.Log ("ExerciseGeneric.StartExericse");
		
		ExerciseData data = gameObject.GetComponent<ExerciseData>();
		InitExercise(animator, data);
		this.animator = animator;;

		int startTrigger = Animator.StringToHash(data.exerciseStartTrigger);
		animator.SetTrigger(startTrigger);
		input.RepExecuted += Input_RepExecuted;
		input.Progressed += Input_Progressed;
		input.Start();
	}
	

	void Input_RepExecuted (object sender, RepExecutedArguments e)
	{
		NotifyRepExecuted(e.Count);
	}
	
	void Input_Progressed (object sender, ProgressedArguments e)
	{
		NotifyProgressed(e.Amount);
	}
	
	public override void OnStartAnimationEnded()
	{
		tapAllowed = true;
	}
	
	private void InitExercise(Animator animator, ExerciseData data) {
	
		Debug.Log ("ExerciseGeneric.InitExercise");
		
		if (data.equipment != string.Empty) {
			
			Debug.Log (data.equipment);
			
			// The instance is stored on the data so ExerciseModeBase.OnExerciseCompleted can
			// destroy it.
			data.equipmentObject =
				Object.Instantiate (Resources.Load (data.equipment)) as GameObject;
		}
		
		Debug.Log (data.exerciseAnimationName);
		
		// ExerciseTapInput compares this hash with the animator's current layer-0 state to tell
		// when the loop is playing.
		int fullExerciseLoopNameHash = Animator.StringToHash(data.exerciseAnimationName);
		
		switch(this.inputLogicType)
		{
		case InputLogicType.ETap:
		{			
			input =  new ExerciseTapInput(animator, fullExerciseLoopNameHash);
			break;
		}
		}

		return;
	}
	
	public override void OnTap(Vector3 pos)
	{
	
		if(input != null)
		{
			// Before the start animation ends, even the first tap falls through to the input.
			if(firstTime && tapAllowed)
			{
				PerformExercise();
				
				firstTime = false;
			}
			else
			{
				input.OnTap(pos);
			}
		}
	}
	
	override public void PerformExercise()
	{
		if (animator != null) 
		{
			int loopTrigger = Animator.StringToHash(loopAnimation);
			animator.SetTrigger(loopTrigger);
		}
	}
}
}
