/*
 * Activation runs the base activation and then starts the mode.
 */
using UnityEngine;

namespace Zalvitor {
public class BallExerciseMode : ExerciseModeBase
{        
    public BallExerciseMode () : base ()
    {
    }

    public override void OnModeActivated()
    {
        base.OnModeActivated();
        Start();
    }
}
}
