/*
 * Supplies the item list's category filter: only training-list categories other than inventory get
 * buttons, and the true flag makes the base load the fit-to-area list prefab.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Zalvitor
{
public class CategoryList : ItemList
{
	public CategoryList (MainLogic ml, GameObject panel, GameObject button) : base(ml, panel, button, true)
	{
	}
	
	public override IEnumerable<Category> FilterCategories (IEnumerable<Category> categories)
	{
		// Materialized with ToList, so the result is a fixed snapshot rather than a deferred
		// query.
		return categories.Where(x => x.GetListType() == Category.ListType.ETraining && 
        						     x.GetType() != Category.Type.EInventory).ToList();
	}
}
}
