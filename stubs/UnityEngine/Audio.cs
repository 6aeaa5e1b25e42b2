// Stands in for UnityEngine's audio: AudioSource keeps its clip and flags (no sound is made).
namespace UnityEngine
{
	public class AudioClip : Object
	{
	}

	// A clip started with Play counts as playing until Stop; one-shots end at once (no clip has a length).
	public class AudioSource : Behaviour
	{
		AudioClip m_Clip;
		bool m_Loop;
		float m_Volume = 1f;
		bool m_IsPlaying;

		public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
		public bool loop { get { return m_Loop; } set { m_Loop = value; } }
		public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
		public bool isPlaying { get { return m_IsPlaying; } }

		public void Play()
		{
			m_IsPlaying = m_Clip != null;
		}

		public void Stop()
		{
			m_IsPlaying = false;
		}

		public void PlayOneShot(AudioClip clip)
		{
		}
	}
}
