using UnityEngine;
using UnityEngine.SceneManagement;

public class LevelEndVolume : MonoBehaviour
{

    // Start is called before the first frame update
    void Start()
    {
        //Turn off renderer
        GetComponent<Renderer>().enabled = false;
    }

    public bool requireAllFixed = true;

    private void OnTriggerEnter(Collider collider)
    {
        if(collider.GetComponentInParent<PlayerController>()){
            Debug.Log("Player entered exit");
            // if all smashables are fixed, move on to next level.
            if(GameManager.singleton.numRepairedStuff == GameManager.singleton.numSmashables || requireAllFixed == false) {
                int totalNumScenes = SceneManager.sceneCountInBuildSettings;
                // Wraps around, so the last scene in build settings leads back to build index 0.
                SceneManager.LoadScene((SceneManager.GetActiveScene().buildIndex + 1) % totalNumScenes);
            }
        }
    }
}
