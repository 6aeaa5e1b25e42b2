using UnityEngine;

/// <summary>
/// Links a kick button to the spot object it stands for.
/// </summary>
public class ShootingSpot : MonoBehaviour {
	public GameObject shootingSpot;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
