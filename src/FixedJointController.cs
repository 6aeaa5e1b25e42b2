/*
 * Binds the generic joint controller to Unity's FixedJoint component.
 */
using UnityEngine;

public class FixedJointController : JointController<FixedJoint>
{
	public FixedJointController ()
	{
	}
}
