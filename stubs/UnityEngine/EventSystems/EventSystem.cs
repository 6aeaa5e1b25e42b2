// Stands in for UnityEngine.EventSystems: the event system and its event data (UI raycasts hit nothing).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public struct RaycastResult
	{
	}

	public class BaseEventData
	{
		EventSystem m_EventSystem;

		public BaseEventData(EventSystem eventSystem)
		{
			m_EventSystem = eventSystem;
		}

		// The event system's current selection.
		public GameObject selectedObject
		{
			get { return m_EventSystem.m_CurrentSelected; }
			set { m_EventSystem.m_CurrentSelected = value; }
		}
	}

	public class PointerEventData : BaseEventData
	{
		Vector2 m_Position;
		Vector2 m_Delta;

		public PointerEventData(EventSystem eventSystem) : base(eventSystem)
		{
		}

		public Vector2 position { get { return m_Position; } set { m_Position = value; } }
		public Vector2 delta { get { return m_Delta; } set { m_Delta = value; } }
	}

	// The first enabled event system is the current one, as in Unity.
	public class EventSystem : MonoBehaviour
	{
		static readonly List<EventSystem> s_Systems = new List<EventSystem>();

		int m_DragThreshold = 10;
		internal GameObject m_CurrentSelected;

		public static EventSystem current { get { return s_Systems.Count > 0 ? s_Systems[0] : null; } }

		public int pixelDragThreshold { get { return m_DragThreshold; } set { m_DragThreshold = value; } }

		void OnEnable()
		{
			if (!s_Systems.Contains(this)) s_Systems.Add(this);
		}

		void OnDisable()
		{
			s_Systems.Remove(this);
		}

		void OnDestroy()
		{
			s_Systems.Remove(this);
		}

		public bool IsPointerOverGameObject(int pointerId)
		{
			return false;
		}

		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			raycastResults.Clear();
		}
	}
}
