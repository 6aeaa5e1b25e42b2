/*
 * Describes a requested game-state change from one GameState to another, and how FullScreenFader
 * should fade while it happens.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Zalvitor
{
    public class Transition
    {
        public GameMode.GameState from;
        public GameMode.GameState to;
        /// <summary>
        /// The two-argument constructor keeps this default, so a plain Transition fades out and
        /// back in.
        /// </summary>
        public FullScreenFader.FadeMode fadeMode = FullScreenFader.FadeMode.EFadeOutAndIn;

        public Transition(GameMode.GameState from, GameMode.GameState to)
        {
            this.from = from;
            this.to = to;
        }

        public Transition(GameMode.GameState from, GameMode.GameState to, FullScreenFader.FadeMode fadeMode)
        {
            this.from = from;
            this.to = to;
            this.fadeMode = fadeMode;
        }
    }
}
