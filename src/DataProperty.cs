/*
 * Tags a GameObject with the Category and ItemListDefinition it stands for, so code holding the
 * object can read them back later. The getters return whatever was last set, with no checks.
 */
using UnityEngine;
using Zalvitor;

public class DataProperty : MonoBehaviour {

    Category category;

    public void SetCategory(Category category)
    {
        this.category = category;
    }

    public Category GetCategory()
    {
        return category;
    }

    ItemListDefinition itemDefinition;

    public void SetItemDefinition(ItemListDefinition def)
    {
        itemDefinition = def;
    }
    
    public ItemListDefinition GetItemDefinition()
    {
        return itemDefinition;
    }
    
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
