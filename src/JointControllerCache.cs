using UnityEngine;

public partial class JointController<T> : MonoBehaviour where T : Joint {

	/// <summary>
	/// Keeps the settings of the joint the object starts with, so a joint that Disable removed
	/// can be rebuilt the same way.
	/// </summary>
	void CacheJoint(T joint) {
		anchor = joint.anchor;
		connectedAnchor = joint.connectedAnchor;
		autoConfigure = joint.autoConfigureConnectedAnchor;
		axis = joint.axis;
		breakForce = joint.breakForce;
		breakTorque = joint.breakTorque;
		connectedBody = joint.connectedBody;
		enableCollision = joint.enableCollision;
		enablePreprocessing = joint.enablePreprocessing;
	}

	/// <summary>
	/// Gives a newly added joint the cached settings.
	/// </summary>
	void EnableJoint(T joint) {
		joint.autoConfigureConnectedAnchor = autoConfigure;
		joint.anchor = anchor;
		joint.connectedAnchor = connectedAnchor;
		joint.axis = axis;
		joint.breakForce = breakForce;
		joint.breakTorque = breakTorque;
		joint.connectedBody = connectedBody;
		joint.enableCollision = enableCollision;
		joint.enablePreprocessing = enablePreprocessing;
	}
}
