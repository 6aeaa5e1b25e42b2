/*
 * Drives the training items panel. Initialize finds the panel, subscribes to its hide-completed
 * event, hides it and fills a CategoryList from the game's categories. Activate shows the panel,
 * hooks the list's Opened and Closed events and toggles the list. Deactivate unhooks them and
 * hides the panel. When the panel finishes hiding, the item menu button is shown again and
 * Deactivate runs. Initialize must come first, because the other methods use the panel and list it
 * creates.
 */
using System;
using UnityEngine;

using Zalvitor;

namespace Zalvitor {
	public class ItemMenu {

		private GameObject menu;
		private CategoryList categoryList;

		private GameObject playerGameObject;
		private Character character;
		private MainLogic mainLogic;

		public ItemMenu() {
		}

		public bool IsActive { get; private set; }

		/// <summary>
		/// Returns the category list typed as ItemList; it is null before Initialize and after
		/// Uninitialize.
		/// </summary>
		public ItemList ItemList {
			get {
				return categoryList;
			}
		}

		public void Initialize(MainLogic ml) {
			IsActive = false;

			playerGameObject = Game.Instance.PlayerGameObject;

			character = playerGameObject.GetComponent<Character>();

			mainLogic = ml;

			// Looked up while still active, because GameObject.Find skips inactive objects; it is
			// hidden only afterwards.
			this.menu = GameObject.Find("HUD/Canvas/Training/ItemsPanel");
			menu.GetComponent<ListEventHandler>().ItemsPanelHideCompleted += ItemMenu_ItemsPanelHideCompleted;

			this.menu.SetActive(false);

			var menuButton = menu.transform.FindChild("MenuButton").gameObject;
			menuButton.SetActive(true);

			this.categoryList = new CategoryList(mainLogic, menu, menuButton);
			categoryList.PopulateCategories(Game.Instance.Categories);

		}

		private void ItemMenu_ItemsPanelHideCompleted(object sender, EventArgs e) {
			mainLogic.SetItemMenuButtonVisible(true);
			Deactivate();
		}

		public void Uninitialize() {
			if (this.menu != null) {
				this.menu.GetComponent<ListEventHandler>().ItemsPanelHideCompleted -= ItemMenu_ItemsPanelHideCompleted;
			}

			if (this.categoryList != null) {
				this.categoryList.Destroy();
				this.categoryList = null;
			}
		}

		public void Activate() {
			if (this.IsActive) {
				return;
			}

			// Opened and Closed are hooked on each activation and unhooked in Deactivate.
			Debug.Log("ItemList.OnModeActivated");

			menu.SetActive(true);

			this.categoryList.Opened += CategoryList_Opened;
			this.categoryList.Closed += CategoryList_Closed;

			this.categoryList.Toggle();

			this.IsActive = true;
		}

		private void CategoryList_Opened(object sender, EventArgs e) {
			// Hides the item menu button while the list is open; the hide-completed handler shows
			// it again.
			mainLogic.SetItemMenuButtonVisible(false);
		}

		private void CategoryList_Closed(object sender, EventArgs e) {
		}

		public void SelectCategory(Category.Type category) {
			categoryList.SelectCategory(category);
		}

		/// <summary>
		/// Returns false when already inactive, so a second call changes nothing.
		/// </summary>
		public bool Deactivate() {
			if (!IsActive) {
				return false;
			}

			this.categoryList.Opened -= CategoryList_Opened;
			this.categoryList.Closed -= CategoryList_Closed;

			this.menu.SetActive(false);

			this.IsActive = false;
			return true;
		}

		/// <summary>
		/// Only starts the hide. IsActive and the panel stay as they are until
		/// ItemMenu_ItemsPanelHideCompleted calls Deactivate.
		/// </summary>
		public void DeactivateWithAnimation() {
			categoryList.HideSubItemsPanel(true);
		}
	}
}
