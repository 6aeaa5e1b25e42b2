/*
 * When hit by an object whose ObjectData type is ETrajectile, detaches from its parent, enables
 * its own GenericTargetLogic, and removes and destroys the parent.
 */
using UnityEngine;
using Zalvitor;

public class PresetSplitter : MonoBehaviour {



	// Use this for initialization
	void Start () {


		GetComponent<GenericTargetLogic> ().enabled = false;


	}
	
	// Update is called once per frame
	void Update () {

	
	}
		
	void OnCollisionEnter(Collision collision) {
		
		ObjectData data = collision.gameObject.GetComponent<ObjectData> ();
		
		if (data != null && data.type == ObjectData.ObjectType.ETrajectile && this.transform.parent != null) {

			// The parent is saved first because DetachChildren clears this transform's parent,
			// which the removal and Destroy still need.
			Transform prnt = this.transform.parent;
			
			this.transform.parent.DetachChildren ();

			this.GetComponent<GenericTargetLogic> ().enabled = true;

			Game.Instance.RemoveFromAddedObjects (prnt.gameObject);

			Destroy(prnt.gameObject);
				
			enabled = false; 
		}

		
	}
}
