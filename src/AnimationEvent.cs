/*
 * Maps a sound name to a clip and plays it through the MultiSounds on this object or a parent;
 * unknown names play nothing.
 */
using UnityEngine;

public class AnimationEvent : MonoBehaviour
{
    public AudioClip footstep;
    public AudioClip punch;
    public AudioClip rewind;

    public void PlaySound(string soundName)
    {
        MultiSounds ms = GetComponentInParent<MultiSounds>();
        if (soundName == "Footstep") {
            // Footsteps play at full volume with a random pitch between 0.6 and 0.8, so repeated
            // steps vary.
            ms.Play(footstep, 1, Random.Range(0.6f, 0.8f));
        }
        else if (soundName == "Punch") {
            ms.Play(punch, -1, -1);
        }
        else if (soundName == "Rewind") {
            ms.Play(rewind, -1, -1);
        }
    }

    public void OnPunch()
    {
    }
}
