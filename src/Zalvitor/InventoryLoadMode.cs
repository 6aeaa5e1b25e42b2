/*
 * A game mode that leaves training for the inventory scene. On activation it hides the reminder
 * balloon and the menu button, and it destroys the current scene's goal object. It then hides the
 * scene root, any added objects and the player, and asks Game to load the inventory scene. Its
 * other overrides only log or defer to the base class.
 */
using UnityEngine;

using Zalvitor;

namespace Zalvitor {
	public class InventoryLoadMode : GameMode {
		public InventoryLoadMode() {
		}

		public override void Initialize(MainLogic ml) {
			base.Initialize(ml);
		}

		public override void Update(float time) {
			base.Update(time);

			Debug.Log("InventoryLoadMode.Update");

			var inv = GameObject.Find("InventoryScene");
			if (inv != null) {
			}
		}

		public override void OnModeActivated() {
			base.OnModeActivated();

			Debug.Log("InventoryLoadMode.OnModeActivated");

			Game.Instance.BalloonReminder.ForcedHide();

			mainLogic.HideMenuButton();

			var currentSceneGoal = GameObject.Find(Game.Instance.CurrentScene.GoalName);
			// The goal is destroyed rather than hidden, so returning to the scene needs it
			// recreated.
			Object.Destroy(currentSceneGoal);

			GameMode.scene.SetActive(false);
			Game.Instance.SetAddedObjectsVisible(false);
			Game.Instance.PlayerGameObject.SetActive(false);
			Game.Instance.LoadInventoryScene();
		}

		public override bool OnModeDeactivated() {
			Debug.Log("InventoryLoadMode.OnModeDeactivated");

			// Base teardown still runs, but this mode reports that it may deactivate whatever the
			// base returns.
			bool rc = base.OnModeDeactivated();

			return true;

		}

		public override void ProcessInput(float time, Vector3 position, bool buttonPressed) {
			base.ProcessInput(time, position, buttonPressed);

		}

		protected override void ObjectClicked(GameObject gameObject, Vector3 position) {
			base.ObjectClicked(gameObject, position);

		}
	}
}
