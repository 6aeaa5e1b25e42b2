using UnityEngine;

/// <summary>
/// Holds the level index for its GameObject, set from outside; it has no behaviour of its own.
/// </summary>
public class LevelDetails : MonoBehaviour
{
    public int Index { get; set; }

    // Use this for initialization
    void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}
}
