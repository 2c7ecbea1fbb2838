/*
 * Simulates a googly-eye pupil that lags behind the eye's movement, bounces off the eye's rim and
 * falls along the eye's forward axis, running in LateUpdate after the eye has moved.
 */
using UnityEngine;

public class Googly : MonoBehaviour
{
    public float mySize = 1.0f;
    public float pupilSize = 0.5f;
    public float pupilFriction = 10f;
    public float pupilBounceFactor = 0.5f;
    public float pupilGravity = 3f;
    public GameObject pupil;
    private Vector3 lastVelocity;
    private Vector3 lastPosition;
    private Vector3 lastPupilPosition;
    private Vector3 pupilVelocity = Vector3.zero;

    private float pupilLocalY = 0.0f;

    // Start is called before the first frame update
    void Start()
    {
        lastPosition = transform.position;
        lastPupilPosition = pupil.transform.position;
        pupilLocalY = pupil.transform.localPosition.y;
    }

    void LateUpdate()
    {
        // Frames with no elapsed time are skipped because the velocity below divides by deltaTime.
        if (Time.deltaTime == 0) {
            return;
        }

        // Put the pupil behind the eye
        Vector3 velocity = (transform.position - lastPosition) / Time.deltaTime;
        Vector3 newPupilPosition = lastPupilPosition;
        // The pupil drifts along the eye's velocity, but no faster than pupilFriction units per
        // second.
        newPupilPosition += velocity.normalized * Mathf.Min(velocity.magnitude, pupilFriction) * Time.deltaTime;

        // Overlap is how far the pupil's edge pokes past the rim: with mySize 1 and pupilSize 0.5,
        // a pupil 0.7 from centre gives 0.2, and anywhere inside gives zero.
        Vector3 offset = (newPupilPosition - transform.position).normalized * Mathf.Max((newPupilPosition - transform.position).magnitude - mySize + pupilSize, 0);
        // Bounces inside of the eye
        if (offset.sqrMagnitude > 0) {
            // Pushes the velocity back along the overlap direction, scaled by how fast the overlap
            // grows along the current velocity and by 1 plus pupilBounceFactor.
            pupilVelocity -= offset.normalized * Mathf.Max(Vector3.Dot(offset / Time.deltaTime, pupilVelocity.normalized), 0) * (1 + pupilBounceFactor);
        }
        // Now we can simulate gravity for the pupil
        pupilVelocity += (transform.forward) * pupilGravity * Time.deltaTime;

        newPupilPosition -= offset;
        newPupilPosition += pupilVelocity * Time.deltaTime;

        pupil.transform.position = newPupilPosition;

        // Update for next frame
        lastPosition = transform.position;
        lastVelocity = velocity;
        // The stored position is the pupil before its local height is reset below.
        lastPupilPosition = newPupilPosition;

        // Fixes groggyness
        pupil.transform.localPosition = new Vector3(pupil.transform.localPosition.x, pupilLocalY, pupil.transform.localPosition.z);
    }
}
