using UnityEngine;

/// <summary>
/// Names of samples played through SoundHandler.
/// </summary>
public class SoundDefs : MonoBehaviour {
	public string hitSample;
	public string splitSample;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
