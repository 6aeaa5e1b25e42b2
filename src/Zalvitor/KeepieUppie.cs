/*
 * Runs a ball-juggling exercise. StartExercise spawns the selected ball at the player's
 * BallPosition, creates a KeepieUppieInput and subscribes to its rep and progress events. In the
 * Start phase a tap resets the ball, starts the input and enters InProgress. Once the ball is more
 * than 0.2 above ground the game turns active, taps go to the input and animation events drive
 * kicks. A ball within 0.05 of the ground while active plays the failed trigger, gets a push and
 * enters Failed, which returns to Start after 2 seconds. During a stop request, MainLogic is told
 * stopping is allowed.
 */
using UnityEngine;

using Zalvitor;

namespace Zalvitor {
	public class KeepieUppie : ExerciseBase {
		enum Phase {
			Start,
			InProgress,
			Failed,
		}

		GameObject ball;
		/// <summary>
		/// Added to the ball's centre to get the point where the failure push is applied.
		/// </summary>
		public Vector3 kickHitOffset = new Vector3(0, -1f, 0);

		private ExerciseBaseInput input;
		private MainLogic ml;
		private Phase phase;
		private float timer;
		private Animator animator;
		private bool gameActive;
		private ExerciseDataKeepieUppie data;

		public override void Update() {
			base.Update();

			// Failed waits more than 2 seconds, then returns to Start so the next tap can restart
			// the ball.
			if (phase == Phase.Failed) {
				timer += Time.deltaTime;
				if (timer > 2.0f) {
					phase = Phase.Start;
					timer = 0f;
				}
			}

			// Runs in every phase, not only while the game is active.
			input.Update();

			if (this.IsBallOnGround() && this.gameActive) {
				Debug.Log("ball on ground");
				Vector3 force = new Vector3(0.1f, 0.1f, 0.1f);

				int animFailedHash = Animator.StringToHash(this.data.failedAnimationTrigger);
				animator.SetTrigger(animFailedHash);

				gameActive = false;
				phase = Phase.Failed;
				timer = 0;

				// (0.1, 0.1, 0.1) / 0.02 = (5, 5, 5), scaled by mass: a 0.4 kg ball gets (2, 2,
				// 2), applied one unit below its centre with the default offset.
				ball.GetComponent<Rigidbody>().AddForceAtPosition(force / 0.02f * ball.GetComponent<Rigidbody>().mass, this.ball.transform.position + kickHitOffset);

				Debug.Log("ball on ground end");

				Character character = Game.Instance.PlayerGameObject.GetComponent<Character>();
				character.LookAtEnabled = false;
				ml.OnBallOnGround();
			} else if (!gameActive && phase == Phase.InProgress && !stopRequested && BallDistanceToGround() > 0.2f) {
				gameActive = true;

				Character character = Game.Instance.PlayerGameObject.GetComponent<Character>();
				character.LookAtEnabled = true;
			}

			// Checked every frame, so MainLogic hears it each frame while stopped and inactive.
			if (gameActive == false && stopRequested) {
				ml.AllowExerciseStop();
			}
		}

		//checks the distance of the ball to the floor
		private float BallDistanceToGround() {
			// Casts from the ball's centre straight down and subtracts half the ball's bounds
			// height, giving the gap under its bottom. Example: a centre 0.5 above ground with
			// extents.y 0.11 gives 0.39.
			var ray = new Ray(this.ball.transform.position, -Vector3.up);
			// Bit mask that limits the raycast to the ground layer.
			int mask = 1 << GameMode.GROUND_LAYER;
			RaycastHit hit;
			if (Physics.Raycast(ray, out hit, Mathf.Infinity, mask)) {
				float distance = (hit.point - ray.origin).magnitude;
				distance -= PlacementHelper.GetObjectBounds(this.ball).extents.y;
				return distance;
			}
			// With no ground below, 0 is returned, which IsBallOnGround counts as on the ground.
			return 0;
		}

		private bool IsBallOnGround() {
			return BallDistanceToGround() < 0.05f;
		}

		private void InitExercise(Animator animator, ExerciseDataKeepieUppie data) {
			Debug.Log("KeepieUppie.InitExercise"); 

			phase = Phase.Start;
			timer = 0;
			gameActive = false;
			this.data = data;

			// Requires an object named MainGameLogic carrying a MainLogic component.
			ml = GameObject.Find("MainGameLogic").GetComponent<MainLogic>();

			input = new KeepieUppieInput(animator, data);

			Game.Instance.PlayerGameObject.GetComponent<AnimationEventHandler>().SetExerciseBase(this);

			// Spawned with the prefab's own rotation, then moved to the player's BallPosition
			// child.
			ball = GameObject.Instantiate(Resources.Load(Game.Instance.Player.SelectedTrajectile.Prefab)) as GameObject;
			var ballPosition = Game.Instance.PlayerGameObject.transform.FindChild("BallPosition");
			ball.transform.position = ballPosition.position;

			// The cast holds because input was created as a KeepieUppieInput just above.
			KeepieUppieInput kieInput = (KeepieUppieInput)input;
			kieInput.SetBallObject(this.ball);
		}

		public override void OnAnimationEventId(AnimationEventId id) { 
			// While a stop is pending, animation events no longer kick; each one allows the stop
			// instead.
			if (!stopRequested) {
				KeepieUppieInput kieInput = (KeepieUppieInput)input;
				kieInput.KickUp(id);
			} else {
				Debug.Log("OnAnimationEventID: " + id);
				ml.AllowExerciseStop();
			}
		}

		//basically cleans up all the stuff generated to initiate the exercise
		public override void StopExercise() { 
			Debug.Log ("KeepieUppie.StopExercise");

			// Stopped and nulled so OnTap ignores further taps.
			if (input != null) {
				input.Stop();
				input = null;
			}

			phase = Phase.Start;
			timer = 0;

			Character c = Game.Instance.PlayerGameObject.GetComponent<Character>();
			c.LookAtObject = null;
			c.LookAtEnabled = false;

			GameObject.Destroy(this.ball);

			Game.Instance.PlayerGameObject.GetComponent<AnimationEventHandler>().SetExerciseBase(null);

			c.ResetEndExercise();

            // MainLogic is notified last, after the ball, look-at and animation hook are cleared.
            ml.OnExerciseCompleted();
        }

		public override void StartExercise(Animator animator, GameObject gameObject) {
			base.StartExercise(animator, gameObject);

			Debug.Log("KeepieUppie.StartExercise");

			// Input is created inside InitExercise, so the event subscriptions below must follow
			// this call.
			this.InitExercise(animator, gameObject.GetComponent<ExerciseDataKeepieUppie>());

			this.animator = animator;

			input.RepExecuted += Input_RepExecuted;
			input.Progressed += Input_Progressed;
		}

		private void Input_RepExecuted(object sender, RepExecutedArguments e) {
			NotifyRepExecuted(e.Count);
			ml.OnBallKickUp();
		}

		private void Input_Progressed(object sender, ProgressedArguments e) {
			NotifyProgressed(e.Amount);
		}

		public override void OnTap(Vector3 pos) { 
			if ((input != null) && (!stopRequested)) {
				// A tap in Start puts the ball back at BallPosition at rest. A ball left over from
				// a failed attempt therefore restarts cleanly.
				if (phase == Phase.Start) {
					var ballPosition = Game.Instance.PlayerGameObject.transform.FindChild("BallPosition");
					ball.transform.position = ballPosition.position;
					ball.GetComponent<Rigidbody>().velocity = Vector3.zero;
					ball.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;

					input.Start();

					phase = Phase.InProgress;

					Character character = Game.Instance.PlayerGameObject.GetComponent<Character>();
					character.LookAtObject = ball;
					character.LookAtEnabled = true;
				} else if (this.gameActive && phase == Phase.InProgress) {
					input.OnTap(pos);
				}
			}
		}

		public override void PerformExercise() {
			Debug.Log("ExerciseGeneric.PerformExercise");
		}
	}
}
