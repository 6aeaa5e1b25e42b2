using System;
using UnityEngine;

namespace Zalvitor
{
    /// <summary>
    /// What a tutorial phase may ask of the mode running it: start and finish shots and exercises,
    /// switch swipe input, reach the HUD parts it points at, and hear shots, hits and reps.
    /// TutorialMode implements it.
    /// </summary>
    interface TutorialPhaseCallback
    {
        event EventHandler ShotExecuted;
        event EventHandler<ObjectHitEventArgs> ObjectHit;
        event EventHandler<RepExecutedArguments> RepExecuted;
        event EventHandler<ProgressedArguments> Progressed;

        GameObject ExerciseUI { get; }
        GameObject ItemMenu { get; }
        ItemList ItemList { get; }

        void StartShooting(GameObject spot);
        void FinishShooting();
        void SetSwipeGesturesEnabled(bool state);
        void StartExercise(GameObject exercise);
        void FinishExercise();
    }
}
