/*
 * Exercise mode in which the player heads balls fired by a launcher. Activation spawns the
 * launcher, sends the player to a randomly chosen exercise spot, moves the camera and subscribes
 * to the task's Finished event. StartLogic and StopLogic switch the launcher, the head collision
 * handler and scoring on and off together. Deactivation unhooks the task, turns the shoot target's
 * Shake back on, stops the logic and destroys the launcher. Input turns each tap release into a
 * raycast that places the shoot target and passes the hit point to the character.
 */
using UnityEngine;

namespace Zalvitor {
public class BallLauncherExerciseMode : ExerciseModeBase
{
    GameObject ballLauncher;

    public BallLauncherExerciseMode () : base ()
    {

    }

    public override bool OnModeDeactivated ()
    {
        bool retVal = base.OnModeDeactivated ();

        // This removes the handler added on activation, so a task that finishes later no longer
        // stops this mode.
        if (this.currentTask != null)
        {
            this.currentTask.Finished -= CurrentTask_Finished;
        }

        //controls when the swiping is enabled, current state should be set disabled
        var shootTargetShake = GameMode.shootTarget.GetComponent<Shake> ();
        shootTargetShake.enabled = true;
        // StopLogic reads ballLauncher, so it has to run before the launcher is destroyed.
        StopLogic();
        Object.Destroy (ballLauncher);
        return retVal;
    }

    void StopLogic()
    {
        BallLauncherLogic ballLauncherLogic = ballLauncher.GetComponent<BallLauncherLogic> ();
        if (ballLauncherLogic != null)
        {
            ballLauncherLogic.enabled = false;
            ballLauncherLogic.Destroy ();
        }
        HeadCollisionHandler collisionHandler = Game.Instance.PlayerGameObject.GetComponent<Character>().GetHeadTransform().GetComponentInChildren<HeadCollisionHandler>();
        if( collisionHandler != null)
        {
            // This matches the += in StartLogic, so repeated start and stop cycles do not stack
            // handlers.
            collisionHandler.HeaderExecuted -= Header_Executed;
            collisionHandler.Disable();
        }
        SetScoring(false);
    }

    protected override void StartLogic ()
    {
        BallLauncherLogic ballLauncherLogic = ballLauncher.GetComponent<BallLauncherLogic> ();
        if (ballLauncherLogic != null)
        {
            ballLauncherLogic.enabled = true;
            ballLauncherLogic.Initialize();
        }
        HeadCollisionHandler collisionHandler = Game.Instance.PlayerGameObject.GetComponent<Character>().GetHeadTransform().GetComponentInChildren<HeadCollisionHandler>();
        if( collisionHandler != null)
        {
            collisionHandler.Enable();
            collisionHandler.HeaderExecuted += Header_Executed;
        }

        SetScoring(true);
    }

    public override void OnModeActivated ()
    {
        Debug.Log("BallLauncherExerciseMode.OnModeActivated");
        base.OnModeActivated ();        
        var spotForBallLauncher = GameObject.Find ("Scene/BallLauncherPosition").transform;
        this.ballLauncher = Object.Instantiate (Resources.Load ("Stadium/Gadgets/BallLauncher")) as GameObject;
        // place ball launcher and set initial position
        this.ballLauncher.transform.rotation = spotForBallLauncher.rotation;

        PlacementHelper.PlaceObjectOnPlane (ballLauncher, spotForBallLauncher.position);

        var exerciseSpots = GameObject.FindGameObjectsWithTag ("BallLauncherExerciseSpot");        

        // Select spot randomly
        var randomIndex = Random.Range(0, exerciseSpots.Length);

        this.currentExerciseObject.transform.position = exerciseSpots[randomIndex].transform.position; 
        var playerWaypoint = exerciseSpots[randomIndex].transform.FindChild ("PlayerOffset");

        // PlayerOffset is moved under the exercise object only for the ForceGoToTarget call, then
        // put back under its spot.
        playerWaypoint.parent = this.currentExerciseObject.transform;

        Game.Instance.PlayerGameObject.GetComponent<Character> ().ForceGoToTarget (currentExerciseObject);

        playerWaypoint.parent = exerciseSpots[randomIndex].transform;

        Debug.Log ("CurrentExerciseobject: " + this.CurrentExerciseObject.name);        
        // The camera always uses spot 0's transformation, whichever spot was picked.
        var cameraTransformation = exerciseSpots[0].transform.FindChild ("CameraTransformation");

        var camera = GameObject.Find ("CameraFly");
        CameraController cameraController = camera.GetComponent<CameraController> ();
        cameraController.Execute (GameMode.mainCamera, GameMode.mainCamera.transform, cameraTransformation, 1.0f);
        
        Debug.Log ("Setting current task active:" + this.TaskName);
        this.currentTask = Game.Instance.ProgressTracker.GetTask (this.TaskName);
        if (this.currentTask != null)
        {
            this.currentTask.Finished += CurrentTask_Finished;
        }
        else
        {
            Debug.Log ("No such task available: " + this.TaskName);
        }
    }

    void CurrentTask_Finished (object sender, System.EventArgs e)
    {
        this.Stop ();
    }

    public override void OnTrainingCancel()
    {
        Debug.Log("BallLauncherExerciseMode.OnTrainingCancel");
        this.character.Idle();        
        base.OnTrainingCancel();         
        this.mainLogic.EnablePlacementMode();       
    }
        
    public override void OnHeaderEnded()
    {
        FadeoutShootTarget();
    }

    void Header_Executed (object sender, System.EventArgs e)
    {
        FadeoutShootTarget();
    }
    public override void ProcessInput(float time, Vector3 position, bool buttonPressed )
    {
        // A press only marks the touch as active. The raycast happens on the matching release.
        if( !this.touchActive && buttonPressed )
        {
            this.touchActive = true;
        }
        else if( this.touchActive && !buttonPressed )
        {       
            this.touchActive = false;
            Ray ray = GameMode.mainCamera.ScreenPointToRay (position);
            RaycastHit hit;



            var closestDistance = System.Single.PositiveInfinity;
            var closestLocalHitPoint = Vector3.zero;
            var viewportHitPoint = Vector3.zero;
            // The ray is unlimited in length and uses the layer mask from IgnoreLayersInSwipe. A
            // miss leaves the shoot target and character untouched.
            if( Physics.Raycast(ray, out hit, System.Single.PositiveInfinity, this.IgnoreLayersInSwipe()))            
            {
                Debug.Log(hit.collider.gameObject.name);
                var hitPoint = ray.GetPoint (hit.distance);
                // Viewport coordinates run from 0 to 1 across the screen, and Shake.ForceTarget
                // receives them in that form.
                viewportHitPoint = GameMode.mainCamera.WorldToViewportPoint (hitPoint);            
                GameMode.shootTarget.SetActive (true);

                GameMode.shootTarget.GetComponent<Shake>().ForceTarget(viewportHitPoint);
                //controls when the swiping is enabled, current state should be set disabled
                var shootTargetShake = GameMode.shootTarget.GetComponent<Shake> ();
                // Shake stays off while the target is pinned and is turned back on in
                // OnModeDeactivated.
                shootTargetShake.enabled = false;

                // Fade-in is triggered only from the fade-out or Init state, so a target that is
                // already showing does not restart its animation.
                if (GameMode.shootTarget.GetComponent<Animator> ().GetCurrentAnimatorStateInfo (0).IsName ("ShootTargetFadeOut") || 
                    GameMode.shootTarget.GetComponent<Animator> ().GetCurrentAnimatorStateInfo (0).IsName ("Init"))
                {
                    GameMode.shootTarget.GetComponent<Animator> ().SetTrigger (Animator.StringToHash ("ShootTargetFadeIn"));
                }

                character.OnTap(hitPoint);
            }

        }
    }
}
}
