/*
 * Tracks a named task's progress toward a target. Tick adds to progress, refreshes the task UI,
 * raises Progressed, and completes the task once the target is reached. TickAll jumps straight to
 * completion. Complete refreshes the UI, fires the task-completed achievement event and raises
 * Finished. Reinitialize can mark a task complete without raising any event.
 */
using UnityEngine;
using System;

namespace Zalvitor
{
	public class Task
	{
		string name;
		int progress;
		int progressTarget;
		bool completed;
		ItemListDefinition item;
		
		public Task(string name, int progressTarget)
		{
			this.name = name;
			Reinitialize(0, progressTarget);
		}
		
		public event EventHandler Progressed;
		public event EventHandler Finished;


		public ItemListDefinition Item
		{
			get
			{
				if (item == null)
				{
					// Looked up on first access and cached; a null result is retried on the next
					// access.
					item = Game.Instance.GetItemByName(name);
				}
				return item;
			}
		}
		
		public string Name
		{
			get
			{
				return name;
			}
		}
		
		public bool Completed
		{
			get
			{
				return completed;
			}
		}
		
		public int Progress
		{
			get
			{
				return progress;
			}
		}
		
		public int ProgressTarget
		{
			get
			{
				return progressTarget;
			}
		}
		
		public void Reinitialize(int progress, int progressTarget)
		{
			this.progress = progress;
			this.progressTarget = progressTarget;
			// Reinitialize(5, 3) marks the task complete silently, and a target of 0 in the
			// constructor creates an already completed task.
			completed = progress >= progressTarget;
			
		}

		public void TickAll()
		{
			if (Completed == false)
			{
				progress = progressTarget;
				Complete();
			}
		}
		
		/// <summary>
		/// Progress may pass the target: with target 3 and progress 2, Tick(2) gives 4 and
		/// completes. Later ticks are ignored.
		/// </summary>
		public void Tick(int amount = 1)
		{
			if (Completed == false)
			{
				progress += amount;
				
				// GameMode.tasks must be set, because both Tick and Complete call it.
				GameMode.tasks.UpdateTaskCountUI(this);
				
				if (Progressed != null)
				{
					Progressed(this, EventArgs.Empty);
				}
				
				Debug.Log("Progress target: " + progressTarget);
				Debug.Log("Progress: " + progress);
				if (progress >= progressTarget)
				{
					Complete();
				}
			}
		}
		
		private void Complete()
		{
			Debug.Log("Complete");
			completed = true;
			
			GameMode.tasks.UpdateTaskCountUI(this);

			Game.Instance.AchievementManager.TriggerEvent(AchievementManager.AchievementEvent.ETaskCompleted, string.Empty);

			if (Finished != null)
			{
				Finished(this, EventArgs.Empty);
			}
			else
			{
				Debug.Log("Finished not bound");
			}
		}
	}
}
