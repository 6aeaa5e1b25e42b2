using UnityEngine;

/// <summary>
/// Draws a rope with the LineRenderer beside it, from this object to ropeEnd (for a balloon, the
/// weight it is tied to). DestroyRope removes it, as when the balloon is completed.
/// </summary>
public class RopeRenderer : MonoBehaviour
{
	public Transform ropeEnd;

	void LateUpdate ()
	{
		if (ropeEnd == null)
		{
			return;
		}

		LineRenderer line = GetComponent<LineRenderer>();
		line.SetPosition(0, transform.position);
		line.SetPosition(1, ropeEnd.position);
	}

	public void DestroyRope()
	{
		Destroy(GetComponent<LineRenderer>());
		ropeEnd = null;
	}
}
