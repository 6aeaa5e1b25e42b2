/*
 * Runs the mode in which the player adds items from the item menu or taps existing objects, then
 * drags, rotates, clones or attaches one object at a time while physics on all added objects is
 * frozen, and drags the camera along z otherwise. OnModeActivated subscribes to item-list and task
 * events, flies the camera in and rebuilds the drop targets; OnModeDeactivated undoes the
 * subscriptions, so the two must be called in pairs. A menu selection goes through
 * HandleItemSelection, which instantiates the prefab and stores objectToBePlaced and
 * stateToEnable, and ProcessSelection later hands that object to EnablePlacementMode or to another
 * mode through mainLogic. ProcessInput runs per frame and chooses between dragging the placement
 * object through the drop targets and dragging the camera, whose movement Update then smooths. A
 * non-null placementObject marks placement as active, and EnablePlacementMode and
 * DisablePlacementMode freeze and unfreeze physics around it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;


namespace Zalvitor
{

	/// <summary>
	/// At most one object is in placement at a time; most handlers test placementObject first, and
	/// the 2D placement UI and the 3D indicator are visible only while it is set.
	/// </summary>
	public class PlacementMode : GameMode
	{
		/// <summary>
		/// Children of the scene's "ObjectSpots" object, rebuilt by RefreshAfterSceneLoad; these
		/// are the candidate positions passed to FindFreePositionForObject.
		/// </summary>
		private List<GameObject> objectSpotList = new List<GameObject>();
		private bool loadNextScene = false;
		/// <summary>
		/// Position Update moves the camera toward while isInterpolatingCamera is set; camera
		/// dragging changes only its z.
		/// </summary>
		private Vector3 targetCameraPosition = Vector3.zero;

		/// <summary>
		/// Rebuilt by RefreshDropTargets with the scene's targets first and ground last, so in
		/// HandlePlacementInput ground is tried only after every other target misses.
		/// </summary>
		private List<DropTarget> dropTargets = new List<DropTarget>();
		/// <summary>
		/// Last drop target that accepted Place during an object drag; once the press is released,
		/// ProcessInput asks it to Attach the placement object.
		/// </summary>
		private DropTarget activeDropTarget;

		private GameObject menu;

		private GameObject placementUIRoot;
		private GameObject placementUIRoot3D;
		/// <summary>
		/// Child of the placement UI whose anchors are set to the placement object's viewport
		/// point, so its buttons follow the object on screen.
		/// </summary>
		private GameObject placementUIDynamic;

		CameraController cameraController;
		/// <summary>
		/// Ground drop target appended to dropTargets on every refresh.
		/// </summary>
		Ground ground = new Ground();

		GameObject placementObject;
		Vector3 lastHitPosition = Vector3.zero;
		RaycastHit[] placementObjectGroup;

		/// <summary>
		/// Set when a press starts on the placement object and cleared on release; while set, the
		/// dynamic UI neither takes input nor blocks raycasts.
		/// </summary>
		bool isDraggingObject;
		bool isDraggingCamera;
		/// <summary>
		/// Stays true after the camera drag ends, until Update brings the camera within 0.01 of its
		/// target.
		/// </summary>
		bool isInterpolatingCamera;

		GameObject plusButton;
		GameObject okButton;

		GameObject rotateXButton;
		GameObject rotateYButton;

		/// <summary>
		/// True between a rotate button's pointer down and pointer up; while set, ProcessInput
		/// starts neither an object drag nor a camera drag.
		/// </summary>
		bool rotatePlacementObject;

		GameObject shootingModeButton;

		/// <summary>
		/// Keeps the task events from being unsubscribed twice, because Tasks_Disposing runs both
		/// as the Disposing handler and from OnModeDeactivated.
		/// </summary>
		bool tasksDisposed;

		/// <summary>
		/// Written by HandleItemSelection and read by ProcessSelection, which resets it to ENone
		/// after dispatching.
		/// </summary>
		GameState stateToEnable;
		GameObject objectToBePlaced;

		public PlacementMode()
		{
		}

		/// <summary>
		/// Looks up the placement UI by name and path; each lookup assumes the object exists, and a
		/// missing one fails at the member access that follows.
		/// </summary>
		public override void Initialize(MainLogic ml)
		{
			base.Initialize (ml);

			placementUIRoot = GameObject.Find ("PlacementUI");
			placementUIDynamic = placementUIRoot.transform.FindChild ("Dynamic").gameObject;
			placementUIRoot.SetActive (false);

			// The 3D indicator is instantiated from Resources and owned by this mode; Uninitialize
			// destroys it.
			placementUIRoot3D = Object.Instantiate(Resources.Load("PlacementIndicator3D")) as GameObject;
			placementUIRoot3D.name = "PlacementHelper";
			placementUIRoot3D.SetActive (false);

			plusButton = placementUIRoot.transform.Find("Static/Plus").gameObject;
			plusButton.SetActive (false);

			okButton = placementUIRoot.transform.Find ("Static/OK").gameObject;

			rotateXButton = placementUIDynamic.transform.Find ("RotateX").gameObject;
			rotateXButton.SetActive (false);

			rotateYButton = placementUIDynamic.transform.Find ("RotateY").gameObject;
			rotateYButton.SetActive (false);

			placementUIRoot.SetActive (false);

			menu = GameObject.Find ("ItemsPanel");
		}

		public override void Uninitialize()
		{
			base.Uninitialize ();
			Object.Destroy (placementUIRoot3D);
		}

		/// <summary>
		/// Has to run after each scene load and before items are placed, since
		/// FindFreePositionForObject searches objectSpotList; clearing first keeps the previous
		/// scene's spots out. A scene without an "ObjectSpots" object fails on the loop's first
		/// access.
		/// </summary>
		public void RefreshAfterSceneLoad(GameObject s)
		{
			scene = s;
			objectSpotList.Clear();
			GameObject objectSpots = GameObject.Find("ObjectSpots");
			for (int childIndex = 0; childIndex < objectSpots.transform.childCount; childIndex++)
			{
				objectSpotList.Add(objectSpots.transform.GetChild(childIndex).gameObject);
			}
		}

		/// <summary>
		/// Leaves the object where it was dragged and only ends placement.
		/// </summary>
		public void OnPlacementUIOk()
		{
			DisablePlacementMode ();
		}

		/// <summary>
		/// The drop target is cleared so ProcessInput cannot attach the object later, and the
		/// object leaves the added-objects registry before it is destroyed, so the UnfreezePhysics
		/// call inside DisablePlacementMode does not visit it.
		/// </summary>
		public void OnPlacementUICancel()
		{
			activeDropTarget = null;
			Game.Instance.RemoveFromAddedObjects (placementObject);
			Object.Destroy (placementObject);
			DisablePlacementMode ();
		}

		/// <summary>
		/// Clones the current object's prefab and makes the clone the new placement object, so the
		/// original stays where it is. The clone is frozen like every other added object while the
		/// mode is active and starts at the original's pose. A pileable clone is stacked at that
		/// spot; any other clone is moved to a free object spot and set down on the plane at its
		/// bounds center. The dynamic UI then moves to the clone.
		/// </summary>
		public void OnPlacementUIAddObject()
		{
			if (placementObject != null)
			{
				ObjectData objectData = placementObject.GetComponent<ObjectData> ();

				GameObject clone = Object.Instantiate(Resources.Load(objectData.Item.Prefab)) as GameObject;
				FreezeObject(clone);

				clone.transform.position = placementObject.transform.position;
				clone.transform.rotation = placementObject.transform.rotation;

				Game.Instance.AddToAddedObjects(clone);

				placementObject = clone;

				if (objectData.pileable)
				{
					PlacementHelper.PileObject (placementObject.transform.position, placementObject);
				}
				else
				{
					placementObject.transform.position = FindFreePositionForObject(placementObject, mainCamera, objectSpotList, IgnoreGroundLayerForRaycast());
					Bounds objectBounds = PlacementHelper.GetObjectBounds(placementObject);
					PlacementHelper.PlaceObjectOnPlane(placementObject, objectBounds.center);
				}

				Vector3 viewPoint = mainCamera.WorldToViewportPoint(placementObject.transform.position);
				placementUIDynamic.GetComponent<RectTransform>().anchorMin = viewPoint;
				placementUIDynamic.GetComponent<RectTransform>().anchorMax = viewPoint;
			}
		}

		public void OnPlacementUIRotateXPointerDown()
		{
			rotatePlacementObject = true;
		}

		/// <summary>
		/// An exercise gadget turns only its "Gadget" child about world forward; any other object
		/// turns whole about its bounds center and is then piled, or set on the plane if piling
		/// fails, so the turned bounds neither sink nor float. A vertical drag of 10 gives 10
		/// degrees.
		/// </summary>
		public void OnPlacementUIRotateXPointerDrag(Vector2 delta)
		{
			if (placementObject.GetComponent<ObjectData> ().type == ObjectData.ObjectType.EExerciseGadget)
			{
				placementObject.transform.FindChild ("Gadget").Rotate (Vector3.forward, delta.y, Space.World);
			}
			else
			{
				Bounds bounds = PlacementHelper.GetObjectBounds (placementObject);
				placementObject.transform.RotateAround (bounds.center, Vector3.forward, delta.y);

				if (!PlacementHelper.PileObject (bounds.center, placementObject)) {
					PlacementHelper.PlaceObjectOnPlane (placementObject, bounds.center);
				}
			}
		}

		public void OnPlacementUIRotateXPointerUp()
		{
			rotatePlacementObject = false;
		}

		public void OnPlacementUIRotateYPointerDown()
		{
			rotatePlacementObject = true;
		}

		/// <summary>
		/// Same as the X handler, but about world up and driven by the horizontal drag component.
		/// </summary>
		public void OnPlacementUIRotateYPointerDrag(Vector2 delta)
		{
			if (placementObject.GetComponent<ObjectData> ().type == ObjectData.ObjectType.EExerciseGadget)
			{
				placementObject.transform.FindChild ("Gadget").Rotate (Vector3.up, delta.x, Space.World);
			}
			else
			{				
				Bounds bounds = PlacementHelper.GetObjectBounds (placementObject);
				placementObject.transform.RotateAround (bounds.center, Vector3.up, delta.x);

				if (!PlacementHelper.PileObject (bounds.center, placementObject)) {
					PlacementHelper.PlaceObjectOnPlane (placementObject, bounds.center);
				}
			}
		}

		public void OnPlacementUIRotateYPointerUp()
		{
			rotatePlacementObject = false;
		}

		/// <summary>
		/// Does nothing while another object is in placement or when the object has no ObjectData
		/// in its children. An already attached Attachable is refused; an unattached one first
		/// tells every drop target that an attachable placement is starting. The UI, the indicator
		/// and the buttons are then set from the object's bounds and ObjectData, the menu and
		/// calendar buttons are hidden, and physics is frozen.
		/// </summary>
		private void EnablePlacementMode(GameObject gameObject, bool pile = true)
		{
			if (placementObject != null)
			{
				return;
			}

			ObjectData od = gameObject.GetComponentInChildren <ObjectData> ();
			if (od != null)
			{
				Attachable itemAttachable = gameObject.GetComponent<Attachable> ();
				if (itemAttachable != null)
				{				
					if (itemAttachable.Attached)
					{
						return;
					}
					else
					{
						foreach (DropTarget d in dropTargets)
						{
							d.OnAttachablePlacementStart ();
						}
					}
				}

				placementObject = gameObject;
				placementUIRoot.SetActive (true);

				Bounds objectBounds = PlacementHelper.GetObjectBounds(placementObject);
				// Puts the indicator at the bottom face of the bounds, raised by 0.05.
				placementUIRoot3D.transform.position = objectBounds.center + new Vector3(0.0f, -objectBounds.extents.y + 0.05f, 0.0f);
				// Arrow offset: extents x 0.5 and z 0.3 give 0.75, so the arrows sit at plus and
				// minus 0.75 on the indicator's local x and y.
				float scale = Mathf.Max (objectBounds.extents.x, objectBounds.extents.z) + 0.25f;
				placementUIRoot3D.transform.FindChild ("Indicator/Arrow1").transform.localPosition = new Vector3(scale, 0.0f, 0.0f);
				placementUIRoot3D.transform.FindChild ("Indicator/Arrow2").transform.localPosition = new Vector3(-scale, 0.0f, 0.0f);
				placementUIRoot3D.transform.FindChild ("Indicator/Arrow3").transform.localPosition = new Vector3(0.0f, scale, 0.0f);
				placementUIRoot3D.transform.FindChild ("Indicator/Arrow4").transform.localPosition = new Vector3(0.0f, -scale, 0.0f);

				placementUIRoot3D.transform.localRotation = Quaternion.identity;
				placementUIRoot3D.SetActive (true);

				// The plus (clone), X-rotate and Y-rotate buttons each appear only when the item
				// or ObjectData enables them.
				plusButton.SetActive (od.Item.Cloneable);
				okButton.SetActive (true);
				rotateXButton.SetActive (od.rotateX);
				rotateYButton.SetActive (od.rotateY);

				Vector3 viewPoint = mainCamera.WorldToViewportPoint(placementObject.transform.position);
				placementUIDynamic.GetComponent<RectTransform>().anchorMin = viewPoint;
				placementUIDynamic.GetComponent<RectTransform>().anchorMax = viewPoint;

				mainLogic.HideCategoryList ();
				mainLogic.SetItemMenuButtonVisible (false);
                calendarButton.SetActive(false);
                Game.Instance.Calendar.SetInventoryButtonEnabled(false);


				FreezePhysics ();
			}
		}

		/// <summary>
		/// Drop targets get the end notification only when the object being released is an
		/// Attachable, matching the start notification. Physics is unfrozen even when nothing was
		/// in placement. Passing false keeps the calendar and inventory buttons hidden.
		/// </summary>
		private void DisablePlacementMode(bool makeCalendarButtonVisible = true)
		{
			if (placementObject != null)
			{
				Attachable itemAttachable = placementObject.GetComponent<Attachable> ();
				if (itemAttachable != null)
				{
					foreach (DropTarget d in dropTargets)
					{
						d.OnAttachablePlacementEnd ();
					}
				}
			}

			placementObject = null;
			placementUIRoot.SetActive (false);

			placementUIRoot3D.SetActive (false);

			mainLogic.SetItemMenuButtonVisible (true);
            calendarButton.SetActive(makeCalendarButtonVisible);
            Game.Instance.Calendar.SetInventoryButtonEnabled(makeCalendarButtonVisible);

			UnfreezePhysics ();
		}

		/// <summary>
		/// A long press starts placement only when nothing is in placement already.
		/// </summary>
		protected override void ObjectLongPressed(GameObject gameObject)
		{
			if (gameObject != null && placementObject == null)
			{
				EnablePlacementMode (gameObject);
			}
		}

		void CategoryList_SubMenuClosed(object sender, EventArgs e)
		{
        }

        /// <summary>
        /// Ends any current placement first, since EnablePlacementMode ignores a new object while
        /// one is active, and dispatches the selection at once instead of waiting for the menu to
        /// close.
        /// </summary>
        public void Tasks_TaskClicked(object sender, ItemSelectedEventArgs e)
        {
			DisablePlacementMode ();

			if (HandleItemSelection(e.Item))
			{
				ProcessSelection ();
            }
        }

        /// <summary>
        /// The selection is only stored here; it is dispatched from CategoryList_Closed once the
        /// menu has closed.
        /// </summary>
        void CategoryList_ItemSelected(object sender, ItemSelectedEventArgs e)
		{
			if (HandleItemSelection (e.Item))
			{
				Game.Instance.ItemMenu.DeactivateWithAnimation ();
			}
		}

		/// <summary>
		/// Instantiates the selected prefab, stores it in objectToBePlaced and chooses
		/// stateToEnable, returning true when a selection was stored. Exercise and drill entries
		/// with an empty prefab name store nothing and return false. The listed exercise types open
		/// their own modes; any other exercise is moved to a free spot, registered and placed like
		/// an item. Every call also sends an analytics event named after the item.
		/// </summary>
		bool HandleItemSelection(ItemListDefinition definition)
		{
			bool menuDeactivate = false;

			string playHavenContentUnitId = "CategoryItemSelected:" + definition.Name;
			Util.NewAnalyticsEvent(playHavenContentUnitId);

			if (definition.category == Category.Type.EExercises)
			{	
				if (definition.Prefab.Length > 0)
				{
					GameObject clone = Object.Instantiate (Resources.Load (definition.Prefab)) as GameObject;
					clone.name = definition.Prefab;

                    objectToBePlaced = clone;

					if (definition.Type == "BasicExercise" || definition.Type == "GadgetExercise" || definition.Type == "RunningExercise")
					{
						mainLogic.HideMenuButtonOnAnimation (true);
						stateToEnable = GameState.EExercise;
						menuDeactivate = true;
					}
					else if (definition.Type == "BallExercise")
					{
						mainLogic.HideMenuButtonOnAnimation (true);
						stateToEnable = GameState.EBallExercise;
						menuDeactivate = true;
					}
					else if (definition.Type == "BallLauncherExercise")
					{
						mainLogic.HideMenuButtonOnAnimation (true);
						stateToEnable = GameState.EBallLauncherExercise;
						menuDeactivate = true;
					}
					else
					{
						stateToEnable = GameState.EPlacement;
						clone.transform.position = FindFreePositionForObject(clone, mainCamera, objectSpotList, IgnoreGroundLayerForRaycast());

						Game.Instance.AddToAddedObjects(clone);

						menuDeactivate = true;
					}
				}
			}
			else if (definition.category == Category.Type.EDrills)
			{
				if (definition.Prefab.Length > 0)
				{
					GameObject clone = Object.Instantiate (Resources.Load (definition.Prefab)) as GameObject;
					clone.name = definition.Prefab;

                    objectToBePlaced = clone;
                    stateToEnable = GameState.EDrill;
					menuDeactivate = true;
				}
			}
			else
			{
				GameObject clone = Object.Instantiate(Resources.Load(definition.Prefab)) as GameObject;
                objectToBePlaced = clone;

                // GoalAttacher
                GoalAttacher goalAttacher = clone.GetComponent<GoalAttacher>();
				if (goalAttacher != null)
				{
					goalAttacher.Initialize ();

					Game.Instance.AddToAddedObjects(clone);
					stateToEnable = GameState.EPlacement;
					return true;
				}

				ObjectData objectData = clone.GetComponentInChildren<ObjectData> ();
				// A trajectile is put under a new "ShootingSpot" whose shot count and prefab name
				// come from the item, and the code from here on positions and registers the spot.
				// objectToBePlaced still refers to the inner trajectile.
				if (objectData != null && objectData.type == ObjectData.ObjectType.ETrajectile)
				{
					clone.name = "Trajectile";
					GameObject shootingSpot = Object.Instantiate (Resources.Load("ShootingSpot")) as GameObject;
					shootingSpot.name = "ShootingSpot";

					ShootingSpotProperty property = shootingSpot.GetComponent<ShootingSpotProperty>();
					property.numberOfShotsLeft = objectData.objectCount;
					property.trajectilePrefab = definition.Prefab;

					clone.transform.parent = shootingSpot.transform;

					clone = shootingSpot;

					SetLayer(clone, TRAJECTILES_LAYER);
				}

				clone.transform.position = FindFreePositionForObject(clone, mainCamera, objectSpotList, IgnoreGroundLayerForRaycast());
				bool placementOk = PlacementHelper.PlaceObjectOnPlane (clone, clone.transform.position);

				Game.Instance.AddToAddedObjects(clone);

				stateToEnable = GameState.EPlacement;
				menuDeactivate = true;
			}

			return menuDeactivate;
		}

		/// <summary>
		/// Dot product of the unit direction from the given camera to the object with the main
		/// camera's forward; 1 means straight ahead and negative means behind.
		/// </summary>
		static float ByDotProduct(Camera camera, GameObject g)
		{
			Vector3 goalDirection = (g.transform.position - camera.transform.position).normalized;
			return Vector3.Dot (goalDirection, mainCamera.transform.forward);
		}

		/// <summary>
		/// Squared distance; it orders the same as true distance without a square root.
		/// </summary>
		static float ByDistance(GameObject goal, GameObject g)
		{
			return (goal.transform.position - g.transform.position).sqrMagnitude;
		}

		/// <summary>
		/// Returns the position of the first spot whose test sphere hits nothing in layerMask, or
		/// Vector3.zero when every spot is occupied or there are none. The radius is the larger of
		/// the x and z extents, and the test center is the spot's x and z at height extents.y:
		/// extents (0.4, 0.2, 0.6) test a 0.6 sphere at y 0.2. The spot's own y is what gets
		/// returned. Trajectiles try spots in list order; other objects try the ones nearest the
		/// goal first when the goal exists.
		/// </summary>
		public static Vector3 FindFreePositionForObject(GameObject obj, Camera camera, IEnumerable<GameObject> shootingSpots, int layerMask)
		{
			Bounds objectBounds = PlacementHelper.GetObjectBounds(obj);

			//Use max(boundingBoxZ, boundingBoxX)
			float sphereCastRadius = Mathf.Max(objectBounds.extents.z, objectBounds.extents.x);

			if (obj.layer == TRAJECTILES_LAYER)
			{
				foreach (GameObject spotGameObject in shootingSpots)
				{
					Vector3 candidatePosition = spotGameObject.transform.position;
					candidatePosition.y = objectBounds.extents.y;
					if(Physics.OverlapSphere(candidatePosition, sphereCastRadius, layerMask).Any())
					{
						// Location is occupied.
					}
					else // Found empty location
					{
						return spotGameObject.transform.position;
					}
				}
			}
			else
			{
					// order spots by distance to goal.
                var orderedShootingSpots = shootingSpots;
                var goal = GameObject.Find(Game.Instance.ActiveScene.GoalName);
                if(goal) orderedShootingSpots = shootingSpots.OrderBy(x => ByDistance(goal, x));


				foreach (GameObject spotGameObject in orderedShootingSpots)
				{
					Vector3 candidatePosition = spotGameObject.transform.position;
					candidatePosition.y = objectBounds.extents.y;
					if(Physics.OverlapSphere(candidatePosition, sphereCastRadius, layerMask).Any())
					{
						// Location is occupied.
					}
					else // Found empty location
					{
						return spotGameObject.transform.position;
					}
				}
			}

			return Vector3.zero;
		}

		/// <summary>
		/// Shows the start-day popup once, and only for the current scene while today's task list
		/// is incomplete. Each event subscription here is removed in OnModeDeactivated, so a second
		/// activation without a deactivation in between would subscribe the handlers twice.
		/// RefreshDropTargets reads the scene set by RefreshAfterSceneLoad.
		/// </summary>
		public override void OnModeActivated()
		{	
			base.OnModeActivated();

		    if (Game.Instance.CurrentScene == Game.Instance.ActiveScene)
		    {
                if (!Game.Instance.ProgressTracker.TasksDialogShown)
                {
                    if (!Game.Instance.CurrentScene.CalendarSchedule.CurrentDay().IsTaskListCompleted)
                    {
                        Game.Instance.ProgressTracker.TasksDialogShown = true;
					    Game.Instance.PopupManager.SetVisible(PopupManager.PopupType.EStartDayFrame, true);
                    }
                }
		    }

            // gift, always visible , next to calendar button
            Game.Instance.AdManager.GiftAdsAllowed = true;
            ShowGiftButton();
            Game.Instance.AdManager.UpdateGiftUI();


			if (tasks != null)
			{
				tasks.TaskClicked += Tasks_TaskClicked;
				tasks.Disposing += Tasks_Disposing;
				tasksDisposed = false;
			}

			Game.Instance.ItemMenu.ItemList.ItemSelected += new EventHandler<ItemSelectedEventArgs>(CategoryList_ItemSelected);
			Game.Instance.ItemMenu.ItemList.Opened += new EventHandler(CategoryList_Opened);
			Game.Instance.ItemMenu.ItemList.Closed += new EventHandler(CategoryList_Closed);
			Game.Instance.ItemMenu.ItemList.SubMenuPopulated += new EventHandler(CategoryList_SubMenuPopulated);
			Game.Instance.ItemMenu.ItemList.MenuButtonClicked += new EventHandler(CategoryList_MenuButtonClicked);

			character.Idle();

			GameObject mainCameraObject = GameObject.Find("Scene/Main Camera");
			mainCamera = mainCameraObject.GetComponent<Camera>();

			mainLogic.HideMenuButtonOnAnimation (false);
			mainLogic.SetItemMenuButtonVisible (true);
			calendarButton.SetActive (true);
			Game.Instance.Calendar.SetInventoryButtonEnabled(true);

			GameObject cameraFlyObject = GameObject.Find("CameraFly");
			cameraController = cameraFlyObject.GetComponent<CameraController>();
			cameraController.speed = 1.0f;
			// Flies the camera from where it is to the "PlacementCameraDummy" transform at speed
			// 1.
			cameraController.Execute (mainCamera, mainCamera.transform, GameObject.Find("PlacementCameraDummy").transform, 1.0f);

			// The button is found once by tag and cached, because OnModeDeactivated deactivates it
			// and a tag search does not return inactive objects.
			if (shootingModeButton == null)
			{
			    shootingModeButton = GameObject.FindGameObjectWithTag("ShootingMode");
			}
			shootingModeButton.SetActive (true);

			Game.Instance.DestroyObjects();
			Game.Instance.SetAddedObjectsVisible (true);

			SetupNewGoal();

			SetTouchPlaneCollision (false);
			RefreshDropTargets ();

		    // For the player's own scene, today is selected and its tasks are shown; any other
		    // scene hides the trophy indicator and clears the task list.
		    if (Game.Instance.Player.CurrentSceneIndex == Game.Instance.ActiveSceneIndex)
		    {
                Game.Instance.Calendar.SelectCurrentDay();
                Game.Instance.CurrentScene.CalendarSchedule.CurrentDay().UpdateUI();
            }
		    else 
		    {
                Game.Instance.Calendar.SetTrophyIndicatorEnabled(false);
                tasks.Clear();
            }

            Game.Instance.SetSoundDefsEnabled (false);
			EnableKickButtons ();
		}

		/// <summary>
		/// Unsubscribes the task events at most once per activation; OnModeActivated resets the
		/// guard.
		/// </summary>
		void Tasks_Disposing (object sender, EventArgs e)
		{
			if (tasks != null && !tasksDisposed)
			{
				tasks.TaskClicked -= Tasks_TaskClicked;
				tasks.Disposing -= Tasks_Disposing;
				tasksDisposed = true;
			}
		}

		/// <summary>
		/// Clears the attract animation on every category button, then turns it back on for each
		/// category that has one of today's incomplete tasks, matched by the category's runtime
		/// type. Only the current scene's tasks are considered.
		/// </summary>
		void CategoryList_Opened(object sender, EventArgs e)
		{
			Game.Instance.Calendar.SetInventoryButtonEnabled(false);
			calendarButton.SetActive (false);

			foreach (Category category in Game.Instance.ItemMenu.ItemList.Categories)
			{
                SetItemButtonState(category.button, false);
			}

		    if (Game.Instance.CurrentScene == Game.Instance.ActiveScene)
		    {
		        Day currentDay = Game.Instance.CurrentScene.CalendarSchedule.CurrentDay();

                foreach (var task in currentDay.dailyTasks)
                {
                    if (!task.Value.Completed)
                    {
                        Category category = Game.Instance.ItemMenu.ItemList.Categories
                .Where(x => x.GetType() == task.Value.Item.category).FirstOrDefault();

                        if (category != null)
                        {
                            SetItemButtonState(category.button, true);
                        }
                    }
                }
            }
		}

		/// <summary>
		/// In the opened category, highlights each item whose name matches one of today's
		/// incomplete tasks; names missing from the category are skipped.
		/// </summary>
		void CategoryList_SubMenuPopulated(object sender, EventArgs e)
		{
		    if (Game.Instance.CurrentScene == Game.Instance.ActiveScene)
		    {
                Category selectedCategory = Game.Instance.ItemMenu.ItemList.SelectedCategory;
		        if (selectedCategory != null)
		        {
		            var day = Game.Instance.CurrentScene.CalendarSchedule.CurrentDay();

		            foreach (var task in day.dailyTasks)
		            {
		                if (!task.Value.Completed)
		                {
		                    ItemListDefinition ilD =
		                        selectedCategory.GetItemByName(task.Value.Item.Name);
		                    if (ilD != null)
		                    {
		                        SetItemButtonState(ilD.gameObject, true);
		                    }
		                }
		            }
		        }
            }
		}

		/// <summary>
		/// The button needs an Animator with a bool parameter "Attract".
		/// </summary>
		private static void SetItemButtonState(GameObject button, bool state)
		{
			Animator animator = button.GetComponent<Animator>();
			animator.SetBool(Animator.StringToHash("Attract"), state);
		}

		/// <summary>
		/// When the close event carries ModeChangeEventArgs, the menu closed by switching to the
		/// inventory, so the stored selection is not dispatched and stateToEnable keeps its value
		/// for the next ProcessSelection.
		/// </summary>
		void CategoryList_Closed(object sender, EventArgs e)
		{
		    bool groupTaskSelectedInLevelHasSeveralItemCategory = false;

		    if (e != null)
		    {
				var modeChangeEventArgs = e as ItemList.ModeChangeEventArgs;

				if (modeChangeEventArgs != null)
				{
					// Enable inventory, where the selected item is placed
					mainLogic.EnableInventory();
					groupTaskSelectedInLevelHasSeveralItemCategory = true;
				}
		    }

		    // if item selected by programmatically do not process selection: this is specifically to handle having several tasks on a 'SpecialTaskCategory'
		    // group task, by switching to inventory having several tasks in just once category, and redirecting to the first not completed.
            if(!groupTaskSelectedInLevelHasSeveralItemCategory)  ProcessSelection();
		}

		/// <summary>
		/// Shows the calendar and inventory buttons again, then hands objectToBePlaced to the
		/// stored state's mode; ENone dispatches nothing. The reset afterwards keeps a later menu
		/// close from dispatching the same object again.
		/// </summary>
		void ProcessSelection()
		{
			calendarButton.SetActive (true);
			Game.Instance.Calendar.SetInventoryButtonEnabled(true);


			switch (stateToEnable)
			{
				case GameState.EExercise:
					mainLogic.EnableExerciseMode (objectToBePlaced);
					break;

				case GameState.EBallExercise:
					mainLogic.EnableBallExerciseMode (objectToBePlaced);
					break;

				case GameState.EBallLauncherExercise:
					mainLogic.EnableBallLauncherExerciseMode (objectToBePlaced);
					break;

				case GameState.EPlacement:
					EnablePlacementMode (objectToBePlaced);
					break;

				case GameState.EDrill:
					mainLogic.EnableDrillMode (objectToBePlaced);
					break;
			}

			stateToEnable = GameState.ENone;
		}

		/// <summary>
		/// Passes false so the calendar stays hidden while the menu is open.
		/// </summary>
		void CategoryList_MenuButtonClicked(object sender, EventArgs e)
		{
			if (placementObject != null)
			{
				DisablePlacementMode (false);
			}
		}

		/// <summary>
		/// Ground is added last, after the targets found under the scene, so it acts as the
		/// fallback in HandlePlacementInput's in-order search.
		/// </summary>
		void RefreshDropTargets()
		{
			dropTargets.Clear ();

			DropTargetComponent[] components = scene.GetComponentsInChildren<DropTargetComponent> ();
			foreach (DropTargetComponent dtc in components)
			{
				dropTargets.Add (dtc.GetInstance ());
			}

			dropTargets.Add (ground);
		}

		/// <summary>
		/// The drag and interpolation flags are reset first, so a later activation starts without a
		/// half-finished drag. The temporary camera target made by ObjectClicked is destroyed and
		/// the controller disabled with it.
		/// </summary>
		public override bool OnModeDeactivated()
		{	
			isDraggingCamera = false;
			isDraggingObject = false;
			isInterpolatingCamera = false;

			HideGiftButton();
            Game.Instance.AdManager.GiftAdsAllowed = false;

            bool result = base.OnModeDeactivated();
			if (tasks != null)
			{
				Tasks_Disposing(tasks, EventArgs.Empty);
			}

			Game.Instance.ItemMenu.ItemList.ItemSelected -= CategoryList_ItemSelected;
			Game.Instance.ItemMenu.ItemList.Opened -= CategoryList_Opened;
			Game.Instance.ItemMenu.ItemList.SubMenuPopulated -= CategoryList_SubMenuPopulated;
			Game.Instance.ItemMenu.ItemList.Closed -= CategoryList_Closed;
			Game.Instance.ItemMenu.ItemList.MenuButtonClicked -= CategoryList_MenuButtonClicked;

			mainLogic.HideMenuButtonOnAnimation (true);
			Game.Instance.ItemMenu.DeactivateWithAnimation ();
			shootingModeButton.SetActive (false);

			UnfreezePhysics ();

			SetTouchPlaneCollision (true);

			if (cameraFlyTempObject != null)
			{
				cameraController.enabled = false;
				Object.Destroy (cameraFlyTempObject);
				cameraFlyTempObject = null;
			}

			DisableKickButtons ();

			Game.Instance.SetSoundDefsEnabled (true);

			return result;
		}

		/// <summary>
		/// Only non-kinematic bodies are stopped and fully constrained; kinematic ones are left
		/// alone. Hinge joint controllers under the object are disabled as well.
		/// </summary>
		void FreezeObject(GameObject obj)
		{
			Rigidbody[] rigidbodies = obj.GetComponentsInChildren<Rigidbody>();

			foreach (Rigidbody rigidbody in rigidbodies)
			{
				if(!rigidbody.isKinematic)
				{
					rigidbody.velocity = Vector3.zero;
					rigidbody.angularVelocity = Vector3.zero;
					rigidbody.constraints = RigidbodyConstraints.FreezeAll;
				}
			}

			HingeJointController[] hingeControllers = obj.GetComponentsInChildren<HingeJointController>();
			foreach(var hingeC in hingeControllers)
			{
				hingeC.Disable();
			}
		}

		/// <summary>
		/// Disables the goal's split handlers and freezes every added object; UnfreezePhysics
		/// reverses both.
		/// </summary>
		void FreezePhysics()
		{
			GameObject goal = GameObject.Find(Game.Instance.ActiveScene.GoalName);
			if (goal)
			{
				SplitHandler[] goals = goal.GetComponentsInChildren<SplitHandler> ();
				foreach (var g in goals)
				{
					g.enabled = false;
				}
			}

			foreach(var entry in Game.Instance.AddedObjects)
			{
				FreezeObject(entry.Value);
			}
		}

		/// <summary>
		/// Rigidbody constraints are set to None rather than to the values they had before
		/// freezing.
		/// </summary>
		void UnfreezePhysics()
		{
			GameObject goal = GameObject.Find(Game.Instance.ActiveScene.GoalName);
			if (goal)
			{
				SplitHandler[] goals = goal.GetComponentsInChildren<SplitHandler> ();
				foreach (var g in goals)
				{
					g.enabled = true;
				}
			}

			// Constraints are cleared on every body, kinematic ones included, and every hinge
			// controller is enabled again.
			foreach(var entry in Game.Instance.AddedObjects)
			{
				if (entry.Value == null)
				{
					Debug.Log("UnfreezePhysics: entry.value == null");
				}
				Rigidbody[] rigidbodies = entry.Value.GetComponentsInChildren<Rigidbody>();

				foreach (Rigidbody rigidbody in rigidbodies)
				{
					rigidbody.constraints = RigidbodyConstraints.None;
				}

				HingeJointController[] hingeControllers = entry.Value.GetComponentsInChildren<HingeJointController>();
				foreach(var hingeC in hingeControllers)
				{
					hingeC.Enable();
				}

			}
		}

		/// <summary>
		/// Intersects the ray with the plane y = 0; a ray from (0, 10, -10) heading down and
		/// forward at 45 degrees hits (0, 0, 0). A ray parallel to the plane or pointing away from
		/// it returns Vector3.zero.
		/// </summary>
		Vector3 GetPointOnGround(Ray touchRay)
		{
			Vector3 pointOnGround = Vector3.zero;

			Plane groundPlane = new Plane(Vector3.up, Vector3.zero);
			float distance;
			if (groundPlane.Raycast(touchRay, out distance))
			{
				pointOnGround = touchRay.GetPoint(distance);
			}

			return pointOnGround;
		}

		/// <summary>
		/// Keeps z inside plus or minus the scene's limit; with a limit of 5, a z of 7 becomes 5.
		/// </summary>
		float ClampCameraPosition(float z)
		{
			float cameraZLimit = scene.GetComponent<RenderSettings>().cameraZLimits;
			return Mathf.Clamp (z, -cameraZLimit, cameraZLimit);
		}

		/// <summary>
		/// While the calendar is visible, clicks go to the base class; while an object is in
		/// placement, any click only ends it. A ground point is computed only when nothing was hit.
		/// If the character takes the click, the camera flies over 0.5 to its current pose with z
		/// moved to the clamped ground point, and manual interpolation stops so it does not move
		/// the camera at the same time. Other clicks are dispatched by tag or object type, with
		/// untagged objects entering placement.
		/// </summary>
		protected override void ObjectClicked(GameObject gameObject, Vector3 position)
		{
		    if (Game.Instance.Calendar.IsVisible())
		    {
		        base.ObjectClicked(gameObject, position);
		        return;
		    }



			if (placementObject)
			{
				DisablePlacementMode (true);
                return;
			}

			Ray touchRay = mainCamera.ScreenPointToRay (position);
            Vector3 pointOnGround = (gameObject == null ? GetPointOnGround(touchRay) : Vector3.zero);

            bool charClicked = character.OnClick (gameObject, touchRay, position, pointOnGround);
		
            if (charClicked)
			{
				if (cameraFlyTempObject == null)
				{
					cameraFlyTempObject = new GameObject ();
				}
				cameraFlyTempObject.transform.position = mainCamera.transform.position;
				cameraFlyTempObject.transform.rotation = mainCamera.transform.rotation;
				cameraFlyTempObject.transform.localScale = mainCamera.transform.localScale;
				float newZ = ClampCameraPosition (pointOnGround.z);
				cameraFlyTempObject.transform.position = new Vector3 (cameraFlyTempObject.transform.position.x, cameraFlyTempObject.transform.position.y, newZ);

				cameraController.Execute (mainCamera, mainCamera.transform, cameraFlyTempObject.transform, 0.5f);

				isInterpolatingCamera = false;
			}
			else if (gameObject != null)
			{
				ObjectData od = gameObject.GetComponent<ObjectData>();

				if(gameObject.name == "NextLevel"){
				}
				else
				{
					if(gameObject.tag == "Bag")
					{
						mainLogic.EnableInventory();
					}
					else if(gameObject.tag == "ShootingMode")
					{
						var col = gameObject.GetComponent<BoxCollider>();
						var bounds = col.bounds;
						// The mask excludes the listed layers, so only objects on other layers
						// count as obstructing the spot.
						var layerMask = 1 << IGNORE_RAYCAST_LAYER;
						layerMask |= 1 << CHARACTER_LAYER;
						layerMask |= 1 << TRAJECTILES_LAYER;
						layerMask |= 1 << GROUND_LAYER;
						layerMask |= 1 << KICKBUTTONS_LAYER;
						layerMask |= 1 << PLACEMENT_COLLIDER_LAYER;
						layerMask |= 1 << WALKTARGET_LAYER;
						layerMask = ~layerMask;
						// Sweep radius is the larger horizontal extent plus 1: extents x 0.5 and z
						// 1 give 2.
						var overlaps = Physics.SphereCastAll(gameObject.transform.position, Mathf.Max(bounds.extents.x, bounds.extents.z) + 1, Vector3.up, Mathf.Infinity, layerMask);

                        if (overlaps.Count() == 0) {
                            // Only enable if overlaps contains no other entities.
                            mainLogic.EnableShootingMode(gameObject);
                        }
                        else {
                            // Otherwise, play a little attention animation if the shooting spot is obstructed.
                            // Don't use GetComponentsInChildren here, 
                            // or the hammer or whatever will play the animation when the player taps the spot.
                            var visualTransform = gameObject.transform.FindChild("Visual");
                            if (visualTransform != null) {
                                visualTransform.GetComponent<Animator>().SetTrigger("Pulse");
                            }
						}
					}
					else if(od != null && od.type == ObjectData.ObjectType.EExerciseGadget)
					{
						mainLogic.EnableGadgetExerciseMode(gameObject);
					}
					else
					{
						EnablePlacementMode (gameObject, false);
					}
				}
			}
		}

		/// <summary>
		/// The checks run in a fixed order each frame. A press that starts on the placement object
		/// begins an object drag; a press on empty space, or any other press while something is in
		/// placement, begins a camera drag, ending placement first and setting ignoreTouchGesture.
		/// Releasing ends either drag. While the camera is not being dragged, a release with an
		/// active drop target tries to attach the object.
		/// </summary>
		public override void ProcessInput(float time, Vector3 position, bool buttonPressed)
		{
			base.ProcessInput (time, position, buttonPressed);

		    if (Game.Instance.Calendar.IsVisible())
		        return;

			if (buttonPressed && !isDraggingObject && !rotatePlacementObject && placementObject != null && objectHit == placementObject)
			{
				placementUIDynamic.GetComponent<CanvasGroup>().interactable = false;
				placementUIDynamic.GetComponent<CanvasGroup>().blocksRaycasts = false;

				isDraggingObject = true;
				isDraggingCamera = false;
				isInterpolatingCamera = false;
			}

			if (buttonPressed && !isDraggingObject && !rotatePlacementObject && !isDraggingCamera)
			{
				if (objectHit == null || placementObject != null)
				{
					if (placementObject != null)
					{
						DisablePlacementMode ();
						ignoreTouchGesture = true;
					}

					// Stops any camera flight so manual interpolation starts from the camera's
					// present position.
					cameraController.FinishNow ();
					targetCameraPosition = mainCamera.transform.position;
					lastHitPosition = position;
					isInterpolatingCamera = true;
					isDraggingCamera = true;
				}
			}

			if (!buttonPressed && isDraggingObject)
			{
				placementUIDynamic.GetComponent<CanvasGroup>().interactable = true;
				placementUIDynamic.GetComponent<CanvasGroup>().blocksRaycasts = true;

				isDraggingObject = false;
			}

			if( !buttonPressed && isDraggingCamera)
			{
				isDraggingCamera = false;
			}


			// Objects whose ObjectData is not placeable can be pressed but do not move.
			if (isDraggingObject && placementObject != null && placementObject.GetComponent<ObjectData> ().placeable)
			{
				HandlePlacementInput (time, position, buttonPressed);
			}

			if (isDraggingCamera)
			{
				HandleDragInput (time, position, buttonPressed);
				lastHitPosition = position;
			}
			else if(!buttonPressed && activeDropTarget != null)
			{
				bool attached = activeDropTarget.Attach (placementObject);
				if (attached)
				{
					DisablePlacementMode ();
					activeDropTarget = null;
				}
			}
		}

		/// <summary>
		/// Pans by the ground-plane distance between the previous and current touch rays, taking
		/// last minus new so the ground follows the finger: a touch whose ground point moves from z
		/// 3 to z 5 lowers the target z by 2, then clamps it. x and y stay unchanged.
		/// </summary>
		void HandleDragInput(float time, Vector3 position, bool buttonPressed)
		{
			if (buttonPressed)
			{
				Ray currentRay = mainCamera.ScreenPointToRay(lastHitPosition);
				Ray newRay = mainCamera.ScreenPointToRay(position);

				Vector3 lastPosition = GetPointOnGround(currentRay);
				Vector3 newPosition = GetPointOnGround(newRay);
				Vector3 worldDelta = lastPosition - newPosition;

				targetCameraPosition.z = ClampCameraPosition (targetCameraPosition.z + worldDelta.z);
			}
		}

		/// <summary>
		/// Moves the pressed object onto the drop target under the touch ray. The object is put on
		/// PLACEMENT_OBJECT_LAYER for the hit tests and Place calls and then returned to its own
		/// layer; the "PlacementHelper" child's layer is saved and restored separately after that.
		/// Ground-only objects test only the first Ground in the list and stop there whether it
		/// hits or not; other objects take the first target in list order that hits.
		/// </summary>
		void HandlePlacementInput(float time, Vector3 position, bool buttonPressed)
		{
			if (buttonPressed)
			{
				Ray touchRay = mainCamera.ScreenPointToRay(position);
				ObjectData od = placementObject.GetComponentInChildren <ObjectData> ();

				int currentLayer = placementObject.layer;

				Transform placementHelper = placementObject.transform.FindChild ("PlacementHelper");
				int currentHelperLayer = -1;
				if (placementHelper != null)
				{
					currentHelperLayer = placementHelper.gameObject.layer;
				}

				SetLayer (placementObject, PLACEMENT_OBJECT_LAYER);

				if (od.groundPlacementOnly)
				{					
					for (int dropTargetIndex = 0; dropTargetIndex < dropTargets.Count; dropTargetIndex++)
					{
						DropTarget d = dropTargets [dropTargetIndex];
						if (d is Ground)
						{
							if (d.HitTest (touchRay, IgnoreLayersForRaycast ()))
							{						
								d.Place(touchRay, placementObject, IgnoreLayersForRaycast ());
								activeDropTarget = d;
							}
							break;
						}
					}
				}
				else
				{					
					for (int dropTargetIndex = 0; dropTargetIndex < dropTargets.Count; dropTargetIndex++)
					{
						DropTarget d = dropTargets [dropTargetIndex];
						if (d.HitTest (touchRay, IgnoreLayersForRaycast ()))
						{						
							d.Place(touchRay, placementObject, IgnoreLayersForRaycast ());
							activeDropTarget = d;
							break;
						}
					}
				}	
				SetLayer(placementObject, currentLayer);

				if (placementHelper != null)
				{
					placementHelper.gameObject.layer = currentHelperLayer;
				}

				// The UI follows the object, and the indicator is put at the bottom of the bounds
				// without the 0.05 lift used in EnablePlacementMode.
				Vector3 viewPoint = mainCamera.WorldToViewportPoint (placementObject.transform.position);
				placementUIDynamic.GetComponent<RectTransform>().anchorMin = viewPoint;
				placementUIDynamic.GetComponent<RectTransform>().anchorMax = viewPoint;

				Bounds objectBounds = PlacementHelper.GetObjectBounds(placementObject);
				placementUIRoot3D.transform.position = objectBounds.center + new Vector3(0.0f, -objectBounds.extents.y, 0.0f);
			}
		}

		/// <summary>
		/// Adds energy in proportion to frame time, then moves the camera a share of the way toward
		/// its target.
		/// </summary>
		public override void Update(float time)
		{
			base.Update (time);

			Game.Instance.Player.AddEnergy (Player.EnergyConsumptionPerSecond * time);

			if (isInterpolatingCamera)
			{
				Vector3 delta = targetCameraPosition - mainCamera.transform.position;
				// The share is time times 4, clamped to 1: a 0.02 frame covers 8 percent of the
				// remaining distance, and a frame of 0.25 or more jumps straight to the target.
				Vector3 newCameraPosition = mainCamera.transform.position + delta * Mathf.Clamp (time * 4.0f, 0.0f, 1.0f);
				mainCamera.transform.position = newCameraPosition;

				// Interpolation ends only after the drag has ended and the camera is within 0.01
				// of its target.
				if (!isDraggingCamera && delta.magnitude < 0.01f)
				{
					isInterpolatingCamera = false;
				}
			}
		}
	}
}
