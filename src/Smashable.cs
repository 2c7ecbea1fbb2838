/*
 * Breaks a group of child fragments apart with one of three impulse patterns, then rewinds them to
 * their recorded poses. Awake wraps each child in a RecordedFragment and records the fragments'
 * spread of positions for LerpSmash. Start then counts the object as repaired or smashed in the
 * GameManager. Each smash method releases the fragment rigidbodies, starts recording, sets
 * isSmashed and queues the object in lastSmashedObjects so the next click can undo it. Rewind
 * plays the recordings backwards, marks the object transitioning until the longest playback ends,
 * and schedules the assemble sound that Update plays.
 */
using System;
using UnityEngine;

/// <summary>
/// A breakable object whose direct children are the fragments; each child gets a RecordedFragment
/// in Awake, which adds the Rigidbody that every smash method fetches, so a child must not carry
/// one already.
/// </summary>
public class Smashable : MonoBehaviour
{
    private RecordedFragment[] fragments;
    public float maxRecordLength = 3f;

    private float currentTime;

    [Tooltip("Whether the object is smashed. Also, whether the object will fall apart and start in a smashed state")]
    public bool isSmashed;

    /// <summary>
    /// Compared against GameManager.numRepairedStuff. UnPunch repairs this object only once that
    /// count reaches this value, and until then UI shows the count against this value.
    /// </summary>
    public int numRequiredToFix;

    /// <summary>
    /// Start at opposite infinities so the first fragment's position becomes both bounds; with no
    /// children they stay infinite. Only the y components are read, by LerpSmash, and they are
    /// world positions captured in Awake.
    /// </summary>
    Vector3 minBounds = Vector3.positiveInfinity;
    Vector3 maxBounds = -Vector3.positiveInfinity;

    /// <summary>
    /// Pushed forward by Rewind; UnPunch refuses to highlight the object while it lies in the
    /// future, and Pause pulls it back to now.
    /// </summary>
    float transitionExpireTime;

    public bool isTransitioning { get { return Time.time < transitionExpireTime; } }

    AudioSource audio;

    private void Awake()
    {
        fragments = new RecordedFragment[transform.childCount];
        for (int i = 0; i < transform.childCount; i++)
        {
            var child = transform.GetChild(i).gameObject.AddComponent<RecordedFragment>();
            child.maxRecordLength = maxRecordLength;
            // A pre-smashed object starts recording here, so Rewind has data even though no smash
            // method ran.
            if (isSmashed)
            {
                child.BeginRecord();
            }

            fragments[i] = child;

            minBounds = Vector3.Min(minBounds, fragments[i].transform.position);
            maxBounds = Vector3.Max(maxBounds, fragments[i].transform.position);
        }

        GameManager.singleton.numSmashables++;

        audio = GetComponent<AudioSource>();
    }

    private void Start()
    {
        if (!isSmashed)
        {
            GameManager.singleton.numRepairedStuff++;
        }
        else
        {
            GameManager.singleton.numSmashedStuff++;
        }
    }

    private void Update()
    {
        // Check if during last update, the transition hit the "playShwoopSoundTime" and play a sound accordingly
        if ( Time.time >= playShwoopSoundTime && Time.time - Time.deltaTime < playShwoopSoundTime )
        {
            // Fires in the one frame that crosses the scheduled time. With playShwoopSoundTime
            // 5.0, a frame going from 4.98 to 5.01 passes both tests, and the next frame fails the
            // second.
            if (GameManager.singleton.player)
            {
                GameManager.singleton.player.PlayAssembleSound();
            }
        }
    }

    /// <summary>
    /// Set by Rewind to 0.8 seconds before the transition ends.
    /// </summary>
    float playShwoopSoundTime = -1f;

    public void Smash(Vector3 contactPoint, Vector3 direction, float power)
    {
        if (isSmashed) return; // Avoid smashing things twice

        direction.Normalize();

        // Every fragment gets the same impulse at the same world contact point, so each one's spin
        // depends on its offset from that point.
        foreach (var fragment in fragments)
        {
            var gameObject = fragment.gameObject;
            var rigidbody = gameObject.GetComponent<Rigidbody>();
            rigidbody.isKinematic = false;
            rigidbody.AddForceAtPosition(direction * power, contactPoint, ForceMode.Impulse);
            gameObject.GetComponent<RecordedFragment>().BeginRecord();
        }
        Debug.Log("Smashing!!");
        isSmashed = true;

        // Only the repaired count is lowered here; Rewind raises it again.
        GameManager.singleton.numRepairedStuff--;

        // UnPunch rewinds every object in this list on the next click or Ctrl+Z and then clears
        // it.
        GameManager.singleton.lastSmashedObjects.Add(this);
    }

    public void ConeSmash(Vector3 contactPoint, Vector3 direction, float power, float degrees)
    {
        if (isSmashed) return; // Avoid smashing things twice

        direction.Normalize();
        // Cone half-angle expressed as a dot-product limit. At 30 degrees the limit is about
        // 0.866, so fragments lying more than 30 degrees off the punch direction, seen from the
        // contact point, are redirected.
        float dotThreshold = Mathf.Cos(degrees * Mathf.Deg2Rad);

        foreach (var fragment in fragments)
        {
            var gameObject = fragment.gameObject;
	        var rigidbody = gameObject.GetComponent<Rigidbody>();
            var normal = (gameObject.transform.position - contactPoint).normalized;
            if(Vector3.Dot(normal, direction) < dotThreshold)
            {
                // Rotates the punch direction by the cone angle toward the fragment, putting its
                // push on the cone's edge.
                normal = Quaternion.AngleAxis(degrees, Vector3.Cross(direction, normal)) * direction;
            }

            Debug.DrawLine(contactPoint, contactPoint + normal, Color.red);

            rigidbody.isKinematic = false;
            rigidbody.AddForceAtPosition(normal * power, contactPoint, ForceMode.Impulse);
            gameObject.GetComponent<RecordedFragment>().BeginRecord();
        }
        Debug.Log("Smashing!!");
        isSmashed = true;

        GameManager.singleton.numRepairedStuff--;
        GameManager.singleton.lastSmashedObjects.Add(this);
    }

    public void LerpSmash(Vector3 contactPoint, Vector3 direction, 
        float topForce, float bottomForce, 
        bool scaleWithObject)
    {
        if (isSmashed) return; // Avoid smashing things twice

        direction.Normalize();

        foreach (var fragment in fragments)
        {
            var gameObject = fragment.gameObject;
            var rigidbody = gameObject.GetComponent<Rigidbody>();

            // Height within the object mapped to 0..1: a fragment halfway up gets the midpoint of
            // bottom and top force. Equal min and max heights give the bottom force.
            var power = Mathf.Lerp(bottomForce, topForce, Mathf.InverseLerp(minBounds.y, maxBounds.y, fragment.transform.position.y));
            if (!scaleWithObject)
            {
                // Unclamped, and scaled per world unit of height. With bottom 2 and top 10, a
                // fragment 0.5 above the lowest gets 2 + 0.5 × 8 = 6, and one 2 above gets 18.
                power = bottomForce + (fragment.transform.position.y - minBounds.y)  * (topForce - bottomForce);
            }

            rigidbody.isKinematic = false;
            rigidbody.AddForceAtPosition(direction * power, contactPoint, ForceMode.Impulse);
            gameObject.GetComponent<RecordedFragment>().BeginRecord();
        }

        isSmashed = true;

        GameManager.singleton.numRepairedStuff--;
        GameManager.singleton.lastSmashedObjects.Add(this);
    }

    public void Rewind(float rewindSpeed)
    {
        // Only smashed objects rewind, so each repair raises numRepairedStuff once.
        if (!isSmashed) return;

        Debug.Log($"Playing back {fragments.Length} fragments!");
        foreach (var fragment in fragments)
        {
            // Each fragment plays back from its current playback time at negative speed, that is,
            // backwards.
            fragment.BeginPlayback(fragment.playbackTime, -rewindSpeed);
            // Expiry uses playbackTime unscaled by rewindSpeed. With playback times 1.5 and 2.0 at
            // time 10, the object is transitioning until 12 and the sound is scheduled at 11.2.
            transitionExpireTime = Mathf.Max(transitionExpireTime, Time.time + fragment.playbackTime);
        }

        playShwoopSoundTime = transitionExpireTime - 0.8f;
        isSmashed = false;

        GameManager.singleton.numRepairedStuff++;
    }

    public void Pause()
    {
        // Leaves isSmashed untouched, so a paused object can still be rewound; ending the
        // transition now lets UnPunch highlight it again at once.
        if (!isSmashed) return;

        Debug.Log($"Pausing {fragments.Length} fragments!");
        foreach (var fragment in fragments)
        {
            fragment.Pause();
        }

        transitionExpireTime = Time.time;
    }
}
