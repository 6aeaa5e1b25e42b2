/*
 * First shooting step: three named targets from the normal-shooting scene, fixed arrow peak
 * offsets and the generic shooting popup as its dialog. The character faces the camera while the
 * dialog is shown and stops doing so when it closes or the phase finishes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Zalvitor
{
    class TutorialPhaseShootingNormal : TutorialPhaseShooting
    {
        public TutorialPhaseShootingNormal(TutorialPhaseCallback callback) : base(callback)
        {
        }

        public override string SceneName { get { return "tutorial_shooting_normal"; } }
        public override string Description { get { return "Shooting your first goal!"; } }

        /// <summary>
        /// PeakY and PeakX are passed to createArrow as the arrow's peakY and peakX for every
        /// target.
        /// </summary>
        protected override float PeakY { get { return 0.25f; } }
        protected override float PeakX { get { return 0.1f; } }

        protected override GameObject Splash { get { return Game.Instance.PopupManager.TutorialShootingGeneric; } }
        /// <summary>
        /// Each access builds a new list by name lookup; the base class reads it in start, after
        /// the scene's TutorialObjects root has been found.
        /// </summary>
        protected override List<GameObject> Targets { get {
            return new List<GameObject>
            {
                GameObject.Find("TutorialObjects/TutorialTarget0"),
                GameObject.Find("TutorialObjects/TutorialTarget1"),
                GameObject.Find("TutorialObjects/TutorialTarget2")
            };
        } }

        public override void start()
        {
            // base.start has already shown the splash by the time look-at is enabled.
            base.start();

            const string identifier = "Tutorial:NormalShootingPhase:Start";
            Util.NewAnalyticsEvent(identifier);

            // Let the character look neutrally at the camera during shooting phase
            character.LookAtEnabled = true;
            character.LookAtObject = Camera.main.gameObject;
        }

        public override void DialogClosed()
        {
            base.DialogClosed();

            // For this phase, we don't want character to look at camera, must be NULL (default)
            character.LookAtEnabled = false;
            character.LookAtObject = null;
        }

        public override void finish()
        {
        	const string identifier = "Tutorial:NormalShootingPhase:Complete";
			Util.NewAnalyticsEvent(identifier);

            base.finish();
            character.LookAtEnabled = false;
        }
    }
}
