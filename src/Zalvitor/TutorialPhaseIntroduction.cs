/*
 * Opening step with no splash dialog. It places the character at the start position and walks it
 * to the finish position while it faces the camera, then completes when the character reports that
 * the walk is done.
 */
using System;
using UnityEngine;

namespace Zalvitor
{
    class TutorialPhaseIntroduction : TutorialPhase
    {
        bool finished;
        Character character;
        
        public TutorialPhaseIntroduction(TutorialPhaseCallback callback) : base(callback) 
        {
            // The character is looked up once, when the mode builds its phases.
            character = Game.Instance.PlayerGameObject.GetComponent<Character>();
        }

        public override string SceneName { get { return "tutorial_intro"; } }
        public override string Description { get { return "Choosing a hat!"; } }

        protected override GameObject Splash { get { return null; } }
        protected override bool UseOnscreenUI { get { return false; } }

        public override void start()
        {
            const string identifier = "Tutorial:IntroductionPhase:Start";
            Util.NewAnalyticsEvent(identifier);

            base.start();
            character.Cancel();
            character.gameObject.transform.position = GameObject.Find("TutorialObjects/PlayerStartPosition").transform.position;

            finished = false;
            // Subscribed just before the walk starts and detached in finish; the handler only sets
            // the flag that isCompleted returns.
            character.WalkCompleted += Character_WalkCompleted;
            character.GoToTarget(GameObject.Find("TutorialObjects/PlayerFinishPosition"), false, true);

            // Make character always face camera (unless she's walking)
            character.LookAtEnabled = true;
            character.LookAtObject = Camera.main.gameObject;
            // Swipes stay off here; shooting phases turn them on when their dialog closes.
            Callback.SetSwipeGesturesEnabled(false);
        }


        void Character_WalkCompleted(object sender, EventArgs e)
        {
            finished = true;
        }

        public override void update(float time)
        {
            base.update(time);
        }

        public override void finish()
        {
            base.finish();

            const string identifier = "Tutorial:IntroductionPhase:Complete";
            Util.NewAnalyticsEvent(identifier);
            
            character.WalkCompleted -= Character_WalkCompleted;

            // We don't need this feature in the rest of the tutorial phases
            character.LookAtEnabled = false;
        }

        public override bool isCompleted()
        {
            return finished;
        }
    }
}
