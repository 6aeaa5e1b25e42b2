/*
 * Game mode for repeated shooting from one chosen spot. SetCurrentShootingSpot must run before
 * activation, because OnModeActivated uses the spot and its camera dummy. Activation subscribes to
 * trajectile and task events, shows the training UI, creates a trajectile, flies the camera to the
 * dummy, builds the input plane and sends the character to the spot. After each kick, it either
 * returns to placement if a cancel came during the shot, or creates a new trajectile and sends the
 * character back unless energy is out. Deactivation undoes the subscriptions, UI, trajectile and
 * camera.
 */
using UnityEngine;
using System;

namespace Zalvitor
{
	public class ShootingMode : GameMode
	{
		/// <summary>
		/// Set when a cancel arrives during a shot and consumed by the next OnKickEnded.
		/// </summary>
		private bool stopShooting = false;
		/// <summary>
		/// Guards the task-event unsubscription, which runs both from the tasks' own Disposing
		/// event and from OnModeDeactivated.
		/// </summary>
		private bool tasksDisposed = false;
		Transform shootingCameraTransform;

		public ShootingMode()
		{
		}

		public override void Initialize(MainLogic ml)
		{
			base.Initialize(ml);
		}

		public override void Update(float time)
		{
			base.Update(time);
		}

		public override void OnKickEnded()
		{
			base.OnKickEnded();
			if (stopShooting)
			{
				stopShooting = false;
				mainLogic.EnablePlacementMode();
			}
			else
			{
				if (character.ActiveState != Character.State.EEnergyOut)
				{
					CreateTrajectile(Game.Instance.Player.SelectedTrajectile);
					character.GoToTarget(currentShootingSpot, false, true);
				} 
			}
		}
		
		public void SetCurrentShootingSpot(GameObject kickButton)
		{
			currentShootingSpot = kickButton.GetComponent<ShootingSpot>().shootingSpot;
			// Cached for OnModeActivated, which flies the camera here and places the swipe plane
			// from it.
			shootingCameraTransform = currentShootingSpot.transform.FindChild("ShootingCameraDummy");
		}

		private void Player_TrajectileChanged (object sender, System.EventArgs e)
		{
			RecreateTrajectile(Game.Instance.Player.SelectedTrajectile);
		}

		public override void OnModeActivated()
		{
			base.OnModeActivated();
			stopShooting = false;
			Game.Instance.Player.TrajectileChanged += Player_TrajectileChanged;

			GameObject countUI = trainingUI.transform.Find("Count").gameObject;
			countUI.SetActive(false);

			SetWearingUIEnabled(true);
			UpdateWearingUI();
			mainLogic.HideMenuButton();
			Game.Instance.EnableLogicScripts();
			SetScoring(true);
			swipeState = SwipeState.ESwipeNotStarted;
			
			CreateTrajectile(Game.Instance.Player.SelectedTrajectile);

			trainingUI.SetActive(true);

			GameObject cancelButton = trainingUI.transform.FindChild("CancelButton").gameObject;
			Util.SetButtonEnabled(cancelButton, true);
			Transform shootingCameraDummy = shootingCameraTransform;
			GameObject cameraFly = GameObject.Find("CameraFly");
			CameraController cameraController = cameraFly.GetComponent<CameraController>();
			cameraController.Execute(mainCamera, mainCamera.transform, shootingCameraDummy, 1.0f);
			// The plane faces the camera and lies 0.5 units in front of the dummy. For example, a
			// dummy at the origin facing +z gives a plane through (0, 0, 0.5) with normal (0, 0,
			// -1).
			plane = new Plane(-shootingCameraDummy.forward, shootingCameraDummy.position + shootingCameraDummy.forward * 0.5f);
			character.DisallowLongIdle();
			character.GoToTarget(currentShootingSpot, false, true);


			if (GameMode.tasks != null)
			{
				GameMode.tasks.TaskClicked += new EventHandler<ItemSelectedEventArgs>(Tasks_TaskClicked);
				GameMode.tasks.Disposing += new EventHandler(Tasks_Disposing);
				tasksDisposed = false;
			}
		}

		public override bool OnModeDeactivated()
		{
			bool returnValue = base.OnModeDeactivated();

			Game.Instance.Player.TrajectileChanged -= Player_TrajectileChanged;

			if (GameMode.tasks != null)
			{
				// Called directly to unsubscribe. tasksDisposed makes it do nothing if the tasks
				// already raised Disposing.
				Tasks_Disposing(GameMode.tasks, EventArgs.Empty);
			}

			GameObject shootingSpots = GameObject.Find("Scene/ShootingSpots");
			shootingSpots.SetActive(true);

			Debug.Log("ShootingMode.OnModeDeactivated");
			Game.Instance.AdManager.RequestFullScreenAd();
			Game.Instance.DisableLogicScripts();

			SetScoring(false);

			character.Cancel();

			GameObject countUI = trainingUI.transform.Find("Count").gameObject;
			countUI.SetActive(true);

			SetWearingUIEnabled(false);

			if (trajectileObject)
			{
				UnityEngine.Object.Destroy(trajectileObject);
				trajectileObject = null;
			}

			trainingUI.SetActive(false);

			Transform placementCameraDummy = GameObject.Find("PlacementCameraDummy").transform;
			GameObject cameraFly = GameObject.Find("CameraFly");
			CameraController cameraController = cameraFly.GetComponent<CameraController>();
			cameraController.Execute(mainCamera, mainCamera.transform, placementCameraDummy, 1.0f);

			character.AllowLongIdle();

			return returnValue;
		}

		/// <summary>
		/// Switches to placement mode, then forwards the click to the now active mode as a
		/// PlacementMode.
		/// </summary>
		void Tasks_TaskClicked(object sender, ItemSelectedEventArgs e)
		{
			mainLogic.EnablePlacementMode();
			((PlacementMode)mainLogic.activeMode).Tasks_TaskClicked(sender, e);
		}

		void Tasks_Disposing (object sender, System.EventArgs e)
		{
			if (GameMode.tasks != null && tasksDisposed == false)
			{
				GameMode.tasks.TaskClicked -= new EventHandler<ItemSelectedEventArgs>(Tasks_TaskClicked);
				GameMode.tasks.Disposing -= new EventHandler(Tasks_Disposing);
				tasksDisposed = true;
			}
		}
		
		public override void ProcessInput(float time, Vector3 position, bool buttonPressed)
		{
			base.ProcessInput(time, position, buttonPressed);
			// Input is ignored while the calendar is visible.
			if (Game.Instance.Calendar.IsVisible())
			{
				return;
			}

			// Moves the trail to the pointer's projection on the swipe plane.
			Ray ray = mainCamera.ScreenPointToRay(position);
			float distance = 0.0f;
			if (plane.Raycast(ray, out distance))
			{
				Vector3 handPos = ray.GetPoint(distance);
				trailObject.transform.position = handPos;
			}

			// Swipes start nothing while a shot is running or energy is out.
			if (character.ActiveState != Character.State.EShoot && character.ActiveState != Character.State.EEnergyOut)
			{
				HandleSwipeGesture(time, position, buttonPressed);
			}
		}

		public override void OnTrainingCancel()
		{
			base.OnTrainingCancel();

			// During a shot, returning to placement is deferred to OnKickEnded through
			// stopShooting.
			if (character.ActiveState != Character.State.EShoot)
			{
				mainLogic.EnablePlacementMode();
			}
			else
			{
				stopShooting = true;
			}
		}
	}
}
