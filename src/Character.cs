/*
 * Moves a Unity character through a state machine kept in ActiveState. Input methods set a ground
 * destination, and Update steers the body there each frame. On arrival it turns to face the target
 * object and hands control to shooting, exercise or idle through ExecuteActionOnTargetObject.
 * enterState and leaveState apply Animator triggers and floats, while animation-event callbacks
 * such as OnKickBallEvent, OnBagPickupEvent and OnGetUp advance the machine when clips reach key
 * frames. LateUpdate layers procedural bone offsets and a head look-at over the animated pose, and
 * InvokeRepeating timers count seconds for idle variety, lying down and celebration fallbacks.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Zalvitor;

public class Character : MonoBehaviour {
    private bool delayedCelebration = false;
    /// <summary>
    /// Cleared on entering ERotateTowardsTarget and set by Update once the body is within 10
    /// degrees of the target. Both this flag and IsFacingTarget must hold before the target action
    /// runs.
    /// </summary>
    private bool rotateReallyReached = false;

    /// <summary>
    /// Raised from enterState on entering EGadgetExercise or EBallLauncherExercise, after that
    /// state has set up its exercise.
    /// </summary>
    public event EventHandler ExerciseLocationReached;
    /// <summary>
    /// Raised when EWalk is left with rotateTowardsTarget false, and on every exit from
    /// ERotateTowardsTarget, so an arrival that includes a turn raises it once, after the turn.
    /// </summary>
    public event EventHandler WalkCompleted;

    /// <summary>
    /// LateUpdate copies these three targets into the bone controls every frame. LeanBack and
    /// SpineRotation drive both spine bones, and ArmSpacing drives both upper arms.
    /// </summary>
    public float LeanBackTarget = 0.0f;
    public float ArmSpacingTarget = 0.0f;
    public float SpineRotationTarget = 0f;
    /// <summary>
    /// Built in Start on spine bones 1 and 2 and the two upper arms. The right arm gets
    /// -Vector3.up, so one ArmSpacingTarget moves the two arms about opposite axes.
    /// </summary>
    private ProceduralBoneControl SpineControl1;
    private ProceduralBoneControl SpineControl2;
    private ProceduralBoneControl ArmControl1;
    private ProceduralBoneControl ArmControl2;

    /// <summary>
    /// Holds a swipe that arrives before the character has entered EShooting. PrepareForShoot
    /// replays it when that state begins.
    /// </summary>
    class DelayedSwipeInfo {
        public Vector3 shootDirection;
        public Vector3 spinShootDirection;
        public float spinForce;
    };

    enum IdleAnimationType {
        ELongIdle,
        EShortIdle,
        ECameraBackIdle
    };

    /// <summary>
    /// Number of one-second DurationTimer ticks before long idle animations are mixed into the
    /// random idle pick.
    /// </summary>
    private const int MAX_NORMAL_IDLE_DURATION = 30;
    public const float ENERGY_LOW_THRESHOLD = 25f;

    private float spinForce = 0f;
    /// <summary>
    /// UpdateIdle starts picking random idles only once normalIdleCounter exceeds this value. After
    /// a reset to -1, the first call brings the counter to 0 and the sixth call after that makes
    /// the first pick.
    /// </summary>
    private int normalIdleRepeatCount = 5;
    /// <summary>
    /// The three source lists are filled in Start. idleAnimations is rebuilt from them on every
    /// pick, so its order matches the index test in UpdateIdle: short entries first, then long,
    /// then camera-dependent.
    /// </summary>
    private List<string> longIdleAnimations = new List<string>();
    private List<string> shortIdleAnimations = new List<string>();
    private List<string> IdleAnimationsOnlyInShooting = new List<string>();
    private List<string> idleAnimations = new List<string>();

    /// <summary>
    /// When set, LateUpdate turns the head toward this object while it lies within 90 degrees of
    /// the body's forward direction.
    /// </summary>
    public GameObject LookAtObject;
    public bool LookAtEnabled = false;
    /// <summary>
    /// Set during the gear-up animation and during random idle clips. UpdateIdle clears it once the
    /// animator is heading into "Idle Normal".
    /// </summary>
    private bool ForceLookAtDisabled = false;
    /// <summary>
    /// Blend weight for the head look-at. It rises toward 1 at 0.5 per second while looking is
    /// valid and falls at the same rate otherwise, so a full fade in or out takes about two
    /// seconds.
    /// </summary>
    private float LookAtTime = 0.0f;
    
    /// <summary>
    /// Assigned in Awake only when the ingame controller loads from Resources. Most methods below
    /// use this field, although a few look the Animator up again.
    /// </summary>
    private Animator animator;

    private GameObject targetObject;
    private Quaternion lookRotation;
    private Vector3 direction;
    /// <summary>
    /// Marker created in Awake. GoToTarget(Vector3) shows it at the destination, and it is hidden
    /// on entering EIdle and when the final turn completes.
    /// </summary>
    private GameObject walkTarget;
    private MainLogic ml;
    private ObjectData targetObjectData;
    /// <summary>
    /// The single destination shared by EWalk and ERun. It changes only when a requested point lies
    /// inside one of the placement box colliders.
    /// </summary>
    private Vector3 currentTarget = Vector3.zero;
    /// <summary>
    /// moveSpeed is the value written to the "Velocity" parameter while walking. rotationSpeed
    /// scales the per-frame Slerp toward the heading.
    /// </summary>
    private float moveSpeed = 0.1f;
    private float rotationSpeed = 4f;
    
    public enum State
    {
        EIdle,
        EClap,
        ESad,
        EWalk,
        ERun,
        EBallLauncherExercise,
        EShooting,
        EShoot,
        EKeepieUppie,
        ERotateTowardsTarget,
        EExercise,
        ECelebration,
        EDisappointed,
        EExerciseStopping,
        EGadgetExercise,
        EExercisePlayback,
        ERunningExercisePlayback,
        EEnergyOut
    };

    /// <summary>
    /// Some methods assign this field directly instead of calling enterState, and those changes
    /// skip every enter and exit side effect below.
    /// </summary>
    public State ActiveState = State.EIdle;

    /// <summary>
    /// ActiveState is updated before leaveState runs so that leaveState can see the new state. The
    /// ERotateTowardsTarget exit uses that to avoid cancelling a turn clip when moving into
    /// celebration or disappointment.
    /// </summary>
    void enterState(State state)
    {
        State oldState = ActiveState;
        ActiveState = state;
        leaveState(oldState);
        
        if (ActiveState == State.EIdle)
        {
            // StartIdleTimer resets the idle counters and runs UpdateIdle once, which restarts the
            // one-second DurationTimer.
            StartIdleTimer();
            walkTarget.SetActive( false );
        }
        else if (ActiveState == State.EWalk)
        {
            animator.SetTrigger (Animator.StringToHash ("Cancel"));
        }
        else if (ActiveState == State.EShooting)
        {
            // PrepareForShoot registers the shooting spot with MainLogic and fires any buffered
            // swipe at once, which moves the character straight into EShoot.
            PrepareForShoot();
        }
        else if (ActiveState == State.EShoot)
        {
          
        }
        else if (ActiveState == State.EGadgetExercise) {
            // The listeners are raised once the exercise has started, as they subscribe to it.
            // targetObject must have an ExerciseData component, and only EGeneric starts an
            // exercise here.
            ExerciseData ed = targetObject.GetComponent<ExerciseData>(); 
            // For any exercise type other than EGeneric, CurrentExercise keeps whatever value it
            // held before.
            if (ed.exerciseType == ExerciseData.ExerciseType.EGeneric) {
                CurrentExercise = new ExerciseGeneric();
                CurrentExercise.StartExercise(animator, targetObject);
            }

            if (ExerciseLocationReached != null) {
                ExerciseLocationReached(this, EventArgs.Empty);
            }
        }
        else if( ActiveState == State.EBallLauncherExercise ) {
            // Ball-launcher targets always get a fresh ExerciseBallLauncher, whatever ExerciseData
            // they carry.
            CurrentExercise = new ExerciseBallLauncher();
            CurrentExercise.StartExercise( animator, targetObject );

            if (ExerciseLocationReached != null)
            {
                ExerciseLocationReached(this, EventArgs.Empty);
            }
        }
        else if (ActiveState == State.ERun)
        {
            animator.SetTrigger (Animator.StringToHash ("Cancel"));
            // Running starts at full blend 1.0. Update then writes 0.5 while far from the target
            // and 0 on arrival, and leaveState resets it to 0.
            int velocityHash = Animator.StringToHash ("RunVelocity");
            animator.SetFloat(velocityHash, 1.0f);
        }
        else if (ActiveState == State.EClap)
        {
            int hash = Animator.StringToHash("Clap");
            animator.SetTrigger (hash);
        }
        else if (ActiveState == State.ESad)
        {
            int hash = Animator.StringToHash("Sad");
            animator.SetTrigger (hash);
        }
        else if (ActiveState == State.ERotateTowardsTarget) {
            // Cleared so that Update must snap the rotation again before this turn can count as
            // finished.
            rotateReallyReached = false;

            // The turn side follows the sign of the dot product with the character's right vector.
            // A target straight to the right gives 1 and plays TurnRight, and a target to the left
            // gives a negative value and plays TurnLeft. No turn clip plays when IsFacingTarget
            // already holds.
            Vector3 dirToTarget = (targetObject.transform.position - transform.position).normalized;
            Vector3 dir = transform.right;

            if( ! IsFacingTarget() ) {
                // Clears any pending Idle trigger before the turn trigger is set.
                animator.ResetTrigger(Animator.StringToHash("Idle"));

                if (Vector3.Dot(dirToTarget, dir) > 0.0f) {
                     int hash = Animator.StringToHash ("TurnRight");
                     animator.SetTrigger (hash);
                }
                else {
                    int hash = Animator.StringToHash ("TurnLeft");
                    animator.SetTrigger (hash);
                }
            }
        }
        else if (ActiveState == State.ECelebration) {
            int hash = Animator.StringToHash("Celebrate");
            animator.SetTrigger(hash);
        }
        else if (ActiveState == State.EDisappointed) {
            int hash = Animator.StringToHash("BeDisappointed");
            animator.SetTrigger(hash);
        }
        else if (ActiveState == State.EEnergyOut) {
            // Out of energy: the reminder is forced on, the EnergyOut clip plays, and a 10-second
            // lying timer starts. If the state is still EEnergyOut when that timer runs out, it
            // calls GetUp.
            Zalvitor.Game.Instance.BalloonReminder.ForceEnergyReminder( true );

            int energyOutHash = Animator.StringToHash("EnergyOut");
            animator.SetTrigger ( energyOutHash );

            StartLayingTimer();
        }
    }

    void leaveState(State oldState)
    {
        // Idle is the only state with timers that need stopping on exit.
        if (oldState == State.EIdle) {
            StopIdleTimer();
        }
        else if (oldState == State.EWalk) {
            // When the walk continues into a turn, rotateTowardsTarget is true and the event waits
            // for the turn's exit. Cancel and Idle clear the flag first, so an interrupted walk
            // still raises it.
            if (!rotateTowardsTarget && WalkCompleted != null) {
                WalkCompleted(this, EventArgs.Empty);
            }
        } 
        else if (oldState == State.ERun) {
            int velocityHash = Animator.StringToHash ("RunVelocity");
            animator.SetFloat(velocityHash, 0.0f);
        }
        else if (oldState == State.ERotateTowardsTarget) {
            // A turn clip still playing on layer 0 is cut with Cancel. The exception is the move
            // into celebration or disappointment, whose own triggers take over.
            if( animator.GetCurrentAnimatorStateInfo(0).IsName("TurnLeft") || 
                        animator.GetCurrentAnimatorStateInfo(0).IsName("TurnRight")) {

                if( ActiveState != State.ECelebration && ActiveState != State.EDisappointed) {
                    int hash = Animator.StringToHash ("Cancel");
                    animator.SetTrigger (hash);
                }
                
            }			  

            if( WalkCompleted != null ) {
                WalkCompleted(this, EventArgs.Empty);
            }
        }
    }

    void StartKeepieUppie()
    {
        // Direct assignment, so no enter or exit effects run and the idle timer is left as it was.
        ActiveState = State.EKeepieUppie;
    }

    // Use this for initialization
    void Start () {
        SpineControl1 = new ProceduralBoneControl(GetSpineTransform(1), Vector3.forward, Vector3.right);
        SpineControl2 = new ProceduralBoneControl(GetSpineTransform(2), Vector3.forward, Vector3.right);

        ArmControl1 = new ProceduralBoneControl(GetLeftArmTransform(), Vector3.up);
        ArmControl2 = new ProceduralBoneControl(GetRightArmTransform(), -Vector3.up);

        longIdleAnimations.Add("StretchExercise1");
        longIdleAnimations.Add("StretchExercise2");
        longIdleAnimations.Add("SquatExercise");
        longIdleAnimations.Add("JumpingJackExercise");
        longIdleAnimations.Add("Bored");

        shortIdleAnimations.Add("WipeSweat");
        shortIdleAnimations.Add("KickGround");

        IdleAnimationsOnlyInShooting.Add("LookBehind");
    }

    void Awake()
    {
        // The Animator in the child hierarchy is looked up and given this controller only when the
        // resource loads.
        RuntimeAnimatorController controller = Resources.Load("CharacterAnimationController_Ingame") as RuntimeAnimatorController;
        if (controller != null)
        {
            animator = GetComponentInChildren<Animator>();
            animator.runtimeAnimatorController = controller;
        }

        // Requires a scene object named "MainGameLogic" that carries a MainLogic component.
        ml = GameObject.Find("MainGameLogic").GetComponent<MainLogic>();
		
		// The destination marker survives scene loads and stays hidden until the first walk.
		walkTarget = Instantiate(Resources.Load("WalkTarget")) as GameObject;
		DontDestroyOnLoad(walkTarget);
		walkTarget.SetActive(false);
    }

    /// <summary>
    /// The Cancel trigger fires even when the target is rejected. A point is accepted only inside a
    /// child BoxCollider of "PlacementCollider", and running starts only from EIdle or EExercise.
    /// From any other state only currentTarget changes. Overlapping boxes repeat the assignment,
    /// but the state changes once, because it is ERun by the second match.
    /// </summary>
    public void RunToTarget(Vector3 target)
    {
		animator.SetTrigger (Animator.StringToHash ("Cancel"));

        GameObject placementCollider = GameObject.Find("PlacementCollider");
        BoxCollider[] colliders = placementCollider.GetComponentsInChildren<BoxCollider>();

        foreach(BoxCollider collider in colliders)
        {
            if(collider.bounds.Contains(target))
            {
                currentTarget = target;
                if (ActiveState == State.EIdle || ActiveState == State.EExercise)
                {
                    enterState(State.ERun);
                }
            }
        }
    }

    /// <summary>
    /// Teleports instead of walking. The character is placed on the ground under the target's
    /// PlayerOffset child, faces the target horizontally and runs the target action at once.
    /// Without a PlayerOffset child only targetObject and targetObjectData change.
    /// </summary>
    public void ForceGoToTarget(GameObject target)
    {
        targetObject = target;

        targetObjectData = targetObject.GetComponentInChildren<ObjectData>();
        Transform playerOffset = target.transform.FindChild("PlayerOffset");
        if (playerOffset != null)
        {
            Vector3 offsetPosition = new Vector3(playerOffset.transform.position.x, 0f, playerOffset.transform.position.z);
            transform.position = offsetPosition;
            
            // The y component is zeroed before normalizing so the resulting rotation stays
            // upright.
            direction = targetObject.transform.position - transform.position;
            direction.y = 0f;
            direction.Normalize();
            lookRotation = Quaternion.LookRotation(direction);
            transform.rotation = lookRotation;

            ExecuteActionOnTargetObject();
        }
    }

    /// <summary>
    /// The destination is the PlayerOffset child flattened to y = 0. The rotateTowardsTarget
    /// argument is stored only when that child exists. Otherwise the walk heads for the object's
    /// own position and the flag keeps its previous value.
    /// </summary>
    public void GoToTarget(GameObject target, bool run = false, bool rotateTowardsTarget = true)
    {
        targetObject = target;

        targetObjectData = targetObject.GetComponentInChildren<ObjectData>();

        Vector3 position;
        Transform playerOffset = target.transform.FindChild("PlayerOffset");
        if (playerOffset != null)
        {
            position = new Vector3(playerOffset.transform.position.x, 0f, playerOffset.transform.position.z);
            this.rotateTowardsTarget = rotateTowardsTarget;
        }
        else
        {
            position = target.transform.position;
        }

        if (run)
        {
            RunToTarget(position);
        }
        else
        {
            GoToTarget(position);
        }
    }

    /// <summary>
    /// Uses the same placement check as RunToTarget but starts walking only from EIdle. The marker
    /// is shown and moved in every case, so after a rejected point it marks the previous
    /// destination. Its own height is kept.
    /// </summary>
    public void GoToTarget(Vector3 target)
    {
        GameObject placementCollider = GameObject.Find("PlacementCollider");
        BoxCollider[] colliders = placementCollider.GetComponentsInChildren<BoxCollider>();

        foreach (BoxCollider collider in colliders)
        {
            if (collider.bounds.Contains(target))
            {
                currentTarget = target;
                if (ActiveState == State.EIdle)
                {
                    enterState(State.EWalk);
                }
            }
        }

        walkTarget.SetActive(true);
        walkTarget.transform.position = new Vector3(currentTarget.x, walkTarget.transform.position.y, currentTarget.z);
    }

    /// <summary>
    /// Needs the bag fields found by GoToScene. It carries the bag from the top ActionOffset to the
    /// bottom one, with both points flattened to ground level.
    /// </summary>
    public void GoToRest()
    {
        targetObject = bag;
        Transform bagOffsetTop = bagPosition.transform.FindChild("ActionOffset");
        Transform bagOffsetBottom = bagPositionOut.transform.FindChild("ActionOffset");

        Vector3 posBagOffsetTop = new Vector3(bagOffsetTop.position.x, 0.0f, bagOffsetTop.position.z);
        Vector3 posBagOffsetBottom = new Vector3(bagOffsetBottom.position.x, 0.0f, bagOffsetBottom.position.z);
        CarryBagFromTo(posBagOffsetTop, posBagOffsetBottom);
    }

    public void ForcePosition(Vector3 position)
    {
        transform.position = position;
    }

    /// <summary>
    /// Looks up the bag anchors under "Scene" and creates the bag from Resources if none exists,
    /// placing it at BagPosition. It then stands the character on BagPositionOut's ActionOffset
    /// with that offset's rotation before idling.
    /// </summary>
    public void GoToScene()
    {
        bagPositionOut = GameObject.Find("Scene/BagPositionOut");
        bagPosition = GameObject.Find("Scene/BagPosition");
        bag = GameObject.Find("Scene/Bag");
        if (bag == null)
        {
            bag = GameObject.Instantiate(Resources.Load("Bag")) as GameObject;
            bag.transform.parent = GameObject.Find("Scene").transform;
            bag.name = "Bag";
            bag.transform.position = bagPosition.transform.position;
        }

        Transform bagOffsetBottom = bagPositionOut.transform.FindChild("ActionOffset");
        transform.position = bagOffsetBottom.position;
        transform.rotation = bagOffsetBottom.rotation;

        enterState(State.EIdle);
        Idle();
    }

    public void Cancel()
    {
        // With the flag cleared, Idle's exit from EWalk raises WalkCompleted.
        rotateTowardsTarget = false;

        Stop();
        Idle();
    }
    
    /// <summary>
    /// Fires the exercise-specific start trigger named in ExerciseData, then PerformExercise. The
    /// state is assigned directly, so leaveState does not run for the previous state.
    /// </summary>
    public void StartExercisePlayback(ExerciseData ed) {
        int hash = Animator.StringToHash(ed.exerciseStartTrigger);
        animator.SetTrigger(hash);

        int hash2 = Animator.StringToHash("PerformExercise");
        animator.SetTrigger(hash2);

        ActiveState = State.EExercisePlayback;
    }

    /// <summary>
    /// Idle runs first and enters EIdle, which starts the idle timer. Root motion is then turned
    /// off so the run cycle plays in place at blend 0.3. The state is assigned directly afterwards,
    /// so the idle timer is not stopped.
    /// </summary>
    public void StartRunningExercisePlayback() {
        Idle();

        Animator animator = GetComponentInChildren<Animator>();
        int velocityHash = Animator.StringToHash("RunVelocity");
        float velocity = 0.3f;
        animator.applyRootMotion = false;
        animator.SetFloat(velocityHash, velocity);

        ActiveState = State.ERunningExercisePlayback;
    }

    /// <summary>
    /// Undoes the in-place run by zeroing RunVelocity and restoring root motion. ActiveState is
    /// left unchanged.
    /// </summary>
    public void StopRunningExercisePlayback() {
        Animator animator = GetComponentInChildren<Animator>();
        int velocityHash = Animator.StringToHash ("RunVelocity");
        float velocity = 0.0f;
        animator.SetFloat(velocityHash, velocity);
        animator.applyRootMotion = true;
    }

    public void StopExercisePlayback(){
        int hash = Animator.StringToHash("EndExercise");
        animator.SetTrigger(hash);
    }

    /// <summary>
    /// Clears a pending EndExercise trigger so that it cannot fire later.
    /// </summary>
    public void ResetEndExercise() {
        int hash = Animator.StringToHash("EndExercise");
        animator.ResetTrigger(hash);
    }

    /// <summary>
    /// Animation event at the pickup frame. Setting the integer to -1 ends the pickup request that
    /// PickupBag started with 0. The bag is then hung from the right hand and, if a carry is
    /// pending, the walk to its destination begins.
    /// </summary>
    public void OnBagPickupEvent() {
        int pickupBagHash = Animator.StringToHash ("TrigPickupBagAnimation");
        animator.SetInteger (pickupBagHash, -1);

        pickupBagHash = Animator.StringToHash ("WalkWithBag");
        animator.SetBool (pickupBagHash, true);
        getBag = false;

        
        Transform bip = transform.FindChild( "Bip001" );
        Transform pelvis = bip.FindChild( "Bip001 Pelvis" );
        Transform spine = pelvis.FindChild( "Bip001 Spine" );
        Transform spine1 = spine.FindChild( "Bip001 Spine1" );
        Transform spine2 = spine1.FindChild( "Bip001 Spine2" );

        Transform neck = spine2.FindChild( "Bip001 Neck" );
        Transform ClavicleR = neck.FindChild( "Bip001 R Clavicle" );
        Transform UpperArmR = ClavicleR.FindChild( "Bip001 R UpperArm" );
        Transform ForeArmR = UpperArmR.FindChild( "Bip001 R Forearm" );
        Transform R_Hand = ForeArmR.FindChild( "Bip001 R Hand" );
        Transform R_Weapon = R_Hand.FindChild( "Dummy" );

        // The bag is unparented so that the hinge, not the transform hierarchy, holds it at the
        // hand. Its mesh collider is disabled and its motion zeroed.
        bag.transform.position = R_Hand.position;
        bag.transform.parent = null;
        bag.transform.FindChild("GameObject").GetComponent<MeshCollider>().enabled = false;
        bag.GetComponent<Rigidbody>().velocity = Vector3.zero;
        bag.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;

        HingeJoint bagHinge = bag.GetComponent<HingeJoint>();
        // A fresh hinge is added whenever the bag has none; OnBagDropEvent destroys it. Spring 2
        // with damper 0.5 lets the bag swing about its local x axis from the hand dummy's
        // Rigidbody.
        if (bagHinge == null) {
            bagHinge = bag.AddComponent<HingeJoint>();
            bagHinge.axis = new Vector3(1,0,0);
            bagHinge.autoConfigureConnectedAnchor = true;
            bagHinge.useSpring = true;
            JointSpring spring = bagHinge.spring;
            spring.spring = 2.0f;
            spring.damper = 0.5f;
            bagHinge.spring = spring;
            bagHinge.connectedBody = R_Weapon.GetComponent<Rigidbody>();
        }

        if(carryBag)
        {
            // GoToTarget(Vector3) starts walking only from EIdle, so this carry walk depends on
            // the state at pickup time.
            GoToTarget(carryTarget);
        }
    }

    public void PickupBag()
    {
        // 0 requests the clip, and the matching animation event resets the integer to -1.
        int pickupBagHash = Animator.StringToHash ("TrigPickupBagAnimation");
        animator.SetInteger (pickupBagHash, 0);
    }

    public void DropBag()
    {
        int pickupBagHash = Animator.StringToHash ("TrigDropBagAnimation");
        animator.SetInteger (pickupBagHash, 0);
    }

    /// <summary>
    /// Animation event at the drop frame. It clears the carry flags and target, restores the bag's
    /// collider, removes the hinge and stands the bag upright on the y = 0 ground plane.
    /// </summary>
    public void OnBagDropEvent() {
        int dropBagHash = Animator.StringToHash("TrigDropBagAnimation");
        animator.SetInteger (dropBagHash, -1);

        dropBagHash = Animator.StringToHash("WalkWithBag");
        animator.SetBool (dropBagHash, false);
        carryBag = false;
        getBag = false;
        targetObject = null;
                
        bag.transform.FindChild("GameObject").GetComponent<MeshCollider>().enabled = true;
        Destroy(bag.GetComponent<HingeJoint>());
        bag.transform.rotation = Quaternion.identity;
        // The ray points straight down from the bag, so the hit distance equals the bag's height
        // above y = 0. A bag already below the plane gets no hit and stays where it is.
        Ray ray = new Ray(bag.transform.position, -Vector3.up);
        float distance;

        Plane groundPlane = new Plane(Vector3.up, Vector3.zero);
        if (groundPlane.Raycast(ray, out distance))
        {
            Vector3 point = ray.GetPoint(distance);
            Collider c = bag.GetComponentInChildren<Collider>();

            if (c != null)
            {
                // The bag is lifted by half its collider height so it rests on the plane. For
                // example, a bag at y = 1.2 with extents.y = 0.15 ends at y = 0.15.
                Vector3 nudgeHeigt = new Vector3(0.0f, c.bounds.extents.y, 0.0f);
                bag.transform.position = point + nudgeHeigt;
                bag.GetComponent<Rigidbody>().velocity = Vector3.zero;
                bag.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
            }
        }
    }

    /// <summary>
    /// Starts a carry by walking to the pickup point. carryTarget is read later, in
    /// OnBagPickupEvent.
    /// </summary>
    public void CarryBagFromTo(Vector3 src, Vector3 target)
    {
        getBag = true;
        carryBag = true;

        GoToTarget(src);
        carryTarget = target;
    }

    void Stop()
    {
        // Zeroes only the walk "Velocity" parameter; RunVelocity is left unchanged.
        Animator animator = GetComponentInChildren<Animator>();
        int velocityHash = Animator.StringToHash ("Velocity");
        float velocity = 0.0f;
        animator.SetFloat(velocityHash, velocity);
    }

    void PrepareForShoot()
    {
        // The shooting spot is the current targetObject, so it must be set before EShooting is
        // entered.
        ml.SetCurrentShootingSpot(targetObject);

        if(delayedSwipeInfo != null)
            Shoot(delayedSwipeInfo.shootDirection, delayedSwipeInfo.spinShootDirection, delayedSwipeInfo.spinForce);
    }

    #region Interface Interaction
    /// <summary>
    /// Returns false only for a clicked object that has no walkable ObjectData. A walkable object
    /// starts a walk to it. An empty click while idle in "Idle Normal" or "Dodging Back" first
    /// tests a poke against the character's own collider within 100 units, and any other empty
    /// click walks to the XZ point.
    /// </summary>
    public bool OnClick(GameObject gameObject, Ray ray, Vector3 position, Vector3 positionOnXZPlane)
    {
        if (gameObject != null)
        {
            ObjectData od = gameObject.GetComponentInChildren<ObjectData>();
            if (od != null && od.walkTarget)
            {
                GoToTarget(gameObject);
                return true;
            }
        }
        else
        {
            if (ActiveState == State.EIdle)
            {
                 if ( IsInState("Idle Normal") ||  IsInState("Dodging Back"))
                {
                    RaycastHit hitInfo;
                    if (GetComponent<Collider>().Raycast(ray, out hitInfo, 100.0f))
                    {
                        OnPokeCharacter();
                        return true;
                    }
                }
            }

            GoToTarget(positionOnXZPlane);
            return true;
        }
        
        return false;
    }

    public void ExecuteAnimation(string animation)
    {
        int hash = Animator.StringToHash(animation);
        animator.SetTrigger(hash);
    }

    /// <summary>
    /// Chooses a reaction from the flattened camera direction compared with the facing. The camera
    /// more than about 41 degrees in front (dot &gt; 0.75), or a "Dodging Back" clip, gives
    /// StumbleBack. The camera more than about 41 degrees behind gives StumbleForward, and a camera
    /// to the side gives Reacting. For example, a camera 30 degrees off forward gives dot 0.87 and
    /// StumbleBack.
    /// </summary>
    void OnPokeCharacter()
    {
        Vector3 dir = Camera.main.transform.position - transform.position;
        dir.y = 0.0f;
        dir.Normalize();
        float dirDot = Vector3.Dot(dir, transform.forward);

        if ((dirDot > 0.75f) || IsInState("Dodging Back"))
        {
            GetComponent<Animator>().SetTrigger("StumbleBack");
        }
        else if(dirDot < -0.75)
        {
            GetComponent<Animator>().SetTrigger("StumbleForward");
        }
        else
        {
            GetComponent<Animator>().SetTrigger("Reacting");
        }
    }

    /// <summary>
    /// Outside EShooting only the first swipe is buffered, and later swipes are dropped until
    /// PrepareForShoot replays the stored one.
    /// </summary>
    public void ShootToDirection(Vector3 directionToShoot, Vector3 spinDirectionToShoot, float spinForce)
    {
        if (ActiveState == State.EShooting)
        {
            Shoot( directionToShoot, spinDirectionToShoot, spinForce );
        }
        else
        {
            if (delayedSwipeInfo == null) {
                delayedSwipeInfo = new DelayedSwipeInfo();
                delayedSwipeInfo.shootDirection = directionToShoot;
                delayedSwipeInfo.spinShootDirection = spinDirectionToShoot;
                delayedSwipeInfo.spinForce = spinForce;
            }
        }
    }
    #endregion

    /// <summary>
    /// Taps and stop requests are forwarded to the running exercise, if any. RequestExerciseStop
    /// expects CurrentExercise to be set.
    /// </summary>
    public void OnTap(Vector3 position) {
        if (CurrentExercise != null) {
            CurrentExercise.OnTap(position);
        }
    }

    public void StopExercise() {
        if (CurrentExercise != null) {
            CurrentExercise.StopExercise();
        }
    }

    public void RequestExerciseStop() {
        CurrentExercise.RequestStop();
    }

    /// <summary>
    /// Runs after the animation update each frame, so the procedural offsets below are applied on
    /// top of the animated pose.
    /// </summary>
    void LateUpdate() {
	    SpineControl1.Target = LeanBackTarget;
        SpineControl1.SecondaryTarget = SpineRotationTarget;

	    SpineControl2.Target = LeanBackTarget;
        SpineControl2.SecondaryTarget = SpineRotationTarget;

	    ArmControl1.Target = ArmSpacingTarget;
	    ArmControl2.Target = ArmSpacingTarget;

	    SpineControl1.Update();
	    SpineControl2.Update();
	    ArmControl1.Update();
	    ArmControl2.Update();
	    
	    //Handle look at updates
	    if (LookAtObject != null)
	    {
		    // The 90-degree limit is measured between the body's forward vector and the direction
		    // from the character root to the object, not from the head.
		    Transform trans = transform;
		    Transform looker = GetHeadTransform();
		    Transform lookee = LookAtObject.transform;
		
		    Vector3 dirToLookee = lookee.position - trans.position;
		    Vector3 lookerDir = trans.forward;
		
		    float maxLookAtDegrees = 90.0f;
            float followSpeed = 0.5f;
		    float angle = Vector3.Angle(dirToLookee, lookerDir);
		
		    bool valid = angle < maxLookAtDegrees;
		    if (LookAtEnabled == false)
                valid = false;

            if (ForceLookAtDisabled)
                valid = false;

		    // LookAtTime is clamped at 1 on the way up. On the way down it may step slightly below
		    // 0, after which it stops changing until looking is valid again. With deltaTime 0.02
		    // each frame moves it by 0.01, so a full fade takes 100 frames.
		    if (valid || LookAtTime > 0.0f)
		    {
			    if (valid)
				    LookAtTime = Mathf.Min(1.0f, LookAtTime + (Time.deltaTime * followSpeed));
			    else
				    LookAtTime = LookAtTime - (Time.deltaTime * followSpeed);
		    }

		    if (LookAtTime > 0.0f)
		    {

			    // The look rotation uses the character's right vector as its up vector and is then
			    // turned 90 degrees about local x to line up with the head bone.
			    Vector3 worldUp = -trans.right;
			    Quaternion newRotation = Quaternion.LookRotation(LookAtObject.transform.position - looker.position, -worldUp);
			    newRotation *= Quaternion.AngleAxis(90.0f, Vector3.right);
			
			    // The weight grows as the angle shrinks. At 45 degrees with LookAtTime 0.5 it
			    // equals (90 / 45) × 0.5 = 1.0, and at 60 degrees with the same time it is 0.75.
			    // Slerp clamps the eased value to the 0..1 range.
			    float lookAtWeight = (maxLookAtDegrees / angle) * LookAtTime;
			    looker.rotation = Quaternion.Slerp(looker.rotation, newRotation, Util.easeInOutCubic(lookAtWeight));
		    }
	    }
    }

    public void OnTurnEnded()
    {
    }

    void Update () {

        switch (ActiveState)
        {
            case State.EIdle:
                break;
            case State.EWalk:

                // Walking steers toward currentTarget on the flat plane and writes moveSpeed to
                // "Velocity" while more than 0.25 units remain. For example, 3 units away gives
                // Velocity 0.1, and 0.2 units away counts as arrival.
                direction = currentTarget - transform.position;
                direction.y = 0.0f;

                direction.Normalize();
                
                Vector3 realVelocity = Vector3.zero;
                if (direction != Vector3.zero)
                {
                    lookRotation = Quaternion.LookRotation(direction);
                    transform.rotation = Quaternion.Slerp(transform.rotation, lookRotation, Time.deltaTime * rotationSpeed);
                    realVelocity = currentTarget - transform.position;
                }
                
                realVelocity.y = 0.0f;
                if (realVelocity.magnitude > 0.25f)
                {
                    realVelocity = realVelocity.normalized * moveSpeed;
                    Animator animator = GetComponentInChildren<Animator>();
                    int velocityHash = Animator.StringToHash ("Velocity");
                    float velocity = realVelocity.magnitude;
                    animator.SetFloat(velocityHash, velocity);
                }
                else
                {
                    Animator animator = GetComponentInChildren<Animator>();
                    int velocityHash = Animator.StringToHash("Velocity");
                    animator.SetFloat(velocityHash, 0.0f);

                    // On arrival, a pending turn snaps the position exactly onto the target and
                    // enters the rotate state. Otherwise the target action runs directly, and it
                    // falls back to EIdle when no target data is set.
                    if ( rotateTowardsTarget ) {
                        transform.position = currentTarget;
                        enterState(State.ERotateTowardsTarget);
                    } else {
                        ExecuteActionOnTargetObject();
                    }
                }
                break;
            case State.ERun:

                direction = currentTarget - transform.position;
                direction.y = 0.0f;
                direction.Normalize();

                 realVelocity = Vector3.zero;
                if (direction != Vector3.zero)
                {
                    lookRotation = Quaternion.LookRotation(direction);
                    transform.rotation = Quaternion.Slerp(transform.rotation, lookRotation, Time.deltaTime * rotationSpeed);
                    realVelocity = currentTarget - transform.position;
                }
                
                realVelocity.y = 0.0f;
                // Running uses a wider arrival radius of 0.89 units and writes a fixed 0.5 to
                // "RunVelocity" until then.
                if (realVelocity.magnitude > 0.89f)
                {
                    realVelocity = realVelocity.normalized * 0.5f;
                    Animator animator = GetComponentInChildren<Animator>();
                    int velocityHash = Animator.StringToHash ("RunVelocity");
                    float velocity = realVelocity.magnitude;
                    animator.SetFloat(velocityHash, velocity);
                }
                else
                {
                    Animator animator = GetComponentInChildren<Animator>();
                    int velocityHash = Animator.StringToHash("RunVelocity");
                    animator.SetFloat(velocityHash, 0.0f);

            
                    if ( rotateTowardsTarget ) {
                        transform.position = currentTarget;
                        enterState(State.ERotateTowardsTarget);
                    } else {
                        ExecuteActionOnTargetObject();
                    }
                }
                break;
            case State.ERotateTowardsTarget:
                // Finishing needs both the 0.96 facing test and the 10-degree snap below. The
                // facing test measures along PlayerOffset-to-object, while the turn aims from the
                // character to the object, and the two agree once the character stands on the
                // offset.
                if (IsFacingTarget() && rotateReallyReached) {
                    ExecuteActionOnTargetObject();
                    rotateTowardsTarget = false;

                    walkTarget.SetActive(false);
                }
                else {
                    direction = targetObject.transform.position - transform.position;
                    direction.y = 0.0f;

                    direction.Normalize();
                    
                    realVelocity = Vector3.zero;

                    if (direction != Vector3.zero)
                    {
                        lookRotation = Quaternion.LookRotation(direction);
                        // The turn uses 40 percent of the walking rotation speed. When it comes
                        // within 10 degrees, the rotation is snapped exactly and the turn counts
                        // as reached.
                        transform.rotation = Quaternion.Slerp(transform.rotation, lookRotation, Time.deltaTime * rotationSpeed * 0.4f);

                        float angle = Quaternion.Angle(transform.rotation, lookRotation);

                        if (angle < 10.0f) {
                            transform.rotation = lookRotation;

                            rotateReallyReached = true;
                        }
                    }
                }
                
                break;
        case State.EExercise:
        case State.EGadgetExercise:
            // Both exercise states drive the current exercise object each frame.
            if (CurrentExercise != null) {
                CurrentExercise.Update();
            }
            
            break;

        }            
    }

    void GetUp() {
        Debug.Log("character.Getup");

        int hash = Animator.StringToHash ("GetUp");

        // Resetting before setting makes sure the trigger is freshly armed.
        animator.ResetTrigger(hash);
        animator.SetTrigger(hash);
    }

    #region animation Event Callbacks
    /// <summary>
    /// Animation event at the end of the get-up clip. It assigns EIdle directly, so no idle timer
    /// is started.
    /// </summary>
    public void OnGetUp() {
        Debug.Log("character.ongetup");
        Zalvitor.Game.Instance.BalloonReminder.ForceEnergyReminder(false);
        ActiveState = State.EIdle;
    }
    #endregion

    /// <summary>
    /// Needs a "PlayerOffset" child on the target. A dot product above 0.96 means within about 16
    /// degrees of the offset-to-object direction.
    /// </summary>
    bool IsFacingTarget() {
        Transform playerOffset = targetObject.transform.FindChild("PlayerOffset");

        Vector3 shootDir = (targetObject.transform.position - playerOffset.transform.position).normalized;
        return (Vector3.Dot(shootDir, transform.forward) > 0.96f );
    }

    /// <summary>
    /// Target data is read again from targetObject when one is set. Any target type not listed
    /// below leaves the state unchanged, and no data at all means idle.
    /// </summary>
    public void ExecuteActionOnTargetObject()
    {
        if(targetObject!= null) {
            targetObjectData = targetObject.GetComponentInChildren<ObjectData>();
        }
        if (targetObjectData != null)
        {
            int cancelAnimationHash = Animator.StringToHash("Cancel");
            animator.ResetTrigger(cancelAnimationHash);
            animator.SetTrigger(cancelAnimationHash);
            if (targetObjectData.type == ObjectData.ObjectType.ETrajectile)
            {
                enterState(State.EShooting);
            }
            else if (targetObjectData.type == ObjectData.ObjectType.EExerciseGadget) {
                enterState(State.EGadgetExercise);
            }
            else if (targetObjectData.type == ObjectData.ObjectType.EBallLauncherExercise) {
                enterState(State.EBallLauncherExercise);
            }

        }
        else
        {
            enterState(State.EIdle);
        }

    }

    public void StartExercise(GameObject exerciseObject)
    {
        targetObject = exerciseObject;

        // The state is assigned directly, before the exercise starts. An exercise type not listed
        // leaves CurrentExercise at its previous value.
        ActiveState = State.EExercise;
        ExerciseData ed = targetObject.GetComponent<ExerciseData>();

        if (ed.exerciseType == ExerciseData.ExerciseType.EGeneric)
        {
            CurrentExercise = new ExerciseGeneric();
            CurrentExercise.StartExercise( animator, targetObject );
        }
        else if (ed.exerciseType == ExerciseData.ExerciseType.ERunning)
        {
            CurrentExercise = new ExerciseRunning();
            CurrentExercise.StartExercise( animator, targetObject );
        }
        else if (ed.exerciseType == ExerciseData.ExerciseType.EKeepieUppie)
        {
            CurrentExercise = new KeepieUppie();
            CurrentExercise.StartExercise( animator, targetObject );
        }
    }

    /// <summary>
    /// Only keepie-uppie drills start an exercise. For other drill types the state still becomes
    /// EExercise.
    /// </summary>
    public void StartDrill(GameObject drillObject) {
        targetObject = drillObject;

        ActiveState = State.EExercise;
        Drill d = targetObject.GetComponent<Drill>();

        if (d.type == Drill.Type.EKeepieUppie)
        {
            CurrentExercise = new KeepieUppie();
            CurrentExercise.StartExercise(animator, targetObject);
        }
    }


    /// <summary>
    /// Assigned by the start methods and cleared in OnExerciseCompleted. Update drives it while the
    /// state is EExercise or EGadgetExercise.
    /// </summary>
    public ExerciseBase CurrentExercise { get; private set; }

    public void OnExerciseStartAnimationEnded()
    {
        if (CurrentExercise != null) {
            CurrentExercise.OnStartAnimationEnded();
        }
    }

    /// <summary>
    /// Destroys the exercise's target object itself before returning to idle.
    /// </summary>
    public void OnExerciseCompleted()
    {
        if (targetObject != null)
        {
            Destroy(targetObject);
            targetObject = null;
        }

        CurrentExercise = null;
        targetObjectData = null;

        enterState(State.EIdle);
    }

    int duration = 5;

    /// <summary>
    /// Counts down from 5 at one-second steps, with the first tick 1 ms after starting. Unless
    /// CancelAnimationBackupTimer stops it first, the fifth tick at about 4 seconds reports the
    /// celebration or disappointment end to MainLogic.
    /// </summary>
    void AnimationBackupTimer()
    {
        duration--;

        if (duration == 0)
        {
            CancelInvoke("AnimationBackupTimer");
            duration = 5;

            if (celebrate)
            {
                ml.OnCelebrationEnded();
            }
            else
            {
                ml.OnBeDisappointedEnded();
            }
        }
    }

    public void CancelAnimationBackupTimer()
    {
        CancelInvoke("AnimationBackupTimer");
    }

    /// <summary>
    /// Selects which MainLogic end callback the backup timer calls.
    /// </summary>
    bool celebrate;
    public void StartCelebrateBackupTimer()
    {
        celebrate = true;
        duration = 5;
        InvokeRepeating("AnimationBackupTimer", 0.001f, 1.0f);
    }

    public void StartDisappointedBackupTimer()
    {
        celebrate = false;
        duration = 5;
        InvokeRepeating("AnimationBackupTimer", 0.001f, 1.0f);
    }

    public void Celebrate()
    {
        // The backup timer starts before the state change. Stop zeroes walking velocity so the
        // clip plays in place.
        StartCelebrateBackupTimer();

        Stop();
        enterState(State.ECelebration);
    }

    public void BeDisappointed()
    {
        StartDisappointedBackupTimer();

        Stop();
        enterState(State.EDisappointed);
    }

    public void Clap() {
        enterState(State.EClap);
    }

    public void Sad() {
        enterState(State.ESad);
    }

    /// <summary>
    /// idleDuration counts DurationTimer ticks. allowLongIdleAnimations opens the long idle list
    /// once that count reaches MAX_NORMAL_IDLE_DURATION.
    /// </summary>
    int idleDuration = 0;
    bool allowLongIdleAnimations = false;

    void DurationTimer()
    {
        // The first tick comes 1 ms after the start, so the 30th tick and the switch to long idles
        // happen at about 29 seconds. The permission then stays on until StopIdleTimer.
        ++idleDuration;
        if (idleDuration == MAX_NORMAL_IDLE_DURATION)
        {
            idleDuration = 0;
            allowLongIdleAnimations = true;

            CancelInvoke("DurationTimer");

        }
    }

    public void PlayGearUpAnimation()
    {
        // Look-at stays off until UpdateIdle sees the animator moving into "Idle Normal".
        ForceLookAtDisabled = true;

        string[] animationNames = { "GearCheck1" };
        animator.GetComponent<Animator>().SetTrigger(animationNames[0]);
    }



    const float MAX_LAYING_DURATION = 10.0f;
    bool layingTimerPaused = false;
    float layingDuration = MAX_LAYING_DURATION;

    /// <summary>
    /// Counts down from 10 once per second while not paused. Whole-number steps reach exactly 0 on
    /// the tenth unpaused tick, about 9 seconds after starting.
    /// </summary>
    void LayingTimer()
    {
        if (!layingTimerPaused)
        {
            layingDuration--;

            if (layingDuration == 0)
            {
                StopLayingTimer();
            }
        }
    }

    public void ToggleLayingTimerPause()
    {
        layingTimerPaused = !layingTimerPaused;
    }

    void StartLayingTimer()
    {
        layingTimerPaused = false;
        layingDuration = MAX_LAYING_DURATION;
        InvokeRepeating("LayingTimer", 0.001f, 1.0f);
    }

    void StopLayingTimer()
    {
        // GetUp runs only if the character is still lying in EEnergyOut. The get-up clip's OnGetUp
        // event then returns to EIdle.
        if (ActiveState == State.EEnergyOut)
        {
            GetUp();
        }
        layingTimerPaused = false;
        layingDuration = 0.0f;
        CancelInvoke("LayingTimer");
    }

    void StopIdleTimer()
    {
        idleDuration = 0;
        // -1 makes the next UpdateIdle call bring the counter to 0 and restart DurationTimer.
        normalIdleCounter = -1;
        allowLongIdleAnimations = false;
        CancelInvoke("DurationTimer");
    }

    void StartIdleTimer()
    {
        StopIdleTimer();
        UpdateIdle();
    }

    bool ForceLongIdleDisabled = false;
    public void DisallowLongIdle() {
        ForceLongIdleDisabled = true;
    }

    public void AllowLongIdle() {
        ForceLongIdleDisabled = false;
    }

    int normalIdleCounter = 0;
    /// <summary>
    /// Each call advances the idle counter, except in the ball-launcher and energy-out states. Once
    /// the counter passes normalIdleRepeatCount, every call plays a random idle until a long or
    /// look-behind clip resets the counter.
    /// </summary>
    public void UpdateIdle() {
        if (ActiveState == State.EBallLauncherExercise || ActiveState == State.EEnergyOut)
            return;
        
        normalIdleCounter++;
        if (normalIdleCounter == 0) {
            idleDuration = 0;
            InvokeRepeating("DurationTimer", 0.001f, 1.0f);
        }
        
        // With next = true this checks the state the animator is transitioning into.
        if (IsInState("Idle Normal", true) && ForceLookAtDisabled ) {
            ForceLookAtDisabled = false;
        }

        if (normalIdleCounter > normalIdleRepeatCount) {

            idleAnimations.Clear();
            idleAnimations.AddRange(shortIdleAnimations);

            if (allowLongIdleAnimations && !ForceLongIdleDisabled) {
                idleAnimations.AddRange(longIdleAnimations);
            }

            GameObject cam = GameObject.FindGameObjectWithTag("MainCamera");
            Vector3 dirToCam = (cam.transform.position - transform.position).normalized;
            float dot = Vector3.Dot(transform.forward, dirToCam);
            // LookBehind is added only when the camera is more than 120 degrees from the
            // character's forward direction (dot < -0.5).
            if( Vector3.Dot(transform.forward, dirToCam) < -0.5f) {
                idleAnimations.AddRange( IdleAnimationsOnlyInShooting );
            }

            ForceLookAtDisabled = true;
            // Random.Range with integer bounds excludes the upper bound, and the list always holds
            // at least the two short idles.
            int index = UnityEngine.Random.Range( 0, idleAnimations.Count);
            animator.SetTrigger(idleAnimations[index]);
            
            // An index past the short entries means a long or look-behind clip was chosen.
            // StopIdleTimer then revokes the long-idle permission and restarts the counting. A
            // short pick leaves the counter above the threshold, so the next call picks again.
            if (index >= shortIdleAnimations.Count) {
                StopIdleTimer();
                normalIdleCounter = -1;
            }
        }
    }

    public bool IsInState(string stateName, bool next = false) {
        if (next)
        {
            // Both checks read layer 0 only.
            return animator.GetNextAnimatorStateInfo(0).IsName(stateName);
        }

        return animator.GetCurrentAnimatorStateInfo(0).IsName(stateName);
    }

    public void Idle()
    {
        // Clears the target and any pending turn, zeroes walking velocity and cancels the current
        // clip before entering EIdle.
        targetObject = null;
        targetObjectData = null;
        rotateTowardsTarget = false;

        Stop();

        normalIdleCounter = -1;

        int hash = Animator.StringToHash("Cancel");
        animator.SetTrigger(hash);
        enterState(State.EIdle);
    }
    
    /// <summary>
    /// carryBag is true from CarryBagFromTo until the bag is dropped. trajectileObject is the ball
    /// detached in Shoot and launched in OnKickBallEvent.
    /// </summary>
    bool carryBag = false;
    bool getBag = false;
    GameObject bagPositionOut;
    GameObject bagPosition;
    GameObject trajectileObject;
    Vector3 carryTarget;
    Vector3 carrySrc;
    GameObject bag;
    bool rotateTowardsTarget = false;
    
    protected void Shoot(Vector3 direction, Vector3 spinDirection, float force)
    {
        // The state is assigned directly, and the buffered swipe is consumed here. The target
        // needs a child named "Trajectile". Unparenting it lets the ball fly free of the shooting
        // spot.
        ActiveState = State.EShoot;
        
        if( delayedSwipeInfo != null)
            delayedSwipeInfo = null;

        kickVelocity = direction;
        spinVelocity = spinDirection;
        this.spinForce = force;

        trajectileObject= targetObject.transform.FindChild("Trajectile").gameObject;
        trajectileObject.transform.parent = null;
        TrigKickAnimation();
    }

    public void OnLowEnergyEvent() {
        enterState(State.EEnergyOut);
    }
        
    /// <summary>
    /// Animation event at ball contact. The ball becomes non-kinematic, its spin handler is
    /// enabled, and the stored velocities are applied as forces.
    /// </summary>
    public void OnKickBallEvent()
    {
        if (trajectileObject != null)
        {
            trajectileObject.GetComponent<Rigidbody>().isKinematic = false;
            trajectileObject.GetComponent<SpinHandler> ().enabled = true;

            // Dividing by 0.02 and multiplying by mass makes force × 0.02 s equal mass × velocity.
            // With a 0.02-second physics step the ball therefore gains the kick vector as
            // velocity. It is applied 0.1 units above center, which also adds some torque.
            trajectileObject.GetComponent<Rigidbody>().AddForceAtPosition(
                kickVelocity / 0.02f * trajectileObject.GetComponent<Rigidbody>().mass,
                trajectileObject.transform.position + kickHitOffset);
            trajectileObject.GetComponent<Rigidbody>().AddForceAtPosition(
                spinVelocity / 0.02f * trajectileObject.GetComponent<Rigidbody>().mass,
                trajectileObject.transform.position);

            if (spinForce > 0)
            {
                    // sideAxis is the horizontal sideways axis of the kick. factor is the
                    // signed share of spinVelocity along it, divided by spinForce, which gives the
                    // sign and size of the curl.
                    Vector3 sideAxis = Vector3.Cross( kickVelocity, Vector3.up).normalized;
                    // For example, a side component of 2 with spinForce 4 gives factor 0.5 and a y
                    // torque of 35. The sign of the factor selects the curl direction.
                    float factor = Vector3.Dot(sideAxis, spinVelocity) / spinForce;

                    // Raising the angular velocity cap to 70 lets the added spin take full effect.
                    trajectileObject.GetComponent<Rigidbody>().maxAngularVelocity = 70;
                    trajectileObject.GetComponent<Rigidbody>().AddTorque(new Vector3(0f, trajectileObject.GetComponent<Rigidbody>().maxAngularVelocity, 0f) * factor);
            }
        }
        else
        {
            Debug.Log("KICK BALL EVENT SHOULD NOT TRIGGER WITHOUT TRAJECTILEOBJECT");
        }
    }

    /// <summary>
    /// Height above the ball's center where the kick force is applied.
    /// </summary>
    protected Vector3 kickHitOffset = new Vector3(0f, 0.1f, 0f);
    private Vector3 kickVelocity = Vector3.zero;
    private Vector3 spinVelocity = Vector3.zero;

    public void OnKickEndedEvent()
    {
        // Animation event at the end of the kick. It returns to EIdle directly, so no idle timer
        // is started.
        ActiveState = State.EIdle;
    }

    protected void TrigKickAnimation()
    {
        // Cancel first, so the kick is not queued behind the current clip.
        animator.SetTrigger(Animator.StringToHash("Cancel"));

        int hash = Animator.StringToHash("Kick");
        animator.SetTrigger(hash);
    }
    #region Skeleton

    public Transform GetHeadTransform()
    {
        // Skeleton lookups use fixed hierarchy paths. FindChild returns null when a bone is
        // missing.
        return transform.FindChild("Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Bip001 Spine2/Bip001 Neck/Bip001 Head");
    }

    public Transform GetSpineTransform(int spineIndex)
    {
        // Only indices 0 to 2 exist; Start uses 1 and 2, and any other index returns null.
        if (spineIndex == 0)
        {
            return transform.FindChild("Bip001/Bip001 Pelvis/Bip001 Spine");
        }
        else if (spineIndex == 1)
        {
            return transform.FindChild("Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Spine1");
        }
        else if (spineIndex == 2)
        {
            return transform.FindChild("Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Bip001 Spine2");
        }
        else
        {
            return null;
        }
    }

    public Transform GetLeftFootTransform()
    {
        return transform.FindChild("Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 L Thigh/Bip001 L Calf/Bip001 L Foot/Bip001 L Toe0");
    }

    public Transform GetRightFootTransform()
    {
        return transform.FindChild("Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 R Thigh/Bip001 R Calf/Bip001 R Foot/Bip001 R Toe0");
    }

    public Transform GetLeftArmTransform()
    {
        return transform.FindChild("Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Bip001 Spine2/Bip001 Neck/Bip001 L Clavicle/Bip001 L UpperArm");
    }

    public Transform GetLeftHandTransform()
    {
        return transform.FindChild("Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Bip001 Spine2/Bip001 Neck/Bip001 L Clavicle/Bip001 L UpperArm/Bip001 L Forearm/Bip001 L Hand");
    }

    public Transform GetRightArmTransform()
    {
        return transform.FindChild("Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Bip001 Spine2/Bip001 Neck/Bip001 R Clavicle/Bip001 R UpperArm");
    }

     public Transform GetRightHandTransform()
        {
            return transform.FindChild("Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Bip001 Spine2/Bip001 Neck/Bip001 R Clavicle/Bip001 R UpperArm/Bip001 R Forearm/Bip001 R Hand");
        }
    #endregion

    #region Helper Methods
        public void HideHair()
        {
            // The hair object is looked up once on first use and cached. It needs a child named
            // "Hair".
            if (hair == null) {
                hair = transform.FindChild("Hair").gameObject;
            }

            hair.SetActive(false);
        }

        public void ShowHair()
        {
            if (hair == null) {
                hair = transform.FindChild("Hair").gameObject;
            }

            hair.SetActive(true);
        }

        private GameObject hair;

        private DelayedSwipeInfo delayedSwipeInfo = null;
        #endregion

        #region static helpers
        /// <summary>
        /// Computes a launch velocity of magnitude initialVelocity that arcs toward target under
        /// gravity 9.82, using tan θ = (v² ± √(v⁴ − g(g·d² + 2·h·v²))) / (g·d). The height argument
        /// is the rise relative to source, and target's own y is ignored.
        /// </summary>
        public static Vector3 CalculateVelocityToTarget(Vector3 target, float height, Vector3 source, float initialVelocity, bool chip)
        {
            Vector3 dirToTarget = target - source;
            float targetHeight = height;

            float initAngle = 0.0f;
            dirToTarget.y = 0.0f;
            float initVel = initialVelocity;
            float gravity = 9.82f;
            float distance = dirToTarget.magnitude;

            // velocity @x : velo @ x / tan(angle)
            // keep y fixed (0) since it is determined trough elevation angle and xz distance to target
            // the direction gets normalized and back multiplied with the respective velocity
            // --- Calculation

            if (distance < 0.001f)
                distance = 0.001f;

            float distsq = distance * distance;
            float t1 = Mathf.Pow(initVel, 4.0f);
            float t2 = 2.0f * targetHeight * initVel * initVel;
            float t3 = t1 - gravity * (gravity * distsq + t2);

            // A non-positive term means the target is out of reach at this speed. Clamping it to
            // 0.1 makes both angles collapse toward tan θ ≈ v² / (g × d) instead of producing NaN.
            if (t3 <= 0.0f)
            {
                t3 = 0.1f;
            }
            float root = Mathf.Sqrt(t3);

            float divr = Mathf.Pow(initVel, 2.0f) + root;
            float divl = Mathf.Pow(initVel, 2.0f) - root;

            float divisor = gravity * distance;
            float angle1 = divr / divisor;
            float angle2 = divl / divisor;

            float theta1 = Mathf.Atan(angle1);
            float theta2 = Mathf.Atan(angle2);

            // chip picks the steeper of the two arcs. For example, v = 10, d = 5, h = 0 gives t3 ≈
            // 7589.2 and root ≈ 87.12, so the angles are about 75.3 and 14.7 degrees: a chip uses
            // 75.3 and a drive uses 14.7.
            if (chip)
            {
                initAngle = theta1 > theta2 ? theta1 : theta2;
            }
            else
            {
                initAngle = theta1 < theta2 ? theta1 : theta2;
            }

            // The vector is built as horizontal distance d with vertical tan θ × d, then
            // normalized and scaled. The result therefore points at angle θ and has magnitude
            // initVel.
            float velY = Mathf.Tan(initAngle) * distance;

            dirToTarget.y = velY;
            dirToTarget.Normalize();
            dirToTarget = dirToTarget * initVel;

            return dirToTarget;
        }

        #endregion
}
