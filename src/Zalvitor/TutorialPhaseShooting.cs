/*
 * Shared logic for shooting steps. The subclass supplies the targets and arrow peaks, and the
 * targets are revealed one at a time with a guiding arrow and finger. Closing the dialog starts
 * shooting and reveals the first target; each kick reported by the mode sets up another shot, and
 * a hit on the current target removes it and lights its thumb. A timer delays each next target,
 * and once none remain, the same timer running out lets the phase complete.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Zalvitor
{
    abstract class TutorialPhaseShooting : TutorialPhase
    {
        /// <summary>
        /// Seconds between finishing one target and revealing the next, and between the last hit
        /// and completion.
        /// </summary>
        const float GUIDE_ACTIVATION_DELAY = 0.75f;

        protected Character character;
        /// <summary>
        /// Stays at -1 until the first target is revealed, and update does not count the timer down
        /// while it is negative.
        /// </summary>
        private int currentTargetIndex = -1;
        List<GameObject> activeTargets = new List<GameObject>();

        GameObject finger;
        GameObject arrow;
        GameObject currentTarget;
        float timer;
        
        protected abstract float PeakY { get; }
        protected abstract float PeakX { get; }
        protected abstract List<GameObject> Targets { get; }

        public TutorialPhaseShooting(TutorialPhaseCallback callback) : base(callback) 
        {
            character = Game.Instance.PlayerGameObject.GetComponent<Character>();
        }

        protected IEnumerable<GameObject> ActiveTargets
        {
            get { return activeTargets; }
        }

        protected override bool UseOnscreenUI { get { return true; } }

        public override void start()
        {
            Callback.ObjectHit += Callback_ObjectHit;
            Callback.ShotExecuted += Callback_ShotExecuted;
            currentTargetIndex = -1;
            timer = GUIDE_ACTIVATION_DELAY;

            // Every target starts hidden with one thumb each, so thumb i matches the i-th target
            // revealed.
            if (Targets != null)
            {
                activeTargets.AddRange(Targets);
                foreach (var target in activeTargets)
                {
                    target.SetActive(false);
                    addThumb();
                }                
            }
            
            base.start();
        }

        public override void DialogClosed()
        {
            base.DialogClosed();

            GameObject spot = GameObject.Find("TutorialObjects/ChallengeShootingSpot");
            Callback.StartShooting(spot);

            ActivateNextTarget();
            Callback.SetSwipeGesturesEnabled(true);
        }

        /// <summary>
        /// Takes the first remaining target, since hit targets are removed from the list. The index
        /// counts how many targets have been revealed and picks the thumb to light.
        /// </summary>
        bool ActivateNextTarget()
        {
            if (activeTargets.Count() > 0)
            {
                GameObject spot = GameObject.Find("TutorialObjects/ChallengeShootingSpot");
                currentTarget = activeTargets.FirstOrDefault();
                currentTarget.SetActive(true);

                currentTargetIndex++;

                arrow = createArrow(spot, currentTarget, PeakX, PeakY);
                finger = createFinger(arrow);

                return true;
            }
            
            return false;
        }

        void FinalizeCurrentTarget()
        {
            Debug.Log("Finalising current target: " + currentTargetIndex);
            if (finger != null)
            {
                removeFinger(finger);
                finger = null;
            }

            if (arrow != null)
            {
                removeArrow(arrow);
                arrow = null;
            }
            
            if (currentTarget != null)
            {
                activeTargets.Remove(currentTarget);
                currentTarget = null;
                // currentTargetIndex was incremented when this target was revealed, so the first
                // target lights thumb 0.
                setThumbState(currentTargetIndex, true);

                if (activeTargets.Count == 0)
                {
                    Callback.SetSwipeGesturesEnabled(false);
                }
            }
        }

        public override void update(float time)
        {
            base.update(time);

            // Counts down only between targets. After a hit, the timer falls from 0.75 frame by
            // frame; below zero the next target appears and the timer resets to 0.75. After the
            // last hit, ActivateNextTarget returns false, the timer stays negative and isCompleted
            // becomes true.
            if (currentTarget == null && currentTargetIndex >= 0)
            {
                timer -= time;
                if (timer < 0 && ActivateNextTarget())
                {
                    timer = GUIDE_ACTIVATION_DELAY;
                }                
            }
        }

        public override void finish()
        {
            base.finish();

            // Removes any finger and arrow still present, and lights the thumb if a target is
            // still current.
            FinalizeCurrentTarget();
            removeAllThumbs();

            Callback.ObjectHit -= Callback_ObjectHit;
            Callback.ShotExecuted -= Callback_ShotExecuted;

            Callback.FinishShooting();
            Callback.SetSwipeGesturesEnabled(false);

            Game.Instance.PlayerGameObject.GetComponent<Character>().Clap();
        }

        public override bool isCompleted()
        {
            return timer < 0 && !activeTargets.Any();
        }

        void Callback_ObjectHit(object sender, ObjectHitEventArgs e)
        {
            Debug.Log("Callback, object was hit: " + e.ObjectHit.name);
            // Hits on anything other than the target currently shown are ignored.
            if (activeTargets.Contains(e.ObjectHit) && e.ObjectHit == currentTarget)
            {
                Debug.Log("Target object recognized: " + e.ObjectHit.name);
                FinalizeCurrentTarget();
            }
        }

        void Callback_ShotExecuted(object sender, System.EventArgs e)
        {
            // Each finished kick calls StartShooting again, which creates a new trajectile and
            // sends the character back to the spot.
            GameObject spot = GameObject.Find("TutorialObjects/ChallengeShootingSpot");
            Callback.StartShooting(spot);
        }
    }
}
