/*
 * Plays a hit sound when this object collides with an object that carries SoundDefs. The sound is
 * that object's hitSample, played through the game's shared SoundHandler, and only when the impact
 * is fast enough.
 */
using UnityEngine;
using Zalvitor;



public class CollisionHandler : MonoBehaviour {


	private SoundHandler soundHandler;
	
	private MainLogic mainLogic;

	void Start () {
		
		mainLogic = GameObject.Find("MainGameLogic").GetComponent<MainLogic>();
		
	}
	
	void Update () {

	}

	void OnCollisionEnter(Collision collision) {



		SoundDefs sd = collision.gameObject.GetComponent<SoundDefs> ();

		if (sd != null) {

			// Contacts with a relative speed of 0.3 or less stay silent.
			if(collision.relativeVelocity.magnitude > 0.3f) {
				Zalvitor.Game.Instance.SoundHandler.play(sd.hitSample);
			}
		}
	}
	
	
	
	void OnTriggerEnter(Collider other) {
	}


}
