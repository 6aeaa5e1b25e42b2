/*
 * A small state machine for challenge modes. Setting ActiveState calls stateLeave on the old
 * state, except when the old state is not yet initialized, then stateEnter on the new one, so
 * setting the same state again runs both hooks. Update calls stateUpdate every frame. In that
 * state machine the splash counts down and then moves to in-progress, and only in-progress accepts
 * swipe input. Subclasses override the three hooks, calling the base versions, to add their own
 * work.
 */
using UnityEngine;

namespace Zalvitor
{
    class ChallengeModeBase : GameMode
    {
        protected enum ChallengeState
        {
            ENotInitialized,
            ELoading,
            ESplash,
            EInProgress,
            ECompleted,
            ECleanedUp
        }

        /// <summary>
        /// Counted down with Time.deltaTime instead of the time passed to Update.
        /// </summary>
        private float splashTimer = 0.0f;
        private ChallengeState activeState = ChallengeState.ENotInitialized;

        public ChallengeModeBase()
        {
            SplashDuration = 0.0f;
            SwipeGesturesEnabled = true;
        }

        protected void ConfigureTrailPlane(Vector3 normal, Vector3 point)
        {
            plane = new Plane(normal, point);
        }

        public float SplashDuration { get; set; }

        protected bool SwipeGesturesEnabled { get; set; }

        /// <summary>
        /// Subclasses change state only through this setter, so the hooks always run.
        /// </summary>
        protected ChallengeState ActiveState
        {
            get { return activeState; }
            set
            {
                if (activeState != ChallengeState.ENotInitialized)
                {
                    stateLeave(activeState);
                }

                activeState = value;

                stateEnter(activeState);
            }
        }
        public override void OnModeActivated()
        {
            base.OnModeActivated();

            character.DisallowLongIdle();
            if (calendarButton != null) 
            {
                calendarButton.SetActive(false);
            }

            // The subclass start logic runs before the main camera is fetched here.
            onChallengeStart();

            mainCamera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
        }

        public override bool OnModeDeactivated()
        {
            bool result = base.OnModeDeactivated();
            character.AllowLongIdle();
            onChallengeFinish();
            return result;
        }

        public override void Update(float time)
        {
            base.Update(time);

            stateUpdate(ActiveState, time);
        }

        protected virtual void onChallengeStart()
        {
            ActiveState = ChallengeState.ELoading;
        }

        protected virtual void onChallengeFinish()
        {
            if (Game.Instance.AdManager != null)
            {
                Game.Instance.AdManager.RequestFullScreenAd();
            }
        }

        /// <summary>
        /// While in progress, the screen point is projected onto the trail plane to move the trail
        /// object. A ray parallel to the plane leaves it in place.
        /// </summary>
        public override void ProcessInput(float time, Vector3 position, bool buttonPressed)
        {
            base.ProcessInput(time, position, buttonPressed);

            if (ActiveState == ChallengeState.EInProgress && SwipeGesturesEnabled)
            {
                Ray ray = mainCamera.ScreenPointToRay(position);
                float enter = 0;

                if (plane.Raycast(ray, out enter))
                {
                    trailObject.transform.position = ray.GetPoint(enter);
                }

                // Swipes are ignored while the character is shooting.
                if (character.ActiveState != Character.State.EShoot)
                {
                    HandleSwipeGesture(time, position, buttonPressed);
                }
            }
        }

        protected virtual void stateEnter(ChallengeState state)
        {
            Debug.Log("stateEnter: " + state);
            switch (state)
            {
                case ChallengeState.EInProgress:
                    swipeState = SwipeState.ESwipeNotStarted;
                    break;
                case ChallengeState.ESplash:
                    splashTimer = SplashDuration;
                    break;
                case ChallengeState.ECompleted:
                    break;
            }
        }

        protected virtual void stateUpdate(ChallengeState state, float time)
        {
            switch (state)
            {
                // With a duration of 0, the first update subtracts a frame's time, the timer goes
                // below 0 and the state becomes in-progress, so the splash lasts one frame.
                case ChallengeState.ESplash:
                    if (splashTimer >= 0.0f)
                    {
                        splashTimer -= Time.deltaTime;
                        if (splashTimer < 0.0f)
                        {
                            // Logic scripts are switched on here and off again when the completed
                            // state is left.
                            Game.Instance.EnableLogicScriptsInChallenge();
                            ActiveState = ChallengeState.EInProgress;
                        }
                    }
                    break;
            }
        }

        protected virtual void stateLeave(ChallengeState state)
        {
            if (state == ChallengeState.ECompleted)
            {
                // Disable logic-related scripts so the player won't get
                // Items sent to the inventory etc.
                Game.Instance.DisableLogicScriptsInChallenge();
            }
        }
    }
}
