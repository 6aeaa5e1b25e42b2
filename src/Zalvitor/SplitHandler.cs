/*
 * Replaces this object with its broken prefab when a trajectile hits it faster than
 * velocityToBreak. With informParent, the nearest SplitHandler from the parent upward breaks
 * instead. With splitControlledByChildren, this handler ignores its own collisions and waits to be
 * told. The informed flag allows one break per handler.
 */
using UnityEngine;

namespace Zalvitor
{
	public class SplitHandler : MonoBehaviour {
		public GameObject prefab;
		public bool informParent = false;
		public bool informed = false;
		public bool splitControlledByChildren = false;
		public float velocityToBreak = 10.0f;

		// Use this for initialization
		void Start () {
		
		}
		
		// Update is called once per frame
		void Update () {
		
		}
		
		void OnCollisionEnter(Collision collision)
		{
			if (informed)
			{
				return;
			}

			if (splitControlledByChildren == true)
			{
				return;
			}

			ObjectData od = Util.GetObjectData(collision.gameObject);
			if ( od != null && od.type == ObjectData.ObjectType.ETrajectile)
			{
				if (collision.relativeVelocity.magnitude > velocityToBreak)
				{
					if (informParent)
					{
						// The search starts at the parent, so the break applies to an enclosing
						// object.
						SplitHandler splitController = Util.GetComponentInThisOrAncestor<SplitHandler>(gameObject.transform.parent.gameObject);
						if (splitController != null && splitController.informed == false)
						{
							splitController.CreateBrokenPrefab();
						}
					}
					else
					{
						CreateBrokenPrefab();
					}
				}
			}
		}

		// SplitTarget unbrokable case has sent us a message to split
		public void CreateBrokenPrefab()
		{
			// Set first, so collisions during the 0.1 s before destruction cannot spawn a second
			// copy.
			informed = true;
			GameObject trainingGadget = Instantiate(prefab);
			trainingGadget.name = gameObject.name;
			trainingGadget.transform.position = gameObject.transform.position;
			trainingGadget.transform.rotation = gameObject.transform.rotation;
			
			Debug.Log("CreateBrokenPrefab: " + trainingGadget.name);
			
			// Moves bookkeeping from this object to the new pieces, which keep its name, position
			// and rotation.
			Game.Instance.RemoveFromAddedObjects(gameObject);
			Game.Instance.AddObjectToBeDestroyed(trainingGadget);
			Destroy(gameObject, 0.1f);
		}
	}
}
