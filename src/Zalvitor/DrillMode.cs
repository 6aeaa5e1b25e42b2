/*
 * Runs a drill as a game mode. It owns the drill object and its HUD, switches between shooting
 * drills (ball, camera move, swipe input) and exercise drills (character-driven), and returns to
 * placement mode on completion or cancel. SetDrillObject must be called before activation or
 * Update, because those paths use the cached Drill. Cancelling during a shot is deferred through
 * stopShooting until the kick ends.
 */
using UnityEngine;

namespace Zalvitor
{
	public class DrillMode : GameMode
	{
		private bool stopShooting;
		private GameObject drillObject;
		private GameObject drillUI;
		private Drill drill;
		private GameObject drillEndFrame;

		/// <summary>
		/// The dim layer is found before its parent Drill panel is hidden, because GameObject.Find
		/// does not find inactive objects.
		/// </summary>
		public override void Initialize(MainLogic ml)
		{
			base.Initialize(ml);
			drillEndFrame = GameObject.Find("HUD/Canvas/Drill/PopupDimLayer");
			drillEndFrame.SetActive(false);

			drillUI = GameObject.Find("HUD/Canvas/Drill");
			drillUI.SetActive(false);
		}

		public override void Update(float time)
		{
			base.Update(time);

			// While the drill stays completed, this requests a delayed cancel on every frame.
			if (drill.Completed)
			{
				mainLogic.DelayedTrainingCancel();
			}
		}

		/// <summary>
		/// The Drill is looked up again from the drill object before it is read.
		/// </summary>
		public override void OnKickEnded()
		{
			base.OnKickEnded();

			drill = drillObject.GetComponent<Drill>();

			if (drill.shooting)
			{
				// A cancel made mid-shot set stopShooting, so this kick ends the drill instead of
				// arming a new ball.
				if (stopShooting)
				{
					stopShooting = false;
					mainLogic.EnablePlacementMode();
				}
				else
				{
					CreateTrajectile(Game.Instance.Player.SelectedTrajectile);
					character.GoToTarget(currentShootingSpot, false, true);
				}
			}
		}

		public override void TargetCompleted(GameObject target)
		{
			OnTrainingCancel();
		}

		/// <summary>
		/// The order matters. SetDrillUI binds the labels and resets, all behaviours on the drill
		/// object are re-enabled (completion and Stop disable them), and the drill is reset again
		/// before play.
		/// </summary>
		public override void OnModeActivated()
		{
			Debug.Log("DrillMode.OnModeActivated");

			Game.Instance.SetAddedObjectsVisible(false);

			drill.SetDrillUI(drillUI, mainLogic);

			drillUI.SetActive(true);

			foreach (MonoBehaviour logic in drillObject.GetComponents<MonoBehaviour>())
			{
				logic.enabled = true;
			}

			drill.Reset();
			drill.enabled = true;

			GameObject scoreboard = drillUI.transform.FindChild("Scoreboard").gameObject;
			GameObject quantity = scoreboard.transform.FindChild("quantity").gameObject;
			GameObject units = scoreboard.transform.FindChild("units").gameObject;

			quantity.GetComponent<UnityEngine.UI.Text>().text = drill.GetQuantityAsString();
			units.GetComponent<UnityEngine.UI.Text>().text = Drill.GetUnitAsString(drill.type).ToUpper();

			if (drill.shooting)
			{
				currentShootingSpot = GameObject.Find("ShootingSpot");
				CreateTrajectile(Game.Instance.Player.SelectedTrajectile);

				Transform cameraDummy = GameObject.Find("ShootingCameraDummy").transform;
				GameObject fly = GameObject.Find("CameraFly");
				CameraController camCtrl = fly.GetComponent<CameraController>();
				camCtrl.Execute(mainCamera, mainCamera.transform, cameraDummy, 1.0f);
				// The plane faces the camera dummy 0.5 units in front of it, and ProcessInput
				// projects the pointer onto it to place the trail.
				plane = new Plane(-cameraDummy.forward, cameraDummy.position + cameraDummy.forward * 0.5f);

				character.GoToTarget(currentShootingSpot, false, true);
			}
			else
			{
				// Non-shooting drills are driven by the character's exercise handling instead of
				// kicks.
				character.StartDrill(drillObject);
			}

			trainingUI.SetActive(true);

			GameObject countGo = trainingUI.transform.Find("Count").gameObject;
			// The training UI's rep counter is hidden for drills and shown again on deactivation.
			countGo.SetActive(false);

			GameObject cancelButton = trainingUI.transform.FindChild("CancelButton").gameObject;
			Util.SetButtonEnabled(cancelButton, true);
		}

		public override void OnBallOnGround()
		{
			drillObject.GetComponent<Drill>().OnBallOnGround();
		}

		public override void OnBallKickUp()
		{
			drillObject.GetComponent<Drill>().OnBallKickUp();
		}

		public override void OnKickBall()
		{
			base.OnKickBall();
			drillObject.GetComponent<Drill>().OnBallKicked();
		}

		public override bool OnModeDeactivated()
		{
			Debug.Log("DrillMode.OnModeDeactivated");
			bool result = base.OnModeDeactivated();

			GameObject countGo = trainingUI.transform.Find("Count").gameObject;
			countGo.SetActive(true);

			trainingUI.SetActive(false);

			drillUI.SetActive(false);

			// For shooting drills the shoot target is faded out if it is mid fade-in, the
			// character is stopped, any live ball is destroyed and the camera flies back to the
			// placement view.
			if (drill.shooting)
			{
				if (shootTarget.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("ShootTargetFadeIn"))
				{
					Debug.Log("after kick ended, fade shoot target out if faded in");
					shootTarget.GetComponent<Animator>().SetTrigger(Animator.StringToHash("ShootTargetFadeOut"));
				}

				character.Cancel();
				
				if (trajectileObject)
				{
					Object.Destroy(trajectileObject);
					trajectileObject = null;
				}
				
				Transform cameraDummy = GameObject.Find("PlacementCameraDummy").transform;
				GameObject fly = GameObject.Find("CameraFly");
				CameraController camCtrl = fly.GetComponent<CameraController>();
				camCtrl.Execute(mainCamera, mainCamera.transform, cameraDummy, 1.0f);
			}

			// The drill object is destroyed on every deactivation, so a new one must be supplied
			// through SetDrillObject before the next run.
			Object.Destroy(drillObject);

			return true;
		}

		/// <summary>
		/// Shooting drills move the trail to where the pointer ray meets the plane, and swipe
		/// handling is skipped while the character is already shooting.
		/// </summary>
		public override void ProcessInput(float time, Vector3 position, bool buttonPressed)
		{
			base.ProcessInput(time, position, buttonPressed);
			Drill drill = drillObject.GetComponent<Drill>();
			if (drill.shooting)
			{
				Ray ray = mainCamera.ScreenPointToRay(position);
				float distance = 0;
				if (plane.Raycast(ray, out distance))
				{
					trailObject.transform.position = ray.GetPoint(distance);
				}
			
				if (character.ActiveState != Character.State.EShoot)
				{
					HandleSwipeGesture(time, position, buttonPressed);
				}
			}
		}

		protected override void ObjectClicked(GameObject gameObject, Vector3 position)
		{
			base.ObjectClicked(gameObject, position);
			character.OnTap(position);
		}

		/// <summary>
		/// Stops the drill first. A shooting drill goes to placement at once unless a shot is in
		/// progress, in which case OnKickEnded finishes the cancel.
		/// </summary>
		public override void OnTrainingCancel()
		{
			Debug.Log("Cancelling drill mode..");

			base.OnTrainingCancel();

			drillObject.GetComponent<Drill>().Stop();

			if (drillObject.GetComponent<Drill>().shooting)
			{
				if (character.ActiveState != Character.State.EShoot)
				{
					mainLogic.EnablePlacementMode();
				}
				else
				{
					stopShooting = true;
				}
			}
			else
			{
				character.StopExercise();
				
				mainLogic.EnablePlacementMode();
			}
		}

		/// <summary>
		/// Caches the Drill component that Update and OnModeActivated read.
		/// </summary>
		public void SetDrillObject(GameObject go)
		{
			drillObject = go;
			drill = drillObject.GetComponent<Drill>();
		}
	}
}
