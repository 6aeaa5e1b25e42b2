// Stands in for UnityEngine.Object: names, Unity's null-equality for destroyed objects, Destroy, Instantiate and FindObjectsOfType.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		string m_Name = "";
		internal bool m_Destroyed;

		public string name
		{
			get
			{
				Component c = this as Component;
				return c != null && c.m_GameObject != null ? c.m_GameObject.name : m_Name;
			}
			set
			{
				Component c = this as Component;
				if (c != null && c.m_GameObject != null) c.m_GameObject.name = value;
				else m_Name = value;
			}
		}

		internal static bool IsAlive(Object o)
		{
			return !ReferenceEquals(o, null) && !o.m_Destroyed;
		}

		// As in Unity, a destroyed object equals null.
		public static bool operator ==(Object x, Object y)
		{
			bool xAlive = IsAlive(x), yAlive = IsAlive(y);
			if (!xAlive || !yAlive) return xAlive == yAlive;
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y) { return !(x == y); }

		public static implicit operator bool(Object exists) { return IsAlive(exists); }

		public override bool Equals(object other)
		{
			if (other != null && !(other is Object)) return false;
			return this == (Object)other;
		}

		public override int GetHashCode() { return base.GetHashCode(); }

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		// Destroys the object at the end of the frame.
		public static void Destroy(Object obj) { Destroy(obj, 0f); }

		// Destroys the object at the end of the frame in which t seconds (scaled time) have passed.
		public static void Destroy(Object obj, float t)
		{
			if (!IsAlive(obj)) return;
			EngineHost.ScheduleDestroy(obj, Time.time + t);
		}

		// The root object that holds the target survives single scene loads.
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if (go == null && target is Component) go = ((Component)target).gameObject;
			if (go != null) go.transform.root.gameObject.m_DontDestroyOnLoad = true;
		}

		public static Object Instantiate(Object original)
		{
			return Clone(original, false, Vector3.zero, Quaternion.identity);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Clone(original, true, position, rotation);
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Clone(original, false, Vector3.zero, Quaternion.identity);
		}

		// Components on active scene objects (or the active scene objects themselves), in creation order.
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in EngineHost.s_Objects)
			{
				if (go.m_Destroyed || !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) found.Add(go);
				foreach (Component c in go.m_Components)
					if (!c.m_Destroyed && type.IsInstanceOfType(c)) found.Add(c);
			}
			Array result = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++) result.SetValue(found[i], i);
			return (Object[])result;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return (T[])FindObjectsOfType(typeof(T));
		}

		// Instantiate: copies the hierarchy and the components' serialized fields; references that
		// point inside the copied hierarchy are pointed at the copies.
		static Object Clone(Object original, bool setPose, Vector3 position, Quaternion rotation)
		{
			if (!IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject go = original as GameObject;
			if (go == null && original is Component) go = ((Component)original).gameObject;
			if (go == null)
			{
				Object copy = (Object)CreateBlank(original.GetType()) ?? (Object)original.MemberwiseClone();
				CopyFields(original, copy, original.GetType(), new Dictionary<Object, Object>(), 0);
				copy.m_Destroyed = false;
				copy.m_Name = original.m_Name + "(Clone)";
				return copy;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject root = CloneTree(go, null, map);
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Key is Component && !(pair.Key is Transform))
				{
					CopyFields(pair.Key, pair.Value, pair.Key.GetType(), map, 0);
					Behaviour b = pair.Key as Behaviour;
					if (b != null) ((Behaviour)pair.Value).m_Enabled = b.m_Enabled;
				}
			root.name = go.name + "(Clone)";
			if (!setPose)
			{
				position = go.transform.position;
				rotation = go.transform.rotation;
			}
			root.transform.localPosition = position;
			root.transform.localRotation = rotation;
			root.EnterScene();
			return map[original];
		}

		static GameObject CloneTree(GameObject original, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(original.name, false);
			copy.m_Tag = original.m_Tag;
			copy.m_Layer = original.m_Layer;
			copy.m_ActiveSelf = original.m_ActiveSelf;
			map[original] = copy;
			foreach (Component c in original.m_Components)
			{
				if (c.m_Destroyed) continue;
				Transform t = c as Transform;
				if (t != null)
				{
					if (t is RectTransform) copy.ReplaceTransform(new RectTransform());
					copy.transform.CopyLocal(t);
					map[t] = copy.transform;
					continue;
				}
				Component cc = (Component)CreateBlank(c.GetType());
				// A component type that Activator cannot build is left out of the copy, while
				// Unity's Instantiate copies every component.
				if (cc == null) continue;
				copy.Attach(cc);
				map[c] = cc;
			}
			if (parent != null) copy.transform.AttachTo(parent);
			foreach (Transform child in original.transform.m_Children)
				CloneTree(child.gameObject, copy.transform, map);
			return copy;
		}

		internal static object CreateBlank(Type type)
		{
			try { return Activator.CreateInstance(type, true); }
			catch (MissingMethodException) { return null; }
		}

		// The stand-ins' own types keep all their state; other types (the game's) keep their
		// serialized fields (public or [SerializeField], not [NonSerialized]), as Unity does.
		static void CopyFields(object from, object to, Type type, Dictionary<Object, Object> map, int depth)
		{
			for (Type t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component)
				&& t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				bool all = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
					if (!all && !f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
					object value;
					if (CopyValue(f.GetValue(from), map, depth, out value)) f.SetValue(to, value);
				}
			}
		}

		// False when the value is not copied (the copy keeps what its constructor gave it).
		static bool CopyValue(object value, Dictionary<Object, Object> map, int depth, out object result)
		{
			result = value;
			// Any struct is copied whole with all its fields, whereas Unity copies only
			// [Serializable] structs and, within them, only their serialized fields.
			if (value == null || value is string || value.GetType().IsValueType) return true;
			Object o = value as Object;
			if (!ReferenceEquals(o, null))
			{
				Object mapped;
				if (map.TryGetValue(o, out mapped)) result = mapped;
				return true;
			}
			// A value nested past eight levels keeps what the copy's constructor gave it, a
			// shallower cut-off than the ten levels Unity's serializer goes down.
			if (value is Delegate || depth > 7) return false;
			Type type = value.GetType();
			if (type.IsArray && type.GetArrayRank() == 1)
			{
				Array source = (Array)value;
				Array copy = Array.CreateInstance(type.GetElementType(), source.Length);
				for (int i = 0; i < source.Length; i++)
				{
					object item;
					if (CopyValue(source.GetValue(i), map, depth + 1, out item)) copy.SetValue(item, i);
				}
				result = copy;
				return true;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(type);
				foreach (object element in (IList)value)
				{
					object item;
					if (CopyValue(element, map, depth + 1, out item)) copy.Add(item);
				}
				result = copy;
				return true;
			}
			if (type.IsDefined(typeof(SerializableAttribute), false) && type.Namespace != "System" && (type.Namespace == null || !type.Namespace.StartsWith("System.")))
			{
				object copy = CreateBlank(type);
				if (copy == null) return false;
				CopyFields(value, copy, type, map, depth + 1);
				result = copy;
				return true;
			}
			return false;
		}
	}
}
