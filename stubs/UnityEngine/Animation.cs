// Stands in for UnityEngine's animation: Animator, Animation and state machine behaviours keep their parameters and flags only (nothing is animated).
using System.Collections.Generic;

namespace UnityEngine
{
	public class RuntimeAnimatorController : Object
	{
	}

	public struct AnimatorStateInfo
	{
		int m_NameHash;
		float m_NormalizedTime;

		public int nameHash { get { return m_NameHash; } }
		public float normalizedTime { get { return m_NormalizedTime; } }

		public bool IsName(string name)
		{
			return Animator.StringToHash(name) == m_NameHash;
		}
	}

	// Parameters are kept by name hash; no state machine runs, so the state infos are empty.
	public class Animator : Behaviour
	{
		Dictionary<int, object> m_Parameters = new Dictionary<int, object>();
		RuntimeAnimatorController m_Controller;
		bool m_ApplyRootMotion;
		float m_Speed = 1f;

		public RuntimeAnimatorController runtimeAnimatorController { get { return m_Controller; } set { m_Controller = value; } }
		public bool applyRootMotion { get { return m_ApplyRootMotion; } set { m_ApplyRootMotion = value; } }
		public float speed { get { return m_Speed; } set { m_Speed = value; } }

		// The CRC-32 of the name.
		public static int StringToHash(string name)
		{
			uint crc = 0xFFFFFFFFu;
			foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name))
			{
				crc ^= b;
				for (int k = 0; k < 8; k++)
					crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
			}
			return (int)~crc;
		}

		T Get<T>(int id)
		{
			object value;
			return m_Parameters.TryGetValue(id, out value) && value is T ? (T)value : default(T);
		}

		public bool GetBool(int id) { return Get<bool>(id); }
		public void SetBool(int id, bool value) { m_Parameters[id] = value; }
		public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
		public void SetFloat(int id, float value) { m_Parameters[id] = value; }
		public void SetFloat(string name, float value) { SetFloat(StringToHash(name), value); }
		public void SetInteger(int id, int value) { m_Parameters[id] = value; }
		public void SetTrigger(int id) { m_Parameters[id] = true; }
		public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
		public void ResetTrigger(int id) { m_Parameters[id] = false; }
		public void ResetTrigger(string name) { ResetTrigger(StringToHash(name)); }

		/// <summary>
		/// Both infos are always empty here, with hash 0 and normalized time 0, so IsName fails for
		/// any name whose hash is not 0; Unity reports the layer's actual states.
		/// </summary>
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
		public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
	}

	public class StateMachineBehaviour : Object
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
		}
	}

	public enum WrapMode
	{
		Loop = 2
	}

	public class AnimationState
	{
		WrapMode m_WrapMode;
		internal bool m_Playing;

		public WrapMode wrapMode { get { return m_WrapMode; } set { m_WrapMode = value; } }
	}

	// The clips are missing art: a state is made for any name asked for. A played clip counts as playing until stopped.
	public class Animation : Behaviour
	{
		Dictionary<string, AnimationState> m_States = new Dictionary<string, AnimationState>();

		public AnimationState this[string name]
		{
			get
			{
				AnimationState state;
				if (!m_States.TryGetValue(name, out state))
				{
					state = new AnimationState();
					m_States[name] = state;
				}
				return state;
			}
		}

		public bool Play(string animation)
		{
			foreach (AnimationState s in m_States.Values) s.m_Playing = false;
			this[animation].m_Playing = true;
			// Returns true for any name, where Unity returns false when no such clip can be
			// played.
			return true;
		}

		public void Stop(string name)
		{
			this[name].m_Playing = false;
		}

		public bool IsPlaying(string name)
		{
			AnimationState state;
			return m_States.TryGetValue(name, out state) && state.m_Playing;
		}
	}
}
