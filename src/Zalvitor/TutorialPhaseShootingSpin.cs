/*
 * Shooting tutorial phase for the spin shot. It reuses the lob tutorial scene and targets but has
 * its own splash, description, peak values and analytics events, and otherwise relies on
 * TutorialPhaseShooting.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace Zalvitor
{
    class TutorialPhaseShootingSpin : TutorialPhaseShooting
    {
        public TutorialPhaseShootingSpin(TutorialPhaseCallback callback) : base(callback) { }
        
        /// <summary>
        /// Same scene as the lob phase.
        /// </summary>
        public override string SceneName { get { return "tutorial_shooting_lob"; } }

        public override string Description { get { return "Avoiding obstacle with a spin!"; } }

        protected override float PeakY { get { return 4; } }
        /// <summary>
        /// The sign depends on ActiveTargets: exactly two gives -3.5, and any other count gives
        /// 3.5.
        /// </summary>
        protected override float PeakX { get { return ActiveTargets.Count() == 2 ? -3.5f : 3.5f; } }
        protected override GameObject Splash { get { return Game.Instance.PopupManager.TutorialShootingSpin; } }
        /// <summary>
        /// Rebuilt with new Find lookups on every access.
        /// </summary>
        protected override List<GameObject> Targets { get { return new List<GameObject>() { GameObject.Find("TutorialObjects/TutorialTarget0"), GameObject.Find("TutorialObjects/TutorialTarget1"), GameObject.Find("TutorialObjects/TutorialTarget2") }; } }
        public override void start()
        {
            string eventName = "Tutorial:SpinShootingPhase:Start";
            Util.NewAnalyticsEvent(eventName);
            base.start();
        }

        public override void finish()
        {
            string eventName = "Tutorial:SpinShootingPhase:Complete";
            Util.NewAnalyticsEvent(eventName);
            base.finish();
        }
    }
}
