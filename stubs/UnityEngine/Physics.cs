// Stands in for UnityEngine's physics: bodies, colliders, joints and queries keep state only (no simulation, nothing is hit).
using System;

namespace UnityEngine
{
	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			return false;
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
		{
			return new Collider[0];
		}

		public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask)
		{
			return new RaycastHit[0];
		}

		public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance)
		{
			return new RaycastHit[0];
		}
	}

	public enum ForceMode
	{
		Force = 0,
		Acceleration = 5
	}

	[Flags]
	public enum RigidbodyConstraints
	{
		None = 0,
		FreezeRotation = 112,
		FreezeAll = 126
	}

	// Forces change the velocities as one fixed step (0.02 s) would; nothing moves the body.
	public class Rigidbody : Component
	{
		const float FixedStep = 0.02f;

		Vector3 m_Velocity;
		Vector3 m_AngularVelocity;
		float m_Mass = 1f;
		float m_Drag;
		float m_MaxAngularVelocity = 7f;
		bool m_IsKinematic;
		RigidbodyConstraints m_Constraints;

		public Vector3 velocity { get { return m_Velocity; } set { m_Velocity = value; } }
		public Vector3 angularVelocity { get { return m_AngularVelocity; } set { m_AngularVelocity = value; } }
		public float mass { get { return m_Mass; } set { m_Mass = value; } }
		public float drag { get { return m_Drag; } set { m_Drag = value; } }
		public float maxAngularVelocity { get { return m_MaxAngularVelocity; } set { m_MaxAngularVelocity = value; } }
		public bool isKinematic { get { return m_IsKinematic; } set { m_IsKinematic = value; } }
		public RigidbodyConstraints constraints { get { return m_Constraints; } set { m_Constraints = value; } }

		public void AddForce(Vector3 force)
		{
			AddForce(force, ForceMode.Force);
		}

		public void AddForce(Vector3 force, ForceMode mode)
		{
			if (m_IsKinematic) return;
			Vector3 acceleration = mode == ForceMode.Acceleration ? force : force / m_Mass;
			m_Velocity = m_Velocity + acceleration * FixedStep;
		}

		public void AddForceAtPosition(Vector3 force, Vector3 position)
		{
			AddForce(force);
			AddTorque(Vector3.Cross(position - transform.position, force));
		}

		public void AddTorque(Vector3 torque)
		{
			// m_Constraints is never consulted, so a body with FreezeRotation still gains angular
			// velocity here, which Unity's frozen axes would not.
			if (m_IsKinematic) return;
			// Torque is divided by the mass, not by an inertia tensor as in Unity: a torque of (0,
			// 10, 0) on a 2 kg body adds (0, 0.1, 0) rad/s, since 10 / 2 × 0.02 = 0.1.
			m_AngularVelocity = m_AngularVelocity + torque / m_Mass * FixedStep;
			if (m_AngularVelocity.magnitude > m_MaxAngularVelocity)
				m_AngularVelocity = m_AngularVelocity.normalized * m_MaxAngularVelocity;
		}

		/// <summary>
		/// Empty here; in Unity this wakes a sleeping body.
		/// </summary>
		public void WakeUp()
		{
		}
	}

	public class Collider : Component
	{
		bool m_Enabled = true;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

		// A point box at the object's position: colliders keep no shape here.
		public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			return false;
		}
	}

	public class BoxCollider : Collider
	{
	}

	public class SphereCollider : Collider
	{
	}

	public class CapsuleCollider : Collider
	{
	}

	public class MeshCollider : Collider
	{
	}

	public class Collision
	{
		internal Collider m_Collider;
		internal Vector3 m_RelativeVelocity;

		public Collider collider { get { return m_Collider; } }
		public GameObject gameObject { get { return m_Collider != null ? m_Collider.gameObject : null; } }
		public Vector3 relativeVelocity { get { return m_RelativeVelocity; } }
	}

	public class Joint : Component
	{
		Vector3 m_Anchor;
		Vector3 m_ConnectedAnchor;
		Vector3 m_Axis = Vector3.right;
		bool m_AutoConfigureConnectedAnchor = true;
		float m_BreakForce = Mathf.Infinity;
		float m_BreakTorque = Mathf.Infinity;
		Rigidbody m_ConnectedBody;
		bool m_EnableCollision;
		bool m_EnablePreprocessing = true;

		public Vector3 anchor { get { return m_Anchor; } set { m_Anchor = value; } }
		public Vector3 connectedAnchor { get { return m_ConnectedAnchor; } set { m_ConnectedAnchor = value; } }
		public Vector3 axis { get { return m_Axis; } set { m_Axis = value; } }
		public bool autoConfigureConnectedAnchor { get { return m_AutoConfigureConnectedAnchor; } set { m_AutoConfigureConnectedAnchor = value; } }
		public float breakForce { get { return m_BreakForce; } set { m_BreakForce = value; } }
		public float breakTorque { get { return m_BreakTorque; } set { m_BreakTorque = value; } }
		public Rigidbody connectedBody { get { return m_ConnectedBody; } set { m_ConnectedBody = value; } }
		public bool enableCollision { get { return m_EnableCollision; } set { m_EnableCollision = value; } }
		public bool enablePreprocessing { get { return m_EnablePreprocessing; } set { m_EnablePreprocessing = value; } }
	}

	public class FixedJoint : Joint
	{
	}

	public struct JointMotor
	{
		float m_TargetVelocity;
		float m_Force;

		public float targetVelocity { get { return m_TargetVelocity; } set { m_TargetVelocity = value; } }
		public float force { get { return m_Force; } set { m_Force = value; } }
	}

	public struct JointSpring
	{
		public float spring;
		public float damper;
	}

	public class HingeJoint : Joint
	{
		JointMotor m_Motor;
		JointSpring m_Spring;
		bool m_UseMotor;
		bool m_UseSpring;

		public JointMotor motor { get { return m_Motor; } set { m_Motor = value; } }
		public JointSpring spring { get { return m_Spring; } set { m_Spring = value; } }
		public bool useMotor { get { return m_UseMotor; } set { m_UseMotor = value; } }
		public bool useSpring { get { return m_UseSpring; } set { m_UseSpring = value; } }
	}

	public struct ClothSphereColliderPair
	{
		/// <summary>
		/// The collider is dropped, unlike Unity, whose pair keeps it as its first member.
		/// </summary>
		public ClothSphereColliderPair(SphereCollider a)
		{
		}
	}

	public class Cloth : Component
	{
		bool m_Enabled = true;
		ClothSphereColliderPair[] m_SphereColliders = new ClothSphereColliderPair[0];
		float m_UseContinuousCollision;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		public ClothSphereColliderPair[] sphereColliders { get { return m_SphereColliders; } set { m_SphereColliders = value; } }
		public float useContinuousCollision { get { return m_UseContinuousCollision; } set { m_UseContinuousCollision = value; } }
	}
}
