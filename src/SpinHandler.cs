/*
 * Pushes this rigidbody with an extra constant force while spin is enabled, and registers its
 * child sphere colliders with every Cloth in the scene. Spin ends on the first collision or on
 * entering a Cloth trigger. A Cloth trigger also plays that cloth's hit sample and damps the body.
 * After spin ends, ObjectData is disabled once the speed drops below 0.177777. Initialize switches
 * the cloths to continuous collision and sets the force scale and direction.
 */
using UnityEngine;
using System.Collections.Generic;
using Zalvitor;

public class SpinHandler : MonoBehaviour
{
	ObjectData od = null;
	public SpinHandler()
	{
	}

	void Start()
	{
		od = GetComponent<ObjectData>();
		Cloth[] cloths = FindObjectsOfType(typeof(Cloth)) as Cloth[]; 
		SphereCollider[] sphereColliders = GetComponentsInChildren<SphereCollider>();
		foreach (Cloth cloth in cloths)
		{
			cloth.useContinuousCollision = 0;         

			List<ClothSphereColliderPair> colliders = new List<ClothSphereColliderPair>();
			foreach (SphereCollider collider in sphereColliders)
			{
				// Inserting at index 0 stores the colliders in reverse order.
				colliders.Insert(0, new ClothSphereColliderPair(collider));
			}
			cloth.sphereColliders = colliders.ToArray();
		}
	}

	void Update()
	{
		if (od.enabled && spinEnabled == false)
		{
			if (GetComponent<Rigidbody>().velocity.magnitude < 0.177777f)
			{
				od.enabled = false;
			}
		}
	}

	void FixedUpdate()
	{
		if (spinEnabled == true)
		{
			// With the defaults this adds (0, 0, -3.82) every physics step.
			GetComponent<Rigidbody>().AddForce(gravityVector * gravityX);
		}
	}

	float gravityX = -3.82f;
	Vector3 gravityVector = Vector3.forward;
	bool spinEnabled = true;
	public void Initialize(float gX, Vector3 vector)
	{
		Cloth[] cloths = FindObjectsOfType(typeof(Cloth)) as Cloth[]; 
		foreach (Cloth cloth in cloths)
		{
			cloth.useContinuousCollision = 1;			
		}

		gravityX = gX;
		gravityVector = vector;
	}

	void OnTriggerEnter(Collider other)
	{
		if (other.gameObject.GetComponent<Cloth>())
		{
			SoundDefs soundDefs = other.gameObject.GetComponent<SoundDefs>();
			if (soundDefs)
			{
				Game.Instance.SoundHandler.play(soundDefs.hitSample);
			}

			Debug.Log("Hit to goal!");
		
			// Clamp angular velocity to prevent spinning
			float angularVelocity = 2.0f;
			// Damping runs only while maxAngularVelocity is at least 2, then lowers it to 2. Speed
			// above 5 is cut to a fifth, so 10 becomes 2.
			if (gameObject.GetComponent<Rigidbody>().maxAngularVelocity >= angularVelocity)
			{
				if (gameObject.GetComponent<Rigidbody>().velocity.magnitude > 5)
				{
					gameObject.GetComponent<Rigidbody>().velocity = gameObject.GetComponent<Rigidbody>().velocity * 0.2f;
				}
				gameObject.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
				gameObject.GetComponent<Rigidbody>().maxAngularVelocity = angularVelocity;
			}			
			
			spinEnabled = false;
		}
	}

	void OnCollisionEnter(Collision collision)
	{
		// Unity delivers collision messages even to disabled behaviours, so this check keeps a
		// disabled handler from ending spin.
		if (enabled == false)
		{
			return;
		}

		spinEnabled = false;
	}}
