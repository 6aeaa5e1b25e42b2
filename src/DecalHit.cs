using UnityEngine;

public class DecalHit : MonoBehaviour
{
	private MainLogic mainLogic;
	// Use this for initialization
	void Start ()
	{
		// Looks up the scene's "MainGameLogic" object by name; the object has to exist when Start
		// runs.
		mainLogic = GameObject.Find("MainGameLogic").GetComponent<MainLogic>();
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	void OnCollisionEnter(Collision collision)
	{
	}
}
