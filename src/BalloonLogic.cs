/*
 * A target with a 2000 notification delay. On completion it removes the rope of any RopeRenderer
 * on the same object.
 */
using UnityEngine;

public class BalloonLogic : GenericTargetLogic
{
    BalloonLogic()
    {
        notificationDelay = 2000;
    }

    protected override void OnCompleted(bool isCompleted)
    {        
        if (isCompleted)
        {
            RopeRenderer rope = gameObject.GetComponent<RopeRenderer>();
            if (rope != null)
            {
                rope.DestroyRope();
            }
        }
    }
}
