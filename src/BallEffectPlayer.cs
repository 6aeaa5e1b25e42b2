/*
 * Plays an impact sound when this object hits ground or goal-net colliders hard enough, with
 * volume scaled by impact speed. Two repeating timers gate replays. One mutes every impact sound
 * after any qualifying hit. The other separately holds back sounds whose SoundDefs sits on a
 * parent object.
 */
using UnityEngine;

public class BallEffectPlayer : MonoBehaviour
{
    public float maxVolume = 0.5f;
    int disableDuration = 2;
    bool soundsEnabled = true;
    int goalNetSfxDisableDuration = 2;
    ///<summary>
    ///controlling the collision sfx for groundnet and goalnet, goalnet sounds similar to groundnet sometimes
    ///</summary>
    bool goalNetSoundAllowed = true;
    public float MaxMagnitude = 7f;
    void Start()
    {

    }

    void Update()
    {

    }

    void StartSoundsDisabledTimer()
    {
        soundsEnabled = false;
        disableDuration = 1;
        // With the counter at 1, the first tick, 0.001 s later, already brings it to zero, turns
        // sounds back on and cancels the repeat.
        InvokeRepeating("DurationTimer", 0.001f, 0.3f);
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

    void StartGoalNetSfxAllowTimer()
    {
        goalNetSoundAllowed = false;
        goalNetSfxDisableDuration = 1;
        InvokeRepeating("GoalNetSfxDelay", 0.001f, 0.3f);
    }

    void GoalNetSfxDelay()
    {
        goalNetSfxDisableDuration--;
        if (goalNetSfxDisableDuration == 0)
        {
            goalNetSoundAllowed = true;
            CancelInvoke("GoalNetSfxDelay");
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        if (!enabled)
            return;
        if (soundsEnabled && ( collision.gameObject.tag == "GroundCollision" || collision.gameObject.tag == "GoalNet"))
        {
            // Only impacts faster than 1 unit per second count, and each of them starts the mute
            // timer before any sound plays.
            if ( collision.relativeVelocity.magnitude > 1)
            {

                StartSoundsDisabledTimer();

				SoundDefs soundDefs = collision.gameObject.GetComponent<SoundDefs>();
				// When the hit object has no SoundDefs of its own, a parent's SoundDefs is used
				// instead. This only happens while goalNetSoundAllowed is true, and each such play
				// starts the second timer.
				if (soundDefs == null)
				{
					soundDefs = collision.gameObject.GetComponentInParent<SoundDefs>();
					if (soundDefs && goalNetSoundAllowed)
					{
						float volume = maxVolume * (collision.relativeVelocity.magnitude / MaxMagnitude);
						
						Zalvitor.Game.Instance.SoundHandler.play(soundDefs.hitSample, volume);
						StartGoalNetSfxAllowTimer();						
					}
				}
				else
				{
					// Volume grows linearly with impact speed. With the defaults, a speed of 3.5
					// gives 0.5 × 3.5 / 7 = 0.25, and speeds above MaxMagnitude go past maxVolume.
					float volume = maxVolume * (collision.relativeVelocity.magnitude / MaxMagnitude);
                	Zalvitor.Game.Instance.SoundHandler.play(soundDefs.hitSample, volume);
				}
			}
        }
    }
}
