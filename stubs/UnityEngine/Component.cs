// Stands in for UnityEngine.Component, Behaviour and MonoBehaviour: lifecycle messages, coroutines and Invoke.
using System;
using System.Collections;

namespace UnityEngine
{
	/// <summary>
	/// Awake, OnEnable and OnDisable are sent at once through EngineHost.Send by reflection.
	/// Coroutines, Invoke and InvokeRepeating are only queued in EngineHost. Unlike Unity's own
	/// player loop, they run only when EngineHost.Frame is called. A coroutine also ends as soon as
	/// its object becomes inactive.
	/// </summary>
	public class Component : Object
	{
		internal GameObject m_GameObject;

		public GameObject gameObject { get { return m_GameObject; } }
		public Transform transform { get { return m_GameObject != null ? m_GameObject.transform : null; } }

		public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(); }
	}

	public class Behaviour : Component
	{
		internal bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value) return;
				m_Enabled = value;
				MonoBehaviour mb = this as MonoBehaviour;
				if (mb != null) mb.Refresh();
			}
		}

		public bool isActiveAndEnabled
		{
			get { return IsAlive(this) && m_Enabled && m_GameObject != null && m_GameObject.activeInHierarchy; }
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_Awoken;
		internal bool m_Started;
		internal bool m_On; // OnEnable has been sent and OnDisable not yet

		// Sends Awake, OnEnable and OnDisable as the object's state asks.
		internal void Refresh()
		{
			if (m_Destroyed || m_GameObject == null || !m_GameObject.m_InScene) return;
			if (!m_Awoken && m_GameObject.activeInHierarchy)
			{
				m_Awoken = true;
				EngineHost.Send(this, "Awake");
				if (m_Destroyed) return;
			}
			bool active = m_GameObject.activeInHierarchy;
			if (!active) EngineHost.StopCoroutines(this);
			bool on = m_Awoken && active && m_Enabled;
			if (on == m_On) return;
			m_On = on;
			EngineHost.Send(this, on ? "OnEnable" : "OnDisable");
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return EngineHost.StartCoroutine(this, routine);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			if (EngineHost.FindMethod(GetType(), methodName, 0) == null) return Missing(methodName);
			return EngineHost.StartCoroutine(this, EngineHost.Send(this, methodName) as IEnumerator);
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			if (EngineHost.FindMethod(GetType(), methodName, 1) == null) return Missing(methodName);
			return EngineHost.StartCoroutine(this, EngineHost.Send(this, methodName, value) as IEnumerator);
		}

		Coroutine Missing(string methodName)
		{
			Debug.Log("Coroutine '" + methodName + "' couldn't be started!");
			return null;
		}

		public void Invoke(string methodName, float time)
		{
			EngineHost.AddInvoke(this, methodName, time, 0f);
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			EngineHost.AddInvoke(this, methodName, time, repeatRate);
		}

		public void CancelInvoke(string methodName)
		{
			EngineHost.CancelInvoke(this, methodName);
		}

		public static void print(object message)
		{
			Debug.Log(message);
		}
	}
}
