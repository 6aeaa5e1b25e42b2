/*
 * Drives an inventory character whose only state is idle. Awake caches the MainLogic component
 * from the scene object named MainGameLogic and the Animator found on a child. Each UpdateIdle
 * call counts toward firing a random idle animation trigger.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(CapsuleCollider))]
public class CharacterOnInventory : MonoBehaviour {

		public enum State
		{
			EIdle
		}

		private const int IdleAnimations = 4;
		Animator animator;
		public State ActiveState;
		private MainLogic ml;
	
		private int normalIdleCounter;
		private int normalIdleRepeatCount = 5;

		void enterState(State state){
	
			leaveState (ActiveState);
	
			ActiveState = state;
	
			if (ActiveState == State.EIdle) {
		
			}
	
		}

		void leaveState(State oldState){
	
		}

		void Start () {
	

		}

		void Awake(){
		
			ml = GameObject.Find ("MainGameLogic").GetComponent<MainLogic> ();

			animator = GetComponentInChildren<Animator> ();
		}

		public void Cancel(){
		
		}
	
		void Update () {
	

			switch (ActiveState) {

			case State.EIdle:

				break;

			}
		}

		public Transform GetHeadTransform(){
			// Follows the full rig path from this transform down to the head bone.
			return transform.FindChild ("Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Bip001 Spine2/Bip001 Neck/Bip001 Head");
		}


		public void UpdateIdle(){
			// With a repeat count of 5, the counter climbs from 0 to 6, so the seventh call fires
			// a trigger and resets the counter.
			if (normalIdleCounter > normalIdleRepeatCount) {

				// Integer Range excludes its upper bound, so only RandomIdle0, RandomIdle1 or
				// RandomIdle2 can fire.
				int selectedIdle = UnityEngine.Random.Range (0, 3);
				int triggerIdle = Animator.StringToHash ("RandomIdle" + selectedIdle);

				animator.SetTrigger (triggerIdle);

				normalIdleCounter = 0;

			} else {
				normalIdleCounter++;
			}

		}
}
