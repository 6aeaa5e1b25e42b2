// Stands in for UnityEngine.Events: UnityAction delegates and UnityEvent listener lists (runtime listeners only).
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public delegate void UnityAction<T0>(T0 arg0);

	public class UnityEvent
	{
		List<UnityAction> m_Listeners = new List<UnityAction>();

		public void AddListener(UnityAction call)
		{
			m_Listeners.Add(call);
		}

		public void RemoveListener(UnityAction call)
		{
			m_Listeners.Remove(call);
		}

		public void Invoke()
		{
			foreach (UnityAction call in m_Listeners.ToArray()) call();
		}
	}

	// Nothing raises it here (a Toggle is not clicked): its listeners are not kept.
	public class UnityEvent<T0>
	{
		public void AddListener(UnityAction<T0> call)
		{
		}
	}
}
