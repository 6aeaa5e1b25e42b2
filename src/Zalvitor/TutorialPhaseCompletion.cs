/*
 * Final step: it shows the outro popup and keeps running until the proceed button is clicked, then
 * records analytics and raises the level-completed achievement event for the tutorial as it
 * finishes.
 */
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.Events;

namespace Zalvitor
{
    class TutorialPhaseCompletion : TutorialPhase
    {
        bool finished;
        
        public TutorialPhaseCompletion(TutorialPhaseCallback callback) : base(callback)
        {
        }

        public override string SceneName { get { return "tutorial_intro"; } }
        public override string Description { get { return "Choosing a hat!"; } }

        protected override GameObject Splash { get { return Game.Instance.PopupManager.TutorialOutro; } }
        protected override bool UseOnscreenUI { get { return false; } }

        public override void DialogClosed()
        {
            base.DialogClosed();
            // isCompleted returns this flag, so the mode finishes the phase on the next update
            // after the dialog closes.
            finished = true;
        }

        public override void start()
        {
            const string identifier = "Tutorial:CompletionPhase:Start";
            Util.NewAnalyticsEvent(identifier);

            base.start();
            // Reset on each start; it becomes true only through DialogClosed.
            finished = false;
        }

        public override void update(float time)
        {
            base.update(time);
        }

        public override void finish()
        {
            const string identifier = "Tutorial:CompletionPhase:Complete";
            Util.NewAnalyticsEvent(identifier);

            Game.Instance.AchievementManager.TriggerEvent(AchievementManager.AchievementEvent.ELevelCompleted, "Tutorial");

            base.finish();
        }

        public override bool isCompleted()
        {
            return finished;
        }
    }
}
