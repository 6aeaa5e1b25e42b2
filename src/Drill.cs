/*
 * Keeps a drill's score, ball budget and completion state, and writes them to the scoreboard and
 * time labels of a drill UI. SetDrillUI must run before any scoring call, because Reset and the
 * label updates read the UI objects it stores. Ball events count down the budget, while kick-ups,
 * points or distances add to totalScore. Completion disables the component and calls
 * MainLogic.OnDrillCompleted, either when the budget hits zero (keepie-uppie at once, point game
 * after two seconds) or when scoreToAchieve is reached.
 */
using Zalvitor;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plain record pairing a drill's type and ball quantity with a score and whether a lower score is
/// the goal.
/// </summary>
public class DrillResult
{
	public Drill.Type type;
	public Drill.BallQuantity ballQuantity;
	public float score;
	public bool minScoreIsTarget;
}

public class Drill : MonoBehaviour
{
	public enum Type
	{
		ENone,
		EKeepieUppie,
		EPointGame,
		EDistanceGame,
		ETargetGame,
		EPenaltyKick,
		EFreeKick
	}

	public Type type;

	public enum BallQuantity
	{
		E5Balls,
		E10Balls,
		E25Balls,
		EUnlimited
	}

	public BallQuantity ballQuantity;
	public GameObject[] shootingSpots;
	public string prefab;
	public bool minScoreIsTarget;
	public float totalScore;
	private float currentScore;
	public bool shooting;
	public int numberOfBallsToUse;
 	/// <summary>
 	/// Any value of zero or less turns off completion by score in AddScore.
 	/// </summary>
 	public int scoreToAchieve = -1;
	public bool Completed;

	private GameObject drillUI;
	private Text scoreLabel;
	private Text quantityLabel;
	private MainLogic ml;

	private GameObject[] pointGameCameras;
	
	private bool firstTime = true;
	

	/// <summary>
	/// Types not listed, such as ENone or the kick types, fall through to "Points".
	/// </summary>
	public static string GetUnitAsString(Type type)
	{
		switch (type)
		{
			case Type.EKeepieUppie:
				return "Kickups";
			case Type.EDistanceGame:
				return "Meters";
			case Type.EPointGame:
				return "Points";
			case Type.ETargetGame:
				return "Meters";
		}

		return "Points";
	}
	
	public string GetQuantityAsString()
	{
		switch (type)
		{
			case Type.EKeepieUppie:
				return "SCORE";
			case Type.EDistanceGame:
				return "DISTANCE";
			case Type.EPointGame:
				return "SCORE";
			case Type.ETargetGame:
				return "DISTANCE";
		}

		return "SCORE";
	}

	public Transform GetCameraTransform()
	{
		if (type == Type.EKeepieUppie)
		{
			return GameObject.Find("KeepieUppieCamera").transform;
		}

		return null;
	}

	// Use this for initialization
	void Start ()
	{
		// Gathers every object tagged PointGameCamera that is present when the component starts.
		pointGameCameras = GameObject.FindGameObjectsWithTag("PointGameCamera");
	}

	public void SetDrillUI(GameObject drillUI, MainLogic ml)
	{
		this.ml = ml;
		this.drillUI = drillUI;
		Reset();
	}

	/// <summary>
	/// Requires drillUI to be set. It rebinds both labels, clears the total and completion flag,
	/// and refills the ball budget from ballQuantity.
	/// </summary>
	public void Reset()
	{
		GameObject scoreboardGo = drillUI.transform.FindChild("Scoreboard/Score").gameObject;
		scoreLabel = scoreboardGo.GetComponent<Text>();
		scoreLabel.text = "0";
		
		totalScore = 0;
		Completed = false;

		ResetBallQuantity();
		
		GameObject timeboardGo = drillUI.transform.FindChild("Timeboard/Time").gameObject;
		quantityLabel = timeboardGo.GetComponent<Text>();
		quantityLabel.text = numberOfBallsToUse.ToString();

		firstTime = true;
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	public void Stop()
	{
		enabled = false;
	}

	/// <summary>
	/// A budget of -1 means unlimited balls, so landings don't count down.
	/// </summary>
	public void OnBallOnGround()
	{
		if (numberOfBallsToUse == -1)
		{
			return;
		}

		UpdateNumberOfBalls();
	}

	/// <summary>
	/// Maps the quantity setting to a count: 5, 10 or 25, and -1 for unlimited.
	/// </summary>
	private void ResetBallQuantity()
	{
		switch (ballQuantity)
		{
			case BallQuantity.E5Balls:
				numberOfBallsToUse = 5;
				break;
			
			case BallQuantity.E10Balls:
				numberOfBallsToUse = 10;
				break;
			
			case BallQuantity.E25Balls:
				numberOfBallsToUse = 25;
				break;
			
			case BallQuantity.EUnlimited:
				numberOfBallsToUse = -1;
				break;
		}
	}

	public void OnBallKickUp()
	{
		if(firstTime == true)
		{
			firstTime = false;
		}
		
		if (Completed == false)
		{
			AddScore(1);
		}
	}
	
	/// <summary>
	/// Like OnBallOnGround, a kick counts against the budget unless it is unlimited.
	/// </summary>
	public void OnBallKicked()
	{
		if(firstTime == true)
		{
			firstTime = false;
		}
		
		if (numberOfBallsToUse == -1)
		{
			return;
		}

		UpdateNumberOfBalls();
	}

	/// <summary>
	/// Example: with E5Balls the fifth counted ball takes 5 down to 0. A keepie-uppie drill
	/// completes at once, a point game completes after DelayedCompletion, and other types only
	/// update the label.
	/// </summary>
	private void UpdateNumberOfBalls()
	{
		if (Completed)
		{
			return;
		}

		numberOfBallsToUse--;
		quantityLabel.text = numberOfBallsToUse.ToString();

		if (numberOfBallsToUse == 0)
		{
			if (type == Type.EKeepieUppie)
			{
				Completed = true;
				enabled = false;
				ml.OnDrillCompleted();
			}
			else if (type == Type.EPointGame)
			{
				// The delay gives the last ball time to score, since AddScore still counts points
				// until Completed is set.
				StartCoroutine(DelayedCompletion());
			}
		}
	}

	public IEnumerator DelayedCompletion()
	{
		yield return new WaitForSeconds(2.0f);
		
		Completed = true;
		enabled = false;
		
		ml.OnDrillCompleted();
	}

	public void SetCurrentDistance(float distance)
	{
		currentScore = distance;
		UpdateCurrentAndTotalScoreUI();
	}

	private void UpdateCurrentAndTotalScoreUI()
	{
		// Shows the live distance and the banked total with two decimals, for example
		// "3.50/12.25".
		scoreLabel.text = currentScore.ToString("F2") + "/" + totalScore.ToString("F2");
	}

	public void AddDistance(float distance)
	{
		Debug.Log("AddDistance: " + distance);
		totalScore += distance;
		Debug.Log("Current total score: " + totalScore);
		
		UpdateCurrentAndTotalScoreUI();
	}
	
	public void AddScore(int score)
	{
		if (Completed)
		{
			return;
		}

		totalScore += score;
		Debug.Log("Drill.totalScore: " + totalScore);
		scoreLabel.text = totalScore.ToString();

		// Example: with scoreToAchieve 10, the tenth point makes totalScore 10, which completes
		// the drill.
		if (scoreToAchieve > 0 && totalScore >= scoreToAchieve)
		{
			Completed = true;
			enabled = false;

			ml.OnDrillCompleted();
		}
	}
}
