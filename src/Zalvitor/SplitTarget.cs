/*
 * When a trajectile enters this trigger, reports the stored target to MainLogic as completed,
 * breaks the object through the nearest SplitHandler, and disables itself. Start finds MainLogic
 * on "MainGameLogic" and takes the target from this object's ObjectData.
 */
using UnityEngine;

namespace Zalvitor
{
	public class SplitTarget : MonoBehaviour
	{
		MainLogic ml;
		GameObject target;
		
		// Use this for initialization
		void Start()
		{
			ml = GameObject.Find("MainGameLogic").GetComponent<MainLogic>();
			
			ObjectData objData = Util.GetObjectData(gameObject);
			if (objData)
			{
				target = objData.gameObject;
				Debug.Log("Target stored: " + target.name);
			}
		}
		
		// Update is called once per frame
		void Update()
		{
		
		}
		
	
		void OnTriggerEnter(Collider other)
		{
			
			SplitHandler splitController = Util.GetComponentInThisOrAncestor<SplitHandler>(gameObject);

			if (splitController != null && splitController.informed == false)
			{
				ObjectData objData = Util.GetObjectData(other.gameObject);
				if (objData != null && objData.type == ObjectData.ObjectType.ETrajectile)
				{
					// With no ObjectData found in Start, target stays null and hits are ignored.
					if (target != null)
					{
						ml.TargetCompleted(target);
						splitController.CreateBrokenPrefab();
						// Trigger messages still reach disabled behaviours; repeats are blocked
						// because CreateBrokenPrefab sets the handler's informed flag.
						enabled = false;
					}
				}
			}
		}	
	}
}
