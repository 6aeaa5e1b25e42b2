using UnityEngine;

namespace Zalvitor
{
	/// <summary>
	/// Keeps an object on the scene's goal: at the goal's GoalCenter child, turned as the goal is.
	/// A goal accessory is therefore placed without a free spot of its own, and follows a goal that
	/// moves.
	/// </summary>
	public class GoalAttacher : MonoBehaviour
	{
		private GameObject goal;
		private Transform goalCenter;

		/// <summary>
		/// The goal named by the active scene must exist, with a GoalCenter child.
		/// </summary>
		public void Initialize()
		{
			goal = GameObject.Find(Game.Instance.ActiveScene.GoalName);
			goalCenter = goal.transform.FindChild("GoalCenter");
			Attach();
		}

		void Update()
		{
			// A goal that was replaced or destroyed is no longer followed.
			if (goal != null)
			{
				Attach();
			}
		}

		private void Attach()
		{
			transform.position = goalCenter.position;
			transform.rotation = goal.transform.rotation;
		}
	}
}
