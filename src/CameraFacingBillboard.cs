using UnityEngine;

public class CameraFacingBillboard : MonoBehaviour
{

    public CameraFacingBillboard()
    {
    }

    void Update()
    {
        if (Camera.main != null)
        {
            // The +Z axis points opposite the camera's forward, and up follows the camera, so the
            // object stays parallel to the view plane without roll.
            transform.LookAt(transform.position + Camera.main.transform.rotation * Vector3.back, Camera.main.transform.rotation * Vector3.up);
        }
    }

}
