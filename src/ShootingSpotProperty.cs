using UnityEngine;

/// <summary>
/// Spot settings; numberOfShotsLeft starts at -1.
/// </summary>
public class ShootingSpotProperty : MonoBehaviour {
	public string trajectilePrefab;
	public int numberOfShotsLeft = -1;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
