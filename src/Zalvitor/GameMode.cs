/*
 * Base class for game modes. It keeps static scene references shared by every mode, such as the
 * training UI, shoot target, HUD buttons and camera, and per-instance touch state that turns
 * pointer samples into taps, long presses and swipe-driven kicks. Initialize caches those scene
 * objects, hiding some right after lookup, and must run before the button, UI and trajectile
 * helpers that use them. ProcessInput feeds HandleGestureInput, which resolves the touched object
 * with HitTest and reports clicks and long presses through virtual hooks. HandleSwipeGesture
 * tracks a swipe's extremes and speed, and on release OnSwipeEnd uses IterateParameters to turn
 * them into a launch direction, spin and random spread passed to the character. CreateTrajectile,
 * OnKickBall and OnGetUp cycle the kicked object: it is spawned kinematic at the shooting spot,
 * released by a swipe, cleared when kicked and recreated after the character gets up.
 */
using UnityEngine;
using System;
using System.Linq;
using UnityEngine.UI;

namespace Zalvitor
{
    /// <summary>
    /// Static fields are shared by every GameMode instance, so scene lookups made by one mode's
    /// Initialize are reused by later modes; instance fields hold each mode's own touch, swipe and
    /// trajectile state.
    /// </summary>
    public class GameMode
    {
        // Layer constants
        public const int DEFAULT_LAYER = 0;
        /// <summary>
        /// Each constant is a Unity layer index used as a bit position in raycast masks, so 1
        /// &lt;&lt; GROUND_LAYER is 2048.
        /// </summary>
        public const int IGNORE_RAYCAST_LAYER = 2;
        public const int UI_LAYER = 5;
        public const int CHARACTER_LAYER = 8;
        public const int TRAJECTILES_LAYER = 9;
        public const int PLACEMENT_OBJECT_LAYER = 10;
        public const int GROUND_LAYER = 11;
        public const int CALENDAR_LAYER = 14;
        public const int PICKRAY_LAYER = 15;
        public const int IGNORE_SHOOTRAY_LAYER = 17;
        public const int KICKBUTTONS_LAYER = 18;
        public const int PLACEMENT_COLLIDER_LAYER = 19;
        public const int PLACEMENT_RESTRICTION_LAYER = 20;
        public const int WALKTARGET_LAYER = 21;

        /// <summary>
        /// Measured with x divided by screen width and y by screen height; e.g. 100 px horizontally
        /// on a 1920-wide screen is about 0.052, which passes, so accumulation of
        /// totalSwipeDistance starts there.
        /// </summary>
        private const float MIN_SWIPE_BOOST_DISTANCE = 5.0f / 100.0f;   // 5%

        protected static GameObject cameraFlyTempObject = null;

        public bool ForceTouchProcessing = false;
        /// <summary>
        /// Swipe path length in screen fractions (x over width, y over height), so the speed
        /// OnSwipeEnd derives from it is in screen fractions per second despite that variable's
        /// name.
        /// </summary>
        private float totalSwipeDistance = 0.0f;

        //Common shared variables
        protected static GameObject scene = null;
        protected static GameObject shootTarget = null;
        private static GameObject pauseButton;
        private static GameObject giftButton;
        protected static GameObject exerciseUI;
        public static readonly string PLACEMENTHELPER_NAME = "PlacementHelper";

        //Touchscreen variables
        private const int IDLE_ANIMATION_COUNT = 4;
        /// <summary>
        /// Seconds a touch must be held without dragging to count as a long press; a release before
        /// this counts as a click.
        /// </summary>
        protected float longpressThreshold = 0.15f;
        /// <summary>
        /// Drag tolerance in pixels, evaluated once from the screen width when the instance is
        /// constructed, e.g. 57.6 px on a 1920-wide screen; moving farther cancels click and long
        /// press for that touch.
        /// </summary>
        protected float dragThreshold = Screen.width * 0.03f;
        private float swipeStartTime = 0.0f;
        private float swipeEndTime = 0.0f;
        private Vector3 swipeStartPosition = Vector3.zero;
        /// <summary>
        /// Extreme points of the current swipe in screen pixels, seeded with the start position by
        /// OnSwipeStart and widened by HandleSwipeGesture; OnSwipeEnd uses them for the aimed peak
        /// height and for spin.
        /// </summary>
        private Vector3 swipePointWithGreatestY = Vector3.zero;
        private Vector3 swipePointWithGreatestX = Vector3.zero;
        private Vector3 swipePointWithSmallestX = Vector3.zero;
        private Vector3 swipePreviousPosition = Vector3.zero;
        private Vector3 swipeEndPosition = Vector3.zero;
        /// <summary>
        /// World point hit by the release raycast of the last swipe; OnSwipeEnd treats it as the
        /// target the ball is aimed at.
        /// </summary>
        private Vector3 shootTarget3DPosition = Vector3.zero;

        protected GameObject playerGameObject = null;
        protected Character character = null;
        protected Vector3 touchStartPosition = Vector3.zero;

        protected Vector3 velocity = new Vector3(0f,0f,0f);
        protected MainLogic mainLogic;

        private Vector3 lastPositionForShoot = Vector3.zero;
        private float startTimeForShoot = 0.0f;
        private float lastTimeForShoot = 0.0f;

        /// <summary>
        /// Accumulated from the time argument of each input call rather than from Time.time, so the
        /// long-press test follows whatever delta the caller passes.
        /// </summary>
        protected float touchElapsedTime = 0f;
        protected float touchStartTime = 0;
        protected bool touchActive = false;
        /// <summary>
        /// Set once a touch moves beyond dragThreshold and cleared on the next press, so a drag
        /// suppresses both click and long press for the rest of that touch.
        /// </summary>
        protected bool ignoreTouchGesture = false;
        /// <summary>
        /// Object found by HitTest when the touch starts; the click or long press is reported for
        /// it even if the finger ends elsewhere within the drag tolerance.
        /// </summary>
        protected GameObject objectHit = null;
        protected SwipeState swipeState = SwipeState.ESwipeNotStarted;

        public bool IsTouchActive { get { return touchActive; } }

        // Menu and scene variables
        protected enum SwipeState
        {
            ESwipeNotStarted,
            ESwipeInProgress,
            ESwipeCompleted,
        };

        /// <summary>
        /// Shared camera for all screen/world conversions; within this class it is assigned lazily
        /// by HitTest, so the swipe code expects it to be set already.
        /// </summary>
        protected static Camera mainCamera = null;
        protected SoundHandler soundHandler;
        protected static GameObject trainingUI;
        protected static GameObject calendarButton;

        public enum GameState {
            ENone,
            EMainMenu,
            EMainMenuLoad,
            EBaseLoad,
            ETutorial,
            EChallenge,
            EPlacement,
            EShooting,
            EGadgetExercise,
            EExercise,
            EBallExercise,
            ERunningExercise,
            EBallLauncherExercise,
            ECalendar,
            ECalendarLoad,
            ERecovery,
            ESceneLoad,
            EInventory,
            EInventoryLoad,
            EDrill,
            EMiniGames,
        };

        protected Plane plane;
        protected GameObject gameObject;
        protected GameObject trailObject;
        /// <summary>
        /// Sum of the time values passed to Update; it only advances when an overriding Update
        /// calls the base.
        /// </summary>
        protected float stateTimeElapsed = 0.0f;
        /// <summary>
        /// Spot where the trajectile is spawned and from which shot directions are measured;
        /// CreateTrajectile and OnSwipeEnd need it set through SetCurrentShootingSpot.
        /// </summary>
        protected GameObject currentShootingSpot = null;
        /// <summary>
        /// Object waiting at the shooting spot to be kicked; it is null after OnKickBall, which
        /// makes OnSwipeEnd refuse swipes until CreateTrajectile runs again.
        /// </summary>
        protected GameObject trajectileObject = null;
        public static Tasks tasks;

        public GameMode()
        {
            
        }

        /// <summary>
        /// Draws a debug gizmo for a plane: a square whose half-diagonal equals the normal's
        /// length, with its edges and both diagonals in green and the normal as a red ray from the
        /// centre.
        /// </summary>
        public static void DrawPlane(Vector3 position, Vector3 normal)
        {
            Vector3 v3;

            // Crossing a vector with a parallel one yields zero, so a normal pointing exactly
            // forward uses the up axis instead to get an in-plane vector.
            if (normal.normalized != Vector3.forward)
                v3 = Vector3.Cross(normal, Vector3.forward).normalized * normal.magnitude;
            else
                v3 = Vector3.Cross(normal, Vector3.up).normalized * normal.magnitude;

            var corner0 = position + v3;
            var corner2 = position - v3;
            // Rotating the in-plane vector 90 degrees about the normal gives the second diagonal,
            // so corners 0 to 3 run around the square in order.
            var q = Quaternion.AngleAxis(90.0f, normal);
            v3 = q * v3;
            var corner1 = position + v3;
            var corner3 = position - v3;

            Debug.DrawLine(corner0, corner2, Color.green);
            Debug.DrawLine(corner1, corner3, Color.green);
            Debug.DrawLine(corner0, corner1, Color.green);
            Debug.DrawLine(corner1, corner2, Color.green);
            Debug.DrawLine(corner2, corner3, Color.green);
            Debug.DrawLine(corner3, corner0, Color.green);
            Debug.DrawRay(position, normal, Color.red);
        }

        public static GameObject Scene
        {
            get { return scene; }
        }

        public static void DisablePauseButton()
        {
            Util.SetButtonEnabled(pauseButton, false);
        }

        public static void EnablePauseButton()
        {
            Util.SetButtonEnabled(pauseButton, true);
        }

        public static void EnableCancelButton() {
            // The cancel button is looked up under trainingUI on every call, so Initialize must
            // have found trainingUI first.
            var cancelButton = trainingUI.transform.FindChild("CancelButton").gameObject;
            Util.SetButtonEnabled(cancelButton, true);
        }

        public static void DisableCancelButton() {
            var cancelButton = trainingUI.transform.FindChild("CancelButton").gameObject;
            Util.SetButtonEnabled(cancelButton, false);
        }

        private void EnableCalendarButton() {
            Util.SetButtonEnabled(calendarButton, true);
        }

        private void DisableCalendarButton() {
            Util.SetButtonEnabled(calendarButton, false);
        }

        public static void ShowGiftButton()
        {
            // Looked up lazily here because Initialize skips this lookup in immediate challenge
            // mode.
            if (giftButton == null)
            {
                giftButton = GameObject.Find("HUD/Canvas/Training/GiftButton"); 
            } 

            // Hidden when the network state is 0 or no videos remain; otherwise both visibility
            // and interactability follow GiftAdsAllowed.
            if (Game.Instance.CloudService.currentNetworkState == 0 || Game.Instance.Player.VideosToWatch == 0)
            {
                giftButton.SetActive(false);
            }
            else
            {
                giftButton.SetActive(Game.Instance.AdManager.GiftAdsAllowed);
                SetGiftButtonEnabled(Game.Instance.AdManager.GiftAdsAllowed);
            }
        }

        public static void HideGiftButton()
        {
            if (giftButton != null)
            {
                giftButton.SetActive(false);
            }
        }

        public static void SetGiftButtonEnabled(bool enabled)
        {
            Util.SetButtonEnabled(giftButton, enabled);
        }

        public static void UpdateGiftButton(int videos)
        {
            if (giftButton != null)
            {
                // A count of zero or below hides the button instead of showing a number.
                if (videos > 0)
                {
                    giftButton.transform.FindChild("Count/Value").GetComponent<Text>().text = videos.ToString();
                }
                else 
                {
                    HideGiftButton();
                }
            }
        }

        protected void SetItemIconsEnabled(bool enabled) {
            GameObject itemIcons = trainingUI.transform.Find("Icons").gameObject;
            itemIcons.SetActive(enabled);
        }

        protected void SetWearingUIEnabled(bool enabled) {
            trainingUI.transform.Find("Icons/TrajectileIcon/ProgressUI").gameObject.SetActive(enabled);
            trainingUI.transform.Find("Icons/ShoesIcon/ProgressUI").gameObject.SetActive(enabled);
        }

        /// <summary>
        /// Caches scene objects only into fields that are still null, so repeated calls and later
        /// modes reuse earlier lookups; needs Game.Instance.PlayerGameObject and active objects
        /// named TouchTrail, TrainingUI and ShootTarget to exist.
        /// </summary>
        public virtual void Initialize(MainLogic ml)
        {
            mainLogic = ml;

            // The camera-fly helper is cleared on every initialization, unlike the other shared
            // references.
            cameraFlyTempObject = null;

            if (trailObject == null)
            {
                trailObject = GameObject.Find("TouchTrail"); 
            }

            if (playerGameObject == null)
            {
                playerGameObject = Game.Instance.PlayerGameObject ;
            }

            if (character == null)
                character = playerGameObject.GetComponent<Character>();

            if (trainingUI == null)
            {
                trainingUI = GameObject.Find("TrainingUI");
                // GameObject.Find only sees active objects, so these UI objects are found first
                // and deactivated afterwards; the static reference keeps them reachable while
                // hidden.
                trainingUI.SetActive(false);
            }

            if (shootTarget == null) {
                shootTarget = GameObject.Find("ShootTarget");
                shootTarget.SetActive(false);
            }

            // In immediate challenge mode the HUD buttons and exercise UI are not looked up,
            // leaving those static fields as they were.
            if (!mainLogic.immediateChallengeMode) {
                if (pauseButton == null)
                {
                    pauseButton = GameObject.Find("CharacterButton"); 
                }

                if (giftButton == null)
                {
                    giftButton = GameObject.Find("HUD/Canvas/Training/GiftButton"); 
                }

                if (calendarButton == null)
                {
                    calendarButton = GameObject.Find("ChallengeButton"); 
                }

                if (exerciseUI == null)
                {
                    exerciseUI = GameObject.Find("ExerciseUI");
                    exerciseUI.SetActive(false);
                }
            }
        }

        public virtual void Uninitialize(){
        }

        /// <summary>
        /// Overrides must call the base for stateTimeElapsed to keep advancing.
        /// </summary>
        public virtual void Update(float time)
        {
            stateTimeElapsed += time;
        }

        /// <summary>
        /// Points the HUD canvas at the current Camera.main each time a mode becomes active and
        /// hides the kick button visuals until a mode shows them.
        /// </summary>
        public virtual void OnModeActivated()
        {
            GameObject.Find("HUD").transform.FindChild("Canvas").GetComponent<Canvas>().worldCamera = Camera.main;
            DisableKickButtons();
        }      

        /// <summary>
        /// Mask of every layer except ground and placement collider, ~((1 &lt;&lt; 11) | (1
        /// &lt;&lt; 19)) = ~526336, so raycasts pass through the floor and placement colliders.
        /// </summary>
        public static int IgnoreGroundLayerForRaycast()
        {
            int layerMask = (1 << GROUND_LAYER);
            layerMask |= (1 << PLACEMENT_COLLIDER_LAYER);
            layerMask = ~layerMask;

            return layerMask;            
        }

        /// <summary>
        /// Mask with the ground, placement object and character bits (11, 10 and 8) cleared and
        /// every other layer kept.
        /// </summary>
        protected int IgnoreLayersForRaycast()
        {
            int layerMask = (1 << GROUND_LAYER);
            layerMask |= (1 << PLACEMENT_OBJECT_LAYER);
            layerMask |= (1 << CHARACTER_LAYER);
            layerMask = ~layerMask;

            return layerMask;
        }

        /// <summary>
        /// Toggles scoring on every active target in the scene: generic targets, hole targets and
        /// each hole inside them, switching a hole's glow together with its component.
        /// </summary>
        protected void SetScoring(bool enabled) {
            GenericTargetLogic[] genericTargets = GameObject.FindObjectsOfType<GenericTargetLogic>();

            foreach (GenericTargetLogic genericTarget in genericTargets)
            {
                genericTarget.enabled = enabled;
            }

            HoleTargetLogic[] holeTargets = GameObject.FindObjectsOfType<HoleTargetLogic>();

            foreach (HoleTargetLogic holeTarget in holeTargets)
            {
                HoleLogic[] holes = holeTarget.GetComponentsInChildren<HoleLogic>();

                foreach (HoleLogic hole in holes)
                {
                    if (enabled == false)
                    {
                        hole.DisableGlow();
                    }else
                    {
                        hole.EnableGlow();
                    }
                    hole.enabled = enabled;
                }
                holeTarget.enabled = enabled;
            }
        }

        /// <summary>
        /// The base routing only handles click and long-press detection; HandleSwipeGesture is
        /// separate and must be called by modes that shoot.
        /// </summary>
        public virtual void ProcessInput(float time, Vector3 position, bool buttonPressed) 
        {
            HandleGestureInput(time, position, buttonPressed);
        }

        // http://stackoverflow.com/questions/3120357/get-closest-point-to-a-line
        protected static Vector3 GetClosestPointOnLineSegment(Vector3 A, Vector3 B, Vector3 P)
        {
            Vector3 AP = P - A;       //Vector from A to P   
            Vector3 AB = B - A;       //Vector from A to B  

            float magnitudeAB = AB.sqrMagnitude;    //Magnitude of AB vector (it's length squared)     
            float ABAPproduct = Vector3.Dot(AP, AB);    //The DOT product of a_to_p and a_to_b     
            float distance = ABAPproduct / magnitudeAB; //The normalized "distance" from a to your closest point  

            // Example: A=(0,0,0), B=(10,0,0), P=(4,3,0) gives 40/100 = 0.4 and returns (4,0,0);
            // P=(-2,1,0) gives -0.2 and clamps to A.
            if (distance < 0)     //Check if P projection is over vectorAB     
            {
                return A;

            }
            else if (distance > 1)
            {
                return B;
            }
            else
            {
                return A + AB * distance;
            }
        }

        public virtual void OnBallOnGround()
        {
        }

        public virtual void OnBallKickUp()
        {
        }

        /// <summary>
        /// Runs when the kick lands: enables the ball effects, plays a grass or plain kick sound
        /// chosen by scene name, may start the energy-out sequence, then wears down equipment and
        /// applies the per-kick energy change. trajectileObject must still be set, because its
        /// BallEffectPlayer is read before the field is cleared.
        /// </summary>
        public virtual void OnKickBall()
        {
            BallEffectPlayer effectPlayer = trajectileObject.GetComponent<BallEffectPlayer>();

            if (effectPlayer)
            {
                effectPlayer.enabled = true;   
            }

            if (Game.Instance.ActiveScene.Name == "Playground" || Game.Instance.ActiveScene.Name == "Stadium")
            {
                Game.Instance.SoundHandler.play ("BallKickOnGrass", 1.0f, false, false);
            }
            else
            {
                Game.Instance.SoundHandler.play ("BallKick", 1.0f, false, false);
            }

            character.OnKickBallEvent();

            bool energyOut = false;

            // Below 25 energy the chance of the low-energy branch rises as energy falls. Example:
            // Nrg 10 gives energyShare 0.4, so about 60% of kicks take it, and at 0 energy every kick
            // does.
            if (Game.Instance.Player.Nrg < Character.ENERGY_LOW_THRESHOLD)
            {
                float energyShare = Game.Instance.Player.Nrg / Character.ENERGY_LOW_THRESHOLD;
                float roll = UnityEngine.Random.Range(0.0f, 1.0f);
                if(roll >=energyShare)
                {
                    energyOut = true;
                }
            }

            if (energyOut)
            {
                // Energy-out locks the cancel, pause, menu and calendar buttons; OnGetUp is where
                // they are enabled again.
                DisableCancelButton();
                DisablePauseButton();
                mainLogic.SetMenuButtonEnabled(false);
                DisableCalendarButton();

                character.OnLowEnergyEvent();
                FadeoutShootTarget();
            }
            
            // Clearing the reference makes OnSwipeEnd reject swipes until a new trajectile is
            // created, e.g. by OnGetUp.
            trajectileObject = null;
            // Equipment is worn before UpdateWearingUI runs, so the displayed condition already
            // includes this kick.
            Game.Instance.Player.UseTrajectileAndShoes();
            UpdateWearingUI();
            Game.Instance.Player.AddEnergy(Player.EnergyConsumptionPerKick);
        }

        public void SetCurrentShootingSpot(GameObject gameObject)
        {
            currentShootingSpot = gameObject;
        }

        /// <summary>
        /// Zero hides the counter, a positive value shows it and writes the number, and a negative
        /// value leaves the counter untouched.
        /// </summary>
        protected void UpdateShotsLeft(int numberOfShotsLeft)
        {
            GameObject shotCount = trainingUI.transform.Find("Count").gameObject;

            if (numberOfShotsLeft == 0)
            {
                shotCount.SetActive(false);
            }
            else if (numberOfShotsLeft > 0)
            {
                shotCount.SetActive(true);
                GameObject valueObject = trainingUI.transform.Find("Count/Value").gameObject;
                valueObject.GetComponent<Text>().text = numberOfShotsLeft.ToString();
            }
        }

        // Auxiliary methods
        protected void EnableKickButtons() {
            // Only the Visual child is toggled, not the tagged object, because
            // FindGameObjectsWithTag skips inactive objects and the buttons must stay findable.
            GameObject[] kickButtons = GameObject.FindGameObjectsWithTag("ShootingMode");
            foreach (GameObject kickButton in kickButtons)
            {
                kickButton.transform.FindChild("Visual").gameObject.SetActive(true);
            }
        }

        protected void DisableKickButtons() {
            GameObject[] kickButtons = GameObject.FindGameObjectsWithTag("ShootingMode");
            foreach (GameObject kickButton in kickButtons)
            {
                kickButton.transform.FindChild("Visual").gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Classifies one pointer sample per call: a press starts a touch and records the hit
        /// object, holding past longpressThreshold reports a long press, and a release before it
        /// reports a click, unless the pointer has moved more than dragThreshold from the start.
        /// </summary>
        private void HandleGestureInput(float time, Vector3 position, bool buttonPressed)
        {
            if (!touchActive)
            {
                // Check if we're clicking on an object
                if (buttonPressed)
                {
                    touchActive = true;
                    objectHit = HitTest(position);

                    touchElapsedTime = 0;
                    touchStartPosition = position;
                    // touchElapsedTime starts at 0 and is not advanced on the press call, so
                    // timing begins with the first hold call.
                    touchStartTime = Time.time;
                    ignoreTouchGesture = false;
                }
                else
                {
                    return; // No touch ongoing, nothing to be done
                }
            }
            else
            {
                // A touch is ongoing
                if (!buttonPressed)
                {
                    touchActive = false;

                    // The release position is checked too, so a flick that moved only on its final
                    // sample still counts as a drag.
                    if ((touchStartPosition - position).magnitude > dragThreshold)
                    {
                        ignoreTouchGesture = true;
                    }

                    // With the defaults, a release after 0.1 s within 57 px on a 1920-wide screen
                    // gives a click; a release after 0.2 s reports nothing.
                    if (touchElapsedTime < longpressThreshold && !ignoreTouchGesture)
                    {
                        // Button is no longer pressed, reset all variables
                        ObjectClicked(objectHit, position);
                    }

                    objectHit = null;
                }
                else
                {
                    // A touch is ongoing
                    touchElapsedTime += time;

                    if ((touchStartPosition - position).magnitude > dragThreshold)
                    {
                        ignoreTouchGesture = true;
                    }

                    // Fires on every call while the touch is held past the threshold, not just
                    // once, so ObjectLongPressed overrides must tolerate repeated calls.
                    if (touchElapsedTime >= longpressThreshold && !ignoreTouchGesture)
                    {
                        ObjectLongPressed(objectHit);
                    }
                }
            }           
        }

        // Projects point on screen to the plane defined by given point and normal
        private Vector3 ProjectToPlane(Vector3 planeNormal, Vector3 halfPointOnVector, Vector3 screenPoint)
        {
            Vector3 pos = Vector3.zero;
            float distance = 0.0f;

            Plane plane = new Plane(planeNormal, halfPointOnVector);

            // Screen point to ray
            Ray ray = mainCamera.ScreenPointToRay(screenPoint);

            // When the camera ray is parallel to the plane or the plane lies behind the camera,
            // pos stays at Vector3.zero and that is returned.
            if (plane.Raycast(ray, out distance))
            {
                pos = ray.GetPoint(distance);
            }

            return pos;
        }

        private Vector3 ProjectTo2D(Vector3 point)
        {
            // The result is in pixels with z holding depth from the camera; OnSwipeEnd zeroes z
            // before measuring screen offsets.
            return mainCamera.WorldToScreenPoint(point);
        }

        /// <summary>
        /// Projects onto the infinite line through the ray, so the direction must be unit length;
        /// e.g. origin (0,0), direction (1,0) and point (3,4) give (3,0).
        /// </summary>
        private Vector3 ProjectToRay(Ray ray, Vector3 point)
        {
            // http://stackoverflow.com/questions/10805296/projecting-a-point-on-a-line
            return ray.origin + ray.direction * Vector3.Dot(ray.direction, point - ray.origin);
        }

        /// <summary>
        /// Seeds every tracked extreme with the start point and restarts distance accumulation, so
        /// each extreme lies at least as far out as where the finger went down.
        /// </summary>
        protected virtual void OnSwipeStart(Vector3 position)
        {
            swipePointWithGreatestY = position;
            swipePointWithGreatestX = position;
            swipePointWithSmallestX = position;
            totalSwipeDistance = 0;
            swipePreviousPosition = position;
        }

        /// <summary>
        /// Turns a finished swipe into a shot. It computes a speed-based skill boost, rejects
        /// swipes whose end lies at or beyond the spot's x, picks launch speed and angle with
        /// IterateParameters to match the swipe's highest point, derives spin from the swipe's
        /// sideways deviation on screen, adds skill-scaled random spread and hands the result to
        /// the character. It returns false without shooting when there is no trajectile or the
        /// direction check fails.
        /// </summary>
        protected virtual bool OnSwipeEnd(Vector3 swipeEndPosition3D, out float effectiveSkillOut, out float swipeSkillBoostOut)
        {
            swipeState = SwipeState.ESwipeNotStarted;
            effectiveSkillOut = 0.0f;
            swipeSkillBoostOut = 0.0f;

            if (!trajectileObject)
            {
                return false;
            }

            // Physics is switched on for the trajectile, which CreateTrajectile spawned kinematic.
            trajectileObject.GetComponent<Rigidbody>().isKinematic = false;
            trajectileObject.GetComponent<Rigidbody>().WakeUp();

            float effectiveSkill = Game.Instance.Player.EffectiveSkill;
            float skillBoost = 0.0f;
            if (swipeEndTime > swipeStartTime) {
                float portionedSkillBoost = 0.0f;
                // Speed is path length in screen fractions per second, counted from the moment the
                // swipe passed MIN_SWIPE_BOOST_DISTANCE. Example: 0.9 screen over 0.5 s is 1.8,
                // giving ((1.8 - 0.8) / 2)^2 = 0.25 and a boost of 0.125; speeds of 0.8 or less
                // give 0, and 2.8 or more give the maximum 0.5.
                float swipeSpeedMetersPerSecond = totalSwipeDistance / (swipeEndTime - swipeStartTime);
                swipeSpeedMetersPerSecond = Mathf.Clamp(swipeSpeedMetersPerSecond, 0.8f, 2.8f);
                portionedSkillBoost = (swipeSpeedMetersPerSecond - 0.8f) / 2.0f;
                portionedSkillBoost *= portionedSkillBoost;  
                swipeSkillBoostOut = 0.5f * portionedSkillBoost;
                effectiveSkill +=  swipeSkillBoostOut;
            }
            effectiveSkillOut = effectiveSkill;

            // Aim vector from the spot to the world point under the release; a missed release
            // raycast leaves that point at the world origin.
            Vector3 direction = swipeEndPosition3D - currentShootingSpot.transform.position; // Ball end position

            // Only swipes ending at a smaller world x than the shooting spot are accepted.
            if (direction.x >= 0) {
                return false;
            }

            Vector3 fromBallToTarget = shootTarget3DPosition - currentShootingSpot.transform.position;
            // Midpoint between ball and target; the swipe's highest screen point is projected onto
            // a camera-facing plane through it to get the height the player aimed for.
            Vector3 halfPointOnTargetVector = currentShootingSpot.transform.position + fromBallToTarget.normalized * (fromBallToTarget.magnitude / 2.0f);
            Vector3 greatestYOriginalModPosition = ProjectToPlane(-mainCamera.transform.forward, halfPointOnTargetVector, swipePointWithGreatestY);

            // Velocity
            float velocity = direction.magnitude;

            // Spin direction
            Vector3 fwdDirection = Vector3.Cross(Vector3.up, fromBallToTarget).normalized;

            // Calculate spin
            Vector3 ballPositionOnScreen = ProjectTo2D(currentShootingSpot.transform.position);
            Vector3 targetPositionOnScreen = ProjectTo2D(shootTarget3DPosition);
            // Screen-space line from ball to target; spin strength comes from how far the swipe's
            // leftmost and rightmost points stray from it.
            Ray ballToTargetRay = new Ray(ballPositionOnScreen, (targetPositionOnScreen - ballPositionOnScreen).normalized);
            // We need to find largest vector of swipes from the original trajectory of ball. 
            // We need largest delta for x or largest delta for y, we can treat y as 0, see ProjectToRay(), abs(0 minus delta) is 
            Vector3 swipePointWithSmallestXProjectedToTargetRay = ProjectToRay(ballToTargetRay, swipePointWithSmallestX);
            Vector3 swipePointWithGreatestXProjectedToTargetRay = ProjectToRay(ballToTargetRay, swipePointWithGreatestX);
            Vector3 absoluteDeltaSmalled = swipePointWithSmallestX - swipePointWithSmallestXProjectedToTargetRay;
            Vector3 absoluteDeltaGreatest = swipePointWithGreatestX - swipePointWithGreatestXProjectedToTargetRay;  
            // z is screen depth after WorldToScreenPoint, so it is dropped to measure pure pixel
            // offsets.
            absoluteDeltaSmalled.z = 0; 
            absoluteDeltaGreatest.z = 0; 

            // Both offsets are divided by screen width; e.g. a 192 px offset on a 1920-wide screen
            // gives 0.1.
            float relativeDeltaX = absoluteDeltaSmalled.magnitude / Screen.width;
            float relativeDeltaY = absoluteDeltaGreatest.magnitude / Screen.width;

            float relativeDelta = relativeDeltaX;
            // The larger of the two deviations sets the spin strength; when the smallest-X
            // deviation wins or they tie, the spin axis is reversed.
            if (Mathf.Abs(relativeDeltaX) < Mathf.Abs(relativeDeltaY)) {
                relativeDelta = relativeDeltaY;
            } else {
                // If negative, change direction (right to left instead of left to right)
                fwdDirection *= -1;
            }

            float vY = 0.0f;
            float velocityToUse = 0.0f;
            float angleToUse = 0.0f;

            // We want the parabola's peak to be max 5 meters from the ball (when direction is horizontal)
            // Using formula: peak = v_Y^2 / 2g
            // => v_Y = sqrt(2 * 9.81f * peak) = 9.9.
            // But on the other hand, if direction is not horizontal, we don't want to touch the sky
            // So we reduce that peak elevation
            float maxPeakElevationAtThisAxis = 9.82f;

            // Calculate initial velocity in Y axis
            if (swipeEndPosition3D.y > greatestYOriginalModPosition.y) {
                greatestYOriginalModPosition.y = swipeEndPosition3D.y;
            }

            // Target height is the higher of the projected swipe peak and the release point,
            // measured from the shooting spot's height.
            float yHeightTargettedByPlayer = greatestYOriginalModPosition.y - currentShootingSpot.transform.position.y;
            float zDistance = greatestYOriginalModPosition.z - currentShootingSpot.transform.position.z;

            float gravityConstant = 9.82f;
            // Fills velocityToUse, angleToUse and vY, which stay 0 if no candidate passes the
            // range check in IterateParameters.
            IterateParameters(direction.y, velocity, gravityConstant, yHeightTargettedByPlayer, ref velocityToUse, ref angleToUse, ref vY);

            // c is the flight time to reach direction.y: solving y = vY t - g t^2 / 2 gives t =
            // vY/g + sqrt(vY^2/g^2 - 2y/g). Example: vY = 9.82 and y = 0 give 2 s.
            float a = vY * vY / (gravityConstant * gravityConstant);
            float b = 2.0f * direction.y / gravityConstant;
            float c = vY / gravityConstant + UnityEngine.Mathf.Sqrt (a - b);

            // Spin force is interpolated linearly from minimum to maximum by effective skill,
            // which here already includes the swipe boost.
            float spinForce = Player.MinimumSpinForce + (Player.MaximumSpinForce - Player.MinimumSpinForce) * effectiveSkill;

            float force = spinForce * relativeDelta;
            // The spin sent to the character grows with flight time and swipe deviation and is
            // halved, while SpinHandler receives the negated force.
            float spinAmount = c * force / (2f);

            // Pass spin parameters to ball
            trajectileObject.GetComponent<SpinHandler>().Initialize(-force, fwdDirection);

            // Adjust vertical offset so that peak is exactly on player's peak of trajectory
            direction.y = Mathf.Tan(angleToUse) * velocity;

            // The vertical part was just replaced with tan(angleToUse) times the original aim
            // length, e.g. 45 degrees over 10 m gives y = 10; normalizing and scaling then sets
            // the launch speed to velocityToUse.
            direction.Normalize();

            direction *= velocityToUse;

            // Curved shots get wider horizontal spread, 15 degrees per unit of deviation scaled by
            // missing skill; a deviation of 0.2 at skill 0.5 adds 1.5 degrees.
            float extraAccuracyDeltaY = 15.0f * Mathf.Abs(relativeDelta) * (1.0f - effectiveSkill);

            // Both spreads are scaled by (1 - effectiveSkill), so at skill 1 the shot flies
            // exactly as computed.
            float verticalSpread = UnityEngine.Random.Range(-Player.VerticalAccuracy, Player.VerticalAccuracy) * (1.0f - effectiveSkill);
            float horizontalSpread = UnityEngine.Random.Range(-(Player.HorizontalAccuracy + extraAccuracyDeltaY), Player.HorizontalAccuracy + extraAccuracyDeltaY) * (1.0f - effectiveSkill);

            // Angles are in degrees: horizontal spread turns the shot about world up and vertical
            // spread turns it about world forward.
            direction = Quaternion.AngleAxis(horizontalSpread, Vector3.up) * direction;
            direction = Quaternion.AngleAxis(verticalSpread, Vector3.forward) * direction;

            Vector3 spinFinal = fwdDirection * spinAmount;

            character.ShootToDirection(direction, spinFinal, spinForce);

            return true;
        }

        /// <summary>
        /// State machine fed one pointer sample per call: a press starts tracking, each later
        /// sample widens the extremes and adds path length, and the first sample without the button
        /// pressed raycasts the release point, runs OnSwipeEnd and resets the timing fields.
        /// </summary>
        protected void HandleSwipeGesture(float time, Vector3 position, bool buttonPressed)
        {
            switch (swipeState)
            {
            case SwipeState.ESwipeNotStarted:
                if (buttonPressed)
                {
                    // The press sample only starts the swipe; its position adds nothing to the
                    // path length.
                    OnSwipeStart(position);
                    swipeStartTime = Time.time;
                    swipeStartPosition = position;

                    swipeState = SwipeState.ESwipeInProgress;
                }
                break;
            case SwipeState.ESwipeInProgress:
                // Positive y is up
                if (position.y > swipePointWithGreatestY.y)
                {
                    swipePointWithGreatestY = position;
                }

                if (position.x > swipePointWithGreatestX.x)
                {
                    swipePointWithGreatestX = position;
                }

                if (position.x < swipePointWithSmallestX.x)
                {
                    swipePointWithSmallestX = position;
                }

                // Time have multiplied speed in order to strengthen the swipe boost 
                if (totalSwipeDistance == 0)
                {
                    // Until the finger leaves a MIN_SWIPE_BOOST_DISTANCE radius nothing is
                    // accumulated; when it first does, the straight distance so far is counted and
                    // the start time is moved to now, so a slow initial hold does not lower the
                    // measured speed.
                    Vector3 tmpDist = swipeStartPosition - position;
                    float swipeDistance = (new Vector2(tmpDist.x / Screen.width, tmpDist.y / Screen.height)).magnitude;
                    if(swipeDistance >= MIN_SWIPE_BOOST_DISTANCE)
                    {
                        swipeStartTime = Time.time;   // Force the speed to be counted from this point onwards
                        totalSwipeDistance += (new Vector2(tmpDist.x / Screen.width, tmpDist.y / Screen.height)).magnitude;
                    }
                }
                else {
                    // From then on, each sample adds the screen-fraction step from the previous
                    // sample.
                    Vector3 tmpDist = (swipePreviousPosition - position);
                    totalSwipeDistance += (new Vector2(tmpDist.x / Screen.width, tmpDist.y / Screen.height)).magnitude;
                }

                swipePreviousPosition = position;

                // The release sample has already been accumulated above, so its movement still
                // counts toward speed.
                if (!buttonPressed)
                {
                    swipeState = SwipeState.ESwipeNotStarted;
                    swipeEndTime = Time.time;
                    swipeEndPosition = position;

                    // Screen point to ray
                    Ray ray = mainCamera.ScreenPointToRay(position);
                    RaycastHit hitInfo;
                    Vector3 swipeEndPosition3D = Vector3.zero;
                    Vector3 swipeEndPositionViewport = Vector3.zero;
                    // The release raycast skips the character, pick-ray, ignore-shoot-ray and
                    // placement collider layers; a miss leaves both the world and viewport end
                    // points at zero.
                    if (Physics.Raycast(ray, out hitInfo, Mathf.Infinity, IgnoreLayersInSwipe()))
                    {
                        swipeEndPosition3D = ray.GetPoint(hitInfo.distance);
                        shootTarget3DPosition = swipeEndPosition3D;
                        swipeEndPositionViewport = mainCamera.WorldToViewportPoint(swipeEndPosition3D);
                    }
                    float effectiveSkill, swipeSkillBoost;
                    bool didGoWell = OnSwipeEnd(swipeEndPosition3D, out effectiveSkill, out swipeSkillBoost);
                    if (didGoWell)
                    {
                        shootTarget.SetActive(true);
                        shootTarget.GetComponent<Shake>().StartShake(swipeEndPositionViewport, effectiveSkill, swipeSkillBoost);
                        // The fade-in trigger is only set while the target's animator is in its
                        // fade-out or Init state, so the animation is not restarted while the
                        // target is already showing.
                        if (shootTarget.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("ShootTargetFadeOut")
                            || shootTarget.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Init"))
                        {
                            shootTarget.GetComponent<Animator>().SetTrigger(Animator.StringToHash("ShootTargetFadeIn"));
                        }
                    }

                    swipeStartTime = 0.0f;
                    swipeEndTime = 0.0f;
                    swipeStartPosition = Vector3.zero;
                    swipePreviousPosition = Vector3.zero;
                    swipeEndPosition = Vector3.zero;
                }
                break;
            } // endof switch
        }

        /// <summary>
        /// Shows trajectile and shoe condition rounded to whole percent, e.g. 73.6 becomes 74 %,
        /// and loads each icon sprite from Resources under icons/ followed by the item's Image
        /// name.
        /// </summary>
        public static void UpdateWearingUI() { 
            GameObject tProgress = trainingUI.transform.Find("Icons/TrajectileIcon/ProgressUI/Progress").gameObject;
            ((tProgress.transform.FindChild("Text")).GetComponent<Text>()).text = Game.Instance.Player.SelectedTrajectile.Condition.ToString("F0") + " %";

            GameObject sProgress = trainingUI.transform.Find("Icons/ShoesIcon/ProgressUI/Progress").gameObject;
            ((sProgress.transform.FindChild("Text")).GetComponent<Text>()).text = Game.Instance.Player.SelectedShoes.Condition.ToString("F0") + " %";   

            GameObject sShoesIcon = trainingUI.transform.Find("Icons/ShoesIcon").gameObject;
            sShoesIcon.GetComponent<Image>().sprite = Resources.Load<Sprite>("icons/" + Game.Instance.Player.SelectedShoes.Image);

            GameObject sTrajectileIcon = trainingUI.transform.Find("Icons/TrajectileIcon").gameObject;
            sTrajectileIcon.GetComponent<Image>().sprite = Resources.Load<Sprite>("icons/" + Game.Instance.Player.SelectedTrajectile.Image);
        }

        /// <summary>
        /// Checks in order: a root whose hierarchy holds ObjectData returns the root; otherwise the
        /// collider's own object is returned if it is named NextLevel or tagged Bag, EnergyObject,
        /// ShootingMode or GadgetExerciseMode; anything else gives null.
        /// </summary>
        protected virtual GameObject ObjectReturnLogic(RaycastHit hitInfo) {
            GameObject logic = hitInfo.collider.transform.root.gameObject;
            ObjectData od = logic.GetComponentInChildren<ObjectData>();
            if (od != null)
            {
                return logic;
            }
            if (hitInfo.collider.gameObject.name == "NextLevel")
            {
                return hitInfo.collider.gameObject;
            }

            if (hitInfo.collider.gameObject.tag == "Bag")
            {
                return hitInfo.collider.gameObject;
            }

            if (hitInfo.collider.gameObject.tag == "EnergyObject")
            {
                return hitInfo.collider.gameObject;
            }

            if (hitInfo.collider.gameObject.tag == "ShootingMode")
            {
                return hitInfo.collider.gameObject;
            }

            if (hitInfo.collider.gameObject.tag == "GadgetExerciseMode")
            {
                return hitInfo.collider.gameObject;
            }

            return null;
        }

        /// <summary>
        /// Brute-force search over launch speeds in 5 km/h steps up to just under 100 km/h. For
        /// each speed it takes both solutions of tan(theta) = (v^2 +/- sqrt(v^4 - g(g x^2 + 2 y
        /// v^2))) / (g x) for reaching distance range at height endValue and keeps the candidate
        /// whose peak height v_y^2 / 2g is closest to referenceTargetY. The outputs are written
        /// only when a candidate is accepted.
        /// </summary>
        public static void IterateParameters(float endValue, float range, float g, float referenceTargetY, ref float velocityToUse, ref float angleToUse, ref float vY)
        {
            bool firstSuccessfulFound = false;
            // The starting difference of 100 means a candidate must come within 100 of the target
            // peak, unless it is the first real solution.
            float bestShotCalculatedTargetY = 100;

            // 1.388889f <=> 5kph
            for (float velocity = 5.0f / 3.6f;  velocity < 100f / 3.6f; velocity = velocity + 5.0f / 3.6f ) 
            {
                float d = endValue;

                float x = velocity;
                float y = range;

                // Range is floored at 0.001 so that g * y, used as a divisor below, is never zero.
                if (y < 0.001f)
                    y = 0.001f;

                bool realSolution = true;
                float firstMiddle = Mathf.Pow(x, 4) - g * (g * (y * y) + 2f * d * (x * x));

                // A non-positive discriminant means this speed cannot reach the point; the tiny
                // value keeps Sqrt defined, and the candidate is marked as not real.
                if (firstMiddle <= 0)
                {
                    // Failed; θ cannot be calculated, θ would not be a real number
                    firstMiddle = 0.0000001f;
                    realSolution = false;
                }

                float secondMiddle = g * y;
                float thirdMiddle = g * 2f;
                float fourthMiddle = Mathf.Sqrt(firstMiddle);
                float fifthMiddle = Mathf.Pow(x, 2);

                // First calculate the highest
                float firstNumeratorMinus = (fifthMiddle + fourthMiddle) / secondMiddle;
                float firstAngleMinus = Mathf.Atan(firstNumeratorMinus);

                float vYSuggestionMinus = velocity * Mathf.Sin(firstAngleMinus);
                // Peak height of this candidate; e.g. vY = 5 m/s with g = 9.82 gives 25 / 19.64 =
                // 1.27 m.
                float targetYSuggestionMinus = ( vYSuggestionMinus * vYSuggestionMinus ) / thirdMiddle;

                // Once a real solution has been kept, unreal ones can no longer replace it; while
                // none has been kept, any real one replaces the current choice regardless of its
                // peak difference.
                bool firstFailed = firstSuccessfulFound && realSolution == false;
                bool secondFailed = !firstSuccessfulFound && realSolution == true;

                float firstSuggestionDifference = Math.Abs(referenceTargetY - targetYSuggestionMinus);

                if ((firstSuggestionDifference < bestShotCalculatedTargetY && !firstFailed) || secondFailed) {
                    // Check that range after this would be acceptable
                    float thetaMin = (velocity * velocity * Mathf.Sin(firstAngleMinus)) / g;
                    // A candidate is also dropped when v^2 sin(theta) / g is not below twice the
                    // range.
                    if (thetaMin < 2.0f * range ) {
                        firstSuccessfulFound = realSolution;
                        bestShotCalculatedTargetY = firstSuggestionDifference;
                        angleToUse = firstAngleMinus;
                        velocityToUse = velocity;
                        vY = vYSuggestionMinus;
                    }
                }

                // Then the lowest
                float firstNumeratorPlus = (fifthMiddle - fourthMiddle) / secondMiddle;
                float firstAnglePlus = Mathf.Atan(firstNumeratorPlus);

                float vYSuggestionPlus = velocity * Mathf.Sin(firstAnglePlus);
                float targetYSuggestionPlus = ( vYSuggestionPlus * vYSuggestionPlus ) / thirdMiddle;

                firstFailed = firstSuccessfulFound && realSolution == false;
                secondFailed = !firstSuccessfulFound && realSolution == true;

                float secondSuggestionDifference = Math.Abs(referenceTargetY - targetYSuggestionPlus);

                if ((secondSuggestionDifference < bestShotCalculatedTargetY && !firstFailed) || secondFailed) {
                    // Check that range after this would be acceptable
                    float thetaMin = (velocity * velocity * Mathf.Sin(firstAnglePlus)) / g;
                    if (thetaMin < 2.0f * range ) {
                        firstSuccessfulFound = realSolution;
                        bestShotCalculatedTargetY = secondSuggestionDifference;
                        angleToUse = firstAnglePlus;
                        velocityToUse = velocity;
                        vY = vYSuggestionPlus;
                    }
                }
            }
        }

        /// <summary>
        /// When the calendar is visible this returns a mask with only the calendar bit set (1
        /// &lt;&lt; 14 = 16384) rather than an inverted mask, so a raycast using it hits the
        /// calendar layer alone; otherwise it returns IgnoreCharacterLayer.
        /// </summary>
        protected virtual int LayersToIgnoreInHitTest()
        {
            // NOTE!  If extended; base needs to be called first!
            if (Game.Instance.Calendar.IsVisible())
            {
                return (1 << CALENDAR_LAYER);
            }

            return IgnoreCharacterLayer();
        }

        /// <summary>
        /// Clears the character, pick-ray, ignore-shoot-ray and placement collider bits (8, 15, 17
        /// and 19) and keeps every other layer.
        /// </summary>
        protected int IgnoreLayersInSwipe()
        {
            int layerMask = (1 << CHARACTER_LAYER);
            layerMask |= (1 << PICKRAY_LAYER);
            layerMask |= (1 << IGNORE_SHOOTRAY_LAYER);
            layerMask |= (1 << PLACEMENT_COLLIDER_LAYER);
            return ~layerMask;
        }

        /// <summary>
        /// Clears the character, placement collider and Unity Ignore Raycast bits (8, 19 and 2);
        /// HitTest uses this mask for both its ray and its sphere sweep.
        /// </summary>
        protected int IgnoreCharacterLayer()
        {
            int layerMask = (1 << CHARACTER_LAYER);
            layerMask |= (1 << PLACEMENT_COLLIDER_LAYER);
            layerMask |= (1 << IGNORE_RAYCAST_LAYER);
            return ~layerMask;
        }

        /// <summary>
        /// Casts from the camera through a screen point and resolves the hit with
        /// ObjectReturnLogic; without a ray hit it sweeps spheres along the ray for a collider
        /// whose root carries ObjectData.
        /// </summary>
        protected GameObject HitTest(Vector3 position)
        {
            Vector3 pos = Vector3.zero;

            // On first use the camera is found by the path Scene/Main Camera and kept in the
            // static field for all modes.
            if (mainCamera == null)
            {
                GameObject go = GameObject.Find("Scene/Main Camera");
                mainCamera = go.GetComponent<Camera>();
            }

            // Screen point to ray
            Ray ray = mainCamera.ScreenPointToRay(position);

            // Raycast to get hitinfo
            RaycastHit hitInfo;
            if (Physics.Raycast(ray, out hitInfo, Mathf.Infinity, IgnoreCharacterLayer()))
            {
                pos = ray.GetPoint(hitInfo.distance);
                if (hitInfo.collider.gameObject != null)
                {
                    return ObjectReturnLogic(hitInfo);
                }

            }

            // Check all items that can be picked up
            float step = 0.2f;
            // Spheres of radius 0.2 are placed every 0.4 along the ray up to hitInfo.distance, so
            // neighbouring spheres just touch; here ObjectData is looked up on the root itself,
            // not in its children.
            float distancePerformed = 0.0f;
            while (distancePerformed < hitInfo.distance)
            {
                Collider[] cols = Physics.OverlapSphere(ray.GetPoint(distancePerformed), step, IgnoreCharacterLayer());
                foreach (Collider col in cols)
                {
                    // Get variation
                    ObjectData od = col.transform.root.gameObject.GetComponent<ObjectData>();
                    if (od != null)
                    {
                        return col.transform.root.gameObject;
                    }
                }

                distancePerformed += (step * 2.0f);
            }

            return null;
        }

        /// <summary>
        /// Recursively assigns the layer to the whole hierarchy; an object named PlacementHelper
        /// keeps its own layer, but its children are still changed.
        /// </summary>
        protected void SetLayer(GameObject go, int layer)
        {
            if (go.name != PLACEMENTHELPER_NAME) // Skip placement helper collider
                go.layer = layer;

            for (int i=0; i<go.transform.childCount; i++)
            {
                SetLayer(go.transform.GetChild(i).gameObject, layer);
            }
        }

        /// <summary>
        /// Disabling moves the touch plane to the Ignore Raycast layer, which IgnoreCharacterLayer
        /// excludes, so HitTest rays pass through it; nothing happens if no active TouchPlane
        /// exists.
        /// </summary>
        protected void SetTouchPlaneCollision(bool enabled)
        {
            GameObject go = GameObject.Find("TouchPlane");
            if (go != null)
            {
                SetLayer(go, enabled ? DEFAULT_LAYER : IGNORE_RAYCAST_LAYER);
            }
        }

        /// <summary>
        /// The goal prefab name comes from the challenge runner in immediate challenge mode,
        /// otherwise from the active scene, or from the mini-game prefab when mini-games are on.
        /// </summary>
        private string GetGoalName()
        {
            string goalName;
            if (mainLogic.immediateChallengeMode)
            {
                goalName = GameObject.Find("ChallengeRunner").GetComponent<RunChallenge>().Goalname;
            }
            else if (!Game.Instance.MiniGamesMode)
            {
                goalName = Game.Instance.ActiveScene.GoalName;
            }
            else
            {
                goalName = Game.Instance.MiniGameGoalPrefab;
            }

            return goalName;
        }

        /// <summary>
        /// Spawns the goal only when no object with that name exists. Renaming the instance to
        /// goalName replaces the (Clone) suffix Instantiate adds, so the next Find detects it and
        /// repeated calls do not duplicate the goal; the name must also be a valid Resources path.
        /// </summary>
        protected void SetupNewGoal()
        {
            string goalName = GetGoalName();

            GameObject toBeDestroyed = GameObject.Find(goalName);
            if (toBeDestroyed == null)
            {
                GameObject go = UnityEngine.Object.Instantiate(Resources.Load(goalName)) as GameObject;
                go.transform.parent = GameObject.Find("Scene").transform;
                go.name = goalName;
                MeshCollider[] mCols = go.GetComponentsInChildren<MeshCollider>();
            }
        }

        protected virtual void ObjectButtonDown(GameObject gameObject)
        {
        }

        protected virtual void ObjectButtonUp()
        {
        }

        protected virtual void ObjectClicked(GameObject gameObject, Vector3 position)
        {
        }

        protected virtual void ObjectLongPressed(GameObject gameObject)
        {
        }

        public virtual void OnChallengeButtonClicked()
        {
        }

        public virtual void OnChallengeFrameOk()
        {
        }

        /// <summary>
        /// Hides the shoot target at once, without the fade-out animation.
        /// </summary>
        public virtual void OnTrainingCancel()
        {
            shootTarget.SetActive(false);
            DisableCancelButton();
        }

        public virtual void OnDrillCompleted()
        {
        }

        public virtual void OnExerciseCompleted()
        {
        }

        public virtual void OnBagPickup()
        {
        }

        public virtual void OnBagDrop()
        {
        }

        public virtual void OnCollisionEnter(Collision collision)
        {

        }

        /// <summary>
        /// The fade-out is triggered only while the fade-in state is playing; in any other state
        /// the target is left as it is.
        /// </summary>
        public void FadeoutShootTarget()
        {
            if (shootTarget != null)
            {
                if (shootTarget.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("ShootTargetFadeIn"))
                {
                    shootTarget.GetComponent<Animator>().SetTrigger(Animator.StringToHash("ShootTargetFadeOut"));
                }
            }
        }

        /// <summary>
        /// During energy-out the target fade and the character's kick-end handling are skipped; the
        /// achievement and leaderboard kick events fire either way.
        /// </summary>
        public virtual void OnKickEnded()
        {
            if (character.ActiveState != Character.State.EEnergyOut)
            {
                FadeoutShootTarget();
                character.OnKickEndedEvent();
            }
            
            Game.Instance.AchievementManager.TriggerEvent(AchievementManager.AchievementEvent.ETrajectileKicked, "");
            Game.Instance.LeaderboardManager.TriggerEvent(LeaderboardManager.LeaderboardEvent.ETrajectileKicked, 1L, "");
        }

        /// <summary>
        /// Counterpart of the energy-out lockdown in OnKickBall: re-enables the buttons, spawns a
        /// new trajectile at the current spot and sends the character back to it.
        /// </summary>
        public virtual void OnGetUp()
        {
            EnableCancelButton();
            mainLogic.SetMenuButtonEnabled(true);
            EnablePauseButton();
            EnableCalendarButton();

            CreateTrajectile(Game.Instance.Player.SelectedTrajectile);
            character.OnGetUp();
            character.GoToTarget(currentShootingSpot, false, true);
        }

        public virtual void AllowExerciseStop()
        {
        }

        /// <summary>
        /// The base always allows the mode to be deactivated.
        /// </summary>
        public virtual bool OnModeDeactivated()
        {
            return true;
        }

        public void OnPushUpsStarted()
        {
        }

        public void OnPushUp(int index)
        {
        }

        /// <summary>
        /// Energy is added only while the player is not exactly at MAX_ENERGY_LEVEL; the
        /// collectable is destroyed whether or not it carried energy.
        /// </summary>
        private void CollectPrize(GameObject collectable) 
        {
            EnergyObjectData energyObj = collectable.GetComponent<EnergyObjectData>();
            if (energyObj)
            {
                if (Game.Instance.Player.Nrg != Player.MAX_ENERGY_LEVEL)
                {
                    Game.Instance.Player.AddEnergy(energyObj.energy);
                }
            }
            GameObject.Destroy(collectable);
        }

        public virtual void OnHandClap()
        {

        }

        public virtual void OnCelebrationEnded()
        {
            
        }

        public virtual void OnHeaderEnded()
        {
            
        }

        public virtual void OnBeDisappointedEnded()
        {
            
        }

        /// <summary>
        /// Only replaces an existing trajectile; when there is none, nothing is created.
        /// </summary>
        protected void RecreateTrajectile(ItemListDefinition data)
        {
            if (trajectileObject != null)
            {
                GameObject.Destroy(trajectileObject);
                trajectileObject = null;
                CreateTrajectile(data);
            }
        }

        /// <summary>
        /// Spawns the selected item's prefab at the current shooting spot as a kinematic body with
        /// SpinHandler and effects disabled, so it rests until a swipe releases it and a kick
        /// enables its effects. Requires currentShootingSpot with a ShootingSpotProperty and
        /// ObjectData in the prefab; it also resets the spot's shot count to the prefab's
        /// objectCount and registers the object for later destruction.
        /// </summary>
        protected virtual void CreateTrajectile(ItemListDefinition data)
        {
            GameObject go = UnityEngine.Object.Instantiate(Resources.Load(data.Prefab)) as GameObject;
            ObjectData od = go.GetComponentInChildren<ObjectData>();
            go.name = "Trajectile";
            go.GetComponent<SpinHandler>().enabled = false;

            ShootingSpotProperty shootingProp = currentShootingSpot.GetComponent<ShootingSpotProperty>();
            shootingProp.numberOfShotsLeft = od.objectCount;
            shootingProp.trajectilePrefab = data.Prefab;
            go.transform.parent = currentShootingSpot.transform;
            trajectileObject = go;
            PlacementHelper.PlaceObjectOnPlane(trajectileObject, currentShootingSpot.transform.position);

            Game.Instance.AddObjectToBeDestroyed(trajectileObject);

            BallEffectPlayer effectPlayer = go.GetComponent<BallEffectPlayer>();

            if (effectPlayer)
            {
                effectPlayer.enabled = false;
            }

            trajectileObject.GetComponent<Rigidbody>().isKinematic = true;

            UpdateWearingUI();
        }

        /// <summary>
        /// Ticks the progress task named after the target's item by one; targets without ObjectData
        /// are ignored, and a missing item is only logged.
        /// </summary>
        public virtual void TargetCompleted(GameObject target)
        {
            ObjectData obj = target.GetComponent<ObjectData>();
            if (obj != null) {
                if (obj.Item != null)
                {
                    Task task = Game.Instance.ProgressTracker.GetTask(obj.Item.Name);
                    if (task != null) {
                        task.Tick(1);
                    }
                }
                else
                {
                    Debug.Log("ObjectData item not found");
                }
            }
        }
    }
}
