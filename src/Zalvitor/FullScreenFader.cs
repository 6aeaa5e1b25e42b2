/*
 * Fades a full-screen panel's CanvasGroup alpha to hide game-state changes. StartTransition sets
 * the starting alpha and mode. Update, which must run each frame, moves alpha by Time.deltaTime,
 * so one full fade takes about a second. It calls MainLogic.HandleStateChange once the panel is
 * fully opaque. EFadeOutAndIn runs as EFadeOut and then EFadeIn. TransitionInProgress reports
 * whether either fade is still running.
 */
using UnityEngine;

namespace Zalvitor
{
    public class FullScreenFader
    {
        public enum FadeMode
        {
            ENone,
            EFadeIn,
            EFadeOut,
            EFadeOutAndIn
        }

        private MainLogic ml;
        private Transition t;
        private GameObject fader;
        private CanvasGroup group;
        private FadeMode currentFadeMode = FadeMode.ENone;

        public FullScreenFader(MainLogic mainLogic)
        {
            this.ml = mainLogic;
            this.fader = GameObject.Find("Fader");
            GameObject panel = fader.transform.FindChild("Canvas/Panel").gameObject;
            this.group = panel.GetComponent<CanvasGroup>();
        }

        public bool TransitionInProgress()
        {
            return currentFadeMode != FadeMode.ENone;
        }

        public void StartTransition(Transition t)
        {
            this.t = t;
            fader.SetActive(true);
            // A fade-in switches state at once while the panel is opaque, then clears it.
            if(t.fadeMode == FadeMode.EFadeIn)
            {
                group.alpha = 1;
                ml.HandleStateChange(t.to);
                currentFadeMode = FadeMode.EFadeIn;
            }
            else if(t.fadeMode == FadeMode.EFadeOut || t.fadeMode == FadeMode.EFadeOutAndIn)
            {
                group.alpha = 0;
                // Both fade-out modes start in EFadeOut, and the stored t.fadeMode later decides
                // whether a fade-in follows.
                currentFadeMode = FadeMode.EFadeOut;
            }
            else{
                currentFadeMode = FadeMode.ENone;
            }
        }

        public void Update()
        {
            if(currentFadeMode == FadeMode.EFadeIn)
            {
                // The clamp makes alpha land exactly on 0, so the equality check below fires. At a
                // deltaTime of 0.016 this takes about 63 frames.
                group.alpha = Mathf.Clamp(group.alpha - Time.deltaTime, 0, 1);
                
                if(group.alpha == 0)
                {
                    fader.SetActive(false);
                    currentFadeMode = FadeMode.ENone;
                }
            }
            else if(currentFadeMode == FadeMode.EFadeOut)
            {
                group.alpha = Mathf.Clamp(group.alpha + Time.deltaTime, 0, 1);
                if(group.alpha == 1)
                {
                    // The state changes only when the panel fully covers the screen.
                    ml.HandleStateChange(t.to);
                    if(t.fadeMode == FadeMode.EFadeOutAndIn)
                    {
                        currentFadeMode = FadeMode.EFadeIn;
                    }
                    else
                    {
                        currentFadeMode = FadeMode.ENone;
                    }
                }
            }
        }

        /// <summary>
        /// Quadratic ease-in-out on 0..1. For t = 0.25, doubling gives 0.5 and the result is 0.125.
        /// For t = 0.75, doubling gives 1.5, minus 1 is 0.5, and the result is 0.875.
        /// </summary>
        private float easeInOutQuad(float t)
        {
            t *= 2;
            
            if (t < 1){ 
                return t*t/2;
            }
            t--;
            return -.5f*(t*(t-2) - 1);
        }
    }
}
