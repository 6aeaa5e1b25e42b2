/*
 * Base lifecycle for one tutorial step. load optionally adds a scene additively and poll waits for
 * its TutorialObjects root. start shows an optional splash whose proceed button calls
 * DialogClosed, the mode checks update and isCompleted each frame, and finish and then unload tear
 * the step down. CurrentState is changed only by these base methods, and the mode reads it to
 * choose the next call. Subclasses supply the scene, splash and on-screen UI choice, and use the
 * protected helpers for progress thumbs, guiding arrows and fingers.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Zalvitor
{
    abstract class TutorialPhase
    {
        public enum State
        {
            Unknown,
            Loading,
            Loaded,
            Running,
            Completed,
            Unloaded
        }

        protected TutorialPhaseCallback Callback { get; private set; }
        public State CurrentState { get; private set; }

        /// <summary>
        /// Runs for every phase when the mode is constructed, so the big thumb is looked up and its
        /// triggers reset before any phase runs.
        /// </summary>
        public TutorialPhase(TutorialPhaseCallback callback)
        {
            Callback = callback;
            CurrentState = State.Unknown;

            bigThumb = Game.Instance.PopupManager.TutorialOnscreenUI.transform.FindChild("BigThumb").gameObject;
            bigThumb.GetComponent<Animator>().ResetTrigger("SplashOn");
            bigThumb.GetComponent<Animator>().ResetTrigger("SplashOff");
        }

        protected abstract GameObject Splash { get; }
        protected abstract bool UseOnscreenUI { get; }
        /// <summary>
        /// Looked up from Splash on every access, so it is usable only by phases whose Splash is
        /// not null.
        /// </summary>
        protected UnityEngine.UI.Button ProceedButton { get { return Splash.transform.FindChild("ProceedButton").gameObject.GetComponent<Button>(); } }
        
        public abstract string SceneName { get; }
        public abstract string Description { get; }

        public void load()
        {
            // scene is cleared so poll looks up the root for this load; phases without a scene go
            // straight to Loaded.
            scene = null;
            if (SceneName != null)
            {
                Application.LoadLevelAdditive(SceneName);
                CurrentState = State.Loading;
            }
            else
            {
                CurrentState = State.Loaded;
            }
        }

        public void poll()
        {
            switch (CurrentState)
            {
                case State.Loading:
                    if (scene == null)
                    {
                        // Every tutorial scene is found by the same root name. unload destroys the
                        // previous phase's root before this phase loads, so once that root is
                        // gone, a non-null result means the new scene has arrived.
                        scene = GameObject.Find("TutorialObjects");
                        if (scene != null)
                        {
                            CurrentState = State.Loaded;
                        }
                    }
                    break;
            }
        }
        /// <summary>
        /// Arrows are tracked so finish can destroy any that are left; fingers are not tracked and
        /// must be removed by the phase that made them.
        /// </summary>
        List<GameObject> arrows = new List<GameObject>();
        List<GameObject> thumbs = new List<GameObject>();

        /// <summary>
        /// Thumbs are appended in order, and setThumbState addresses them by that list index.
        /// </summary>
        protected void addThumb()
        {
            GameObject c = Game.Instance.PopupManager.TutorialOnscreenUI.transform.FindChild("Container").gameObject;
            GameObject thumb = UnityEngine.Object.Instantiate(Resources.Load("UI/Thumb")) as GameObject;

            thumb.transform.SetParent(c.transform, false);
            
            thumbs.Add(thumb);
        }

        /// <summary>
        /// Setting true also plays the coin sound and fires the big thumb's SplashOn trigger; start
        /// fires SplashOff.
        /// </summary>
        protected void setThumbState(int thumbIndex, bool state)
        {
            GameObject c = Game.Instance.PopupManager.TutorialOnscreenUI.transform.FindChild("Container").gameObject;
            GameObject thumb = thumbs.ElementAt(thumbIndex);

            thumb.GetComponent<Animator>().SetBool("Completed", state);

            if (state) 
            {
                Game.Instance.SoundHandler.play("Coin",1,false,false);
                bigThumb.GetComponent<Animator>().SetTrigger("SplashOn");
            }
        }

        protected void removeAllThumbs()
        {
            foreach (GameObject t in thumbs)
            {
                UnityEngine.Object.Destroy(t);
            }
            thumbs.Clear();
        }

        /// <summary>
        /// Path and Duration are set first, then the finger is deactivated and reactivated, so its
        /// components are enabled again with those values already assigned.
        /// </summary>
        protected GameObject createFinger(GameObject arrow)
        {
            GameObject finger = UnityEngine.Object.Instantiate(Resources.Load("UI/Finger")) as GameObject;
            GameObject parent = GameObject.Find("HUD/Canvas/Training/Tutorial");
            finger.transform.SetParent(parent.transform, false);
            finger.GetComponent<Finger>().Path = arrow;
            finger.GetComponent<Finger>().Duration = 2.5f;
            finger.SetActive(false);
            finger.SetActive(true);

            return finger;
        }

        protected void removeFinger(GameObject finger)
        {
            UnityEngine.Object.Destroy(finger);
        }

        /// <summary>
        /// The arrow spans from start to target with the given peak offsets and is recorded for
        /// removeArrow or finish.
        /// </summary>
        protected GameObject createArrow(GameObject start, GameObject target, float peakX, float peakY)
        {
            GameObject arrowObj = UnityEngine.Object.Instantiate(Resources.Load("TargetArrow")) as GameObject;

            ArrowRenderer arrow = arrowObj.GetComponent<ArrowRenderer>();
            arrow.peakY = peakY;
            arrow.peakX = peakX;
            arrow.start = start;
            arrow.end = target;
            arrows.Add(arrowObj);

            return arrowObj;
        }

        protected void removeArrow(GameObject arrow)
        {
            arrows.Remove(arrow);
            UnityEngine.Object.Destroy(arrow);
        }

        private void destroyAllArrows()
        {
            foreach (GameObject a in arrows)
            {
                UnityEngine.Object.Destroy(a);
            }
            arrows.Clear();
        }

        /// <summary>
        /// Hides the splash, shows the on-screen UI for phases that use it and sets the player
        /// character idle. Overrides call this first and then react to the dialog being dismissed.
        /// </summary>
        public virtual void DialogClosed()
        {
            if (Splash != null)
            {
                Splash.SetActive(false);
            }

            if (UseOnscreenUI)
            {
                Game.Instance.PopupManager.TutorialOnscreenUI.SetActive(true);
            }

            Game.Instance.PlayerGameObject.GetComponent<Character>().Idle();
        }

        private void OnProceedButtonClicked()
        {
            DialogClosed();
        }

        /// <summary>
        /// Running is set before the splash is shown; the proceed listener added here is removed in
        /// finish.
        /// </summary>
        public virtual void start()
        {
            bigThumb.GetComponent<Animator>().SetTrigger("SplashOff");

            CurrentState = State.Running;

            if (Splash != null)
            {
                Splash.SetActive(true);
                ProceedButton.onClick.AddListener(OnProceedButtonClicked);
            }
        }

        public virtual void update(float time)
        {
        }

        /// <summary>
        /// Overrides call this base version, which sets Completed and destroys any remaining
        /// arrows; thumbs are left to the subclass.
        /// </summary>
        public virtual void finish()
        {
            if (Splash != null)
            {
                Splash.SetActive(false);
                ProceedButton.onClick.RemoveListener(OnProceedButtonClicked);
            }

            if (UseOnscreenUI)
            {
                Game.Instance.PopupManager.TutorialOnscreenUI.SetActive(false);
            }

            CurrentState = State.Completed;
            destroyAllArrows();
        }

        /// <summary>
        /// Destroys the root found by poll; phases without a scene have none to destroy.
        /// </summary>
        public void unload()
        {
            if (scene != null)
            {
                UnityEngine.Object.Destroy(scene);
                scene = null;
            }
            CurrentState = State.Unloaded;
        }

        /// <summary>
        /// The default ends a phase on its first Running update; subclasses override it to wait for
        /// their own condition.
        /// </summary>
        public virtual bool isCompleted()
        {
            return true;
        }

        private GameObject scene;
        private GameObject bigThumb;
    }
}
