/*
 * Animates a conveyor belt and moves whatever rests on it while On is set. Each frame, Update
 * scrolls the belt texture's horizontal offset by ScrollSpeed. Bodies touching the belt are
 * accelerated along world -Z at BeltVelocity. Enable and Disable only flip On.
 */
using UnityEngine;

public class Conveyor : MonoBehaviour
{
    public bool On;
    public float ScrollSpeed;
    private GameObject belt;
    

    // Use this for initialization
    void Start()
    {
        // The belt mesh must exist at this child path when Start runs.
        belt = transform.FindChild("conveyor/Belt").gameObject;
    }

    // Update is called once per frame
    void Update()
    {
        if (On)
        {
            if (belt != null)
            {
                Vector2 ss = belt.GetComponent<Renderer>().material.mainTextureOffset;
                float offset = ss.x;

                // Pulls the offset back by 2 once it passes ±2, so it stays small. For example,
                // 2.05 becomes 0.05 before ScrollSpeed is added.
                if (offset > 2)
                {
                    offset -= 2;
                }

                if (offset < -2)
                {
                    offset += 2;
                }

                belt.GetComponent<Renderer>().material.mainTextureOffset = new Vector2(offset + ScrollSpeed, 0);
            }
        }
    }

    public float BeltVelocity = 30.0f;

    /// <summary>
    /// Runs every physics step while a body stays in contact, so the acceleration is applied
    /// continuously rather than as one push.
    /// </summary>
    void OnCollisionStay(Collision obj)
    {
        if (On)
        {
            Debug.Log("OnCollisionStay: " + obj.gameObject.name);

            //calculate belt velocity

            float beltVelocity = BeltVelocity;
                        
            Debug.Log("Beltvelocity: " + beltVelocity);

            // Zero drag and frozen rotation let the body slide along the belt without slowing or
            // tumbling.
            obj.gameObject.GetComponent<Rigidbody>().drag = 0;
            obj.gameObject.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotation;

            obj.gameObject.GetComponent<Rigidbody>().AddForce(-Vector3.forward * beltVelocity, ForceMode.Acceleration);
        }
    }

    /// <summary>
    /// Restores drag to 1 on any exit, even while the belt is off.
    /// </summary>
    void OnCollisionExit(Collision obj)
    {
        obj.gameObject.GetComponent<Rigidbody>().drag = 1;
    }

    public void Enable()
    {
        On = true;
    }

    public void Disable()
    {
        On = false;
    }
}
