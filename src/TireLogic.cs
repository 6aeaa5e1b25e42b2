using UnityEngine;

/// <summary>
/// Pushes along world z, either once at start or every physics step.
/// </summary>
public class TireLogic : MonoBehaviour
{
	public bool oneShotForce = false;
	public float force = 25;

	// Use this for initialization
	void Start ()
	{
		if (oneShotForce)
		{
			GetComponent<Rigidbody>().AddForce(new Vector3(0,0,force));
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}

	void FixedUpdate()
	{
		if (oneShotForce == false)
		{
			GetComponent<Rigidbody>().AddForce(new Vector3(0,0,force));
		}
	}
}
