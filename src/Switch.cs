/*
 * When a collider with trajectile ObjectData hits, this calls MethodToCall by name on
 * targetObject. It then fires the ActivateLever trigger on this object's Animator, if one is
 * present.
 */
using UnityEngine;
using System.Reflection;
using System.Collections.Generic;

public class Switch : MonoBehaviour {
	public GameObject targetObject;
	public string MethodToCall = string.Empty;
	List<MethodInfo> methodInfoList = new List<MethodInfo>();
	
	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{

	}

	void OnCollisionEnter(Collision collision)
	{
		ObjectData od = collision.collider.gameObject.GetComponent<ObjectData>();
		if (od != null && od.type == ObjectData.ObjectType.ETrajectile)
		{
			Debug.Log("Invoking " + MethodToCall);
			// GetComponent<MonoBehaviour> returns the first MonoBehaviour on targetObject, so
			// MethodToCall must be declared on that component.
			targetObject.GetComponent<MonoBehaviour>().Invoke(MethodToCall, 0);

			
			Animator animator = GetComponent<Animator>();
			
			if (animator != null)
			{
				Debug.Log("Activate lever");
				int triggerId = Animator.StringToHash("ActivateLever");
				animator.SetTrigger(triggerId);
			}
		}
		
	}
}
