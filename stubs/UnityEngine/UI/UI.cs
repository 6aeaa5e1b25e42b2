// Stands in for UnityEngine.UI: graphics, buttons, toggles and layout groups keep state only (nothing is drawn or laid out).
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Graphic : MonoBehaviour
	{
		Color m_Color = Color.white;
		Material m_Material;

		public Color color { get { return m_Color; } set { m_Color = value; } }

		public Material material
		{
			get
			{
				// Unity returns its default UI material here without storing one; this stub
				// creates and keeps a new Material.
				if (m_Material == null) m_Material = new Material();
				return m_Material;
			}
			set { m_Material = value; }
		}
	}

	public class Image : Graphic
	{
		Sprite m_Sprite;

		public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
	}

	public class Text : Graphic
	{
		string m_Text = string.Empty;

		public string text { get { return m_Text; } set { m_Text = value; } }
	}

	public class Selectable : MonoBehaviour
	{
		bool m_Interactable = true;

		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
	}

	// Listeners are runtime state: a copied button starts with none.
	public class Button : Selectable
	{
		[NonSerialized]
		UnityEvent m_OnClick = new UnityEvent();

		public UnityEvent onClick { get { return m_OnClick; } }
	}

	public class Toggle : Selectable
	{
		[NonSerialized]
		UnityEvent<bool> m_OnValueChanged = new UnityEvent<bool>();

		public UnityEvent<bool> onValueChanged { get { return m_OnValueChanged; } }
	}

	public class GraphicRaycaster : MonoBehaviour
	{
		/// <summary>
		/// This stub appends no results, unlike Unity, which adds a hit for each raycast-target
		/// graphic under the pointer.
		/// </summary>
		public void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
		{
		}
	}

	public abstract class LayoutGroup : MonoBehaviour
	{
		RectOffset m_Padding = new RectOffset();

		public RectOffset padding { get { return m_Padding; } set { m_Padding = value; } }

		protected RectTransform rectTransform { get { return transform as RectTransform; } }

		public virtual void CalculateLayoutInputHorizontal()
		{
		}
	}

	public class GridLayoutGroup : LayoutGroup
	{
		Vector2 m_CellSize = new Vector2(100f, 100f);
		Vector2 m_Spacing;

		public Vector2 cellSize { get { return m_CellSize; } set { m_CellSize = value; } }
		public Vector2 spacing { get { return m_Spacing; } set { m_Spacing = value; } }
	}
}
