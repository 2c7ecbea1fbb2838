/*
 * Plays overlapping one-shot clips by cycling through a pool of extra AudioSources added in Awake,
 * each reset to the required AudioSource's volume, pitch and 3D settings before use.
 */
using System.Collections.Generic;
using UnityEngine;


[RequireComponent(typeof(AudioSource))]
public class MultiSounds : MonoBehaviour
{
    public int numSources;
    private List<AudioSource> sources = new List<AudioSource>();
    private int currentSource;
    private AudioSource originalSource;

    private void Awake()
    {
        // Save off the original audio source to get default properties
        originalSource= GetComponent<AudioSource>();
        // The pool is built in Awake so it exists before any Start calls Play; numSources must be
        // set in the inspector first.
        for (int i = 0; i < numSources; ++i) {
            var newSource = gameObject.AddComponent<AudioSource>();
            sources.Add(newSource);
        }
    }

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void Play(AudioClip clip, float volume = -1, float pitch = -1) {
        var audio = GetSource();
        audio.clip = clip;
        // Minus one keeps the original source's value; any other number overrides it for this play
        // only.
        audio.volume = volume == -1 ? originalSource.volume : volume;
        audio.pitch = pitch == -1 ? originalSource.pitch : pitch;
        audio.loop = false;
        audio.Play();
    }

    public AudioSource GetSource()
    {
        var source = sources[currentSource];
        source.volume = originalSource.volume;
        source.pitch = originalSource.pitch;
        source.spatialBlend = originalSource.spatialBlend;
        source.rolloffMode = originalSource.rolloffMode;
        source.maxDistance = originalSource.maxDistance;
        source.minDistance = originalSource.minDistance;

        // Round robin: with three sources the order is 0, 1, 2, 0, so a fourth sound cuts off the
        // first if it is still playing.
        currentSource = (currentSource + 1) % numSources;
        return source;
    }
}
