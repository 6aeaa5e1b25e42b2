/*
 * Turns taps into keepie-uppie kicks for the player's character. A tap picks the next foot's
 * animation trigger and uses the ball's predicted flight time to fire it. The trigger fires at
 * once, or from a coroutine hosted on MainLogic so the kick lands shortly before the ball comes
 * down. The animation then calls KickUp. KickUp launches the ball toward a randomly yawed point,
 * predicts its next flight time, counts a rep and sets the facing arc that Update eases the
 * character along. Update also leans the body and spaces the arms by the ball's height.
 */
namespace Zalvitor
{
    using System;
    using System.Collections;
    using UnityEngine;

    class KeepieUppieInput : ExerciseBaseInput
    {
        private Character character;
        private GameObject ball;
        private ExerciseDataKeepieUppie data;
        private Phase phase = Phase.Idle;
        /// <summary>
        /// Predicted seconds from the last kick until the ball falls to height -0.4; zero before
        /// the first kick.
        /// </summary>
        private float flightTime = 0.0f;
        private float flightTimeStart = 0.0f;
        private float kickTriggerTime;
        private int repCount = 0;
        /// <summary>
        /// TryExecuteKick has already advanced this to the next foot by the time KickUp reads it.
        /// </summary>
        private bool leftFoot = true;
        private bool swapFoot = true;
        /// <summary>
        /// Both stay zero until the first KickUp, which keeps Update from turning the character
        /// before then.
        /// </summary>
        private Vector3 facingStart = Vector3.zero;
        private Vector3 facingEnd = Vector3.zero;

        public KeepieUppieInput(Animator animator_, ExerciseDataKeepieUppie data)
        {
            this.data = data;
            // Hosts the delayed-kick coroutine started in TryExecuteKick.
            this.ml = GameObject.Find("MainGameLogic").GetComponent<MainLogic>();
            this.animator = animator_;

            this.character = Game.Instance.PlayerGameObject.GetComponent<Character>();
        }

        public void SetBallObject(GameObject ball)
        {
            this.ball = ball;
        }

        public override bool Update()
        {
            float RangeOfHeight = 3.0f;
            // The mapping is linear. At y 1.5 the ratio is 0.5, giving lean back -0.20 + 0.95 *
            // 0.5 = 0.275 and arm spacing -0.15 + 0.25 * 0.5 = -0.025. Below zero height the ratio
            // goes negative and both values extend past their zero-height ends.
            float heightRatio = Mathf.Clamp(ball.transform.position.y / RangeOfHeight, -1, 1);

            float LBMax = -0.20f;
            float LBMin = 0.75f;
            float lbTarget = LBMax + (LBMin - LBMax) * heightRatio;

            float asMin = -0.15f;
            float asMax = 0.10f;
            float asTarget = asMin + (asMax - asMin) * heightRatio;

            character.LeanBackTarget = lbTarget;
            character.ArmSpacingTarget = asTarget;

            if (facingStart != Vector3.zero && facingEnd != Vector3.zero)
            {
                float flightDuration = flightTime;
                float flightFraction = Mathf.Clamp((Time.time - flightTimeStart) / flightDuration, 0.0f, 1.0f);
                // Cubing the fraction eases in: halfway through the flight the facing has covered
                // only 12.5 percent of the way to facingEnd.
                Vector3 final = facingStart + (facingEnd - facingStart) * (flightFraction * flightFraction * flightFraction);
                character.transform.LookAt(final);
            }

            return true;
        }

        public override void Start()
        {
            flightTimeStart = Time.time;
            // With flightTime zero, the first tap finds timeLeft negative and kicks at once.
            flightTime = 0.0f;
            this.phase = Phase.Start;

            int animId = Animator.StringToHash(data.startAnimationTrigger);
            animator.SetTrigger(animId);
        }

        public override void Stop()
        {
            // Play end animation
            int animId = Animator.StringToHash(data.endAnimationTrigger);
            animator.SetTrigger(animId);

            this.phase = Phase.Idle;
            this.character.LeanBackTarget = 0.0f;
            this.character.SpineRotationTarget = 0.0f;
            this.character.ArmSpacingTarget = 0.0f;
        }

        public override void OnTap(Vector3 pos)
        {
            if (phase == Phase.ExecutingKick)
            {
                return; // Disable multi-tap
            }

            // Taps in Failed are ignored; Idle, Start and BallOnAir all allow a kick.
            if (phase != Phase.Failed)
            {
                Game.Instance.SoundHandler.play("Correct", 1.0f, false, false);

                TryExecuteKick();
            }
        }

        private void TryExecuteKick()
        {
            float DelayBeforeKick = 0.3f;
            swapFoot = true;

            // Switch feet
            int animationId = 0;
            if (leftFoot)
            {
                animationId = Animator.StringToHash(data.leftLegAnimationTrigger);
                leftFoot = false; // Next kick will be with right foot
            }
            else
            {
                animationId = Animator.StringToHash(data.rightLegAnimationTrigger);
                leftFoot = true; // Next kick will be with left foot
            }

            // Swap feet
            if (UnityEngine.Random.value > 0.9f)
            {
                leftFoot = !leftFoot;
                swapFoot = false;
            }

            float timeElapsed = Time.time - flightTimeStart;
            // Kicks fire 0.3 s before the predicted landing. With flightTime 1.2, a tap 0.5 s
            // after the last kick gives timeLeft 0.4, while a tap at 1.0 s gives -0.1 and kicks
            // now.
            float timeLeft = flightTime - timeElapsed - DelayBeforeKick;

            character.SpineRotationTarget = leftFoot ? 0.25f : -0.25f;

            if (timeLeft > 0)
            {
                ml.StartCoroutine(ExecuteAfterTime(timeLeft, animationId));
            }
            else
            {
                KickNow(animationId);
            }
        }

        private void KickNow(int animId)
        {
            phase = Phase.ExecutingKick;
            animator.SetTrigger(animId);
            kickTriggerTime = Time.time;
        }

        IEnumerator ExecuteAfterTime(float time, int animId)
        {
            // The phase is set before the wait so taps during the delay are ignored.
            phase = Phase.ExecutingKick;
            yield return new WaitForSeconds(time);

            float elapsedFlightTime = Time.time - flightTimeStart;

            KickNow(animId);
        }

        /// <summary>
        /// Rotates point about pivot by Euler angles, e.g. a point one unit ahead along +z rotated
        /// by (0, 90, 0) ends one unit along +x.
        /// </summary>
        public Vector3 RotatePointAroundPivot(Vector3 point, Vector3 pivot, Vector3 angles)
        {
            Vector3 dir = point - pivot; // get point direction relative to pivot
            dir = Quaternion.Euler(angles) * dir; // rotate it
            point = dir + pivot; // calculate rotated point
            return point; // return it
        }

        public void KickUp(AnimationEventId id)
        {
            // Start admits the opening kick from the start animation; in other phases the
            // animation event is ignored.
            if (phase != Phase.ExecutingKick && phase != Phase.Start)
            {
                return;
            }

            Transform leftFootTr = character.GetLeftFootTransform();
            Transform rightFootTr = character.GetRightFootTransform();
            Transform footTr = leftFoot ? leftFootTr : rightFootTr;
            Transform footTr2 = leftFoot ? rightFootTr : leftFootTr;

            // 0.6 shifts the contact point along the foot's right axis when leftFoot was advanced
            // past the kicking foot.
            float SwapOffset = swapFoot ? 0.6f : 0.0f;

            Vector3 footPos = footTr.position - footTr.right * SwapOffset;
            Vector3 footPos2 = footTr2.position - footTr2.right * SwapOffset;

            float kickRange = 30.0f;
            // Target and facing share one random yaw within 30 degrees either way about the
            // character, so the character turns toward where the ball goes.
            Vector3 rotateAngles = new Vector3(0, UnityEngine.Random.Range(-kickRange, kickRange), 0);
            footPos = RotatePointAroundPivot(footPos, character.transform.position, rotateAngles);

            facingStart = character.transform.position + character.transform.forward;
            facingEnd = RotatePointAroundPivot(facingStart, character.transform.position, rotateAngles);

            float speed = UnityEngine.Random.Range(2.5f, 6f);
            if (id == AnimationEventId.EKickHeader)
            {
                speed = 6.0f;
            }

            Vector3 velocity = Character.CalculateVelocityToTarget(footPos, footPos.y, ball.transform.position, speed, true);

            // Calculate flight time
            float g = 9.82f;
            float vy = velocity.y;
            // -0.4 is the end height the flight prediction solves for.
            float dy = -0.4f - ball.transform.position.y;

            // The later root of dy = vy * t - g * t * t / 2.
            float roots_inside = vy * vy / (g * g) - 2.0f * dy / g;
            // E.g. vy 5 with the ball at 0.6 gives dy -1 and roots 0.509 ± 0.680, so flightTime is
            // about 1.19 s; Max discards the negative earlier root.
            flightTime = Mathf.Max(vy / g + Mathf.Sqrt(roots_inside), vy / g - Mathf.Sqrt(roots_inside));
            flightTimeStart = Time.time;

            // Kick!
            character.SpineRotationTarget = 0.0f;

            if (id == AnimationEventId.EKickHeader)
            {
                // With the default force mode, velocity / 0.02 * mass changes the ball's velocity
                // by velocity over a 0.02 s physics step. A header adds to the current motion,
                // counts no rep and keeps the phase.
                ball.GetComponent<Rigidbody>().AddForceAtPosition(velocity / 0.02f * ball.GetComponent<Rigidbody>().mass, ball.transform.position);
            }
            else
            {
                float height = Mathf.Abs(ball.transform.position.y - footPos2.y);

                // Zero out ball velocity
                ball.GetComponent<Rigidbody>().velocity = Vector3.zero;

                // Velocity was cleared so the ball leaves with exactly the computed velocity; the
                // spin cap is raised to 15 rad/s for the random torque below.
                ball.GetComponent<Rigidbody>().maxAngularVelocity = 15.0f;

                ball.GetComponent<Rigidbody>().AddForceAtPosition(velocity / 0.02f * ball.GetComponent<Rigidbody>().mass, ball.transform.position);
                // Apply spin on ball
                ball.GetComponent<Rigidbody>().AddTorque(footTr.forward * -UnityEngine.Random.Range(3.0f, 15.0f));

                repCount++;
                NotifyRepExecuted(repCount);
                // BallOnAir reopens taps for the next kick.
                phase = Phase.BallOnAir;
            }
        }

        /// <summary>
        /// ExecutingKick and Failed block taps; only Start and ExecutingKick let KickUp launch the
        /// ball.
        /// </summary>
        private enum Phase
        {
            Idle,
            Start,
            BallOnAir,
            ExecutingKick,
            Failed
        }
    };
}
