/*
 * Marks a running target as hit when the character's collider enters its trigger, reports this to
 * the parent RunningGameLogic and then hides the target.
 */
using UnityEngine;
using Zalvitor;

public class RunTargetLogic : MonoBehaviour
{
    RunningGameLogic rgl;
    static int num = 0;

    void Start ()
    {
        rgl = gameObject.GetComponentInParent<RunningGameLogic>();
        // The shared static counter names targets 0, 1, 2... in Start order and is never reset
        // here.
        name = num.ToString();
        num++;
    }
	
	void Update ()
    {
	}

    void OnTriggerEnter(Collider other)
    {
        Debug.Log("RunTargetLogic.OnTriggerEnter: " + enabled + " : " + name);

        if(enabled == false || other.gameObject.layer != GameMode.CHARACTER_LAYER)
        {
            return;
        }

        rgl.NotifyOnTargetHit(gameObject);
        gameObject.SetActive(false);
    }
}
