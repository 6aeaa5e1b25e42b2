/*
 * Runs a ball launcher on a one-second countdown. One tick before firing, it spawns the player's
 * selected ball at the launch point and works out the aim. At zero it pushes the ball toward a
 * spot just above and in front of the player's head, plays a sound and restarts the countdown.
 * Update holds the waiting ball at the launch point until it is fired. Initialize has to run
 * before the first tick because it looks up the launch point, and Destroy cancels the countdown
 * and removes every launched ball.
 */
using UnityEngine;
using System.Collections.Generic;

public class BallLauncherLogic : MonoBehaviour
{
    public int LAUNCH_DELAY = 3;

    private Vector3 launchVector = new Vector3(0, 0, 0);
    private Vector3 hitOffset = new Vector3(0, 0.1f, 0);
    int duration;
    GameObject launchObject;
    GameObject itemLaunchPosition;
    GameObject ballLaunchAttachment;
    public float offsetYForHeading = 0.3f;
    /// <summary>
    /// locates the position where it is going to be headed based on the position of the player
    /// </summary>
    public float offsetFwdForHeading = 0.4f;
    bool increaseAngleY = true;
    bool increaseAngleX = true;
    public float speed = 10;
    float angleY;
    public float ANGLE_Y_LIMIT = 50;
    float angleX;
    public float ANGLE_X_LIMIT = 50;
    public float LAUNCH_VELOCITY = 12;
    public bool chip;

    List<GameObject> launchObjects = new List<GameObject> ();
    public int MaxLaunchedObjects = 10;
    bool initializedOnce;
    Quaternion originalBallLaunchAttachmentRotation;
    bool updateLaunchPad = false;
    void Start()
    {

    }

    public void Initialize ()
    {
        // The first countdown is 4. Its ticks at about 0, 1, 2 and 3 s bring duration to 3, 2, 1
        // and 0, so the ball appears on the third tick and fires on the fourth. Later rounds use
        // LAUNCH_DELAY.
        StartLaunchTimer (4);
        // The child lookups run only once, so calling Initialize again just restarts the timer.
        if( !initializedOnce )
        {
            ballLaunchAttachment = this.transform.FindChild ("ball_launcher/Rotator").gameObject;
            itemLaunchPosition = this.transform.FindChild ("ball_launcher/Rotator/BallLauncherAttachment/ItemLaunchPosition").gameObject;
            originalBallLaunchAttachmentRotation = ballLaunchAttachment.transform.localRotation;
            initializedOnce = true;
        }
    }

    void AddLaunchObject (GameObject obj)
    {
        // When ten balls are held, the six oldest are destroyed and removed before the new one is
        // added, so the list never holds more than ten.
        if (launchObjects.Count == 10)
        {
            for (int i = 0; i < 6; ++i)
            {
                Destroy (launchObjects [i]);
            }
            launchObjects.RemoveRange (0, 6);

        }

        launchObjects.Add (obj);
    }

    void StartLaunchTimer(int initDelay = 0)
    {
        if (initDelay == 0)
        {
            duration = LAUNCH_DELAY;
        }
        else
        {
            duration = initDelay;
        }
        // The first tick fires almost at once and later ones once a second, each lowering duration
        // by one.
        InvokeRepeating("LaunchTimer", 0.001f, 1.0f);
    }

    void LaunchTimer()
    {
        
        duration--;
        if (duration == 0)
        {
            CancelInvoke("LaunchTimer");
            Launch();
        }
        else if( duration == 1 )
        {
            CreateLaunchObject();
            launchVector = CalculateLaunchVector();
        }
    }

    void CreateLaunchObject()
    {
        launchObject = Instantiate(Resources.Load(Zalvitor.Game.Instance.Player.SelectedTrajectile.Prefab)) as GameObject;
        launchObject.transform.position = itemLaunchPosition.transform.position;
        launchObject.GetComponent<SpinHandler>().enabled = false;
        launchObject.GetComponent<Rigidbody>().velocity = Vector3.zero;
        launchObject.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
        AddLaunchObject(launchObject);
    }

    void Launch()
    {
        // A ball is made here when none was prepared, for example when a LAUNCH_DELAY of 1 goes
        // straight to zero. launchVector then keeps its last computed value.
        if( launchObject == null ) 
        {
            CreateLaunchObject();
        }

        launchObject.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;
        // Dividing by 0.02 and multiplying by mass gives a force whose impulse over 0.02 s equals
        // mass × launchVector. The force is applied slightly above the ball's centre, by
        // hitOffset.
        launchObject.GetComponent<Rigidbody>().AddForceAtPosition(launchVector/0.02f * launchObject.GetComponent<Rigidbody>().mass, launchObject.transform.position + hitOffset);
        Zalvitor.Game.Instance.SoundHandler.play("BallLauncher", 1.0f);
        updateLaunchPad = false;
        // Clearing launchObject stops Update from pinning the fired ball to the launcher.
        launchObject = null;

        StartLaunchTimer();
    }

    Vector3 CalculateLaunchVector()
    {
        var head = Zalvitor.Game.Instance.PlayerGameObject.GetComponent<Character>().GetHeadTransform().FindChild("DummyHead");
        var playerForward = Zalvitor.Game.Instance.PlayerGameObject.transform.forward.normalized;
        var targetPos = head.position + new Vector3( 0, offsetYForHeading, 0) + playerForward * offsetFwdForHeading;
        
        // Get start position
        var start = launchObject.transform;

        // Get distance vector
        var distance = targetPos - start.position;
    
        // Peak adjustment based on distance
        var peakHeight = 4 + distance.magnitude / 10;

        // And midpoint of vector
        var midPoint = start.position + distance * 0.5f;
        midPoint.y = targetPos.y + peakHeight;

        float directDistance = distance.magnitude;

        float launchVelocty = 0f;
        float launchAngle = 0f;
        float launchTime = 0f;

        float gravity = 9.82f;
        float peakAboveTarget = midPoint.y - start.position.y;

        // The ref outputs launchVelocty and launchAngle shape the vector below, and launchTime is
        // not read afterwards.
        Zalvitor.GameMode.IterateParameters(distance.y, directDistance, gravity, peakAboveTarget,
            ref launchVelocty, ref launchAngle, ref launchTime);

        // Flatten Z axle
        distance.y = Mathf.Tan(launchAngle) * directDistance;
        distance.Normalize();

        // Set distance
        distance *= launchVelocty;

        return distance;
    }

    /// <summary>
    /// The inner Destroy(t) call takes an argument, so it binds to UnityEngine.Object.Destroy and
    /// not to this method.
    /// </summary>
    public void Destroy () 
    {
        Debug.Log("BallLauncherLogic.Destroy");
        this.CancelInvoke ("LaunchTimer");
        this.updateLaunchPad = false;
        for (int i = 0; i < launchObjects.Count; ++i)
        {
            var t = launchObjects [i];
            Destroy (t);
        }
        launchObjects.Clear ();
    }
    void Update()
    {
        if (launchObject != null)
        {
            //this could be done only when needed
            launchObject.transform.position = itemLaunchPosition.transform.position;
            launchObject.transform.rotation = itemLaunchPosition.transform.rotation;           
        }
    }
}
