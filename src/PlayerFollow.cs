/*
 * Moves a camera pivot after the player with smoothing, rotates it from mouse input and pulls its
 * child camera in when geometry lies between pivot and camera. It also locks and hides the cursor
 * unless GameManager is paused, and LateUpdate leaves the pivot alone while paused.
 */
using UnityEngine;

public class PlayerFollow : MonoBehaviour
{

    public Transform overShoulderPoint;

    public Transform lookTarget;
    private Transform player;
    private Vector3 initialPlayerOffset;

    public bool lookAtPlayer;
    public bool lookOverShoulder;
    public Camera myCamera;

    private float maxCameraDistance;

    // Start is called before the first frame update
    void Start()
    {
        // The camera's starting local distance behind the pivot, on negative z, is the furthest
        // zoom.
        maxCameraDistance = -myCamera.transform.localPosition.z;
        player = GameManager.singleton.player.transform;
        // Following keeps the pivot's starting offset from the player.
        initialPlayerOffset = transform.position - player.position;
    }

    // Update is called once per frame
    void Update()
    {
        Cursor.lockState = (GameManager.singleton.isPaused) ? CursorLockMode.None : CursorLockMode.Locked;
        Cursor.visible = GameManager.singleton.isPaused;
    }

    public float rotationSpeed = 5;
    [Range(0.001f, 1.0f)]
    public float smoothFactor = 0.5f;
    public bool rotateAroundPlayer = true;
    private float horAngle = 0;
    private float verAngle = 0;
    private Vector3 smoothVelocity;

    void LateUpdate()
    {
        if (GameManager.singleton.isPaused) {
            return;
        }

        // Yaw wraps by modulo 360 while pitch is clamped to 85 degrees either way so the view
        // never flips over the top.
        horAngle = (horAngle + Input.GetAxis("Mouse X") * rotationSpeed) % 360;
        verAngle = Mathf.Clamp(verAngle - Input.GetAxis("Mouse Y") * rotationSpeed, -85f, 85f);

        // Camera Zoom
        RaycastHit hit;
        float cameraDistance = maxCameraDistance;
        // A ray backward from the pivot, ignoring the Player layer and triggers, shortens the
        // camera distance to the first hit.
        if (Physics.Raycast(transform.position, -transform.forward, out hit, maxCameraDistance, ~LayerMask.GetMask("Player"), QueryTriggerInteraction.Ignore)) {
            Debug.DrawLine(transform.position, hit.point, Color.red);
            cameraDistance = hit.distance;
        }
        myCamera.transform.localPosition = -Vector3.forward * cameraDistance;

        // Order is important! SmoothDamp must come last
        transform.localRotation = Quaternion.Euler(verAngle, horAngle, 0);
        transform.position = Vector3.SmoothDamp(transform.position, player.position + initialPlayerOffset, ref smoothVelocity, smoothFactor);

        if(lookAtPlayer)
        {
            myCamera.transform.LookAt(lookTarget);
        }
        if(lookOverShoulder || rotateAroundPlayer)
        {
            // When both look options hold, this LookAt runs last and overrides lookTarget.
            myCamera.transform.LookAt(overShoulderPoint);
        }
    }
}
