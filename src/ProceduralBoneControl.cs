/*
 * Eases two amounts toward the public targets and, on each Update call, turns the bone by them
 * about a main and a second axis, where 1 means 35 degrees.
 */
using UnityEngine;

[RequireComponent (typeof (Rigidbody))]
[RequireComponent (typeof (CapsuleCollider))]

public class ProceduralBoneControl
{
	Transform bone;

	float Current;
	float SecondaryCurrent;
	public float Target;
	public float SecondaryTarget;

	Vector3 axis = Vector3.forward;
	Vector3 secondaryAxis = Vector3.zero;

	public ProceduralBoneControl(Transform bone, Vector3 axis)
	{
		this.bone = bone;
		this.axis = axis;
	}

	public ProceduralBoneControl(Transform bone, Vector3 axis, Vector3 secondaryAxis) : this(bone, axis)
	{
		this.secondaryAxis = secondaryAxis;
	}

	/// <summary>
	/// Steps CurrentValue toward TargetValue at 2 units per second and clamps it so it never passes
	/// the target; at deltaTime 0.02 it moves 0.04 per frame.
	/// </summary>
	static void UpdateTarget (ref float CurrentValue, ref float TargetValue)
	{
		float rate = 2f;
		float delta_dist = TargetValue - CurrentValue;
		float delta_dir = delta_dist > 0 ? 1f : (delta_dist < 0 ? -1f : 0f);
		
		CurrentValue += delta_dir * rate * Time.deltaTime;
		if (delta_dir > 0 && CurrentValue > TargetValue)
			CurrentValue = TargetValue;
		if (delta_dir < 0 && CurrentValue < TargetValue)
			CurrentValue = TargetValue;
	}

	public void Update ()
	{
		float maxAngle = 35;

		UpdateTarget (ref Current, ref Target);
		UpdateTarget (ref SecondaryCurrent, ref SecondaryTarget);

		// Multiplies onto the bone's present rotation, so each call adds to it rather than setting
		// a fixed pose.
		bone.rotation = bone.rotation * Quaternion.AngleAxis(Current * maxAngle, axis);
		bone.rotation = bone.rotation * Quaternion.AngleAxis(SecondaryCurrent * maxAngle, secondaryAxis);
	}
}
