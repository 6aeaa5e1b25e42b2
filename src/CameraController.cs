using UnityEngine;

    /*
     * 
     * Camera controller that moves the provided camera from a source transform to a target transform over a period of time.    
     * 
     */
public class CameraController : MonoBehaviour
{

    Camera camera;
    Transform source;
    Transform target;

    float startTime;
    float journeyLength;

    public float speed = 1.0f;

    // Use this for initialization
    void Start()
    {
        // Stays idle until Execute enables it; a move that Execute asked for before Start goes on.
        if (camera == null)
        {
            this.enabled = false;    
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (this.enabled && camera != null)
        {
            // For example, a journey of 10 units at speed 2 reaches the target after 5 s. Lerp and
            // Slerp clamp the fraction, so overshoot stays at the target.
            float distCovered = (Time.time - startTime) * speed;
            float fractionOfJourney = distCovered / journeyLength;
            camera.transform.position = Vector3.Lerp(source.position, target.position, fractionOfJourney);        
            camera.transform.rotation = Quaternion.Slerp(source.rotation, target.rotation, fractionOfJourney);
            if (fractionOfJourney >= 1.0f)
            {
                this.enabled = false;
            }
        }
    }

    public void Execute(Camera camera, Transform source, Transform target, float speed)
    {
        this.speed = speed;
        journeyLength = Vector3.Distance(source.position, target.position);
        // Zero-distance journeys never start, which avoids dividing by zero; a rotation-only
        // change is therefore not applied.
        if (journeyLength > 0f)
        {
            this.camera = camera;
            this.source = source;
            this.target = target;
            this.startTime = Time.time;
            this.enabled = true;
        }
        else
        {
            this.enabled = false;
        }
    }

    /// <summary>
    /// Snaps to the target and stops, only while a move is running.
    /// </summary>
    public void FinishNow()
    {
        if (this.enabled && camera != null)
        {
            camera.transform.position = target.position;
            camera.transform.rotation = target.rotation;
            this.enabled = false;
        }
    }
}
