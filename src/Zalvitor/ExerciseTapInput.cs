/*
 * Turns tapping speed into exercise animation speed and counts reps. While the layer-0 state is
 * the exercise loop, Update reads the position within the current cycle and reports progress.
 * During active touch, it weights recent taps into a rate that steers the animation. Reaching the
 * lift point counts a rep, raises the needed rate and hands control back to the animation until
 * the next cycle.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Zalvitor {
internal class ExerciseTapInput : ExerciseBaseInput 
{
	public ExerciseTapInput (Animator animator_, int fullExerciseLoopNameHash_)
	{
		ml = GameObject.Find("MainGameLogic").GetComponent<MainLogic>();
		animator = animator_;
		fullExerciseLoopNameHash = fullExerciseLoopNameHash_;
		this.weightLiftLoop = Game.Instance.SoundHandler.PreparePlayback("WeightLiftLoop");
		Debug.Log ("Full exercise loop name: " + fullExerciseLoopNameHash_);
	}

	private const float ANIMATION_SPEED_MULTIPLIER = 0.75f;

	private const float MAX_TAPRATE_START = 2.0f;
	private const float TAPRATE_INCREMENT_PER_REP = 0.125f;

	private const float ANIMATION_REP_MAX_THRESHOLD = 0.15f;

	private SoundHandler.AudioSourceExt weightLiftLoop = null;
	
	private bool startSoundPlayed = false;
	
	private List<float> tapHistory = new List<float>();
	
	protected float timeToAct = 10.0f;
	protected float timeSinceLastTap = 0.0f;
	
	private float animationTarget = 0.5f;
	
	private float max_tapRate = MAX_TAPRATE_START;
	
	private float targetPos = 0.0f;
	
	private bool touchActive = false;
	
	private int repCount = 0;
	
	private GameObject reps;
	
	private Material progress;
	
	private int fullExerciseLoopNameHash;

	public override bool Update()
	{	
		if (animator.GetCurrentAnimatorStateInfo(0).nameHash == fullExerciseLoopNameHash) {

			// normalizedTime counts whole loops before the decimal point; subtracting them leaves
			// the position in the current cycle, e.g. 2.3 gives 0.3.
			int completions = (int)animator.GetCurrentAnimatorStateInfo(0).normalizedTime;
			
			float pos = animator.GetCurrentAnimatorStateInfo(0).normalizedTime - completions;

			// With animationTarget 0.5 the threshold is 0.075, putting the lift point (lower
			// bound) at 0.425.
			float activeAnimationThreshold = animationTarget * ANIMATION_REP_MAX_THRESHOLD;
			float animationLowerBound = animationTarget - activeAnimationThreshold;
			
			// clamp to 1, if animation overflows the target value
			pos = Mathf.Clamp(pos, 0.0f, 1.0f);
			
			// build progress based on which phase of the exercise we are currently using
			// final stretch of exercise, animation continues, but progress stays clamped to 1
			// progress = interpolated value!!
			// 0 ------> target ------> 1
			
			float progress = 0.0f;
			// Progress rises to the lift point, then falls over the rest of the cycle: pos 0.2
			// gives 0.2 / 0.425 ≈ 0.47, pos 0.8 gives 1 - 0.375 / 0.575 ≈ 0.35.
			if (pos < animationTarget) {
				progress = pos / animationLowerBound;
			} 
			else {
				progress = 1.0f - (pos - animationLowerBound) / (1.0f - animationLowerBound);
			}
			
			NotifyExerciseProgressed(progress);

			if (touchActive) {
				float now = Time.time;
				float threashold = now - 1.0f;
				
				// Taps older than one second are dropped; each remaining tap weighs 1 minus its
				// age, so taps 0.2 s and 0.6 s old give 0.8 + 0.4 = 1.2.
				while (tapHistory.Count > 0 && tapHistory[0] < threashold) {
					tapHistory.RemoveAt(0);
				}
				
				float tapRate = 0.0f;
				foreach (float tapTime in tapHistory) {
					float weight = 1.0f - (now - tapTime);
					
					tapRate += weight;
				}
				
				if (tapRate > max_tapRate) {
					tapRate = max_tapRate;
				} 
				
				
				if (tapRate > max_tapRate / 2.0f && !startSoundPlayed) {
					Game.Instance.SoundHandler.play("WeightLiftStart", 1.0f, false, false);
					
					if(weightLiftLoop != null)
					{
						weightLiftLoop.playLoop(1.0f, false);
					}
					else
					{
						Debug.Log ("Weight lift loop cannot be played, not available");
					}
					startSoundPlayed = true;
				}
				
				// The rate drops to 0 once the last second holds no taps, which resets the sounds
				// for the next burst.
				if (tapRate == 0 && startSoundPlayed) {
					startSoundPlayed = false;
					
					if (weightLiftLoop != null) {
						weightLiftLoop.stopLoop(false);
					}
					else
					{
						Debug.Log ("Weight lift loop cannot be stopped, not available");
					}
				}
				
				// rate from [0 -1]
				float rate = tapRate / max_tapRate;
				
				// rate from [0 - animationTarget]
				rate *= animationTarget;
				
				// now at which speed we have to move to get from pos to rate
				// check if user currently lifts too hard and if we should move backwards..
				float animationDelta = (rate - pos) / animationTarget;
				
				// apply animation speed multiplier
				float speed = ANIMATION_SPEED_MULTIPLIER * animationDelta;

				// Speed chases the tap-driven target: tapRate 1.2 with cap 2 gives target 0.3; at
				// pos 0.1 the delta is (0.3 - 0.1) / 0.5 = 0.4 and speed 0.75 × 0.4 = 0.3. Past
				// the target the speed is negative and the animation plays backward.
				animator.SetFloat("ExerciseAnimationSpeed", speed);
				
				
				float delta = pos + speed * Time.deltaTime;
				// If one more frame at this speed would go below the cycle start, the animation is
				// held instead.
				if (delta < 0.0f) {
					animator.SetFloat("ExerciseAnimationSpeed", 0.0f);
				}
				
				if (pos >= animationLowerBound) {
					
					if(weightLiftLoop != null)
					{
						weightLiftLoop.stopLoop (false);
					}
					else
					{
						Debug.Log ("Weight lift loop missing");
					}
					Game.Instance.SoundHandler.play("WeightLiftEnd", 1.0f, false, false);
					
					// start of animation animation index is 0, end is 1, clamp it
					// reset speed
					startSoundPlayed = false;
					
					repCount++;
					NotifyRepExecuted(repCount);
					
					// Each rep raises the needed rate by 0.125 × (1 - EffectivePower); power 0.2
					// adds 0.1.
					max_tapRate += TAPRATE_INCREMENT_PER_REP * (1.0f - Game.Instance.Player.EffectivePower);

					animator.SetFloat("ExerciseAnimationSpeed", 1.0f);
					
					// clear tap history
					tapHistory.Clear();
					
					touchActive = false;
					
					Debug.Log ("setting touch inactive");
					// let the animation naturally finish its final part, to avoid abrupt transition
				}
			}
			else {
				// Once the loop wraps into a new cycle below the lift point, the animation is
				// frozen and taps take over again.
				if (pos < animationLowerBound) { 
					if (!touchActive) {
						
						Debug.Log ("setting touch active");
						
						animator.SetFloat("ExerciseAnimationSpeed", 0.0f);
					
						// clear tap history
						tapHistory.Clear();
					
						touchActive = true;
					}
				}
			}
		}
		
		return true;
	}
	
	public override void Start()
	{
		max_tapRate = MAX_TAPRATE_START;
	} 

	public override void Stop()
	{
		animator.SetFloat("ExerciseAnimationSpeed", 1.0f);
		touchActive = false;
		tapHistory.Clear();
		
		if (weightLiftLoop != null) {
			Debug.Log ("REALLY Stopping weight lift loop");
			
			weightLiftLoop.stop(false);
		}
		else {
			Debug.Log ("No weight lift loop available for real stop");
		}
	}

	public override void OnTap(Vector3 pos)
	{
		if (touchActive) {
			
			if (animator.GetCurrentAnimatorStateInfo(0).nameHash == fullExerciseLoopNameHash) {
				
				tapHistory.Add(Time.time);
			}
		}
	}
}
}
