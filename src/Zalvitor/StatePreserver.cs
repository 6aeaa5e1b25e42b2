/*
 * Keeps the last trigger set on the object's Animator and sets it again whenever the object is
 * enabled.
 */
using UnityEngine;

namespace Zalvitor {
    public class StatePreserver : MonoBehaviour {
        private Animator animator;

        private string state;

        public StatePreserver() {

        }

        /// <summary>
        /// Does nothing before Awake has found an Animator, or when the name equals the stored one.
        /// Otherwise the previous trigger is reset so it cannot fire later, and the new one is
        /// stored and set.
        /// </summary>
        public void SetState(string state) {
            if (this.animator != null && this.state != state) {
                this.animator.ResetTrigger(this.state);
                this.state = state;
                this.animator.SetTrigger(state);
            }
        }

        private void Awake() {
            this.animator = this.GetComponent<Animator>();
        }

        private void OnEnable() {
            if (this.animator != null && this.state != null) {
                this.animator.ResetTrigger(this.state);
                this.animator.SetTrigger(this.state);
            }
        }
    }
}
