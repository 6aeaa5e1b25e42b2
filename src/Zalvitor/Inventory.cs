/*
 * Controls the training inventory panel under the HUD canvas. Initialize finds and hides the
 * panel, builds an InventoryList from the game's categories and subscribes to the panel's
 * hide-completed event. Activate shows the panel, hooks the list's events and toggles it.
 * Deactivate removes those hooks, hides the panel and destroys the preview ball. The
 * hide-completed handler re-enables the calendar's inventory button and calls Deactivate.
 * Initialize must run before Activate, SelectCategory or DeactivateWithAnimation, which all use
 * the list it creates. CreateBall keeps a single preview ball matching the player's selected
 * trajectile.
 */
using System;
using UnityEngine;

using Zalvitor;

namespace Zalvitor {
	public class Inventory {

		/// <summary>
		/// Preview ball made by CreateBall; its name is set to the prefab path so it can be
		/// compared with the current selection.
		/// </summary>
		private GameObject currentBall;
		private GameObject inventory;
		private GameObject backButton;

		private InventoryList inventoryList;

		private GameObject playerGameObject;
		private Character character;
		private MainLogic mainLogic;

		public Inventory() {
		}

		/// <summary>
		/// Guards Activate and Deactivate so the list's handlers are never added or removed twice.
		/// </summary>
		public bool IsActive { get; private set; }

		public void Initialize(MainLogic ml) {
			IsActive = false;

			playerGameObject = Game.Instance.PlayerGameObject;

			character = playerGameObject.GetComponent<Character>();

			mainLogic = ml;

			// Looked up before the panel is hidden, because GameObject.Find skips inactive
			// objects.
			this.inventory = GameObject.Find("HUD/Canvas/Training/Inventory").gameObject;
			this.inventory.SetActive(false);

			var itemsPanel = this.inventory.transform.FindChild("ItemsPanel").gameObject;
			// Handler removed again in Uninitialize, which finds the panel under the same hidden parent.
			itemsPanel.GetComponent<ListEventHandler>().ItemsPanelHideCompleted += Inventory_ItemsPanelHideCompleted;

			var menuButton = itemsPanel.transform.FindChild("MenuButton").gameObject;
			menuButton.SetActive(true);

			this.inventoryList = new InventoryList(mainLogic, itemsPanel, menuButton);
			inventoryList.PopulateCategories(Game.Instance.Categories);
			
		}

		private void Inventory_ItemsPanelHideCompleted(object sender, EventArgs e) {
			Game.Instance.Calendar.SetInventoryButtonEnabled(true);
			Deactivate();
		}

		/// <summary>
		/// The null checks let this run when Initialize never ran or failed partway; the list is
		/// destroyed and dropped so later calls do not reuse it.
		/// </summary>
		public void Uninitialize() {
			if (this.inventory != null) {
				var itemsPanel = this.inventory.transform.FindChild("ItemsPanel");
				itemsPanel.GetComponent<ListEventHandler>().ItemsPanelHideCompleted -= Inventory_ItemsPanelHideCompleted;
			}

			if (this.inventoryList != null) {
				this.inventoryList.Destroy();
				this.inventoryList = null;
			}
		}

		public void Activate() {
			if (this.IsActive) {
				return;
			}

			Debug.Log("Inventory.OnModeActivated");

			this.inventory.SetActive(true);

			// These handlers are attached on each activation and removed in Deactivate, so they
			// exist only while IsActive is true.
			this.inventoryList.Opened += InventoryList_Opened;
			this.inventoryList.Closed += InventoryList_Closed;

			this.inventoryList.ItemSelected += InventoryList_ItemSelected;
			this.inventoryList.Toggle();

			this.IsActive = true;
		}

		private void Character_WalkCompleted(object sender, EventArgs e) {
			character.LookAtObject = Camera.main.gameObject;
			character.LookAtEnabled = true;
		}

		private void InventoryList_Opened(object sender, EventArgs e) {
			Game.Instance.Calendar.SetInventoryButtonEnabled(false);
		}

		private void InventoryList_Closed(object sender, EventArgs e) {
		}

		public void SelectCategory(Category.Type category) {
			inventoryList.SelectCategory(category);
		}

		/// <summary>
		/// Returns false without doing anything when already inactive, true after a real teardown.
		/// </summary>
		public bool Deactivate() {
			if (!IsActive) {
				return false;
			}
			this.inventoryList.ItemSelected -= InventoryList_ItemSelected;
			this.inventoryList.Opened -= InventoryList_Opened;
			this.inventoryList.Closed -= InventoryList_Closed;

			this.inventory.SetActive(false);

			// Unity's equality treats a destroyed object as null once destruction completes at the
			// end of the frame, so CreateBall will then build a fresh ball.
			MonoBehaviour.Destroy(currentBall);

			character.WalkCompleted -= this.Character_WalkCompleted;
			character.LookAtEnabled = false;

			this.IsActive = false;
			return true;
		}

		private void InventoryList_ItemSelected(object sender, ItemSelectedEventArgs e) {
			// On true, the sub-items panel is hidden, passing false where DeactivateWithAnimation
			// passes true.
			if (HandleItemListSelection(e.Item)) {
				inventoryList.HideSubItemsPanel(false);
			}
		}

		private bool HandleItemListSelection(ItemListDefinition data) {
			bool hideSubItemsPanel = false;
			// A purchasable item counts only when available or in use; a non-purchasable item
			// counts in any state. Example: a purchasable locked item sends no analytics event and
			// returns false.
			if (data.state == ItemListDefinition.ItemState.EAvailable || data.state == ItemListDefinition.ItemState.EInUse || !data.Purchasable) {
				// An item named "Boots" gives the event id "InventoryItemSelected:Boots".
				string itemEventId = "InventoryItemSelected:" + data.Name;

				Util.NewAnalyticsEvent(itemEventId);

				hideSubItemsPanel = data.ItemSelected();
			}
			return hideSubItemsPanel;
		}

        public void CreateBall()
		{
			var createBall = true;
			if (currentBall != null)
			{
				// The ball's name equals the selected prefab path, so the same selection keeps the
				// existing ball.
				if (currentBall.name == Game.Instance.Player.SelectedTrajectile.Prefab)
				{
					createBall = false;
				}
				else
				{
					GameObject.Destroy(currentBall);
					createBall = true;
				}
			}

            if (createBall)
			{
				var ballPosition = GameObject.Find("InventoryBallPosition");

				var go = MonoBehaviour.Instantiate(Resources.Load(Game.Instance.Player.SelectedTrajectile.Prefab), ballPosition.transform.position, ballPosition.transform.rotation) as GameObject;
				go.name = Game.Instance.Player.SelectedTrajectile.Prefab;
				this.currentBall = go;

				// The true argument keeps the ball's world position while it is moved under the
				// scene root.
				currentBall.transform.SetParent(GameMode.Scene.transform, true);
			}
		}

		/// <summary>
		/// Only starts the hide. IsActive stays unchanged here; Deactivate runs from the
		/// ItemsPanelHideCompleted handler.
		/// </summary>
		public void DeactivateWithAnimation() {
			inventoryList.HideSubItemsPanel(true);
		}
	}
}
