/*
 * Runs a target-running game. Targets under the Targets child are shown one at a time, an
 * ArrowRenderer points from the previous target (or the player) to the current one, and the main
 * camera flies to a point aligned with the current target. Start hides every target, moves the
 * game to RunningGameSpot and calls StartGame. Each hit on the current target, reported through
 * NotifyOnTargetHit, counts a rep and schedules the next StartGame.
 */
using UnityEngine;

using Zalvitor;

[RequireComponent(typeof(ArrowRenderer))]
public class RunningGameLogic : MonoBehaviour
{
    public bool randomize = true;
    GameObject previousTarget;
    GameObject currentTarget;
    int currentTargetIndex = -1;

    GameObject targets;

    /// <summary>
    /// Created on demand as the camera fly destination and destroyed in OnDestroy.
    /// </summary>
    GameObject cameraFlyTempObject;
    int reps;

	void Start ()
    {
        targets = transform.Find("Targets").gameObject;
        for(int i = 0 ; i < targets.transform.childCount; i++)
        {
            targets.transform.GetChild(i).gameObject.SetActive(false);
        }

        GameObject gameSpotObject = GameObject.Find("RunningGameSpot");
        transform.position = gameSpotObject.transform.position;
        transform.rotation = gameSpotObject.transform.rotation;

        StartGame();
	}

    void OnDestroy()
    {
        if(cameraFlyTempObject != null)
            GameObject.Destroy(cameraFlyTempObject);
    }

	void Update ()
    {
	}

    void StartGame()
    {
        int nextTargetNum = 0;

        if (randomize)
        {
            // Draws again until the pick differs from both the current and the previous target, so
            // no target reappears within two steps.
            while (true)
            {
                nextTargetNum = Random.Range(0, targets.transform.childCount);
                GameObject nextTargetObject = targets.transform.GetChild(nextTargetNum).gameObject;
                if (nextTargetObject != currentTarget && nextTargetObject != previousTarget)
                {
                    break;
                }
            }
            Debug.Log("Random child: " + nextTargetNum);
        }
        else
        {
            // The sequential order wraps: with 4 targets, index 3 is followed by 0, and the first
            // call starts from -1 and picks 0.
            nextTargetNum = currentTargetIndex + 1;
            if (nextTargetNum >= targets.transform.childCount)
            {
                nextTargetNum = 0;
            }
        }

        previousTarget = currentTarget;
        currentTargetIndex = nextTargetNum;

        currentTarget = targets.transform.GetChild(nextTargetNum).gameObject;
        currentTarget.SetActive(true);

        ArrowRenderer ar = GetComponent<ArrowRenderer>();
        // On the first call there is no previous target, so the arrow starts at the player.
        ar.start = previousTarget != null ? previousTarget : Game.Instance.PlayerGameObject;
        ar.end = currentTarget;

        GameObject cameraFlyGameObject = GameObject.Find("CameraFly");
        CameraController cc = cameraFlyGameObject.GetComponent<CameraController>();

        GameObject main_cameraGameObject = GameObject.Find("Scene/Main Camera");
        
        if (cameraFlyTempObject == null)
        {
            cameraFlyTempObject = new GameObject();
        }

        Transform placementCameraDummyTransform = GameObject.Find("PlacementCameraDummy").transform;
        cameraFlyTempObject.transform.position = placementCameraDummyTransform.position;
        cameraFlyTempObject.transform.rotation = placementCameraDummyTransform.rotation;
        cameraFlyTempObject.transform.localScale = placementCameraDummyTransform.localScale;
        // Keeps the dummy's x, y and rotation but takes the current target's z, so the camera view
        // follows the target along z.
        cameraFlyTempObject.transform.position = new Vector3(cameraFlyTempObject.transform.position.x, cameraFlyTempObject.transform.position.y, currentTarget.transform.position.z);

        cc.Execute(main_cameraGameObject.GetComponent<Camera>(), main_cameraGameObject.GetComponent<Camera>().transform, cameraFlyTempObject.transform, 1.0f);
    }

    public void NotifyOnTargetHit(GameObject target)
    {
        Debug.Log("NotifyOnTargetHit: " + target.name);
        Debug.Log("NotifyOnTargetHit: " + currentTarget.name);

        // Hits on any target other than the current one are ignored.
        if (target == currentTarget)
        {
            reps++;
            Game.Instance.PlayerGameObject.GetComponent<Character>().CurrentExercise.NotifyRepExecuted(reps);
        
            ObjectData data = target.GetComponent<ObjectData>();
            target.SetActive(false);

            if(data != null)
            {
                Task task = Game.Instance.ProgressTracker.GetTask(data.Item.Name);
                if(task != null && task.Completed)
                {
                }
            }

            // The next target appears after 0.5 seconds through Invoke.
            Invoke("StartGame", 0.5f);
        }
    }
}
