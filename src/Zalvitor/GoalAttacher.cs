using UnityEngine;

namespace Zalvitor
{
	/// <summary>
	/// Keeps an object on the scene's goal: at the goal's position, turned as the goal is.
	/// A goal accessory is therefore placed without a free spot of its own, and follows a goal that
	/// moves.
	/// </summary>
	public class GoalAttacher : MonoBehaviour
	{
		private GameObject goal;

		/// <summary>
		/// The goal named by the active scene must exist.
		/// </summary>
		public void Initialize()
		{
			goal = GameObject.Find(Game.Instance.ActiveScene.GoalName);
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
			transform.position = goal.transform.position;
			transform.rotation = goal.transform.rotation;
		}
	}
}
