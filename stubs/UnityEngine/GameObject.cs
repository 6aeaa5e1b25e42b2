// Stands in for UnityEngine.GameObject (and PrimitiveType): hierarchy objects, components, activation and lookups.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Game objects register in EngineHost.s_Objects, and activation changes and AddComponent send
	/// lifecycle messages at once through MonoBehaviour.Refresh. PrimitiveType holds only two of
	/// Unity's primitive kinds, with Unity's values.
	/// </summary>
	public enum PrimitiveType
	{
		Sphere = 0,
		Cube = 3
	}

	public class GameObject : Object
	{
		internal List<Component> m_Components = new List<Component>();
		internal Transform m_Transform;
		internal bool m_ActiveSelf = true;
		internal bool m_InScene; // false for prefab assets and for copies still being built
		internal bool m_DontDestroyOnLoad;
		internal string m_Tag = "Untagged";
		internal int m_Layer;

		public GameObject() : this("New Game Object", true) { }

		internal GameObject(string name, bool inScene)
		{
			this.name = name;
			Attach(new Transform());
			if (inScene)
			{
				m_InScene = true;
				EngineHost.s_Objects.Add(this);
			}
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return m_Transform; } }
		/// <summary>
		/// Any string is accepted here, and FindGameObjectsWithTag simply finds nothing for an
		/// unknown tag, whereas Unity throws for a tag that is not defined in its tag list.
		/// </summary>
		public string tag { get { return m_Tag; } set { m_Tag = value; } }
		public int layer { get { return m_Layer; } set { m_Layer = value; } }
		public bool activeSelf { get { return m_ActiveSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = m_Transform; t != null; t = t.m_Parent)
					if (!t.m_GameObject.m_ActiveSelf) return false;
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value) return;
			m_ActiveSelf = value;
			RefreshTree();
		}

		// Sends Awake/OnEnable/OnDisable down the hierarchy after a change of activation.
		internal void RefreshTree()
		{
			if (m_Destroyed || !m_InScene) return;
			foreach (Component c in m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null) mb.Refresh();
			}
			foreach (Transform child in m_Transform.m_Children.ToArray())
				child.m_GameObject.RefreshTree();
		}

		// A built hierarchy (an Instantiate copy) joins the scene and wakes up.
		internal void EnterScene()
		{
			MarkInScene(this);
			RefreshTree();
		}

		static void MarkInScene(GameObject go)
		{
			go.m_InScene = true;
			EngineHost.s_Objects.Add(go);
			foreach (Transform child in go.m_Transform.m_Children) MarkInScene(child.m_GameObject);
		}

		internal void Attach(Component c)
		{
			c.m_GameObject = this;
			if (c is Transform) m_Transform = (Transform)c;
			m_Components.Add(c);
		}

		// AddComponent<RectTransform>() or a prefab that says so: the RectTransform takes the Transform's place.
		internal void ReplaceTransform(Transform t)
		{
			Transform old = m_Transform;
			t.CopyLocal(old);
			t.m_Parent = old.m_Parent;
			if (old.m_Parent != null) old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = t;
			t.m_Children.AddRange(old.m_Children);
			foreach (Transform child in t.m_Children) child.m_Parent = t;
			old.m_Destroyed = true;
			m_Components[m_Components.IndexOf(old)] = t;
			t.m_GameObject = this;
			m_Transform = t;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		internal Component AddComponent(Type type)
		{
			if (type == typeof(Transform)) return m_Transform;
			if (type == typeof(RectTransform))
			{
				if (!(m_Transform is RectTransform)) ReplaceTransform(new RectTransform());
				return m_Transform;
			}
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (rc.m_Type != null && GetComponent(rc.m_Type) == null) AddComponent(rc.m_Type);
			Component c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null) mb.Refresh();
			return c;
		}

		internal Component GetComponent(Type type)
		{
			foreach (Component c in m_Components)
				if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in m_Components)
				if (!c.m_Destroyed && c is T) return (T)(object)c;
			return default(T);
		}

		public T[] GetComponents<T>()
		{
			List<T> found = new List<T>();
			Collect(this, found, false);
			return found.ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			T[] found = GetComponentsInChildren<T>();
			return found.Length > 0 ? found[0] : default(T);
		}

		// Active objects only.
		public T[] GetComponentsInChildren<T>()
		{
			List<T> found = new List<T>();
			Collect(this, found, true);
			return found.ToArray();
		}

		// Self, then the parents, active objects only (as Unity).
		public T GetComponentInParent<T>()
		{
			for (Transform t = m_Transform; t != null; t = t.m_Parent)
			{
				if (!t.m_GameObject.activeInHierarchy) continue;
				T found = t.m_GameObject.GetComponent<T>();
				if (found != null) return found;
			}
			return default(T);
		}

		static void Collect<T>(GameObject go, List<T> found, bool children)
		{
			if (children && !go.activeInHierarchy) return;
			foreach (Component c in go.m_Components)
				if (!c.m_Destroyed && c is T) found.Add((T)(object)c);
			if (!children) return;
			foreach (Transform child in go.m_Transform.m_Children)
				Collect(child.m_GameObject, found, true);
		}

		// By name, or by path "A/B/C" (a leading '/' means A is a root), among active scene objects.
		public static GameObject Find(string name)
		{
			bool fromRoot = name.StartsWith("/");
			string[] parts = name.Trim('/').Split('/');
			foreach (GameObject go in EngineHost.s_Objects)
			{
				if (go.m_Destroyed || !go.activeInHierarchy) continue;
				Transform t = go.m_Transform;
				int i = parts.Length - 1;
				while (i >= 0 && t != null && t.m_GameObject.name == parts[i])
				{
					t = t.m_Parent;
					i--;
				}
				if (i < 0 && (!fromRoot || t == null)) return go;
			}
			return null;
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			GameObject[] found = FindGameObjectsWithTag(tag);
			return found.Length > 0 ? found[0] : null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> found = new List<GameObject>();
			foreach (GameObject go in EngineHost.s_Objects)
				if (!go.m_Destroyed && go.activeInHierarchy && go.m_Tag == tag) found.Add(go);
			return found.ToArray();
		}

		// A plain object named after the primitive, with a mesh, a renderer and a collider.
		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			GameObject go = new GameObject(type.ToString(), true);
			go.AddComponent<MeshFilter>();
			go.AddComponent<MeshRenderer>();
			if (type == PrimitiveType.Sphere) go.AddComponent<SphereCollider>();
			else go.AddComponent<BoxCollider>();
			return go;
		}
	}
}
