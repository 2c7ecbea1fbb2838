/*
 * Drives a NavMesh agent that wanders around its spawn point until it sees the player, then chases
 * until the player is out of range. Update dispatches on the current state each frame and feeds
 * the agent's speed to the animator as EnemyVel. The player reference comes from GameManager at
 * Start, so a PlayerController must exist by then.
 */
using UnityEngine;
using UnityEngine.AI;

public class Enemy : MonoBehaviour
{
    public float playerDetectionRange = 10;
    public float playerDetectionArcDegrees = 45;
    public float secondsPerWander = 5;

    private NavMeshAgent agent = null;
    private Animator animator;
    private Vector3 initialLocation;
    public enum State { Wandering, Chasing };
    /// <summary>
    /// Starting at 0 means the first wander destination is picked once secondsPerWander seconds
    /// have passed since load.
    /// </summary>
    private float lastWanderTime = 0;
    private State state = State.Wandering;

    private PlayerController player;
    // Start is called before the first frame update
    void Start()
    {
        agent = GetComponent<NavMeshAgent>();
        animator = GetComponentInChildren<Animator>();
        initialLocation = transform.position;

        player = GameManager.singleton.player;
    }

    // Update is called once per frame
    void Update()
    {
        switch (state) {
            case State.Wandering: UpdateWander(); break;
            case State.Chasing: UpdateChase(); break;
        }

        animator.SetFloat("EnemyVel", agent.velocity.magnitude);
    }

    private void UpdateWander() {
        if (Time.time - lastWanderTime > secondsPerWander) {
            // Random.Range with ints returns -10 to 9 on each axis, so targets fall in a square
            // around the spawn point, not the current position.
            Vector3 newDestination = initialLocation + new Vector3(Random.Range(-10, 10), 0, Random.Range(-10, 10));
            agent.SetDestination(newDestination);
            lastWanderTime = Time.time;
        }

        // Try to detect the player's bounds
        // Inside detection arc, and point raycast is on player bounds
        if (Vector3.Dot((player.transform.position - transform.position).normalized, transform.forward) >= Mathf.Cos(playerDetectionArcDegrees * Mathf.Deg2Rad) && Vector3.Distance(player.transform.position, transform.position) <= playerDetectionRange) {
            // Reached only when the player is within range and inside the arc: the dot of
            // directions must be at least the arc's cosine, about 0.707 for 45 degrees.
            RaycastHit hit;
            bool isLineOfSightBlocked = false;
            // The ray starts one unit above the enemy; a first non-trigger hit that isn't part of
            // the player blocks sight, and hitting nothing counts as clear.
            if (Physics.Raycast(transform.position + Vector3.up, player.transform.position - transform.position, out hit, playerDetectionRange, Physics.AllLayers, QueryTriggerInteraction.Ignore)) {
                var otherPlayer = hit.collider.GetComponentInParent<PlayerController>();
                if (otherPlayer == null) {
                    isLineOfSightBlocked = true;
                }
            }
            // Line of sight on player, switch to the chase state
            if (!isLineOfSightBlocked) {
                state = State.Chasing;
            }
        }
    }

    private void UpdateChase()
    {
        agent.SetDestination(player.transform.position);

        // Losing sight doesn't end a chase; only a distance at or beyond the detection range
        // returns the enemy to wandering.
        if (Vector3.Distance(transform.position, player.transform.position) >= playerDetectionRange) {
            state = State.Wandering;
        }
    }
}
