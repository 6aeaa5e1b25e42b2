/*
 * Loads the "startup" scene whenever the animator enters the state that carries this behaviour.
 */
using UnityEngine;

public class StartGame : StateMachineBehaviour 
{

    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        Application.LoadLevel("startup");
    }
}
