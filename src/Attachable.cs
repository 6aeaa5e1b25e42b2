using UnityEngine;

public class Attachable : MonoBehaviour {


    GameObject attachmentNode;
    public bool Attached = false;

    public GameObject jointConnectedBody;

    public Vector3 jointAnchor = new Vector3(0, 0, 0);
    public Vector3 jointAxis = new Vector3(0, 1, 0);

    public Vector3 attachmentOffset = new Vector3(0, -0.6f, 0);

    private MainLogic ml;

    // Use this for initialization
    void Start () {
        ml = GameObject.Find("MainGameLogic").GetComponent<MainLogic>();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// Adds a new HingeJoint on every call and does not check for an existing one. Requires
    /// jointConnectedBody to have a Rigidbody.
    /// </summary>
    public void AttachTo(GameObject attachmentNode)
    {
        Attached = true;
        this.attachmentNode = attachmentNode;

        HingeJoint joint = attachmentNode.AddComponent<HingeJoint>();

        joint.breakForce = Mathf.Infinity;
        joint.breakTorque = Mathf.Infinity;

        joint.anchor = jointAnchor;

        joint.axis = jointAxis;

        joint.connectedBody = jointConnectedBody.GetComponent<Rigidbody>();

        joint.enableCollision = false;

    }

    /// <summary>
    /// Only removes the first HingeJoint on the node. It leaves Attached set to true.
    /// </summary>
    public void Deattach()
    {
        if (attachmentNode != null)
        {

            HingeJoint joint = attachmentNode.GetComponent<HingeJoint>();

            if (joint != null)
            {
                Debug.Log("Attachable.Deattach()");
                // HACK: kun realtedbody eli se kuula jo vähän liikkuu informaatio pitää tiputtaa,
                // koska se ei ole oikeasti vielä irronnut ketjusta sillä hetkellä kuin staten
                // ruvetaan päivittään
                joint.connectedBody.velocity = Vector3.zero;
                joint.connectedBody.angularVelocity = Vector3.zero;

                Destroy(joint);

            }
        }
    }


    /// <summary>
    /// Touching an object whose ObjectData is of type ETrajectile releases this target and reports it as
    /// completed.
    /// </summary>
    void OnCollisionEnter(Collision collision)
    {
        ObjectData data = collision.collider.gameObject.GetComponent<ObjectData>();
        if (data != null && data.type == ObjectData.ObjectType.ETrajectile ) // hit!
        {
            Deattach();
            ml.TargetCompleted(gameObject);
        }
    }


}
