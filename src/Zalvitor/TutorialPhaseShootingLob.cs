/*
 * Shooting tutorial phase for the lob shot. It supplies the scene name, description, splash popup,
 * three tutorial targets and peak values to the TutorialPhaseShooting base. start and finish each
 * send an analytics event before deferring to the base.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Zalvitor
{
    class TutorialPhaseShootingLob : TutorialPhaseShooting
    {
        public TutorialPhaseShootingLob(TutorialPhaseCallback callback) : base(callback) { }
        
        public override string SceneName { get { return "tutorial_shooting_lob"; } }

        public override string Description { get { return "Avoiding obstacle with a lob!"; } }

        /// <summary>
        /// Compared with the spin variant, this uses a higher PeakY of 5 and a PeakX near zero.
        /// </summary>
        protected override float PeakY { get { return 5; } }
        protected override float PeakX { get { return 0.1f; } }
        protected override GameObject Splash { get { return Game.Instance.PopupManager.TutorialShootingLob; } }
        /// <summary>
        /// Each access builds a new list with fresh GameObject.Find lookups.
        /// </summary>
        protected override List<GameObject> Targets { get { return new List<GameObject>() { GameObject.Find("TutorialObjects/TutorialTarget0"), GameObject.Find("TutorialObjects/TutorialTarget1"), GameObject.Find("TutorialObjects/TutorialTarget2") }; } }
        public override void start()
        {
            string eventName = "Tutorial:LobShootingPhase:Start";
            Util.NewAnalyticsEvent(eventName);
            base.start();
        }

        public override void finish()
        {
            string eventName = "Tutorial:LobShootingPhase:Complete";
            Util.NewAnalyticsEvent(eventName);
            base.finish();
        }
    }
}
