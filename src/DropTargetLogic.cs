/*
 * Tracks the DropLogic pieces under one target and reports the target complete when all of them
 * are hit. At Start it collects the child pieces and finds the object carrying ObjectData up the
 * parent chain. Each notification dims the hit pieces and removes them, and an empty list marks
 * completion and calls MainLogic.TargetCompleted with that object.
 */
using UnityEngine;
using System.Collections.Generic;

public class DropTargetLogic : MonoBehaviour
{
	public bool Completed;

	private MainLogic ml;
	private GameObject target;
	private List<DropLogic> dropLogicList = new List<DropLogic>();

	// Use this for initialization
	void Start ()
	{
		ml = GameObject.Find("MainGameLogic").GetComponent<MainLogic>();
		
		// Only pieces that exist as children when Start runs are tracked.
		DropLogic[] logics = GetComponentsInChildren<DropLogic>();
		foreach (DropLogic logic in logics)
		{
			dropLogicList.Add(logic);
		}
		
		// The reported target is the first object, from this one upward, that has ObjectData.
		GameObject iter = gameObject;
		ObjectData od = iter.GetComponent<ObjectData>();
		
		while (od == null)
		{
			Transform t = iter.transform.parent;
			if (t != null)
			{
				iter = t.gameObject;
				od = iter.GetComponent<ObjectData>();
			}
			else
			{
				break;
			}
		}

		if (iter != null) Debug.Log("GameObject Iterator: " + iter.name);
		if (od)
		{
			target = od.gameObject;
			Debug.Log("Target stored: " + target.name);
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	public void NotifyDropLogicCompletion(DropLogic[] dropLogics)
	{
		if (!enabled)
		{
			return;
		}

		foreach (DropLogic dropLogic in dropLogics)
		{
			if (dropLogic == null)
			{
				continue;
			}

			// The hit piece's shaderGlow is pinned to alwaysOn with zero intensity and opacity,
			// then its light is turned off.
			shaderGlow glow = dropLogic.gameObject.GetComponentInChildren<shaderGlow>();
			if (glow != null)
			{
				glow.glowMode = shaderGlow.allowedModes.alwaysOn;
				glow.glowIntensity = 0;
				glow.glowOpacity   = 0;
				glow.lightOff();
			}

			// Null entries and pieces not in the list are skipped or removed without effect.
			dropLogicList.Remove(dropLogic);
		}

		if (dropLogicList.Count == 0)
		{
			Debug.Log("DropTargetLogic completed: " + target.name);
			Completed = true;
			ml.TargetCompleted(target);
		}
	}
}
