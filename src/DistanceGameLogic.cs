/*
 * Measures how far a kicked ball ends up from the "Scene/GroundTargetShootingSpot" object and
 * reports it to the drill. Measuring starts once the ball moves faster than 1 km/h. While it runs,
 * the live distance is shown each frame. When the ball slows below that speed again, the distance
 * is banked and the mini-game mode is told to allow another shot or to finish.
 */
using UnityEngine;
using Zalvitor;

public class DistanceGameLogic : MonoBehaviour
{
	public bool ballKicked;
	public Drill drill;
	private bool groundHit;
	MiniGamesMode miniGamesMode;
	bool enableMeasurement;
	
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (!enableMeasurement)
		{
			// Dividing 1 km/h by 3.6 gives about 0.278 m/s, the unit of Rigidbody velocity.
			if (GetComponent<Rigidbody>().velocity.magnitude > 1.0f /* km/h */ / 3.6f)
			{
				enableMeasurement = true;
			}
		}
		if (enableMeasurement)
		{
			GameObject go = GameObject.Find("Scene/GroundTargetShootingSpot");
float distanceToGround = (go.transform.position - gameObject.transform.position).magnitude;
drill.SetCurrentDistance(distanceToGround);

			
			if (GetComponent<Rigidbody>().velocity.magnitude < 1.0f / 3.6f && enableMeasurement)
			{
				drill.AddDistance(distanceToGround);
				enableMeasurement = false;
				ballKicked = false;
				// An unlimited drill holds -1 here, so it never reaches zero and keeps allowing
				// shots; miniGamesMode must have been set through SetMiniGameModeIf first.
				if (drill.numberOfBallsToUse != 0)
				{
					miniGamesMode.AllowShooting();
				}
				else
				{
					miniGamesMode.OnDrillCompleted();
				}
			}
		}
	}

	public void SetMiniGameModeIf( MiniGamesMode mgm )
	{
		miniGamesMode = mgm;
	}
}
