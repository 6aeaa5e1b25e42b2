/*
 * Creates the drop-target object that matches the chosen kind for this GameObject.
 */
using UnityEngine;

public class DropTargetComponent : MonoBehaviour
{
	public enum DropTargetType
	{
		EHangingDropTarget,
	}

	public DropTargetType dropTargetType;
	private Zalvitor.DropTarget dropTarget;

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	/// <summary>
	/// Builds the instance on first call and returns the same cached instance on every later call.
	/// </summary>
	public Zalvitor.DropTarget GetInstance()
	{
		if (dropTarget == null)
		{
			switch (dropTargetType)
			{
				case DropTargetType.EHangingDropTarget:
					dropTarget = new Zalvitor.HangingTarget(gameObject);
				break;
			}
		}
		return dropTarget;
	}
}
