/*
 * Drives a mower between the child objects of Scene/LawnMoverWaypoints. It first turns in place
 * toward a randomly chosen waypoint, then drives at it until it touches that waypoint's collider,
 * then picks a different one. Enable sets up the waypoints and the first target, and Disable stops
 * it.
 */
using UnityEngine;
using Zalvitor;
using System.Collections.Generic;

public class LawnMoverLogic : MonoBehaviour
{
    public float moveSpeed = 2.0f;
    /// <summary>
    /// Degrees turned per Update call while rotating, passed to RotateTowards as is rather than
    /// scaled by Time.deltaTime.
    /// </summary>
    private float rotationSpeed = 2.0f;

    enum State
    {
        EStopped,
        EMoving,
        ERotating
    };
    
    State state;
    Quaternion originalRotation;

    Vector3 targetDirection;
    GameObject currentTarget;

    List<GameObject> waypoints = new List<GameObject>();
    /// <summary>
    /// -1 means no target yet, so the first RandomTarget draw always differs from it and its loop
    /// ends after one pass.
    /// </summary>
    int targetWaypoint = -1;

    void Start()
    {
        originalRotation = transform.rotation;
    }

    void Initialize()
    {
        // Waypoints are collected only on the first Enable; later calls reuse the list and only
        // switch the colliders back on.
        if (waypoints.Count == 0)
        {
            GameObject waypointsParent = GameObject.Find("Scene/LawnMoverWaypoints");
            if (waypointsParent != null)
            {
                for (int i = 0; i < waypointsParent.transform.childCount; i++)
                {
                    GameObject child = waypointsParent.transform.GetChild(i).gameObject;
                    waypoints.Add(child);
                }
            }
        }

        //========================
        // Enable all waypoints
        //========================
        for (int i = 0; i < waypoints.Count; i++)
        {
            // The colliders must be on for OnTriggerEnter to fire when the mower reaches a
            // waypoint.
            waypoints[i].GetComponent<BoxCollider>().enabled = true;
        }

        RandomTarget();
    }

    void RandomTarget()
    {
        // Set rotation target to random position
        int currentTargetWaypt = targetWaypoint;
        while (currentTargetWaypt == targetWaypoint) // Randomize until it's a different waypoint than what we have
        {
            targetWaypoint = UnityEngine.Random.Range(0, waypoints.Count);
        }

        currentTarget = waypoints[targetWaypoint];

        CalculateTargetRotation();
    }

    void CalculateTargetRotation()
    {
        targetDirection = currentTarget.transform.position - this.transform.position;
        // Zeroing y keeps the turn around the vertical axis, so LookRotation later gives a level
        // heading.
        targetDirection.y = 0;
        targetDirection.Normalize();

        // Start rotating
        Game.Instance.SoundHandler.play("RobotMotor1", 1.0f, false, false);

        // Integer Range excludes the upper bound, so beepRand is 0 to 4 and the beep plays one
        // time in five.
        int beepRand = Random.Range(0, 5);
        if (beepRand == 2)
        {
            Game.Instance.SoundHandler.play("RoboticBeep", 1.0f, false, true);
        }
        
        state = State.ERotating;
    }

    // Update is called once per frame
    void Update()
    {
        switch (state)
        {
            case State.EMoving:
                {
                    // The heading is recomputed every frame toward the target's full position,
                    // height included, moving moveSpeed units per second.
                    Vector3 direction = (currentTarget.transform.position - this.transform.position).normalized;

                    transform.position += direction * Time.deltaTime * moveSpeed;
                    break;
                }

            case State.ERotating:
                {
                    Quaternion targetRotation = Quaternion.LookRotation(targetDirection);
                    transform.rotation = Quaternion.RotateTowards(this.transform.rotation, targetRotation, rotationSpeed);

                    // Rotate until we get to the target rotation
                    if (Vector3.Angle(transform.forward, targetDirection) < 1.0f)
                    {
                        Game.Instance.SoundHandler.play("RobotMotor2", 1.0f, false, true);

                        state = State.EMoving;
                    }
                    break;
                }
        }
    }

    public void Enable()
    {
        // Initialize runs before enabling so the first Update already has a target and the
        // ERotating state.
        Initialize();
        this.enabled = true;
    }

    public void Disable()
    {
        state = State.EStopped;
        this.enabled = false;

        for (int i = 0; i < waypoints.Count; i++)
        {
            waypoints[i].GetComponent<BoxCollider>().enabled = false;
        }
    }

    void OnTriggerEnter(Collider other)
    {
        // Only the current target counts; passing through other waypoints on the way changes
        // nothing.
        if (other.gameObject == currentTarget)
        {
            RandomTarget();
        }
    }
}
