/*
 * Tutorial phase that teaches the task flow. After the splash dialog closes, the player walks to a
 * finish spot. A "Box (White)" task is then added and emphasized, and the player picks the white
 * box from the task menu to spawn boxes to shoot. Three hits end the phase. The Phase property
 * drives a sub-phase state machine: each assignment runs LeavePhase for the old step and
 * EnterPhase for the new one, which hook or unhook events and create or destroy objects. update
 * advances the timed steps. The targets and highlights lists own the spawned objects that must be
 * cleaned up.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;

namespace Zalvitor
{
    class TutorialPhaseTasks : TutorialPhase
    {
        /// <summary>
        /// The order matters because UpdatePhase advances with phase + 1 (ShowTask, then
        /// HighlightTask, then SelectItem).
        /// </summary>
        enum SubPhase { None, Walking, ShowTask, HighlightTask, SelectItem, Shooting, Done };

        /// <summary>
        /// How long ShowTask and HighlightTask last before UpdatePhase moves on.
        /// </summary>
        private const float WAIT_TIME_BETWEEN_PHASE_CHANGES = 0.25f;
        /// <summary>
        /// Starts at None, so the first assignment to Phase skips LeavePhase.
        /// </summary>
        private SubPhase phase;
        private Character character;
        private float timer;
        private GameObject taskIndicator;
        /// <summary>
        /// Every object made by CreateHighlight is tracked here, so finish can destroy them all.
        /// </summary>
        private List<GameObject> highlights = new List<GameObject>();
        /// <summary>
        /// At most one menu touch hint at a time; null when none is shown.
        /// </summary>
        private GameObject menuTouchHighlight;
        /// <summary>
        /// Groups a spawned box with its arrow and finger guide so they are removed together.
        /// </summary>
        private class Target
        {
            public GameObject TargetObject { get; set; }
            public GameObject Arrow { get; set; }
            public GameObject Finger { get; set; }
        }

        private List<Target> targets = new List<Target>();
        /// <summary>
        /// Counts target hits, and is also the index of the next thumb to mark.
        /// </summary>
        private int objectsHit;

        SubPhase Phase
        {
            get { return phase; }
            // The old step is always left before the new one is entered, so Shooting handlers are
            // unhooked first. Assigning the current value again still leaves and re-enters it.
            set
            {
                if (phase != SubPhase.None)
                {
                    LeavePhase(phase);
                }
                phase = value;
                EnterPhase(value);
            }
        }

        public TutorialPhaseTasks(TutorialPhaseCallback callback):base(callback) {
            // The Character is cached once, at construction.
            character = Game.Instance.PlayerGameObject.GetComponent<Character>();
        }

        public override string SceneName { get { return "tutorial_intro"; } }

        public override string Description { get { return "Accomplishing tasks!"; } }

        protected override GameObject Splash { get { return Game.Instance.PopupManager.TutorialTasks;} }

        protected override bool UseOnscreenUI { get { return true; } }

        public override void DialogClosed()
        {
            base.DialogClosed();
            // Walking begins only after the splash dialog closes.
            Phase = SubPhase.Walking;
        }

        public override void start()
        {
            string eventName = "Tutorial:TasksPhase:Start";
            Util.NewAnalyticsEvent(eventName);
            base.start();
            objectsHit = 0;
            // This handler is unhooked in finish, so every start needs a matching finish.
            GameMode.tasks.TaskClicked += TaskItem_Clicked;
            // One thumb per required hit, three in all.
            for(int i = 0; i < 3; i++)
            {
                 addThumb();
            }
        }
        public override void update(float time)
        {
            base.update(time);
            // timer is reset in EnterPhase, so it measures time spent in the current sub-phase.
            timer += time;
            UpdatePhase(Phase);
        }

        public override void finish()
        {
            string eventName = "Tutorial:TasksPhase:Complete";
            Util.NewAnalyticsEvent(eventName);
            base.finish();
            // Forcing Done runs LeavePhase for the current step. From Shooting, that destroys any
            // remaining boxes and disables swipes before the rest of the cleanup.
            Phase = SubPhase.Done;
            taskIndicator = null;
            GameMode.tasks.TaskClicked -= TaskItem_Clicked;
            removeAllThumbs();
            RemoveAllHighlights();
            Game.Instance.PlayerGameObject.GetComponent<Character>().Clap();
        }

        void Character_WalkCompleted(object sender, EventArgs e)
        {
            // Entering ShowTask unhooks this handler from inside its own invocation, which C#
            // allows because the running delegate list is a snapshot.
            Phase = SubPhase.ShowTask;
        }

        /// <summary>
        /// Returns true when the phase is done
        /// </summary>
        public override bool isCompleted()
        {
            return Phase == SubPhase.Done;
        }

        void EnterPhase(SubPhase phase)
        {
            // Reset so the timed waits in UpdatePhase start counting from this entry.
            timer = 0;
            switch(phase)
            {
                case SubPhase.Walking:
                    // Subscribing before GoToTarget means a completion raised during that call
                    // still reaches the handler.
                    character.WalkCompleted += Character_WalkCompleted;
                    character.GoToTarget(GameObject.Find("TutorialObjects/PlayerFinishPosition"), false, true);
                    break;
                case SubPhase.ShowTask:
                    Task task = new Task("Box (White)", 3);
                    // The returned indicator is kept for the HighlightTask step to emphasize.
                    taskIndicator = GameMode.tasks.AddChallengeTask(task);
                    break;
                case SubPhase.HighlightTask:
                    CreateHighlight(HighlightType.Emphasize, taskIndicator);
                    break;
                // SelectItem has no entry action; it waits for TaskItem_Clicked. The handlers
                // hooked here are removed in LeavePhase.
                case SubPhase.Shooting:
                    GameObject shootingSpot  = GameObject.Find("TutorialObjects/ChallengeShootingSpot");
                    Callback.StartShooting(shootingSpot);
                    Callback.SetSwipeGesturesEnabled(true);
                    Callback.ShotExecuted += Callback_ShotExecuted;
                    Callback.ObjectHit += Callback_ObjectHit;
                break;
            }
        }

        /// <summary>
        /// Only hits on spawned boxes count. A hit box is finished without being destroyed, so it
        /// stays in the scene. Thumbs are marked in order 0, 1, 2. The loop breaks because
        /// FinishTarget changes the list.
        /// </summary>
        void Callback_ObjectHit(object sender, ObjectHitEventArgs e)
        {
            foreach(Target t in targets)
            {
                if(t.TargetObject == e.ObjectHit)
                {
                    setThumbState(objectsHit, true);
                    FinishTarget(t, false);
                    objectsHit++;
                    if (objectsHit < 3)
                    {
                        // Hints back to the menu only while hits are still needed;
                        // CreateMenuTouchHighlight also requires that no boxes remain.
                        CreateMenuTouchHighlight();
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Every child of ObjectSpots is a candidate spot. The box is placed at a free position
        /// found by PlacementMode, and gets an arrow from the shooting spot plus a finger guide
        /// that are stored with it.
        /// </summary>
        void CreateTarget()
        {
            List<GameObject> targetPlacementSpots = new List<GameObject>();
            GameObject targetSpotContainer = GameObject.Find("TutorialObjects/ObjectSpots");
            for (int i = 0; i < targetSpotContainer.transform.childCount; i++)
            {
                targetPlacementSpots.Add(targetSpotContainer.transform.GetChild(i).gameObject);
            }

            GameObject shootingSpot = GameObject.Find("TutorialObjects/ChallengeShootingSpot");
            Target t = new Target();
            t.TargetObject = GameObject.Instantiate(Resources.Load("Playground/Standards/CardboardBoxWhite")) as GameObject;
            t.TargetObject.transform.position = PlacementMode.FindFreePositionForObject(t.TargetObject, Camera.main, targetPlacementSpots,
                GameMode.IgnoreGroundLayerForRaycast());
            t.Arrow = createArrow(shootingSpot, t.TargetObject, 0, 0.25f);
            t.Finger = createFinger(t.Arrow);
            targets.Add(t);
        }

        /// <summary>
        /// destroy is true when leaving Shooting and false on a hit. Each call also ends the
        /// current shot with FinishShooting.
        /// </summary>
        void FinishTarget(Target target, bool destroy)
        {
            removeFinger(target.Finger);
            removeArrow(target.Arrow);
            if (destroy)
            {
                UnityEngine.Object.Destroy(target.TargetObject);
            }
            targets.Remove(target);

            Callback.FinishShooting();
        }

        void Callback_ShotExecuted(object sender, EventArgs e)
        {
            GameObject shootingSpot = GameObject.Find("TutorialObjects/ChallengeShootingSpot");
            // Shooting restarts at the same spot after every shot, so the player can keep firing
            // until three hits.
            Callback.StartShooting(shootingSpot);
        }

        void LeavePhase(SubPhase phase)
        {
            switch(phase)
            {
                case SubPhase.Walking:
                    character.WalkCompleted -= Character_WalkCompleted;
                    break;
                case SubPhase.Shooting:
                    Callback.ShotExecuted -= Callback_ShotExecuted;
                    Callback.ObjectHit -= Callback_ObjectHit;
                    // A while loop is used because FinishTarget removes each entry; iterating the
                    // list with foreach while removing would throw.
                    while (targets.Any())
                    {
                        FinishTarget(targets.FirstOrDefault(), true);
                    }
                    RemoveMenuTouchHighlight();
                    Callback.SetSwipeGesturesEnabled(false);
                    break;
            }    
        }

        void CreateMenuTouchHighlight()
        {
            // Guarded so there is at most one hint, shown only when no boxes are waiting to be
            // shot.
            if (menuTouchHighlight == null && targets.Count() == 0)
            {
                menuTouchHighlight = CreateHighlight(HighlightType.Touch, Callback.ItemMenu.transform.FindChild("FingerPlacement").gameObject);
            }
        }

        void RemoveMenuTouchHighlight()
        {
            if (menuTouchHighlight != null)
            {
                RemoveHighlight(menuTouchHighlight);
                menuTouchHighlight = null;
            }
        }

        /// <summary>
        /// ShowTask and HighlightTask each last just over 0.25 s. For example, entering ShowTask
        /// resets timer to 0, and once the summed frame times exceed 0.25 the phase moves to
        /// HighlightTask, then after another 0.25 s to SelectItem. Shooting ends when objectsHit
        /// reaches 3.
        /// </summary>
        void UpdatePhase(SubPhase phase)
        {
            switch(phase)
            {
                case SubPhase.ShowTask:
                case SubPhase.HighlightTask:
                    if (timer > WAIT_TIME_BETWEEN_PHASE_CHANGES)
                    {
                        Phase = phase + 1;
                    }
                    break;
                case SubPhase.Shooting:
                    if(objectsHit >= 3)
                    {
                        Phase = SubPhase.Done;
                    }
                    break;
            }
        }

        /// <summary>
        /// Replaces any menu hint with a tapping finger on the "Free Items" category, but only
        /// while no boxes are active. Nothing is shown if the categories or that category are
        /// missing.
        /// </summary>
        void HighlightCategory()
        {
            RemoveMenuTouchHighlight();
            if (targets.Count() == 0)
            {
                if (Callback.ItemList.Categories != null)
                {
                    Category category = Callback.ItemList.Categories.Where(x => x.definition.Name == "Free Items").FirstOrDefault();
                    if (category != null)
                    {
                        menuTouchHighlight = CreateHighlight(HighlightType.Touch, category.definition.gameObject);
                    }
                }
            }
        }

        /// <summary>
        /// Like HighlightCategory, but points at the "Box (White)" item inside "Free Items", and
        /// also skips the hint if that item has no gameObject.
        /// </summary>
        void HighlightItem()
        {
            RemoveMenuTouchHighlight();
            if (Callback.ItemList.Categories != null)
            {
                if (targets.Count() == 0)
                {
                    Category category = Callback.ItemList.Categories.Where(x => x.definition.Name == "Free Items").FirstOrDefault();
                    if (category != null)
                    {
                        ItemListDefinition itemDefinition = category.items.Where(x => x.Name == "Box (White)").FirstOrDefault();
                        if (itemDefinition != null && itemDefinition.gameObject != null)
                        {
                            menuTouchHighlight = CreateHighlight(HighlightType.Touch, itemDefinition.gameObject);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clicks count only in SelectItem or Shooting, only for the "box_white" image, and only
        /// while fewer than 3 boxes exist. The first valid click enters Shooting, hooking its
        /// handlers, before spawning a box. For example, with two boxes already up, a third click
        /// spawns one more and a fourth is ignored until a box is hit.
        /// </summary>
        void TaskItem_Clicked(object sender, ItemSelectedEventArgs e)
        {
            if (Phase == SubPhase.SelectItem || Phase == SubPhase.Shooting)
            {
                if (e.Item.Image == "box_white")
                {
                    if (targets.Count() < 3)
                    {
                        if (Phase != SubPhase.Shooting)
                        {
                            Phase = SubPhase.Shooting;
                        }
                        CreateTarget();
                        Callback.ItemList.HideSubItemsPanel(true);
                    }
                }
            }
            
        }

        enum HighlightType
        {
            Emphasize,
            Touch
        }

        /// <summary>
        /// Emphasize uses the Highlighter prefab, and Touch uses TappingFinger with its animator at
        /// quarter speed. Parenting with worldPositionStays false puts the highlight in the
        /// target's local space. Every highlight is registered in highlights for later cleanup.
        /// </summary>
        GameObject CreateHighlight(HighlightType type, GameObject gameObject)
        {
            GameObject highlight;
            if (type == HighlightType.Emphasize)
            {
                highlight = GameObject.Instantiate(Resources.Load("UI/Highlighter")) as GameObject;
            }
            else
            {
                highlight = GameObject.Instantiate(Resources.Load("UI/TappingFinger")) as GameObject;
                highlight.GetComponent<Animator>().speed = 0.25f;
            }
            highlight.transform.SetParent(gameObject.transform, false);

            //restart the animation, just in case..
            highlight.SetActive(false);
            highlight.SetActive(true);

            highlights.Add(highlight);
            return highlight;
        }

        void RemoveHighlight(GameObject highlight)
        {
            // Unregisters before destroying, so RemoveAllHighlights never touches it again.
            highlights.Remove(highlight);
            GameObject.Destroy(highlight);
        }

        /// <summary>
        /// Destroys every tracked highlight and empties the list. menuTouchHighlight itself is not
        /// reset here.
        /// </summary>
        void RemoveAllHighlights()
        {
            foreach (GameObject g in highlights)
            {
                GameObject.Destroy(g);
            }
            highlights.Clear();
        }
    }
}
