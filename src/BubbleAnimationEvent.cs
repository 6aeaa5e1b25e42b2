using UnityEngine;

public class BubbleAnimationEvent : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
		
	/// <summary>
	/// Called by the bubble animation's events and handed on to the game's BalloonReminder.
	/// </summary>
	public void BubbleOutEvent() {
		Zalvitor.Game.Instance.BalloonReminder.BubbleOutEvent();
	}
	
	public void BubbleInEvent() {
		Zalvitor.Game.Instance.BalloonReminder.BubbleInEvent();
	}
}
