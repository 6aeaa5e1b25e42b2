using UnityEngine;

namespace Zalvitor
{
    public class PointGameTarget : MonoBehaviour
    {
        public int score;

        // Use this for initialization
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {

        }

        // event fired when projectile collides with sensor
        void OnTriggerEnter(Collider other)
        {
            ObjectData data = other.gameObject.GetComponent<ObjectData>();
            if (data != null)
            {
                // The projectile's ObjectData is disabled on the first hit so one ball cannot
                // score on more than one target.
                if(data.type == ObjectData.ObjectType.ETrajectile && data.enabled == true)
                {
                    gameObject.SetActive(false);
                    data.enabled = false;

                    // The parent object must hold the PointGameLogic that owns this target.
                    transform.parent.GetComponent<PointGameLogic>().NotifyOnTargetHit(gameObject);
                }
            }
        }
    }
}
