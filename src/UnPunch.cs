/*
 * Handles the player's aiming and clicking each frame. A ray from the camera's centre picks the
 * Smashable in reach, and preview indicators show whether a click would break or repair it. Mouse
 * or Ctrl+Z input then triggers a smash, a repair or an undo. Any smash left in
 * GameManager.lastSmashedObjects takes priority, so the next click or Ctrl+Z rewinds it instead of
 * punching again. The preview indicators are created once in Start and moved or hidden every
 * frame.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This is the main action code that does the pulling and smashing
/// </summary>
public class UnPunch : MonoBehaviour
{
    public float rewindSpeed = 1f;
    public float punchRange = 2f;
    public float minPower = 5f;
    public float maxPower = 30f;
    public float powerChargeTime = 1f;
    public float conePullback = 5f;
    public float rewindingAnimationDuration = 1f;

    public PunchType punchType;
    public float coneDegrees;

    public float lerpBottomPower;
    public bool lerpScaleWithObject = true;
    public float lerpTopPower = 10f;

    public Transform punchSourcePosition;

    public GameObject crossIndicatorPrefab;
    public GameObject repairIndicatorPrefab;
    public int maxNumCrossIndicators = 5;

    GameObject previewCrossIndicator;
    GameObject previewRepairIndicator;
    List<GameObject> crossIndicators = new List<GameObject>();

    /// <summary>
    /// Values start at 1, so a field left at 0 matches no case in Update's switch, and a punch then
    /// only plays the animation.
    /// </summary>
    public enum PunchType
    {
        Cone = 1,
        Lerp = 2,
    }

    float lastRewindTime = -10;

    PlayerController player;

    /// <summary>
    /// Read by UI. Null unless the centre ray hits a Smashable that is within punchRange and not
    /// transitioning.
    /// </summary>
    public Smashable highlightedSmashable;

    private void Start()
    {
        previewCrossIndicator = Instantiate(crossIndicatorPrefab, transform.position, Quaternion.identity);
        previewRepairIndicator = Instantiate(repairIndicatorPrefab, transform.position, Quaternion.identity);
        player = GameManager.singleton.player;
    }

    void Update()
    {
        // While paused, nothing is re-aimed, so highlightedSmashable keeps its last value.
        if (GameManager.singleton.isPaused) 
            return;

        // Every layer except Player, so the ray never stops on the player's own colliders.
        var layerMask = ~LayerMask.GetMask("Player");

        Vector3 previewTargetPoint = Vector3.zero;
        Vector3 previewTargetDirection = Vector3.zero;
        RaycastHit centerCastHit;

        // The "camera" on this object does not render, we're using it to get a more-or-less accurate forward vector
        // We can't use the actual camera because the player camera will shoot out objects according to when the user clicks, not when the reticle would highlight it
        var cameraTransform = GameManager.singleton.camera.transform;

        highlightedSmashable = null;
        previewCrossIndicator.SetActive(false);
        previewRepairIndicator.SetActive(false);
        if (Physics.Raycast(cameraTransform.position, cameraTransform.forward, out centerCastHit, 100f, layerMask, QueryTriggerInteraction.Ignore)) {
            // Searching parents lets a hit on any fragment collider resolve to its Smashable.
            var smashable = centerCastHit.collider.GetComponentInParent<Smashable>();
            // Range is measured from this object to the hit point, not from the camera.
            if (smashable != null && Vector3.Distance(transform.position, centerCastHit.point) < punchRange && !smashable.isTransitioning)
            {
                // Uses the camera's x and z with the punch source's height, so the direction runs
                // from hand height to the hit point; it is left unnormalized.
                var punchOrigin = new Vector3(cameraTransform.position.x, punchSourcePosition.position.y, cameraTransform.position.z);
                previewTargetDirection = centerCastHit.point - punchOrigin;
                previewTargetPoint = centerCastHit.point;

                if (GameManager.singleton.lastSmashedObjects.Count == 0)
                {
                    // Indicators preview only while no smash is pending, since a click would undo
                    // instead.
                    var indicator = smashable.isSmashed ? previewRepairIndicator : previewCrossIndicator;
                    indicator.SetActive(true);
                    indicator.transform.position = previewTargetPoint;
                    indicator.transform.rotation = Quaternion.LookRotation(previewTargetDirection, Vector3.up);
                }

                highlightedSmashable = smashable;
               
            }
            Debug.DrawLine(cameraTransform.position, centerCastHit.point, Color.red);
        }

        Vector3 minHitObjectPoint = Vector3.zero;
        // Nearest of all hits, found only for the green debug line; with no hits the line is drawn
        // to the world origin.
        float minHitObjectDistance = 9999f;
        foreach (var hitInfo in Physics.RaycastAll(cameraTransform.position, cameraTransform.forward, 100f, layerMask, QueryTriggerInteraction.Ignore))
        {
            if (Vector3.Distance(cameraTransform.position, hitInfo.point) < minHitObjectDistance)
            {
                minHitObjectPoint = hitInfo.point;
                minHitObjectDistance = Vector3.Distance(cameraTransform.position, hitInfo.point);
            }
        }
        Debug.DrawLine(cameraTransform.position, minHitObjectPoint, Color.green);

        bool undo = (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl)) && Input.GetKeyDown(KeyCode.Z);

        if (Input.GetMouseButtonDown(0) || undo)
        {
            // Undo ignores the current aim: every pending smash is rewound and the list cleared,
            // whatever is highlighted.
            if (GameManager.singleton.lastSmashedObjects.Count > 0)
            {
                // The player only gets one punch per "turn", so reset count
                foreach(var smashable in GameManager.singleton.lastSmashedObjects)
                {
                    smashable.Rewind(rewindSpeed);
                }
                GameManager.singleton.lastSmashedObjects.Clear();

                lastRewindTime = Time.time;
                if (player.animator) player.animator.SetTrigger("isRewinding");
                Debug.Log("Repairing last smashed!");
            }
            else if (highlightedSmashable != null && 
                Input.GetMouseButtonDown(0)) // only for mouse click
            {
                // punching 
                if (highlightedSmashable.isSmashed == false)
                {
                    if (player.animator) player.animator.SetTrigger("isPunching");
                    Debug.Log("Punching target!");

                    switch (punchType)
                    {
                        case PunchType.Cone:
                            // The contact point is pulled back along the unnormalized direction,
                            // so the offset grows with distance. A direction 1.5 long with
                            // conePullback 5 moves it 7.5 units behind the hit.
                            highlightedSmashable.ConeSmash(previewTargetPoint - previewTargetDirection * conePullback, previewTargetDirection, maxPower, coneDegrees);
                            break;
                        case PunchType.Lerp:
                            highlightedSmashable.LerpSmash(previewTargetPoint, previewTargetDirection,
                                                            lerpTopPower, lerpBottomPower, lerpScaleWithObject);
                            break;
                    }
                }
                // fixing 
                else if(GameManager.singleton.numRepairedStuff >= highlightedSmashable.numRequiredToFix)
                {
                    // A smashed target is repaired directly, without going through
                    // lastSmashedObjects, once enough objects are intact.
                    Debug.Log("Repairing target!");
                    highlightedSmashable.Rewind(rewindSpeed);
                    lastRewindTime = Time.time;
                    if (player.animator) player.animator.SetTrigger("isRewinding");
                }
            }
            else if (highlightedSmashable == null && Input.GetMouseButtonDown(0)) {
                // empty punch
                Debug.Log("Empty punch");
                if (player.animator) player.animator.SetTrigger("isPunching");

            }
        }

        // Debug pause
        if (Input.GetMouseButtonDown(1))
        {
            // Pause returns early on intact objects, so only smashed ones freeze.
            foreach(var smashable in FindObjectsOfType<Smashable>())
            {
                smashable.Pause();
            }
        }

    }
}
