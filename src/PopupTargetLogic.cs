/*
 * Switches a child hinge joint between a motor drive and its spring on a timer, with each delay
 * drawn randomly between the two timeout fields.
 */
using System;
using UnityEngine;
using Zalvitor;

public class PopupTargetLogic : MonoBehaviour {

	public float MAX_TIMEOUT = 3.0f;
	public float MIN_TIMEOUT = 5.0f;
	private float currentTimeout = 2.0f;
	private float elapsed = 2.0f;
	// Use this for initialization
	void Start () {
		currentTimeout = UnityEngine.Random.Range (MIN_TIMEOUT, MAX_TIMEOUT);
		// Starting elapsed at the timeout makes the first Update switch the hinge at once.
		elapsed = currentTimeout;
	}
	
	// Update is called once per frame
	void Update () {
		HingeJoint hinge = GetComponentInChildren<HingeJoint> ();

		elapsed += Time.deltaTime;
		if (elapsed > currentTimeout) { 
			if (hinge.useMotor) {
				hinge.useMotor = false;
				hinge.useSpring = true;
				currentTimeout = UnityEngine.Random.Range (MIN_TIMEOUT, MAX_TIMEOUT);
			} else {
				// JointMotor is a struct, so it is edited as a copy and assigned back; this phase
				// reuses the previous timeout.
				JointMotor motor = hinge.motor;
				motor.targetVelocity = -50f;
				motor.force = 200f;
				hinge.motor = motor;
				hinge.useMotor = true;
				hinge.useSpring = false;
			}
			elapsed = 0f;
		}
	
	}
}
