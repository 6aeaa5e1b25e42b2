/*
 * Defines the event argument types and the base class for exercises. It keeps the exercise name, a
 * stop-request flag, and events for repetitions and progress. Subclasses override the virtual
 * hooks and call NotifyRepExecuted or NotifyProgressed to report achievements, leaderboard events
 * and listeners.
 */
using UnityEngine;
using System;

namespace Zalvitor
{
	public class RepExecutedArguments : EventArgs
	{
		public RepExecutedArguments(int count)
		{
			this.Count = count;
		}
	
		/// <summary>
		/// Holds the repetition count given at construction; only the class itself can change it.
		/// </summary>
		public int Count { get; private set; }
	}

	public class ProgressedArguments : EventArgs
	{
		public ProgressedArguments(float amount)
		{
			Amount = amount;
		}
		
		public float Amount { get; private set; }
	}

	public class ExerciseBase
	{
		/// <summary>
		/// Set by RequestStop and cleared by StartExercise, so subclasses can check it.
		/// </summary>
		protected bool stopRequested = false;

		public event System.EventHandler<RepExecutedArguments> RepExecuted;
		public event System.EventHandler<ProgressedArguments> Progressed;

		private string exerciseName = string.Empty;
		
		/// <summary>
		/// Looks up ObjectData through Util and keeps its item definition name for the achievement
		/// and leaderboard events.
		/// </summary>
		public virtual void StartExercise(Animator animator, GameObject gameObject)
		{
			stopRequested = false;

			ObjectData objectData = Util.GetObjectData(gameObject);
			if (objectData != null)
			{
				exerciseName = objectData.itemDefinitionName;
			}
		}
		
		public virtual void OnTap(Vector3 position)
		{
		}
		
		public virtual void PerformExercise()
		{
		}

		public virtual void Update()
		{
		}
		
		public virtual void StopExercise()
		{
		}
		
		public virtual void OnAnimationEventId(AnimationEventId id)
		{
		}
		
		public virtual void OnStartAnimationEnded()
		{
		}
		
		public void RequestStop()
		{
			stopRequested = true;
		}
		
		/// <summary>
		/// Achievement and leaderboard events fire whether or not a listener exists, and the
		/// leaderboard always gets 1 per call whatever count is.
		/// </summary>
		public void NotifyRepExecuted(int count)
		{
			Game.Instance.AchievementManager.TriggerEvent(AchievementManager.AchievementEvent.EExerciseRep, exerciseName);
			Game.Instance.LeaderboardManager.TriggerEvent(LeaderboardManager.LeaderboardEvent.EExerciseRep, 1, exerciseName);

			Debug.Log("ExerciseBase.NotifyRepExecuted");
			if (RepExecuted != null)
			{
				Debug.Log("RepExecuted");
				RepExecuted(this, new RepExecutedArguments(count));
			}
			else
			{
				Debug.Log("No RepExecuted listener set");
			}
		}
		
		/// <summary>
		/// Progress is only logged when no listener is subscribed.
		/// </summary>
		protected void NotifyProgressed(float amount)
		{
			if (Progressed != null)
			{
				Progressed(this, new ProgressedArguments(amount));
			}
			else
			{
				Debug.Log("No Progressed listener set");
			}
		}
	}
}
