/*
 * Watches a kicked ball's speed, measures its distance to a ground target and reports that
 * distance to the drill each frame while it moves. Once the ball slows below the same threshold,
 * the last distance is recorded and the mode is told to set a new target or finish.
 * SetMiniGameModeIf must be called before the ball stops, because the stop step calls into
 * miniGamesMode.
 */
using System;
using UnityEngine;

public class MiniGameGroundTargetLogic : MonoBehaviour {

	public Boolean ballKicked = false;
	public Drill drill;
	private float distance;
	private Boolean enableMeasurement = false;
	public GameObject groundTargetObject;
	Zalvitor.MiniGamesMode miniGamesMode;
	Boolean completed = false;

	void Start () {
	}
	
	void Update () {
		if(enableMeasurement == false)
		{
			// Measuring starts only once the ball moves faster than the threshold, and never again
			// after completed is set, so each instance measures a single kick.
			if(GetComponent<Rigidbody>().velocity.magnitude > 0.277777 && completed == false)
			{
				enableMeasurement = true;
			}
		}

		if(enableMeasurement)
		{
			distance = (groundTargetObject.transform.position - gameObject.transform.position).magnitude;
			drill.SetCurrentDistance(distance);
		}

		// This runs only while measuring, so a ball that has not yet reached the threshold speed
		// is not treated as stopped.
		if(GetComponent<Rigidbody>().velocity.magnitude < 0.277777f && enableMeasurement == true)
		{
			GetComponent<Rigidbody>().velocity = Vector3.zero;
			GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
			drill.AddDistance(distance);
			enableMeasurement = false;
			ballKicked = false;
			completed = true;

			// Balls left on the drill give another target; none left ends the drill.
			if(drill.numberOfBallsToUse > 0)
			{
				miniGamesMode.NextGroundTarget();
			}
			else
			{
				miniGamesMode.OnDrillCompleted();
			}
		}
	}

	public void SetMiniGameModeIf(Zalvitor.MiniGamesMode mgm)
	{
		miniGamesMode = mgm;
	}

	void Awake()
	{
	}
}
