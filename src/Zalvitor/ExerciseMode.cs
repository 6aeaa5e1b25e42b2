/*
 * On activation, flies the camera toward the character, then starts the exercise through the base
 * Start.
 */
using UnityEngine;

namespace Zalvitor {
	public class ExerciseMode : ExerciseModeBase {
	public ExerciseMode ()
	{
	}
	
	public override void OnModeActivated()
	{
		base.OnModeActivated();
		FlyCameraToPosition(character.transform.position);
		
		Start();
	
		return;
	}
	}
}
