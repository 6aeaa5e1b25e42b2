/*
 * Makes a target piece glow until a trajectile hits it. The hit turns off its glow, frees it from
 * its joint and parent, and reports it to the nearest DropTargetLogic up its parent chain. The
 * piece is then queued for destruction through the Game instance.
 */
using UnityEngine;

public class DropLogic : MonoBehaviour
{
	private MainLogic ml;
	private FixedJointController fjc;
	private DropTargetLogic dropTargetLogic;

	// Use this for initialization
	void Start ()
	{
		ml = GameObject.Find("MainGameLogic").GetComponent<MainLogic>();
		fjc = GetComponent<FixedJointController>();

		// Walks up from this object through its parents until one carries a DropTargetLogic,
		// stopping at the root if none does.
		GameObject iter = gameObject;
		DropTargetLogic dtl = iter.GetComponent<DropTargetLogic>();
		
		while (dtl == null)
		{
			Transform t = iter.transform.parent;
			if (t != null)
			{
				iter = t.gameObject;
				dtl = iter.GetComponent<DropTargetLogic>();
			}
			else
			{
				break;
			}
		}
		
		if (iter != null) Debug.Log("GameObject Iterator: " + iter.name);
		if (dtl)
		{
			dropTargetLogic = dtl;
			Debug.Log("dtl stored: " + dtl.name);
		}

		SetGlow(gameObject, true);
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	/// <summary>
	/// Only a collision with an object whose ObjectData type is ETrajectile counts as a hit.
	/// Disabling the component makes later collisions return early, so a piece reports once.
	/// </summary>
	void OnCollisionEnter(Collision collision)
	{
		if (!enabled)
		{
			return;
		}

		ObjectData objectData = collision.gameObject.GetComponent<ObjectData>();
		if (objectData != null && objectData.type == ObjectData.ObjectType.ETrajectile)
		{
			// Glow is switched off before detaching, because SetGlow's fallback path reads the
			// parent transform.
			SetGlow(gameObject, false);

			Transform parent = gameObject.transform.parent;
			
			fjc.Disable();
			enabled = false;
			gameObject.transform.parent = null;

			if (dropTargetLogic != null)
			{
				// The owner takes an array, so this single piece is wrapped in a one-element
				// array.
				DropLogic[] dropLogics = {this};
				dropTargetLogic.NotifyDropLogicCompletion(dropLogics);
			}

			Zalvitor.Game.Instance.AddObjectToBeDestroyed(gameObject);
		}
	}

	/// <summary>
	/// An Animator, if present, drives the glow. Turning it off also zeroes the material's _Alpha
	/// and _Outline. Without an Animator, a GlowControl found among the parent's children is
	/// started or stopped.
	/// </summary>
	private void SetGlow(GameObject target, bool enabled)
	{
		Animator animator = target.GetComponent<Animator>();
		if (animator != null)
		{
			animator.enabled = enabled;
			
			if (!enabled && target.GetComponent<Renderer>() != null)
			{
				target.GetComponent<Renderer>().material.SetFloat("_Alpha", 0.0f);
				target.GetComponent<Renderer>().material.SetFloat("_Outline", 0.0f);
			}
		}
		else
		{
			GlowControl glowControl = target.transform.parent.GetComponentInChildren<GlowControl>();
			if (glowControl != null)
			{
				if (!enabled)
				{
					glowControl.StopAnimating();
				}
				else
				{
					glowControl.StartAnimating();
				}
			}
		}
	}
}
