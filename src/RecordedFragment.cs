/*
 * Records a fragment's transform and rigidbody state at intervals while physics moves it, then
 * replays those snapshots forward or backward by interpolating between them. Awake adds its own
 * MeshCollider, Rigidbody and AudioSource and stores a starting snapshot. OnTimeStep advances
 * playbackTime by playbackSpeed and records or samples depending on state; it runs from Update or
 * from GameManager's early simulation. BeginRecord, BeginPlayback and Pause switch states, and
 * only recording runs a non-kinematic body with a convex collider.
 */
using System.Collections.Generic;
using UnityEngine;

// This component goes on a mesh, and records the mesh position and velocity as snapshots
// so that they can be played back forwards or backwards.
public class RecordedFragment : MonoBehaviour
{
    public float maxRecordLength = 3.0f;
    /// <summary>
    /// Minimum gap in playback seconds between snapshots; 0.05 gives about 60 over the default 3
    /// second length.
    /// </summary>
    public float sampleRate = 0.05f;

    [System.Serializable]
    public class Snapshot {
        public float time;
        public Vector3 position;
        public Quaternion rotation;
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public Quaternion rbRotation;
    }

    public enum State {
        Neutral,
        Record,
        Playback,
        Pause,
    };

    public State state;

    // When in play mode, the speed to simulate at.
    public float simulationSpeed;

    /// <summary>
    /// Position on the recording timeline, clamped to 0 through maxRecordLength.
    /// </summary>
    public float playbackTime;
    public float playbackSpeed;

    List<Snapshot> snapshots = new List<Snapshot>();
    Snapshot initialSnapshot;
    Rigidbody rb;
    Smashable parent;
    MeshCollider collider;

    AudioSource audio;

    void Awake()
    {
        parent = GetComponentInParent<Smashable>();
        collider = gameObject.AddComponent<MeshCollider>();
        rb = gameObject.AddComponent<Rigidbody>();
        audio = gameObject.AddComponent<AudioSource>();

        // Starts kinematic so the fragment holds still until recording begins.
        rb.isKinematic = true;
        audio.spatialBlend = 1.0f; //3D Sound
        audio.rolloffMode = AudioRolloffMode.Linear;
        audio.volume = 0.4f;
        audio.maxDistance = 25;
        audio.minDistance = 3;

        // Pose at time zero, used whenever sampling at or before the start.
        initialSnapshot = CreateSnapshot();
    }

    // Update is called once per frame
    void Update() {
        OnTimeStep(Time.deltaTime);
    }

    public void OnTimeStep(float deltaTime) {
        if (state == State.Playback) {
            SampleTime(playbackTime);
        }
        else if (state == State.Record)
        {
            // Record at fixed intervals
            if (snapshots.Count == 0 || playbackTime - snapshots[snapshots.Count - 1].time >= sampleRate) {
                // Taken on the first recorded step and then whenever sampleRate seconds of
                // playback time have passed since the last one.
                snapshots.Add(CreateSnapshot());
            }
        }

        // Pause freezes time; a negative playbackSpeed runs it backward during playback.
        if (state != State.Pause) {
            playbackTime += deltaTime * playbackSpeed;
        }

        if (playbackTime > maxRecordLength || playbackTime < 0) {
            // Pause when playback goes outside the record length.
            playbackTime = Mathf.Clamp(playbackTime, 0, maxRecordLength);
            // Leaving the range clamps and pauses: recording past 3 seconds stops at 3 and freezes
            // the fragment there.
            Pause();
        }
    }

    public void BeginRecord() {
        state = State.Record;
        playbackTime = 0;
        playbackSpeed = 1;
        rb.isKinematic = false;
        // Unity needs a convex MeshCollider on a non-kinematic body, so recording turns convex on;
        // playback and pause return to kinematic and concave.
        collider.convex = true;
        // Sampling time zero always restores the initial snapshot from Awake before the old
        // snapshots are discarded.
        SampleTime(playbackTime);
        snapshots.Clear();
    }

    public void BeginPlayback(float startTime, float playbackSpeed)
    {
        state = State.Playback;
        playbackTime = startTime;
        this.playbackSpeed = playbackSpeed;
        SampleTime(playbackTime);
        rb.isKinematic = true;
        collider.convex = false;
    }

    public void Pause()
    {
        state = State.Pause;
        rb.isKinematic = true;
        collider.convex = false;
        SampleTime(playbackTime);
    }

    private Snapshot CreateSnapshot() {
        return new Snapshot {
            time = playbackTime,
            position = transform.position,
            rotation = transform.rotation,
            velocity = rb.velocity,
            angularVelocity = rb.angularVelocity,
            rbRotation = rb.rotation,
        };
    }

    // blend is from 0 to 1
    private void SampleSnapshot(Snapshot snapshot, Snapshot snapshot2 = null, float blend = 0) {
        // A blend of exactly 0 or 1 copies one snapshot; a call with only one snapshot relies on
        // blend defaulting to 0.
        if (blend == 0.0f) {
            transform.position = snapshot.position;
            transform.rotation = snapshot.rotation;
            rb.velocity = snapshot.velocity;
            rb.angularVelocity = snapshot.angularVelocity;
            rb.rotation = snapshot.rotation;
            return;
        } else if (blend == 1.0f) {
            transform.position = snapshot2.position;
            transform.rotation = snapshot2.rotation;
            rb.velocity = snapshot2.velocity;
            rb.angularVelocity = snapshot2.angularVelocity;
            rb.rotation = snapshot2.rotation;
            return;
        }

        // At blend 0.25 the position lies a quarter of the way from the first snapshot to the
        // second.
        transform.position = Vector3.Lerp(snapshot.position, snapshot2.position, blend);
        transform.rotation = Quaternion.Lerp(snapshot.rotation, snapshot2.rotation, blend);
        rb.velocity = Vector3.Lerp(snapshot.velocity, snapshot2.velocity, blend);
        rb.angularVelocity = Vector3.Lerp(snapshot.angularVelocity, snapshot2.angularVelocity, blend);
        rb.rotation = Quaternion.Lerp(snapshot.rbRotation, snapshot2.rbRotation, blend);
    }

    private void SampleTime(float time) {
        for (int i = 0; i < snapshots.Count - 1; ++i) {
            // Finds the pair strictly around the time: snapshots at 0.05 and 0.10 with time 0.06
            // give blend 0.2.
            if (snapshots[i].time < time && snapshots[i + 1].time > time) {
                SampleSnapshot(snapshots[i], snapshots[i + 1], (time - snapshots[i].time) / (snapshots[i + 1].time - snapshots[i].time));
                return;
            }
        }

        // Time zero or less restores the initial pose; time after the last snapshot holds the last
        // pose.
        if (time <= 0) {
            SampleSnapshot(initialSnapshot);
        }
        else if (time > snapshots[snapshots.Count - 1].time) {
            SampleSnapshot(snapshots[snapshots.Count - 1]);
        }
    }

    private void OnCollisionEnter(Collision collision) {
        if (state == State.Record)
        {
            // See if this hit something smashable
            var otherFrag = collision.collider.GetComponent<RecordedFragment>();
            if (otherFrag) {
                var otherParent = otherFrag.GetComponentInParent<Smashable>();
                // A recording fragment smashes only another object's fragments not yet smashed,
                // passing the first contact point and its own velocity and speed.
                if (otherParent != parent && !otherParent.isSmashed) {
                    var point = collision.GetContact(0).point;
                    otherParent.Smash(point, rb.velocity, rb.velocity.magnitude);
                }
            }
        }

        // The break sound needs impact speed above 6, a player to take the clip from, and more
        // than a second since load, so collisions during the startup simulation stay silent.
        if (collision.relativeVelocity.magnitude > 6 && GameManager.singleton.player && Time.timeSinceLevelLoad > 1.0f) {

            audio.clip = GameManager.singleton.player.breakSound;
            audio.loop = false;
            audio.Play();
        }
    }
}
