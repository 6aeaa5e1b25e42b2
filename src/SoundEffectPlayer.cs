/*
 * Plays the SoundDefs hit sample through the shared SoundHandler when this object collides hard
 * enough or enters a trigger, then mutes itself for a short time. Each accepted hit clears
 * soundsEnabled and starts a repeating one-second countdown. DurationTimer turns sounds back on
 * when that countdown reaches zero.
 */
using UnityEngine;
using Zalvitor;

public class SoundEffectPlayer : MonoBehaviour
{
	public float impactVelocity = 4.0f;

	int disableDuration = 2;
	bool soundsEnabled = true;

	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}

	void StartSoundsDisabledTimer()
	{
		soundsEnabled = false;
		disableDuration = 2;
		// The first tick comes almost at once, so with disableDuration 2 the tick at about 0 s
		// leaves 1 and the tick at about 1 s reaches 0, which re-enables sounds after roughly one
		// second.
		InvokeRepeating("DurationTimer", 0.001f, 1);
	}

	void DurationTimer()
	{
		disableDuration--;

		if (disableDuration == 0)
		{
			soundsEnabled = true;
			CancelInvoke("DurationTimer");
		}
	}

	void OnCollisionEnter(Collision collision)
	{
		SoundDefs soundDefs = gameObject.GetComponent<SoundDefs>();
		if (soundDefs != null && soundDefs.enabled == true && soundsEnabled == true)
		{
			// Collisions must beat impactVelocity in relative speed; trigger entries below have no
			// speed threshold.
			if (collision.relativeVelocity.magnitude > impactVelocity)
			{
				StartSoundsDisabledTimer();
				Game.Instance.SoundHandler.play(soundDefs.hitSample);
			}
		}
	}

	void OnTriggerEnter(Collider other)
	{
		SoundDefs soundDefs = gameObject.GetComponent<SoundDefs>();
		if (soundDefs != null && soundDefs.enabled == true && soundsEnabled == true)
		{
			StartSoundsDisabledTimer();
			Game.Instance.SoundHandler.play(soundDefs.hitSample);
		}
	}
}
