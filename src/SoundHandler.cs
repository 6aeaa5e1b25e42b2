/*
 * Pools the AudioSource components on objects tagged "AudioSource" and plays named clips on them,
 * with clips registered by pairing audioClips and audioClipNames by index. Every frame each pooled
 * AudioSourceExt advances its fade and reports whether it is free, and the first free one is
 * cached in nextFreeSource. play and PreparePlayback take that cached source and clear it. Looping
 * sounds are kept in loopingAudioSources by name with a player count. Repeated plays of a loop add
 * a reference, and stop removes the entry only when the count allows it.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI; //For GUI
using Zalvitor;

public class SoundHandler : MonoBehaviour {
	
	/// <summary>
	/// Wraps one pooled AudioSource with fade state, a count of looping players and the Reserved
	/// and free flags that decide when it returns to the pool.
	/// </summary>
	public class AudioSourceExt 
	{
		bool userControl;
		bool fadeOut;
		bool fadeIn;
		float fadeInTargetVolume;
		public bool Reserved;

		AudioSource source;
		int numberOfPlayers = 0;
		string sampleName = string.Empty;
		bool free = true;

		public AudioSourceExt()
		{
		}

		public void init(AudioSource source_)
		{
			source = source_;
		}
		
		public void setFree(bool value)
		{
			free = value;
		}
			
		/// <summary>
		/// With fadeIn set, the volume restarts from zero unless a fade-out is running; in that
		/// case the fade-in rises from the current volume instead.
		/// </summary>
		public void playLoop(float volume, bool fadeIn = false)
		{
			if (fadeIn)
			{
				if (fadeOut == false)
				{
					source.volume = 0;
				}

				fadeOut = false;
				this.fadeIn = fadeIn;
				fadeInTargetVolume = volume;
			}
			else
			{
				source.volume = volume;
			}
			source.loop = true;
			source.Play();
		}

		/// <summary>
		/// Sets the count to one and marks the source as user controlled, so update keeps it busy
		/// until stop brings the count back to zero.
		/// </summary>
		public void SetClip(AudioClip clip)
		{				
			numberOfPlayers = 1;
			userControl = true;
			source.clip = clip;
		}

		/// <summary>
		/// A loop is set up and started only while no player holds the source. A one-shot goes
		/// through PlayOneShot and leaves numberOfPlayers at zero, so the source frees once it
		/// stops playing.
		/// </summary>
		public void play(string sample, AudioClip clip, float volume, bool looping, bool fadeIn = false)
		{
			sampleName = sample;
			if (looping)
			{
				if (numberOfPlayers == 0)
				{
					numberOfPlayers++;
					source.loop = looping;
					source.clip = clip;
					if (fadeIn)
					{
						if (fadeOut == false)
						{
							source.volume = 0;
						}
						
						fadeOut = false;
						this.fadeIn = fadeIn;
						fadeInTargetVolume = volume;
					}
					else
					{
						source.volume = volume;
					}
					source.Play();
				}
			}
			else
			{
				source.loop = looping;
				source.volume = volume;
				source.PlayOneShot(clip);
			}
			free = false;
		}		

		
		/// <summary>
		/// Called once per frame. Fades step the volume by 0.01 per call, so fading out from 1.0
		/// takes about 100 frames. Returns whether the source may be reused.
		/// </summary>
		public bool update()
		{
			if (fadeOut)
			{
				source.volume -= 0.01f;
				if (source.volume <= 0)
				{
					fadeOut = false;
					if (userControl == false)
					{
						// The faded stop already removed the looping dictionary entry; stopping the
						// source here returns it to the pool.
						source.Stop();
					}
					else
					{
						source.volume = 0;
						source.Stop();
					}
				}
			}					
			else if (fadeIn)
			{
				float volume = source.volume + 0.01f;
				if (volume >= fadeInTargetVolume)
				{
					volume = fadeInTargetVolume;
					fadeIn = false;
				}
				source.volume = volume;
			}
			// While fading out the source stays busy. Otherwise it becomes free only when it is
			// not playing, has no players and is not reserved.
			if (fadeOut == false && free == false)
			{
				free = source.isPlaying == false && numberOfPlayers == 0 && Reserved == false;
			}
			return free;
		}

		/// <summary>
		/// Stops or fades the loop without changing the player count.
		/// </summary>
		public void stopLoop(bool fadeOut = false)
		{
			if (fadeOut)
			{
				fadeIn = false;
				this.fadeOut = true;
			}
			else
			{
				source.Stop();
				source.volume = 0;
				source.loop = false;
			}
		}
		
		/// <summary>
		/// Returns true when the dictionary entry should be removed. A faded stop of the last player
		/// reports removal at once unless the source is reserved, and releases a reserved source to
		/// the pool once the fade is over.
		/// </summary>
		public bool stop(bool fadeOut = false)
		{
			numberOfPlayers --;
			if (fadeOut && numberOfPlayers == 0)
			{
				fadeIn = false;
				this.fadeOut = true;
				bool removeFromDict = Reserved == false;
				Reserved = false;
				return removeFromDict;
			}
			else if (numberOfPlayers == 0)
			{
				userControl = false;
				source.Stop();
				source.volume = 0;
				source.loop = false;
				Reserved = false;
				return true;					
			}
			else
			{
				return false;
			}
		}
		
		/// <summary>
		/// Counts one more caller sharing an already playing loop.
		/// </summary>
		public void addPlayRef()
		{
			numberOfPlayers ++;	
		}
		
		AudioSource getSource()
		{
			return source;
		}		
	}

	/// <summary>
	/// Filled by audioSourceUpdate and cleared whenever a playback takes it, so two requests in a
	/// row never share one source.
	/// </summary>
	AudioSourceExt nextFreeSource = null;
	Dictionary<string, AudioSourceExt> loopingAudioSources = new Dictionary<string, AudioSourceExt>();
	List<AudioSourceExt> audioSources = new List<AudioSourceExt>();
	public AudioClip[] audioClips;
	public string[] audioClipNames;
	
	Dictionary<string, AudioClip> audioClipDict = new Dictionary<string, AudioClip>();
	
	int currentIndex = 0;
	
	bool fadeOut = false; 
	bool fadeOutDone = false; 

	
	// Use this for initialization
	void Start () 
	{
		
	}

	void Awake()
	{
		GameObject[] audioSourceObjects = GameObject.FindGameObjectsWithTag("AudioSource");
		float volume = Game.Instance.SfxVolume;
		foreach(GameObject g in audioSourceObjects) {
			AudioSourceExt a = new AudioSourceExt();
			AudioSource source = g.GetComponent<AudioSource>();
			source.volume = volume;
			a.init(source);
			audioSources.Add(a);
		}
		
		// audioClipNames needs at least as many entries as audioClips, and Dictionary.Add throws
		// on a duplicate name.
		for (int i = 0;i < audioClips.Length; ++i)
		{
			audioClipDict.Add(audioClipNames[i], audioClips[i]);
		}
		// Caches a free source before the first play request.
		audioSourceUpdate(true);
	}

	
	// Update is called once per frame
	void Update ()
	{
		audioSourceUpdate(false);
	}
	
	/// <summary>
	/// With returnAfterFound false, every source is updated each frame, so all fades progress. With
	/// true, the loop stops at the first free source, and later sources skip their update on that
	/// call.
	/// </summary>
	void audioSourceUpdate(bool returnAfterFound)
	{
		bool free = false;
		foreach(AudioSourceExt a in audioSources)
		{
			free = a.update();
			if (nextFreeSource == null)
			{
				if (free)
				{
					nextFreeSource = a;
					if (returnAfterFound)
						return;
				}
			}
		}
	}
	
	/// <summary>
	/// Returns a reserved source with its clip set, for the caller to drive through playLoop and
	/// stopLoop. Returns null when no source is free or the name is unknown.
	/// </summary>
	public AudioSourceExt PreparePlayback(string name)
	{
		if (nextFreeSource == null)
		{
			audioSourceUpdate(true);
		}
		
		if (nextFreeSource != null)
		{
			AudioClip clip;
			bool result = audioClipDict.TryGetValue(name, out clip);
			// If clip is found
			if (result == true) 
			{
				// Taken out of the pool: not free, and no longer the cached free source.
				nextFreeSource.setFree(false);
				nextFreeSource.Reserved = true;
				nextFreeSource.SetClip(clip);
				AudioSourceExt prepared = nextFreeSource;
				nextFreeSource = null;
				return prepared;
			}
		}
	
		UnityEngine.Debug.Log("No audio source for prepared playback");
		return null; /* No sources free */
	}
	
	/// <summary>
	/// A repeated looping play of a name only increments its count, and its volume and fadeIn are
	/// ignored. With no free source or an unknown name, nothing plays.
	/// </summary>
	public void play(string name, float volume  = 1.0f, bool looping = false, bool fadeIn = false)
	{
		if (looping)
		{
			AudioSourceExt source = null;
			bool result = loopingAudioSources.TryGetValue(name, out source);
			if (result)
			{
				source.addPlayRef();
				return;
			}
		}
			
		if (nextFreeSource == null)
		{
			audioSourceUpdate(true);
		}
		
		if (nextFreeSource != null)
		{
			AudioClip clip;
			bool result = audioClipDict.TryGetValue(name, out clip);
			if (result == true) /* Clip is found */
			{
				nextFreeSource.play(name, clip, volume, looping, fadeIn);
				if (looping)
				{
					loopingAudioSources.Add(name, nextFreeSource);
				}
				nextFreeSource = null;
			}
		}
	}

	
	/// <summary>
	/// Non-looping sounds are not tracked, so stop does nothing for them.
	/// </summary>
	public void stop(string name, bool looping, bool fadeOut = false)
	{
		if (looping)
		{
			AudioSourceExt source = null;
			bool result = loopingAudioSources.TryGetValue(name, out source);
			if (result)
			{
				bool removeFromDict = source.stop(fadeOut);
				if (removeFromDict)
				{
					loopingAudioSources.Remove(name);
				}
			}
		}
	}
	

	public void playMusic(string name)
	{
	}	


	public void OnHandClap()
	{
		play("CharacterHandClap");
	}

	public void OnWipingSweat()
	{
	}
	
	void OnButtonClick()
	{
		play("Button");
	}
	
	/// <summary>
	/// Removing before adding keeps a single listener per button across repeated calls.
	/// </summary>
	public void bindButtonClicksToUI()
	{
		Button[] buttons = FindObjectsOfType<Button>();
		
		foreach (var button in buttons)
		{
			button.onClick.RemoveListener(OnButtonClick);
			button.onClick.AddListener(OnButtonClick);
		}
	}
}
