/*
 * Removes and re-adds a joint of type T on this GameObject at run time. Start hands the existing
 * joint to CacheJoint. Disable destroys it and clears the reference, which lets Enable add a fresh
 * one and pass it to EnableJoint.
 */
using UnityEngine;

public partial class JointController<T> : MonoBehaviour where T : Joint {
	
	private T joint;

	string name;
	Vector3 anchor;
	Vector3 connectedAnchor;
	bool autoConfigure;
	Vector3 axis;
	float breakForce;
	float breakTorque;
	Rigidbody connectedBody;
	bool enableCollision;
	bool enablePreprocessing;
	
	// Use this for initialization
	void Start () {
		joint = GetComponent<T>();
		CacheJoint(joint);
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	public void Enable() {
		if (joint == null) {
			joint = gameObject.AddComponent<T>();
			EnableJoint(joint);
		}
	}
	
	public void Disable() {
		
		Debug.Log ("Disable Joint");
		
		if (joint != null) {
			Destroy(joint);
			joint = null;
		}
	}
}
