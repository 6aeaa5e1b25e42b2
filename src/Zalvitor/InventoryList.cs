/*
 * Shows the inventory categories in the shared item list and handles a tapped sub-item according
 * to its state. A locked item opens the unlock dialog and an unlocked item opens the buy dialog.
 * Any other state clears the input panel's Move animation flag and reports the item as selected.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace Zalvitor
{
  public class InventoryList : ItemList
  {
    Animator menuButtonAnimator;

    public InventoryList(MainLogic ml, GameObject panel, GameObject button) : base (ml, panel, button, false)
    {
      RotateMenuButton = false;
      // The scene input-capture panel starts hidden, and the menu button's Animator is cached once
      // here.
      this.sceneInputCapturePanel.SetActive(false);
      menuButtonAnimator = this.menuButton.GetComponent<Animator>();
    }

    public override IEnumerable<Category> FilterCategories(IEnumerable<Category> categories)
    {
      // ToList copies the matching categories, so later changes to the source collection do not
      // change the returned list.
      return categories.Where (x => x.GetListType() == Category.ListType.EInventory).ToList ();
    }

    protected override void OnSubItemSelected(GameObject button)
    {
      var subItem = button.GetComponent<DataProperty> ().GetItemDefinition ();
      Debug.Log ("ild.state: " + subItem.state);

      if (subItem.state == ItemListDefinition.ItemState.ELocked) {
				ShowUnlockItemDialog(button);
			} 
			else if (subItem.state == ItemListDefinition.ItemState.EUnlocked) {
				ShowBuyItemDialog (button);
			} 
			else if (subItem.state == ItemListDefinition.ItemState.EUnlocked && subItem.Purchasable &&
        (subItem.category == Category.Type.EBalls || subItem.category == Category.Type.EShoes)) {
				ShowBuyItemDialog(button);
			} else {
				// Move is set false on the capture panel's Animator before the selection is
				// reported.
				Animator animator = this.sceneInputCapturePanel.GetComponent<Animator> ();
				int hashCode = Animator.StringToHash("Move");
				animator.SetBool(hashCode, false);
				this.NotifyItemSelected(subItem);
			}
		}
  }
}
