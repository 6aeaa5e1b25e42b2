using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Zalvitor
{
public class ItemSelectedEventArgs : EventArgs
{
	public ItemSelectedEventArgs(ItemListDefinition item)
	{
		this.Item = item;
	}
	
	public ItemListDefinition Item { get; private set; }
}

/// <summary>
/// Implementation of the core item structure - Shared by top-level dialogs and sub-dialogs.
/// </summary>
public abstract class ItemList
{
	/// <summary>
	/// State names handed to the menu button's StatePreserver when the sub-items panel opens or
	/// closes.
	/// </summary>
	private static readonly string MENU_ANIMATION_MOVE_UP = "MoveUp";
	private static readonly string MENU_ANIMATION_MOVE_DOWN = "MoveDown";

	public event EventHandler<ItemSelectedEventArgs> ItemSelected;
	public event EventHandler MenuButtonClicked;
	public event EventHandler Opened;
	public event EventHandler Closed;
	public event EventHandler SubMenuOpened;
	public event EventHandler SubMenuClosed;
	public event EventHandler SubMenuPopulated;
	
	// NOTE: This was used when the menu button was used to open the menu.
	// The rotation is carried out on the menu button itself and this *must* be set correctly
	// for the rotation to work properly.
	protected bool RotateMenuButton { get; set; }
	
	// Primary data source - Lists all available categories.
	// (usually you want to apply a filter when listing this based
	// on the ListType of each category).
	public IEnumerable<Category> Categories { get; protected set; }
	
	// Selected category.
	public Category SelectedCategory { get; private set; }
	
	protected MainLogic mainLogic;
	
	protected GameObject itemsPanel;
	protected GameObject itemList;
	
	/*
	 * Extended list is built from the SubItemList and sub-sequent
	 * class inherited items.
	 */
	protected GameObject subItemList;
	protected GameObject menuButton;

	protected GameObject subItemsPanel;
	protected GameObject sceneInputCapturePanel;
	
	private ListEventHandler events;
	
	private bool collapse;
	private bool changeMode;
	private bool mouseDown;
	private Vector2 mouseDownPoint;

	/// <summary>
	/// fitToArea picks the ItemList prefab for top-level categories or the SubItemList prefab
	/// otherwise. The panel must contain SubItemsPanel (with a ListEventHandler) and
	/// SceneInputCapturePanel.
	/// </summary>
	public ItemList (MainLogic ml, GameObject panel, GameObject button, bool fitToArea)
	{
		RotateMenuButton = false;
		
		mainLogic = ml;
		
		menuButton = button;

		// Setup the prefab differently depending on it's fit content state.
		if (fitToArea)
		{
			itemList = GameObject.Instantiate(Resources.Load("components/ItemList")) as GameObject;
		}
		else
		{
			itemList = GameObject.Instantiate(Resources.Load("components/SubItemList")) as GameObject;
		}
		itemsPanel = panel;
		itemList.transform.SetParent(itemsPanel.transform, false);
		itemList.transform.localScale = Vector3.one;
		
		subItemsPanel = panel.transform.FindChild("SubItemsPanel").gameObject;
		
		sceneInputCapturePanel = itemsPanel.transform.FindChild("SceneInputCapturePanel").gameObject;
		sceneInputCapturePanel.GetComponent<Button>().onClick.AddListener(HideItemsPanel);
		
		// Hook up the primary button to control our item list visibility.
		menuButton.GetComponent<Button>().onClick.AddListener(MenuButtonToggle);
		
		CreateSubItemList();
		events = subItemsPanel.GetComponent<ListEventHandler>();
		events.SubItemsPanelHideCompleted += HudEvents_SubItemsPanelHideCompleted;
	}

	/*
	 * Event handlers.
	 */
	private void HudEvents_SubItemsPanelHideCompleted(object sender, EventArgs e)
	{
		// Only a hide requested with collapse=true also closes the main panel, once the
		// sub-panel's hide animation has finished.
		if (collapse == true)
		{
			collapse = false;
			Toggle();
		}
	}

	public abstract IEnumerable<Category> FilterCategories(IEnumerable<Category> categories);

	private void MenuButtonToggle()
	{
		Debug.Log("MenuButtonToggle");

		// We need to collapse?
		bool handled = HideSubItemsPanel(false);
		if (handled == false)
		{
			// Toggle the items panel.
			Toggle();
		}
		
		// Notify parent that our "MenuButtonClicked" - For
		// active menu/ui/panel locking.
		if (MenuButtonClicked != null)
		{
			MenuButtonClicked(this, EventArgs.Empty);
		}
	}

	public void HideItemsPanel()
	{
		bool handled = HideSubItemsPanel(true);
		if (handled == false)
		{
			Toggle();
		}
	}
	
	/// <summary>
	/// Returns true when the sub-panel was visible and its hide started; the caller then must not
	/// toggle, since the hide-completed handler does it when collapse is set.
	/// </summary>
	public bool HideSubItemsPanel(bool collapse)
	{
		this.collapse = collapse;
		
		ClearCategoryButtonHighlights();
		Animator animator = subItemsPanel.GetComponent<Animator>();
		int hash = Animator.StringToHash("Visible");
		if (animator.GetBool(hash) == true)
		{
			animator.SetBool(hash, false);
			
			menuButton.GetComponent<StatePreserver>().SetState(MENU_ANIMATION_MOVE_DOWN);
			
			if (SubMenuClosed != null)
			{
				SubMenuClosed(this, EventArgs.Empty);
			}
			
			return true;
		}
		return false;
	}
	
	public bool IsVisible()
	{
		Animator animator = itemsPanel.GetComponent<Animator>();
		int hash = Animator.StringToHash("Visible");
		return animator.GetBool(hash);
	}
	
	public virtual void Toggle()
	{
		Animator animator = itemsPanel.GetComponent<Animator>();
		int hash = Animator.StringToHash("Visible");
		if (animator.GetBool(hash) == true)
		{
			// Start rotation state.
			if (RotateMenuButton == true)
			{
				int rotationHash = Animator.StringToHash("RotateTo0Degree");
				menuButton.GetComponent<Animator>().SetTrigger(rotationHash);
			}
			
			animator.SetBool(hash, false);
			
			sceneInputCapturePanel.SetActive(false);
			
			if (Closed != null)
			{
				// Closing after the inventory category was chosen reports a mode change to
				// EInventory instead of a plain close; the flag is cleared so this happens once.
				if (changeMode == true)
				{
					changeMode = false;
					Closed(this, new ModeChangeEventArgs(Category.Type.EInventory));
				}
				else
				{
					Closed(this, EventArgs.Empty);
				}
			}
		}
		else
		{
			// Start rotation state.
			if (RotateMenuButton == true)
			{
				int rotationHash = Animator.StringToHash("RotateTo180Degree");
				menuButton.GetComponent<Animator>().SetTrigger(rotationHash);
			}
			
			collapse = false;
			animator.SetBool(hash, true);
			
			sceneInputCapturePanel.SetActive(true);
			
			if (Opened != null)
			{
				Opened(this, EventArgs.Empty);
			}
		}
	}

	public void CreateSubItemList()
	{
		subItemList = GameObject.Instantiate(Resources.Load("components/SubItemList")) as GameObject;
		GameObject subItemPanel = itemsPanel.transform.FindChild("SubItemsPanel").gameObject;
		subItemList.transform.SetParent(subItemPanel.transform, false);
		subItemList.transform.localScale = Vector3.one;
	}

	public class ModeChangeEventArgs : EventArgs
	{
		public ModeChangeEventArgs(Category.Type type)
		{
			this.CategoryType = type;
		}
		
		public Category.Type CategoryType { get; private set; }
	}
	
	public void PopulateCategories(IEnumerable<Category> categories)
	{
		int index = 0;
		// Materialised with ToList so the filter runs once and the buttons stay tied to the same
		// Category instances.
		Categories = FilterCategories(categories).ToList();
		foreach (Category category in Categories)
		{
			category.definition.gameObject = CreateCategoryItem(category, index);
			index++;
		}
	}
	
	public void PopulateSubItems(Category category)
	{
		SelectedCategory = category;
		Debug.Log("ItemList Populate");
		// We filter out all hidden items.
		IEnumerable<ItemListDefinition> items = category.items.Where(x => x.Hidden == false).OrderBy(x => x.SortOrder);
		foreach (ItemListDefinition item in items)
		{
			CreateItem(item);
		}
		
		if (SubMenuPopulated != null)
		{
			SubMenuPopulated(this, EventArgs.Empty);
		}
	}
	
	/// <summary>
	/// Clears the button references in every definition so ApplyStateToUI on them later returns
	/// early instead of touching destroyed objects.
	/// </summary>
	public void Destroy()
	{
		// Clear references to gameObjects.
		if (Categories != null)
		{
			foreach (Category category in Categories)
			{
				foreach (ItemListDefinition item in category.items)
				{
					item.gameObject = null;
				}
				category.definition.gameObject = null;
			}
		}
		
		GameObject.Destroy(itemList);
		GameObject.Destroy(subItemList);
		
		if (menuButton != null)
		{
			menuButton.GetComponent<Button>().onClick.RemoveListener(MenuButtonToggle);
		}
		sceneInputCapturePanel.GetComponent<Button>().onClick.RemoveListener(HideItemsPanel);
		
		Categories = null;
		// Unsubscribe so a later hide animation cannot call back into this destroyed list.
		events.SubItemsPanelHideCompleted -= HudEvents_SubItemsPanelHideCompleted;
	}

	private void SetItemButtonInUse(GameObject button, bool state)
	{
		GameObject inUse = button.transform.FindChild("InUse").gameObject;
		inUse.SetActive(state);
	}

	protected void CreateItem(ItemListDefinition item)
	{
		GameObject itemButton = GameObject.Instantiate(Resources.Load("components/ItemButton")) as GameObject;
		itemButton.transform.FindChild("Image").GetComponent<Image>().sprite = Resources.Load<Sprite>("icons/" + item.Image);
		itemButton.transform.FindChild("Lock").GetComponent<Image>().sprite = Resources.Load<Sprite>("icons/" + item.Image);
		
		SetItemButtonInUse(itemButton, false);
		
		// Store a reference to equipment list item in definition.
		item.gameObject = itemButton;
		
		// Init new button.
		item.ApplyStateToUI();
		
		// Apply link to equip.
		DataProperty data = itemButton.GetComponent<DataProperty>();
		data.SetItemDefinition(item);
		
		// Buttons go under the first child of the list prefab, the content container.
		itemButton.transform.SetParent(subItemList.transform.GetChild(0).transform, false);
		itemButton.GetComponent<Button>().onClick.AddListener(() => OnSubItemSelected(itemButton));
	}
	
	protected GameObject CreateCategoryItem(Category category, int index)
	{
		GameObject itemButton = GameObject.Instantiate(Resources.Load("components/ItemButton")) as GameObject;
		itemButton.transform.FindChild("Image").GetComponent<Image>().sprite = Resources.Load<Sprite>("icons/" + category.definition.Image);
		
		// Register data property for main menu.
		itemButton.GetComponent<DataProperty>().SetCategory(category);
		
		// We set all categories directly to unlocked.
		itemButton.transform.FindChild("Lock").gameObject.SetActive(false);
		
		// Store a reference to equipment list item in definition.
		category.button = itemButton;
		
		// Handle others that are not use or in use.
		GameObject progress = itemButton.transform.FindChild("Progress").gameObject;
		progress.SetActive(false);

		GameObject price = itemButton.transform.FindChild("Price").gameObject;
		price.SetActive(false);
		
		GameObject hint = itemButton.transform.FindChild("Hint").gameObject;
		hint.SetActive(false);
		
		GameObject count = itemButton.transform.FindChild("Count").gameObject;
		count.SetActive(false);
		
		SetItemButtonInUse(itemButton, false);

		itemButton.transform.SetParent(itemList.transform.GetChild(0).transform, false);
		itemButton.GetComponent<Button>().onClick.AddListener(() => OnCategoryItemSelected(itemButton));
		
		return itemButton;
	}
	
	protected void ShowBuyItemDialog(GameObject itemButton)
	{
		ItemListDefinition ild = itemButton.GetComponent<DataProperty>().GetItemDefinition();
		
		Game.Instance.PopupManager.PurchaseItemPopup.Populate(ild);
		Game.Instance.PopupManager.PurchaseItemPopup.SetVisible(true);
	}
	
	protected void ShowUnlockItemDialog(GameObject itemButton)
	{
		ItemListDefinition ild = itemButton.GetComponent<DataProperty>().GetItemDefinition();

		Game.Instance.PopupManager.UnlockItemPopup.Populate(ild);
		Game.Instance.PopupManager.UnlockItemPopup.SetVisible(true);
	}

	protected void NotifyItemSelected(ItemListDefinition ild)
	{
		if (ItemSelected != null)
		{
			ItemSelected(this, new ItemSelectedEventArgs(ild));
		}
	}

	protected virtual void OnSubItemSelected(GameObject button)
	{
		ItemListDefinition ild = button.GetComponent<DataProperty>().GetItemDefinition();
		
		// Set unlock behavior (if item is yet locked).
		if (ild.state == ItemListDefinition.ItemState.ELocked)
		{
			ShowUnlockItemDialog(button);
		}
		// Item is available for purchase for money?
		else if (ild.state == ItemListDefinition.ItemState.EUnlocked && ild.IsFree == false)
		{
			ShowBuyItemDialog(button);
		}
		// Only toggle if the item was equipped.
		else
		{
			// Collapse all menus.
			Animator animator = sceneInputCapturePanel.GetComponent<Animator>();
			int hash = Animator.StringToHash("Move");
			animator.SetBool(hash, false);
			
			NotifyItemSelected(ild);
		}
	}
	
	public GameObject GetCategoryButton(Category.Type categoryType)
	{
		Category category = Categories.Where(x => x.definition.category == categoryType).FirstOrDefault();
		if (category != null)
		{
			return category.button;
		}
		return null;
	}

	public void SelectCategory(Category.Type category)
	{
		GameObject button = GetCategoryButton(category);
		if (button != null)
		{
			OnCategoryItemSelected(button);
		}
	}
	
	private void OnCategoryItemSelected(GameObject button)
	{
		// Ignore category changes when items panel is collapsed - Fix: (With item opened and creating items, we'd still like to only be capable of toggling menu).
		if (IsVisible() == false)
		{
			return;
		}
		
		ClearCategoryButtonHighlights();
		
		// Locate all children and remove them from view.
		Transform[] transforms = subItemList.GetComponentsInChildren<Transform>();
		// Destroys every button under the sub list before repopulating; Destroy is deferred to end
		// of frame, so old and new buttons exist together for that frame.
		foreach (Transform child in transforms)
		{
			if (child.gameObject.GetComponent<Button>() != null)
			{
				GameObject.Destroy(child.gameObject);
			}
		}
		
		Category category = button.GetComponent<DataProperty>().GetCategory();
		// What type of item button is it?
		if (category.GetType() == Category.Type.EInventory)
		{
			string key = "Inventory:Opened";
			Util.NewAnalyticsEvent(key);
			
			changeMode = true;
			HideItemsPanel();
		}
		else
		{
			SetItemButtonInUse(button, true);
			
			// Populate our items view based on category.
			PopulateSubItems(category);
			
			// Show the itemsPanel if not already visible.
			Animator animator = subItemList.GetComponentInParent<Animator>();
			if (animator != null)
			{
				Animator panelAnimator = sceneInputCapturePanel.GetComponent<Animator>();
				
				int moveHash = Animator.StringToHash("Move");
				int hash = Animator.StringToHash("Visible");
				// The open animation and SubMenuOpened fire only when the sub-panel is not yet
				// visible; switching categories inside an open panel just repopulates it.
				if (animator.GetBool(hash) == false)
				{
					animator.SetBool(hash, true);
					panelAnimator.SetBool(moveHash, true);
					
					GameObject menuButton = itemsPanel.transform.FindChild("MenuButton").gameObject;
					Animator menuButtonAnimator = menuButton.GetComponent<Animator>();
					menuButton.GetComponent<StatePreserver>().SetState(MENU_ANIMATION_MOVE_UP);

					if (SubMenuOpened != null)
					{
						SubMenuOpened(this, EventArgs.Empty);
					}
				}
			}
		}
	}
	
	private void ClearCategoryButtonHighlights()
	{
		SelectedCategory = null;
		
		if (Categories != null)
		{
			foreach (Category category in Categories)
			{
				SetItemButtonInUse(category.button, false);
			}
		}
	}
}
}
