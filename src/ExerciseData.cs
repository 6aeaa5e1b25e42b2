/*
 * Holds per-exercise settings entered on the object, such as animation names, rewards, equipment
 * and the exercise kind. Other code reads them, for example the ball launcher reading
 * exerciseAnimationName.
 */
using UnityEngine;

public class ExerciseData : MonoBehaviour
{
	public enum ExerciseType
	{
		EGeneric,
		EKeepieUppie,
		ERunning,
		EBallLauncher
	}
	
	private string startAnimation = string.Empty;
	public string exerciseStartTrigger;
	public string energyConsumption;
	public string xpGain;
	public string coins;
	public string energyDrink;
	public string energyBar;
	public bool touchActive = false;
	/// <summary>
	/// Objects start as generic exercises unless the kind is changed on them.
	/// </summary>
	public ExerciseType exerciseType = ExerciseType.EGeneric;
	public string exerciseAnimationName = string.Empty;
	public string equipment;
	public GameObject equipmentObject;
}
