using UnityEngine;

/// <summary>
/// Concrete HingeJoint version, needed because Unity cannot attach a generic MonoBehaviour.
/// </summary>
public class HingeJointController : JointController<HingeJoint>
{
	public HingeJointController ()
	{
	}
}
