// Stands in for UnityEngine.WaitForSeconds, WaitForEndOfFrame and Coroutine (run by EngineHost).
using System.Collections;

namespace UnityEngine
{
	// Resumes the coroutine after the given seconds of scaled time.
	public sealed class WaitForSeconds
	{
		internal float m_Seconds;

		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	// Resumes the coroutine at the end of the frame.
	public sealed class WaitForEndOfFrame
	{
		public WaitForEndOfFrame() { }
	}

	public sealed class Coroutine
	{
		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Routine;
		internal object m_Wait;
		internal int m_WaitFrame;
		internal float m_ResumeTime;
		internal bool m_Done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			m_Owner = owner;
			m_Routine = routine;
		}
	}
}
