using UnityEngine;
using Vectrosity;

/// <summary>
/// This script is used to animate a finger during the tutorial and tasks.
/// </summary>

public class Finger : MonoBehaviour {

    public GameObject Path; //the gameobject that will provide a path for the finger to follow
    public float Duration = 2.5f; //the duration of the animation in seconds
    private float elapsed = 0.0f;
	// Use this for initialization
	void Start () {
 
    }
	
	// Update is called once per frame
	void Update () {
        ArrowRenderer arrow = Path.GetComponent<ArrowRenderer>();
        elapsed += Time.deltaTime;
        // Progress from 0 to 1 along the arrow. Once elapsed passes Duration it wraps to 0 and the
        // motion loops.
        float delta = Mathf.Clamp(elapsed / Duration, 0, 1);
        if(elapsed > Duration)
        {
            elapsed = 0;
        }
        Camera cam = Camera.main;
        // Viewport coordinates run from 0 to 1, and both anchors are set to that point to place
        // the finger there.
        Vector3 screenpos = cam.WorldToViewportPoint(arrow.GetWorldPoint(delta));
        gameObject.GetComponent<RectTransform>().anchorMin = screenpos;
        gameObject.GetComponent<RectTransform>().anchorMax = screenpos;
    }
}
