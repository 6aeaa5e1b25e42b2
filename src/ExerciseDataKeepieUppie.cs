/*
 * Holds the animator trigger names a keepie-uppie exercise uses for its start, left and right
 * kicks, pass, fail and end steps.
 */
using UnityEngine;

public class ExerciseDataKeepieUppie : MonoBehaviour
{
	public string startAnimationTrigger = string.Empty;
	public string leftLegAnimationTrigger = string.Empty;
	public string rightLegAnimationTrigger = string.Empty;
	public string leftLegAnimationTrigger2 = string.Empty;
	public string rightLegAnimationTrigger2 = string.Empty;
	public string failedAnimationTrigger = string.Empty;
	public string passedAnimationTrigger = string.Empty;
	public string endAnimationTrigger = string.Empty;
}
