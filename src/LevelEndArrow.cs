using UnityEngine;

public class LevelEndArrow : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Fetched every frame, so renderers added under this object later are also toggled.
        Renderer[] renderers = GetComponentsInChildren<Renderer>();

        // Check if all smashables in the level have been repaired (looks at gameManager)
        // If so, turn on the visual arrow pointing to the end of the level. Else, disable it.
        foreach (var r in renderers) {
            // The arrow shows only while every smashable counts as repaired; equality is required,
            // not "at least".
            r.enabled = (GameManager.singleton.numRepairedStuff == GameManager.singleton.numSmashables);
        }
    }
}
