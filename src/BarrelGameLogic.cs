/*
 * Spawns a barrel at every object tagged BarrelSpot and keeps exactly one of them active as the
 * target at a time. RandomTarget arms the chosen barrel's collider, hole and target logic and
 * lights its glow. NotifyOnTargetHit counts a rep only for the active barrel, reports it to the
 * player's current exercise, turns its glow off and arms another barrel. The barrels list is
 * filled in the same loop as the spot array, so an index into one names the matching entry in the
 * other.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BarrelGameLogic : MonoBehaviour {

	private List<GameObject> barrels = new List<GameObject>();
	private GameObject[] headingBarrelTargets;
	/// <summary>
	/// Starts at -1 so that the first RandomTarget accepts any index.
	/// </summary>
	private int randomIndex = -1;
	private GameObject activeBarrel;

	private int reps;
	
	private MainLogic ml;
	
	// Use this for initialization
	void Start () {
		
		ml = GameObject.Find ("MainGameLogic").GetComponent<MainLogic> ();


		headingBarrelTargets = GameObject.FindGameObjectsWithTag ("BarrelSpot");
		int barrelIndex = 0;
		foreach (GameObject ht in headingBarrelTargets) {
			GameObject barrel = Instantiate(Resources.Load("Playground/Gadgets/Barrell_Open")) as GameObject;
			barrel.transform.FindChild("barrellcollider/Glow").GetComponent<GlowControl>().autoStartAnimation = false;
			barrel.transform.position = ht.transform.position;
			barrel.transform.rotation = ht.transform.rotation;
			barrel.GetComponent<HoleTargetLogic>().bgl = this;
			// The index suffix gives each barrel a distinct name, which RandomTarget logs when it
			// arms one.
			barrel.name += " " + barrelIndex;
			Zalvitor.Game.Instance.AddObjectToBeDestroyed(barrel);
			barrels.Add (barrel);
			barrelIndex++;
		}
		
		RandomTarget ();
	}
	
	// Update is called once per frame
	void Update () {
				
		
	}
	
	void RandomTarget() {
		int newIndex = UnityEngine.Random.Range (0, headingBarrelTargets.Length);
		// Re-rolls until the index differs from the previous target. With a single spot, a repeat
		// is allowed so the loop cannot spin forever.
		while (randomIndex == newIndex && headingBarrelTargets.Length > 1) {
			newIndex = UnityEngine.Random.Range (0, headingBarrelTargets.Length);
		}
		
		randomIndex = newIndex;
		activeBarrel = barrels[randomIndex];

		Debug.Log ("Starting barrel: " + activeBarrel.name);
		Transform t = activeBarrel.transform.FindChild ("barrellcollider");
		Debug.Log (t);
		t.gameObject.SetActive(true);
		Debug.Log ("collider active: " + t.gameObject.activeSelf);
		t.gameObject.GetComponent<HoleLogic>().enabled = true;
		t.gameObject.GetComponent<HoleLogic> ().destroyTrajectile = true;
		t.gameObject.GetComponent<HoleLogic> ().Restart();
		activeBarrel.GetComponent<HoleTargetLogic>().enabled = true;
		activeBarrel.GetComponent<HoleTargetLogic> ().Initialize ();

		ObjectData od = activeBarrel.GetComponent<ObjectData>();
		// An empty GlowObjects list falls back to the barrel itself. A shaderGlow is added and set
		// up only the first time, then reused on later turns.
		if (od.glow) {
			if (od.GlowObjects.Count == 0) {
				od.GlowObjects = new List<GameObject>(){ activeBarrel };
			}
			foreach (GameObject obj in od.GlowObjects) {
				if (obj != null) {
					shaderGlow sg = obj.GetComponent<shaderGlow>();
					if (sg == null) {
						sg = obj.AddComponent<shaderGlow>();
						Zalvitor.Util.SetupGlow(sg);
					}

					Zalvitor.Util.TurnGlowOn(sg);
				}
			}
		}
	}
	
	public void NotifyOnTargetHit(GameObject target) {
		Debug.Log ("BarrelGameLogic.NotifyOnTargetHit");

		// Hits on any barrel other than the active one are ignored and count no rep.
		if (target != activeBarrel)
			return;
		
		// reps is a running total across all barrels and is not reset here, so the third valid hit
		// reports 3.
		reps++;

		Zalvitor.Game.Instance.PlayerGameObject.GetComponent<Character>().CurrentExercise.NotifyRepExecuted(reps);

		ObjectData od = target.GetComponent<ObjectData>();
		if (od.glow) {
			Debug.Log("glow enabled: ");
			IEnumerable<GameObject> objects = od.GlowObjects;
			foreach (GameObject obj in objects) {
				if (obj != null) {
					shaderGlow shaderGlow = obj.GetComponent<shaderGlow>();
					if (shaderGlow != null) {
						Zalvitor.Util.TurnGlowOff(shaderGlow);
					}
				}
			}
		}
		
		
		RandomTarget();
	}
}
