/*
 * Base for exercise input handlers: virtual Start, Stop, Update and OnTap hooks plus repetition
 * and progress events that subclasses raise through the protected notify helpers.
 */
using UnityEngine;
using System;

namespace Zalvitor
{
	public class ExerciseBaseInput
	{	
		protected MainLogic ml;
		protected Animator animator;
		
		public event System.EventHandler<RepExecutedArguments> RepExecuted;
		public event System.EventHandler<ProgressedArguments> Progressed;
		
		/// <summary>
		/// The base handler reports false; subclasses override this.
		/// </summary>
		public virtual bool Update()
		{
			return false;
		}

		public virtual void Start()
		{
		}

		public virtual void Stop()
		{
		}

		public virtual void OnTap(Vector3 pos)
		{
		}
		
		/// <summary>
		/// The count is forwarded unchanged to subscribers, and nothing is raised when there are
		/// none.
		/// </summary>
		protected void NotifyRepExecuted(int count)
		{
			Debug.Log("NotifyRepExecuted: " + count);
			if (RepExecuted != null)
			{
				RepExecuted(this, new RepExecutedArguments(count));
			}
			Debug.Log("NotifyRepExecuted: " + RepExecuted);
		}
		
		protected void NotifyExerciseProgressed(float amount)
		{
			if (Progressed != null)
			{
				Progressed(this, new ProgressedArguments(amount));
			}
		}
	}
}
