using System;
using UnityEngine;

namespace Zalvitor
{
	/// <summary>
	/// The character's head collider for the ball launcher drill: while enabled, a ball that hits
	/// the head is sent on towards Target, the point the player tapped, and HeaderExecuted is
	/// raised.
	/// </summary>
	public class HeadCollisionHandler : MonoBehaviour
	{
		public event EventHandler HeaderExecuted;

		public Vector3 Target;
		public float headerSpeed = 8.0f;

		private GameObject lastBall;

		public void Enable()
		{
			SetEnabled(true);
		}

		public void Disable()
		{
			SetEnabled(false);
		}

		// The collider is switched with the component, so the head does not touch balls outside
		// the drill.
		private void SetEnabled(bool value)
		{
			enabled = value;
			Collider headCollider = GetComponent<Collider>();
			if (headCollider != null)
			{
				headCollider.enabled = value;
			}
		}

		void OnCollisionEnter(Collision collision)
		{
			if (!enabled)
			{
				return;
			}

			ObjectData od = Util.GetObjectData(collision.gameObject);
			// One header per ball, however long it stays in contact.
			if (od == null || od.type != ObjectData.ObjectType.ETrajectile || od.gameObject == lastBall)
			{
				return;
			}
			lastBall = od.gameObject;

			Rigidbody ball = od.GetComponent<Rigidbody>();
			ball.velocity = Character.CalculateVelocityToTarget(Target, Target.y - ball.transform.position.y, ball.transform.position, headerSpeed, false);
			ball.angularVelocity = Vector3.zero;

			if (HeaderExecuted != null)
			{
				HeaderExecuted(this, EventArgs.Empty);
			}
		}
	}
}
