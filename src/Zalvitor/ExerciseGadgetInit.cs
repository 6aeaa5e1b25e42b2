/*
 * Positions an exercise gadget relative to the player's body. At Start it is placed between the
 * feet, facing across the line joining them, at height 0.5 plus a configurable offset. After
 * Enable, each frame it follows the midpoint between the hands, using the same offset rules, until
 * Disable is called.
 */
using UnityEngine;

namespace Zalvitor
{
	public class ExerciseGadgetInit : MonoBehaviour {

		/// <summary>
		/// Defines the offset to the player's body.
		/// </summary>
		public Vector3 Offset = Vector3.zero;

		private Character character;
		private bool enableUpdate = false;

		/// <summary>
		/// Start this instance.
		/// </summary>
		void Start () {

			character = Game.Instance.PlayerGameObject.GetComponent<Character>();

			Transform leftFoot = character.GetLeftFootTransform();
			Transform rightFoot = character.GetRightFootTransform();

			// TransformPoint of the zero vector gives each foot's world position.
			Vector3 leftFootPos = leftFoot.TransformPoint(Vector3.zero);
			Vector3 rightFootPos = rightFoot.TransformPoint(Vector3.zero);

			Vector3 foot2foot = rightFootPos - leftFootPos;
			float length = foot2foot.magnitude/2f;
			// Half the foot-to-foot vector, so leftFootPos + mid is the midpoint. Example: feet at
			// (0,0,0) and (0.4,0,0) give mid (0.2,0,0).
			Vector3 mid = foot2foot.normalized*length;
			
			Vector3 trans = new Vector3(0f, 1f, 0f);
			
			transform.position = leftFootPos + mid + trans;
			// Crossing the foot line with up gives the facing: in the example, (1,0,0) × (0,1,0) =
			// (0,0,1).
			Vector3 dir = Vector3.Cross(foot2foot.normalized, Vector3.up);
			transform.rotation = Quaternion.LookRotation(dir, Vector3.up);

			Vector3 meanRight = (leftFoot.right.normalized + rightFoot.right.normalized) *0.5f;
			
			// Offset.x runs along the foot line, Offset.z along the feet's averaged right axis,
			// and Offset.y along the cross of the two.
			Vector3 off = foot2foot.normalized*Offset.x + Vector3.Cross(foot2foot.normalized, meanRight).normalized*Offset.y + meanRight*Offset.z;
			// Only x and z of the earlier midpoint position survive; height is fixed at 0.5 before
			// the offset is added.
			transform.position = new Vector3(transform.position.x, 0.5f, transform.position.z) + off;
		}
		
		/// <summary>
		/// Update this instance.
		/// </summary>
		void Update () {

			// Hand following runs only between Enable and Disable.
			if (enableUpdate)
			{

				// middle
				Transform leftHand = character.GetLeftHandTransform();
				Transform rightHand = character.GetRightHandTransform();
				
				Vector3 leftHandPos = leftHand.TransformPoint(Vector3.zero);
				Vector3 rightHandPos = rightHand.TransformPoint(Vector3.zero);

				Vector3 hand2hand = rightHandPos - leftHandPos;
				float length = hand2hand.magnitude/2f;
				Vector3 mid = hand2hand.normalized*length;
				
				Vector3 dir = Vector3.Cross(hand2hand.normalized, Vector3.up);
				transform.rotation = Quaternion.LookRotation(dir, Vector3.up);
				
				Vector3 meanRight = (leftHand.right.normalized + rightHand.right.normalized) *0.5f;
				
				Vector3 off = hand2hand.normalized*Offset.x + Vector3.Cross(hand2hand.normalized, meanRight).normalized*Offset.y + meanRight*Offset.z;
				// Unlike Start, no extra height is applied; the gadget sits at the hands' midpoint
				// plus the offset.
				transform.position = leftHandPos + mid + off;
			}

		}

		/// <summary>
		/// Enable this instance.
		/// </summary>
		public void Enable()
		{
			enableUpdate = true;
		}
		
		/// <summary>
		/// Disable this instance.
		/// </summary>
		public void Disable()
		{
			enableUpdate = false;
		}

	}
}
