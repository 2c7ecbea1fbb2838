/*
 * Orbits this camera around one of two anchor transforms, chosen by camPos, turning a stored
 * offset by mouse movement each frame after other updates have moved the anchors.
 */
using System.Collections.Generic;
using UnityEngine;

public class CameraController : MonoBehaviour
{
    public enum camPosition
    {
        fullBody,
        overShoulder,
    }

    public camPosition camPos;
    public List<Transform> camPositions;
    public GameObject player;
    public Vector3 offset;
    public float turnSpeed = 4.0f;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void LateUpdate()
    {
        // The offset is yawed about world up and then pitched about the axis perpendicular to it
        // and up, and both rotations add up across frames.
        offset = Quaternion.AngleAxis(Input.GetAxis("Mouse X") * turnSpeed, Vector3.up) * offset; 
        offset = Quaternion.AngleAxis(Input.GetAxis("Mouse Y") * turnSpeed, Vector3.Cross(offset, Vector3.up)) * offset;

        if (camPos == camPosition.overShoulder)
        {
            // Index 1 is the over-shoulder anchor and index 0 the full-body anchor, so
            // camPositions needs at least two entries.
            transform.position = camPositions[1].position + offset;
            transform.LookAt(camPositions[1].position);
        }

        else if (camPos == camPosition.fullBody)
        {
            transform.position = camPositions[0].position + offset;
            transform.LookAt(camPositions[0].position);
        }
        
    }
}
