/*
 * Holds shared level state: a lazily found singleton, the player and main camera, counts of
 * smashed and repaired objects, and a pause flag toggled by Escape. At Start it runs ten seconds
 * of physics by hand, stepping every RecordedFragment alongside, so objects begin play in their
 * settled positions.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameManager : MonoBehaviour {
    private static GameManager _singleton;
    public static GameManager singleton {
        get
        {
            // Found on first access and cached; a new object named _GameManager_ is created only
            // when the scene has none.
            if( _singleton == null)
            {
                _singleton = GameObject.FindObjectOfType<GameManager>();
                if( _singleton == null)
                {
                    _singleton = new GameObject("_GameManager_").AddComponent<GameManager>();
                }
            }
            return _singleton;
        }
    }

    public List<Smashable> lastSmashedObjects = new List<Smashable>();
    public int numSmashedStuff;
    public int numRepairedStuff;
    public int numSmashables;
    public bool isPaused;

    public PlayerController player;
    public Camera camera;

    void Awake() {
        player = FindObjectOfType<PlayerController>();
        camera = Camera.main;
    }

    void Start() {
        // Simulate ahead so objects are in correct starting positions
        float dt = Time.fixedDeltaTime;
        RecordedFragment[] allFragments = FindObjectsOfType<RecordedFragment>();
        // With auto simulation off only Physics.Simulate advances the world; each fragment steps
        // before each physics step, and a 0.02 fixed step gives about 500 iterations.
        Physics.autoSimulation = false;
        Debug.Log("Performing early physics simulation!");
        for (float time = 0; time < 10.0f; time += dt) {
            foreach (var frag in allFragments) {
                frag.OnTimeStep(dt);
            }
            Physics.Simulate(dt);
        }
        Physics.autoSimulation = true;
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape)) {
            isPaused = !isPaused;
        }
    }
}
