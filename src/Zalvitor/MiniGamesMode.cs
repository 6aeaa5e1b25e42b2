/*
 * Runs one drill session: activation gathers tagged ground targets and shooting spots, binds the
 * drill to its UI and calls StartDrill. Shooting drills then cycle through OnKickBall, OnKickEnded
 * and NextGroundTarget, and keepie-uppie drills are handed to the character. Ending is routed
 * through flags. OnDrillCompleted either finishes at once, asks the character to stop exercising
 * so that AllowExerciseStop finishes, or waits for OnKickEnded. OnTrainingCancel uses stopShooting
 * or cancelEnabled to send the same callbacks to the main menu load mode. Deactivation reshows UI
 * hidden in Initialize and destroys the scene objects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Zalvitor
{
    public class MiniGamesMode : GameMode
    {
        /// <summary>
        /// Gates swipe handling in ProcessInput; cleared by a target-game kick and set again by
        /// NextGroundTarget, AllowShooting or StartDrill.
        /// </summary>
        bool shootingAllowed = true;
		/// <summary>
		/// Set when a cancel arrives mid-shot; OnKickEnded consumes it and loads the main menu
		/// instead of the next shot.
		/// </summary>
		Boolean stopShooting = false;
		/// <summary>
		/// Set when the drill completes during a shot, so OnKickEnded runs DrillCompletionActions.
		/// </summary>
		Boolean drillCompletedWaitKickEnded = false;

		List<GameObject> trajectiles = new List<GameObject>();
		List<GameObject> oldGroundTargets = new List<GameObject>();
		/// <summary>
		/// Used as a set (key equals value) of target indices already given in the current drill.
		/// </summary>
		Dictionary<int, int> usedGroundTargetIndices = new Dictionary<int, int>();
		GameObject[] groundTargets;
		GameObject currentGroundTarget;
		GameObject[] shootingSpots;
		private GameObject drillUI;
		private Drill drill;
		private GameObject drillObject;
		private GameObject placementUIRoot;
		private GameObject placementUIDynamic;
		private GameObject menu;
		private GameObject inventory;
		private GameObject storyBox;
		private DrillEndFrame drillEndFrame;
		/// <summary>
		/// Set by a keepie-uppie cancel so AllowExerciseStop leaves for the main menu instead of
		/// finishing the drill.
		/// </summary>
		private Boolean cancelEnabled = false;
		/// <summary>
		/// Tells OnModeDeactivated whether the character's exercise still needs stopping.
		/// </summary>
		private Boolean drillCompleted = false;

		public MiniGamesMode():base()
		{
		}

        public override void Initialize(MainLogic ml)
		{
			base.Initialize(ml);
			// The finds come before SetActive(false) because GameObject.Find only returns active
			// objects; the stored references let OnModeDeactivated show them again.
			drillUI = GameObject.Find("HUD/Canvas/Drill");
			placementUIRoot = GameObject.Find("PlacementUI");
			placementUIDynamic = placementUIRoot.transform.FindChild("Dynamic").gameObject;
			placementUIRoot.SetActive(false);
			menu = GameObject.Find("ItemsPanel");
			menu.SetActive(false);
			inventory = GameObject.Find( "HUD/Canvas/Training/Inventory" );
			inventory.SetActive(false);
			GameObject hud = GameObject.Find ("HUD");
			storyBox = hud.transform.FindChild("Canvas/Training/Calendar").gameObject;
			storyBox.SetActive(false);
			drillEndFrame = new DrillEndFrame(ml);
			drillUI.SetActive(false);
        }

		public override void Update(float time)
		{
			base.Update(time);
			
			if(drillEndFrame.IsVisible())
			{
				drillEndFrame.Update();
			}
		}

		public void AllowShooting()
		{
			shootingAllowed = true;
		}

		public void NextGroundTarget()
		{
			// Only the target game moves its target after each shot.
			if(drill.type == Drill.Type.ETargetGame)
			{
				shootingAllowed = true;
				
				//disable old ground target
				GameObject groundTargetClone = GameObject.Instantiate(drillObject);
				groundTargetClone.GetComponent<Animator>().enabled = false;
				groundTargetClone.GetComponent<Drill>().enabled = false;
				groundTargetClone.transform.FindChild("targetplane").gameObject.SetActive(false);
				oldGroundTargets.Add(groundTargetClone);
				//enable new ground targets
				
				
				int groundTargetIndex = UnityEngine.Random.Range(0, groundTargets.Length);
				// Redraws until an index not yet used in this drill comes up.
				while(usedGroundTargetIndices.ContainsKey(groundTargetIndex))
				{
					groundTargetIndex = UnityEngine.Random.Range(0, groundTargets.Length);
				}
				usedGroundTargetIndices.Add(groundTargetIndex,groundTargetIndex);
				
				currentGroundTarget = groundTargets[groundTargetIndex];
				drillObject.transform.position = currentGroundTarget.transform.position;
				// The drill gets the distance from the new target to the spot the player shoots
				// from.
				float distance = (currentGroundTarget.transform.position - currentShootingSpot.transform.position).magnitude;
				drill.SetCurrentDistance(distance);
			}
		}

		public override void OnKickEnded()
		{
			base.OnKickEnded();
			// Only shooting drills act on kick end, and a pending cancel comes before a pending
			// completion.
			if(drill.shooting)
			{
				if (stopShooting)
				{
					stopShooting = false;
					mainLogic.EnableMainMenuLoadMode();
				}
				else
				{
					if(drillCompletedWaitKickEnded) //drill was completed, now kick ended too
					{
						DrillCompletionActions();
					}
					else
					{
						if(drill.type == Drill.Type.EPointGame)
						{
							
							// A point game moves to a random spot after each shot; the same spot
							// can be drawn, and SetupShootingSpot then leaves the camera alone.
							GameObject newShootingSpot = shootingSpots[UnityEngine.Random.Range(0,shootingSpots.Length)];
							
							WarpPlayerNearShootingSpot (newShootingSpot);
							
							SetupShootingSpot(newShootingSpot);
						}
						
						
						CreateTrajectile(Game.Instance.Player.SelectedTrajectile);
						
						
						character.GoToTarget(currentShootingSpot, false, true);
					}
				}
			}
		}

		private void SetupShootingSpot(GameObject newShootingSpot)
		{
			// The camera flies only when the spot changes, to the spot's "Camera" child.
			if( newShootingSpot != currentShootingSpot )
			{
				currentShootingSpot = newShootingSpot;
				SetupNewCamera( currentShootingSpot.transform.FindChild("Camera").transform );
			}
		}

		protected override void CreateTrajectile(ItemListDefinition data)
		{
			base.CreateTrajectile(data);
			if(drill.type == Drill.Type.EDistanceGame)
			{
				// In a distance game the new projectile gets a DistanceGameLogic linked to the
				// drill and this mode.
				DistanceGameLogic distanceGameLogic = trajectileObject.AddComponent<DistanceGameLogic>();
				distanceGameLogic.drill = drill;
				distanceGameLogic.SetMiniGameModeIf(this);
			}

			// Every projectile is tracked so the next StartDrill can destroy it.
			trajectiles.Add(trajectileObject);
		}

		public override void TargetCompleted( GameObject target )
		{
		}

		/// <summary>
		/// Passing true swaps in a fresh drill object from Game and rebinds it to the drill UI
		/// before the drill is reset.
		/// </summary>
		public void StartDrill(Boolean resetDrillObject = false)
		{
			//enable shooting
			shootingAllowed = true;
			drillCompleted = false;
			drillCompletedWaitKickEnded = false;

			//destroy old trajectiles
			foreach(GameObject trajectile in trajectiles)
			{
				GameObject.Destroy(trajectile);
			}
			trajectiles.Clear();
			//destroy old groundTargets
			foreach(GameObject groundTarget in oldGroundTargets)
			{
				GameObject.Destroy(groundTarget);
			}
			oldGroundTargets.Clear();

			if(resetDrillObject)
			{
				Game.Instance.ResetDrillObject();
				drillObject = Game.Instance.drillObject;
				drill = drillObject.GetComponent<Drill>();
				drill.SetDrillUI(drillUI,mainLogic);
			}

			// enable drill experience logic

			foreach (MonoBehaviour behaviour in drillObject.GetComponents<MonoBehaviour>())
			{
				behaviour.enabled = true;
			}
			
			drill.Reset();
			drill.enabled = true;

			GameObject scoreboard = drillUI.transform.FindChild("Scoreboard").gameObject;
			GameObject quantity = scoreboard.transform.FindChild("quantity").gameObject;
			GameObject units = scoreboard.transform.FindChild("units").gameObject;
			
			quantity.GetComponent<Text>().text = drill.GetQuantityAsString();
			units.GetComponent<Text>().text = Drill.GetUnitAsString(drill.type).ToUpper();

			GameObject newShootingSpot = null;
			// setup shooting
			
			if(drill.shooting)
			{
				// Ground-target drills start from one random target, a fixed shooting spot and a
				// fixed player start; only the target game sends a distance at the start.
				if(drill.type == Drill.Type.ETargetGame || drill.type == Drill.Type.EDistanceGame) //ground target -> select random ground target
				{
					usedGroundTargetIndices.Clear();
					int groundTargetIndex = UnityEngine.Random.Range(0, groundTargets.Length);
					
					usedGroundTargetIndices.Add(groundTargetIndex,groundTargetIndex);
					
					currentGroundTarget = groundTargets[groundTargetIndex];
					
					drillObject.transform.position = currentGroundTarget.transform.position;
					
					newShootingSpot = GameObject.Find("GroundTargetShootingSpot");

					character.ForcePosition(GameObject.Find("GroundTargetPlayerStartPosition").transform.position);
					
					if(drill.type == Drill.Type.ETargetGame)
					{
						float distance = (currentGroundTarget.transform.position - newShootingSpot.transform.position).magnitude;
						drill.SetCurrentDistance(distance);
					}

				}
				else
				{
					// Other shooting drills start at a random shooting spot with the player warped
					// beside it.
					newShootingSpot = shootingSpots[UnityEngine.Random.Range(0,shootingSpots.Length)];
					WarpPlayerNearShootingSpot (newShootingSpot);
				}

				SetupShootingSpot(newShootingSpot);
				CreateTrajectile(Game.Instance.Player.SelectedTrajectile);
				character.GoToTarget( currentShootingSpot, false, true );
			}
			else // setup keep-uppie
			{
				// Keepie-uppie has no shooting spot: the camera goes to the drill's own transform
				// and the character starts the drill on the drill object.
				character.ForcePosition( GameObject.Find ("KeepieUppiePlayerStartPosition").transform.position );
				SetupNewCamera( drill.GetCameraTransform() );
				character.StartDrill(drillObject);
			}
		}

		private void WarpPlayerNearShootingSpot (GameObject newShootingSpot)
		{
			Vector3 shootSpotPos = newShootingSpot.transform.position;
			Vector3 playerOffsetPos = newShootingSpot.transform.FindChild ("PlayerOffset").transform.position;
			
			// The player lands 2 units past PlayerOffset, away from the spot: spot (0,0,0) and
			// offset (1,0,0) give (3,0,0).
			Vector3 targetPoint = playerOffsetPos + (playerOffsetPos - shootSpotPos).normalized * 2;
			character.ForcePosition (targetPoint);
		}

		public override void OnBallOnGround ()
		{
			drill.OnBallOnGround();
		}

		private void SetupNewCamera( Transform target )
		{
			GameObject cf = GameObject.Find( "CameraFly" );
			CameraController cc = cf.GetComponent<CameraController>();
			// The fly camera moves the main camera to the target; the last argument passed is
			// 1.0f.
			cc.Execute( GameMode.mainCamera, GameMode.mainCamera.transform, target, 1.0f );
			// The plane faces back along -forward, 0.5 units in front of the target; ProcessInput
			// projects the pointer onto it.
			plane = new Plane( -target.forward, target.position + target.forward * 0.5f );
		}

        public override void OnModeActivated()
        {
			base.OnModeActivated();
            Debug.Log("MiniGamesMode.OnModeActivated");
			
			GameMode.scene.SetActive(true);
			
			// The tagged arrays must be filled before StartDrill picks targets and spots from
			// them.
			groundTargets = GameObject.FindGameObjectsWithTag("GroundTarget");
			shootingSpots = GameObject.FindGameObjectsWithTag("ShootingSpot");
			
			SetupNewGoal();
			GameObject mainCam = GameObject.Find( "Scene/Main Camera" );
			// The main camera is set before StartDrill, whose SetupNewCamera and later raycasts
			// use it.
			GameMode.mainCamera = mainCam.GetComponent<Camera>();
			
			Game.Instance.SetAddedObjectsVisible( false );
			
			drillObject = Game.Instance.drillObject;
			drill = drillObject.GetComponent<Drill>();
			drill.SetDrillUI(drillUI,mainLogic);
			drillUI.SetActive(true);

			GameMode.trainingUI.SetActive(true);

			GameObject count = GameMode.trainingUI.transform.Find("Count").gameObject;
			count.SetActive(false);
			
			GameObject cancelButton = GameMode.trainingUI.transform.FindChild("CancelButton").gameObject;
			Util.SetButtonEnabled(cancelButton,true);
			
			StartDrill();
		}

		public override void OnBallKickUp()
		{
			//drill will inform minigamemode when target destroys etc..
			drill.OnBallKickUp();
		}

		public override void AllowExerciseStop()
		{
			Debug.Log("MiniGamesMode.AllowExerciseStop");
			base.AllowExerciseStop();
			// A pending keepie-uppie cancel goes to the main menu and is cleared; any other stop
			// finishes the drill.
			if( cancelEnabled )
			{
				cancelEnabled = false;
				mainLogic.EnableMainMenuLoadMode();
			}
			else
			{
				DrillCompletionActions();
			}
        }

		public override void OnKickBall()
		{
			Debug.Log("OnKickBall");
			//notify trajectile of the kick
			if(drill.type == Drill.Type.EDistanceGame)
			{
				DistanceGameLogic distanceGameLogic = trajectileObject.GetComponent<DistanceGameLogic>();				
				distanceGameLogic.ballKicked = true;
			}
			else if(drill.type == Drill.Type.ETargetGame)
			{
				shootingAllowed = false;
			}

			base.OnKickBall();

			drill.OnBallKicked();
        }

		private void DrillCompletionActions()
		{
			Debug.Log("DrillCompletionActions");
			// The wait flag is cleared so a later OnKickEnded does not run completion again.
			drillCompletedWaitKickEnded = false;

			character.StopExercise();
			character.Cancel();

			drillEndFrame.SetDrill(drill);
			drillEndFrame.SetScore(drill.totalScore);
			drillCompleted = true;

		
			if(drill.shooting)
			{

				// The fade-out trigger is set only when the shoot target is in its fade-in state.
				if(GameMode.shootTarget.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("ShootTargetFadeIn"))
				{
					Debug.Log ("after kick ended, fade shoot target out if faded in");
					GameMode.shootTarget.GetComponent<Animator>().SetTrigger (Animator.StringToHash ("ShootTargetFadeOut"));
				}
			}

			drillEndFrame.SetVisible(true);
		}

		public override void OnDrillCompleted()
		{
			Debug.Log("MiniGamesMode.OnDrillCompleted");

			// Mid-shot, completion waits for OnKickEnded; during an exercise, the character is
			// asked to stop and AllowExerciseStop finishes; otherwise the drill finishes now.
			if( character.ActiveState != Character.State.EShoot )
			{
				Debug.Log("OnDrillCompleted: " + character.ActiveState );

				if( character.ActiveState == Character.State.EExercise )
				{
					character.RequestExerciseStop();
				}
				else
				{
					DrillCompletionActions();
				}
			}
			else
			{
				Debug.Log( "OnDrillCompletedWaitKickEnded: " + character.ActiveState );
				drillCompletedWaitKickEnded = true;
			}
		}

		public void RankReceived( int rank )
		{
			drillEndFrame.SetRank( rank );
		}

		public override bool OnModeDeactivated()
		{
			Debug.Log("MiniGamesMode.OnModeDeactivated");

			bool result = base.OnModeDeactivated();

			// After the base call, the ad request and a stop of any unfinished exercise come
			// before the scene is torn down.
			Game.Instance.AdManager.RequestFullScreenAd();

			if(!drillCompleted)
			{
				character.StopExercise();
			}

			// Shows again the UI that Initialize hid.
			placementUIRoot.SetActive(true);
			menu.SetActive(true);
			inventory.SetActive( true );
			storyBox.SetActive( true );

			GameObject.Destroy(drillObject);

			Game.Instance.DestroyObjects();
			Game.Instance.DestroyAddedObjects();
			
			GameObject scene = GameObject.Find("Scene");
			GameObject.Destroy(scene);
			
			// HACK: clear the level data that has been loaded until the moment.
			GameObject baseObject = GameObject.Find("Base");
			GameObject.Destroy(baseObject);
			
			// Always returns true, whatever the base call reports.
			return true;
        }

		public override void ProcessInput(float time, Vector3 position, bool buttonPressed)
		{
			base.ProcessInput( time, position, buttonPressed );

			if(drill.shooting)
			{
				// For drawing sphere
				Ray ray = mainCamera.ScreenPointToRay( position );
				
				float distance = 0.0f;
				if( plane.Raycast( ray, out distance ) )
				{
					trailObject.transform.position = ray.GetPoint( distance );
				}
				
				// Swipes are ignored mid-shot and while shootingAllowed is false.
				if( character.ActiveState != Character.State.EShoot && shootingAllowed)
				{
					HandleSwipeGesture( time, position, buttonPressed );
				}
			}
        }

		protected override void ObjectClicked(GameObject gameObject, Vector3 position)
		{
			base.ObjectClicked(gameObject, position);

			character.OnTap( position );
        }

		public override void OnTrainingCancel()
        {
			Debug.Log("Cancelling drill mode..");
			base.OnTrainingCancel();
			// The drill is stopped first; how the mode is left depends on the drill kind and the
			// character's state.
			drill.Stop();
			if(drill.shooting)
			{
				// With no shot in flight the main menu loads now; mid-shot, stopShooting defers
				// this to OnKickEnded.
				if(character.ActiveState != Character.State.EShoot)
				{
					Debug.Log("enable mainmenuloadmode: " + character.ActiveState );
					mainLogic.EnableMainMenuLoadMode();
				}
				else
				{
					Debug.Log("stop shooting: " + character.ActiveState );
					stopShooting = true;
				}
			}
			else // Keep Uppie
			{
				// Cancel exercise
				cancelEnabled = true;
				// Keepie-uppie exits once the exercise stop comes back through AllowExerciseStop,
				// which sees cancelEnabled.
				character.RequestExerciseStop();
			}
        }
    }
}
